namespace UTNotifications
{
	/// <summary>
	/// The first id of each kind of local reminder the game schedules (NM); a kind with several
	/// reminders takes the ids after its first (the daily login and guild boss ones seven, the free
	/// draw three).
	/// </summary>
	public enum NotificationId
	{
		AP_FULL = 1,
		FreeGachaReminder = 5,
		DailyLogginBangDream = 11,
		GuildBossBangDream = 21,
		ExpeditionEnd = 28,
		/// <summary>The guild boss reset reminders (never scheduled; cancelled with the others).</summary>
		GuildBossBangDreamResetde = 40,
	}
}
