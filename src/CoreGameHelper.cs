/// <summary>Small rules of the battle's frame.</summary>
public static class CoreGameHelper
{
    /// <summary>The battle updates in every state but its end.</summary>
    public static bool CanUpdate(GameState state)
    {
        return state != GameState.GAME_END;
    }

    /// <summary>True for the clock tower's chapters (its daily and its event stages).</summary>
    public static bool IsClockTowerChaper(string chapterId)
    {
        return chapterId == ClockTowerChapter.DailyChapter || chapterId == ClockTowerChapter.EventChapter;
    }
}
