/// <summary>
/// How a timeslot entry opens (its "type"): every day between its hours, on one weekday, or over its
/// whole date range (special, or triggered by the player's own record).
/// </summary>
public enum PeriodType
{
	NONE = 0,
	EVERYDAY = 1,
	WEEKLY = 2,
	SPECIAL = 3,
	TRIGGERED = 4,
}
