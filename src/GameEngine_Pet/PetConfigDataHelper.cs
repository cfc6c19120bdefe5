namespace GameEngine_Pet
{
    /// <summary>Looks up a pet kind's setting by pet id.</summary>
    public static class PetConfigDataHelper
    {
        /// <summary>The kind of that pet id (a kind of just that id when it is not listed).</summary>
        public static CharacterConfigData toPetConfig(string petId)
        {
            CharacterBaseInfo_v2 kind;
            if (petId != null && ServerSettingManager.SharedManager.dict_AllPetBaseInfo.TryGetValue(petId, out kind))
                return new CharacterConfigData { pet_id = kind.pet_id, Name = kind.Name, rarity = kind.rarity };
            return new CharacterConfigData { pet_id = petId ?? string.Empty, Name = petId ?? string.Empty };
        }
    }
}
