using System.Collections.Generic;

/// <summary>The player's wheel record of each wheel type, kept as the server last answered it.</summary>
public static class WheelEventHelper
{
	static readonly Dictionary<WheelType, UserWheelData> records = new Dictionary<WheelType, UserWheelData>();

	public static UserWheelData GetUserRecord(WheelType type)
	{
		UserWheelData record;
		if (!records.TryGetValue(type, out record)) records[type] = record = new UserWheelData();
		return record;
	}
}
