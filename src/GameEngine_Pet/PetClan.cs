namespace GameEngine_Pet
{
    /// <summary>A pet's clan. The clans the server lists are kept in ServerSetingDefaultValue.PetClanMapping.</summary>
    public partial class PetClan
    {
        public int ID;
        public string Name = string.Empty;

        public PetClan() { }

        public PetClan(int id, string name = "")
        {
            ID = id;
            Name = name;
        }

        /// <summary>The listed clan of this id, or a clan of just that id.</summary>
        public static PetClan Get(int id)
        {
            PetClan clan;
            if (ServerSetingDefaultValue.PetClanMapping != null && ServerSetingDefaultValue.PetClanMapping.TryGetValue(id, out clan))
                return clan;
            return new PetClan(id);
        }

        /// <summary>The clan's shown name (its Name, else the localized "clan_" + ID).</summary>
        public string Clan { get { return string.IsNullOrEmpty(Name) ? Localization.Get("clan_" + ID) : Name; } }
    
}
}
