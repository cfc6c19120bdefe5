using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet
{
    /// <summary>
    /// A kind of pet (or god) as the lists show it: its id, name, rarity, elements and clans, the
    /// fragments (star soul) the player holds of it and its battle power. An owned pet is a
    /// PetSerializedData_v2 (a kind with its own star, level and quality), an owned god a
    /// GodSerializedData; SerialPetData / SerialGodData give the owned one (null when none).
    /// </summary>
    public class CharacterBaseInfo_v2
    {
        /// <summary>One element of the kind (a BlockType colour id).</summary>
        public class Property
        {
            public int ID;
            public Property(int id) { ID = id; }
        }

        public string pet_id = string.Empty;
        public string Name = string.Empty;
        public Rarity rarity = Rarity.N;
        /// <summary>The star a summoned pet starts at (1 to 3 pick the rarity banner).</summary>
        public int defaultStar = 1;
        public CollectType collectType = CollectType.Summon;
        public List<Property> PropertyList = new List<Property>();
        public List<PetClan> ClanList = new List<PetClan>();
        /// <summary>True for an enemy's pet or god (not one the player owns).</summary>
        public bool is_enemy;
        /// <summary>Fragments held of this kind.</summary>
        public int starSoul;
        public DateTime create_time = DateTime.MinValue;
        public DateTime last_update_time = DateTime.MinValue;
        protected int abilityValue = -1;

        PetSerializedData_v2 serialPet;
        GodSerializedData serialGod;

        public CharacterBaseInfo_v2() { }

        public CharacterBaseInfo_v2(JSONNode node)
        {
            setupData(node);
        }

        public virtual PetSerializedData_v2 SerialPetData
        {
            get { return serialPet; }
            set { serialPet = value; }
        }

        public virtual GodSerializedData SerialGodData
        {
            get { return serialGod; }
            set { serialGod = value; }
        }

        /// <summary>The battle power the lists sort by: the server's "ability", else what the kind's stats add up to.</summary>
        public virtual int ability
        {
            get { return abilityValue >= 0 ? abilityValue : 0; }
        }

        /// <summary>Reads the kind's fields the node has (pet_id, name, rarity, default_star,
        /// collect_type, property, clans, star_soul, ability, create_time, update_time); others keep their value.</summary>
        public virtual void setupData(JSONNode node)
        {
            if (node == null) return;
            if (node["pet_id"] != null) pet_id = node["pet_id"].Value;
            if (node["name"] != null) Name = node["name"].Value;
            if (node["rarity"] != null) rarity = (Rarity)node["rarity"].AsInt;
            if (node["default_star"] != null) defaultStar = node["default_star"].AsInt;
            if (node["collect_type"] != null) collectType = (CollectType)node["collect_type"].AsInt;
            if (node["property"] != null)
            {
                PropertyList.Clear();
                PropertyList.Add(new Property(node["property"].AsInt));
            }
            if (node["clans"] != null)
            {
                ClanList.Clear();
                foreach (JSONNode c in node["clans"].AsArray) ClanList.Add(PetClan.Get(c.AsInt));
            }
            if (node["star_soul"] != null) starSoul = node["star_soul"].AsInt;
            if (node["is_enemy"] != null) is_enemy = node["is_enemy"].AsBool;
            if (node["ability"] != null) abilityValue = node["ability"].AsInt;
            if (node["create_time"] != null) create_time = FromUnix(node["create_time"].AsLong);
            if (node["update_time"] != null) last_update_time = FromUnix(node["update_time"].AsLong);
            setupOwned(node);
        }

        /// <summary>What an owned pet or god reads besides the kind's fields.</summary>
        protected virtual void setupOwned(JSONNode node) { }

        static DateTime FromUnix(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }
    }
}
