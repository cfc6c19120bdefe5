using System.Collections.Generic;

/// <summary>Tables built from the server's settings; a language change empties them to read them again.</summary>
public static partial class ServerSetingDefaultValue
{
    public static Dictionary<int, GameEngine_Pet.PetClan> PetClanMapping = new Dictionary<int, GameEngine_Pet.PetClan>();

	/// <summary>Pet quality steps by id, with the items the next step costs.</summary>
	public static Dictionary<int, PetQualityData> PetQualityDataMapping = new Dictionary<int, PetQualityData>();
	/// <summary>What each quality step costs besides items: [0] the coins.</summary>
	public static Dictionary<int, int[]> QualityRequirement = new Dictionary<int, int[]>();
}
