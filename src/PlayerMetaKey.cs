/// <summary>The keys of the user's meta data (PlayerData.MetaNode) that the server keeps.</summary>
public static class PlayerMetaKey
{
	/// <summary>The battles completed: {"BATTLE_ID": {"completed": "True", ...}}.</summary>
	public const string COMPLETED_BATTLE = "completed_battle_id";
	/// <summary>How many summons the player drew.</summary>
	public const string GACHA_DRAW_COUNT = "gacha_draw_count";
	/// <summary>The tutorial's record: a JSON text {"STEP_NAME": "True", ...}.</summary>
	public const string TUTORIAL_STEP_RECORD_KEY = "tutorial_step_record";
}
