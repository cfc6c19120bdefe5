using SimpleJSON;
using GameEngine_Pet.Skill;

namespace GameEngine_Pet
{
    /// <summary>A god (the team's guardian) as the server sends it: id, element, abilities and skill.</summary>
    public partial class GodSerializedData : GodBaseInfo
    {
        public string SerialId = string.Empty;
        public BlockType Property = BlockType.COLOR_RED;
        public SecretInt Attack;
        public SecretInt CurrentHP;
        public SecretInt RecoveryHP;
        public SkillInfo_v2 Skill;

        public GodSerializedData() { }

        public GodSerializedData(JSONNode node) : base(node)
        {
            if (node["serial"] != null) SerialId = node["serial"].Value;
            if (node["property"] != null) Property = (BlockType)node["property"].AsInt;
            if (node["attack"] != null) Attack = node["attack"].AsInt;
            if (node["hp"] != null) CurrentHP = node["hp"].AsInt;
            if (node["rhp"] != null) RecoveryHP = node["rhp"].AsInt;
            if (node["skill"] != null && node["skill"]["skill_id"] != null) Skill = new SkillInfo_v2(node["skill"]);
        }

        public GodStarData starData = new GodStarData();
        public int currentLv = 1;
        public int maxLv = 1;
        public SecretInt FullHP = 0;
        /// <summary>The god's full hit points (FullHP).</summary>
        public float max_hp { get { return FullHP.Value; } }

        /// <summary>An owned god is its own serial data.</summary>
        public override GodSerializedData SerialGodData
        {
            get { return this; }
            set { }
        }

        /// <summary>The server's "ability", else attack plus a fifth of the hp plus twice the recovery.</summary>
        public override int ability
        {
            get { return abilityValue >= 0 ? abilityValue : Attack.Value + FullHP.Value / 5 + RecoveryHP.Value * 2; }
        }

        /// <summary>Reads star_id, level, max_level and full_hp (the hp when absent).</summary>
        protected override void setupOwned(JSONNode node)
        {
            if (node["star_id"] != null) starData = new GodStarData(node["star_id"].AsInt);
            if (node["level"] != null) currentLv = node["level"].AsInt;
            if (node["max_level"] != null) maxLv = node["max_level"].AsInt;
            else if (maxLv < currentLv) maxLv = currentLv;
            if (node["full_hp"] != null) FullHP = node["full_hp"].AsInt;
            else if (node["hp"] != null) FullHP = node["hp"].AsInt;
        }

        /// <summary>Reads the fragments left after a recycle ("star_soul").</summary>
        public void UpdateSoulAfterRecycle(SimpleJSON.JSONNode node)
        {
            if (node["star_soul"] != null) starSoul = node["star_soul"].AsInt;
        }
    
}
}
