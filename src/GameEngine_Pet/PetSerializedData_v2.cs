using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet.Skill;

namespace GameEngine_Pet
{
    /// <summary>
    /// A pet as the server sends it (an owned pet or an enemy of a wave): ids, element, clans,
    /// abilities, attack cooldown, skill, and for enemies whether it is a boss and what it drops.
    /// </summary>
    public partial class PetSerializedData_v2 : CharacterBaseInfo_v2
    {
        public string SerialId = string.Empty;
        public string UserID = string.Empty;
        public BlockType Property = BlockType.COLOR_RED;
        public SecretInt Attack;
        public SecretInt CurrentHP;
        public SecretInt FullHP;
        /// <summary>The pet's full hit points (FullHP).</summary>
        public float max_hp { get { return FullHP.Value; } }
        /// <summary>The glyphs the pet has equipped (its "glyphs").</summary>
        public List<UserGlyph> GlyphList = new List<UserGlyph>();
        public SecretInt RecoveryHP;
        public float Speed;
        public float CritRate;
        public float CritDamage;
        public float BlockRate;
        public float BlockPercent;
        public int AttackMaxCd = 1;
        public bool IsBoss;
        public SkillInfo_v2 Skill;
        public List<RewardData> RewardList;

        public PetSerializedData_v2() { }

        public PetSerializedData_v2(JSONNode node)
        {
            setupData(node);
        }

        /// <summary>Reads the pet's fields from its JSON (serial, pet_id, user_id, name, property,
        /// clans, attack, hp, full_hp, rhp, speed, crit/block, cd, is_boss, skill, rewards).</summary>
        public override void setupData(JSONNode node)
        {
            base.setupData(node);
            if (node["serial"] != null) SerialId = node["serial"].Value;
            if (node["user_id"] != null) UserID = node["user_id"].Value;
            if (node["property"] != null) Property = (BlockType)node["property"].AsInt;
            if (node["attack"] != null) Attack = node["attack"].AsInt;
            if (node["hp"] != null) CurrentHP = node["hp"].AsInt;
            FullHP = node["full_hp"] != null ? node["full_hp"].AsInt : CurrentHP.Value;
            if (node["rhp"] != null) RecoveryHP = node["rhp"].AsInt;
            if (node["speed"] != null) Speed = node["speed"].AsFloat;
            if (node["crit_rate"] != null) CritRate = node["crit_rate"].AsFloat;
            if (node["crit_damage"] != null) CritDamage = node["crit_damage"].AsFloat;
            if (node["block_rate"] != null) BlockRate = node["block_rate"].AsFloat;
            if (node["block_percent"] != null) BlockPercent = node["block_percent"].AsFloat;
            if (node["cd"] != null) AttackMaxCd = node["cd"].AsInt;
            if (node["is_boss"] != null) IsBoss = node["is_boss"].AsBool;
            if (node["skill"] != null && node["skill"]["skill_id"] != null) Skill = new SkillInfo_v2(node["skill"]);
            if (node["glyphs"] != null)
            {
                GlyphList.Clear();
                foreach (JSONNode g in node["glyphs"].AsArray) GlyphList.Add(new UserGlyph(g));
            }
            if (node["rewards"] != null)
            {
                RewardList = new List<RewardData>();
                foreach (JSONNode r in node["rewards"].AsArray) RewardList.Add(new RewardData(r));
            }
        }

        public PetStarData starData = new PetStarData();
        public PetQualityData QualityData = new PetQualityData(0);
        public int currentLv = 1;
        public int maxLv = 1;
        /// <summary>The level cap of the pet lent as a friend's helper (the server's "friend_max_level", else its own cap).</summary>
        public int friendMaxLv = 1;
        /// <summary>True while the pet is in one of the player's battle teams.</summary>
        public bool IsTeamPet;
        public List<SkillInfo_v2> ActiveSkills = new List<SkillInfo_v2>();
        public List<SkillInfo_v2> PassiveSkills = new List<SkillInfo_v2>();
        public List<SkillInfo_v2> PvpSkills = new List<SkillInfo_v2>();
        public int pve_glyph_set_lv;
        public int pvp_glyph_set_lv;

        /// <summary>An owned pet is its own serial data.</summary>
        public override PetSerializedData_v2 SerialPetData
        {
            get { return this; }
            set { }
        }

        /// <summary>The server's "ability", else attack plus a fifth of the hp plus twice the recovery.</summary>
        public override int ability
        {
            get { return abilityValue >= 0 ? abilityValue : Attack.Value + FullHP.Value / 5 + RecoveryHP.Value * 2; }
        }

        /// <summary>Reads star_id, level, max_level, quality, in_team, glyph set levels and the skill lists.</summary>
        protected override void setupOwned(JSONNode node)
        {
            if (node["star_id"] != null) starData = new PetStarData(node["star_id"].AsInt);
            if (node["quality"] != null) QualityData = PetQualityData.Get(node["quality"].AsInt);
            if (node["level"] != null) currentLv = node["level"].AsInt;
            if (node["max_level"] != null) maxLv = node["max_level"].AsInt;
            else if (maxLv < currentLv) maxLv = currentLv;
            friendMaxLv = node["friend_max_level"] != null ? node["friend_max_level"].AsInt : maxLv;
            if (node["in_team"] != null) IsTeamPet = node["in_team"].AsBool;
            if (node["pve_glyph_set_lv"] != null) pve_glyph_set_lv = node["pve_glyph_set_lv"].AsInt;
            if (node["pvp_glyph_set_lv"] != null) pvp_glyph_set_lv = node["pvp_glyph_set_lv"].AsInt;
            ReadSkills(node["active_skills"], ActiveSkills);
            ReadSkills(node["passive_skills"], PassiveSkills);
            ReadSkills(node["pvp_skills"], PvpSkills);
        }

        static void ReadSkills(JSONNode list, List<SkillInfo_v2> into)
        {
            if (list == null) return;
            into.Clear();
            foreach (JSONNode s in list.AsArray) into.Add(new SkillInfo_v2(s));
        }

        /// <summary>
        /// The skill of that id at that level from the skill table the server's skill setting
        /// filled (ServerSettingManager.dict_SkillSetting), with "lv" set; null when it is not listed.
        /// </summary>
        public static JSONNode SkillFromFile(string skillId, int level)
        {
            JSONNode skill;
            if (skillId == null || !ServerSettingManager.SharedManager.dict_SkillSetting.TryGetValue(skillId, out skill)) return null;
            JSONNode copy = JSON.Parse(skill.ToString());
            copy["lv"].AsInt = level;
            return copy;
        }

        /// <summary>Reads the fragments left after a recycle ("star_soul").</summary>
        public void UpdateSoulAfterRecycle(SimpleJSON.JSONNode node)
        {
            if (node["star_soul"] != null) starSoul = node["star_soul"].AsInt;
        }
    
}
}
