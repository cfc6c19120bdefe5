using SimpleJSON;

/// <summary>
/// A level of the growing pack ("package_growth_setting": {"id","level"}): the level it asks for
/// (TotalCount) and where the player stands, in the order the page sorts by: Active, Completed,
/// Collected (claimed). The page gives Active and Completed to reached and unreached levels by turns
/// (see Welfare_GrowingPack.ApiRecord and ApiSetting).
/// </summary>
public class LevelMissionData
{
	public enum MissionStatus
	{
		Active = 0,
		Completed = 1,
		Collected = 2
	}

	public int ID;
	public int TotalCount;
	public MissionStatus Status = MissionStatus.Active;
	public LevelRewardSetting SettingData;

	public LevelMissionData(JSONNode node)
	{
		ID = node["id"].AsInt;
		TotalCount = node["level"].AsInt;
	}
}
