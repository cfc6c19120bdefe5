namespace GameEngine_Pet
{
    /// <summary>A pet's clan (the battle fills it in); the login only empties the table of them.</summary>
    public class PetClan
    {
    }
}
