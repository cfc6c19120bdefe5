namespace GameEngine_Pet
{
    /// <summary>A pet kind's setting as PetConfigDataHelper answers it.</summary>
    public class CharacterConfigData
    {
        public string pet_id = string.Empty;
        public string Name = string.Empty;
        public Rarity rarity = Rarity.N;
    }
}
