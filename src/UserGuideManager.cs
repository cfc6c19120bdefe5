/// <summary>
/// The opening tutorial's progress: how many of its story battles the player has finished. It is
/// kept in the user data file (ConfigKey.kTutorialStoryStage), which the battle's end writes.
/// </summary>
public class UserGuideManager
{
	static UserGuideManager current;

	public static UserGuideManager CurrentGuideManager
	{
		get
		{
			if (current == null) current = new UserGuideManager();
			return current;
		}
	}

	int? finished;

	/// <summary>The finished story battles (0 to 3), read from the user data the first time.</summary>
	public int FinishedBattleCount
	{
		get
		{
			if (finished == null)
			{
				int n;
				finished = int.TryParse(Config.CurrentUserData[ConfigKey.kTutorialStoryStage].Value, out n) ? n : 0;
			}
			return finished.Value;
		}
		set { finished = value; }
	}

	/// <summary>Forgets what was read (a new login reads the user data again).</summary>
	public static void Clear()
	{
		current = null;
	}
}
