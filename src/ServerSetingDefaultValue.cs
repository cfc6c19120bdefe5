using System.Collections.Generic;

/// <summary>Tables built from the server's settings; a language change empties them to read them again.</summary>
public static partial class ServerSetingDefaultValue
{
    public static Dictionary<int, GameEngine_Pet.PetClan> PetClanMapping = new Dictionary<int, GameEngine_Pet.PetClan>();
}
