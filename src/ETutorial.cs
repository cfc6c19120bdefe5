/// <summary>
/// The battle ids of the tutorial's story and stage battles (the ids of the battle settings). The three story
/// battles are the prologue map's first three points (ChapterMap_UserGuide: 990 to 993, the last one ending in
/// the register scene).
/// </summary>
public static class ETutorial
{
	public const string TUTORIAL_BEGINNING_STORY_1 = "990";
	public const string TUTORIAL_BEGINNING_STORY_2 = "991";
	public const string TUTORIAL_BEGINNING_STORY_3 = "992";
	public const string TUTORIAL_MAP_1_POINT_1_STAGE_1_ID = "14";
	public const string TUTORIAL_MAP_1_POINT_2_STAGE_1_ID = "1005";
	public const string TUTORIAL_MAP_1_POINT_2_STAGE_2_ID = "1006";
	public const string TUTORIAL_MAP_1_POINT_3_STAGE_1_ID = "1007";
	public const string TUTORIAL_MAP_1_POINT_3_STAGE_2_ID = "1008";
	public const string TUTORIAL_MAP_1_POINT_4_STAGE_1_ID = "1009";
	public const string TUTORIAL_MAP_1_POINT_5_BATTLE_1_ID = "1010";
	public const string TUTORIAL_MAP_1_POINT_5_BATTLE_2_ID = "1011";
	public const string TUTORIAL_MAP_1_POINT_6_BATTLE_1_ID = "1012";
	public const string TUTORIAL_MAP_1_POINT_10_BATTLE_1_ID = "1016";
	public const string TUTORIAL_MAP_1_POINT_10_BATTLE_2_ID = "1017";
	public const string TUTORIAL_MAP_2_POINT_3_BATTLE_2_ID = "2006";
	public const string TUTORIAL_CLOCK_TOWER_ID = "5001";
}
