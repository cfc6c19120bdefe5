using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The wheel events (from the welfare settings) and the player's wheel-shop purchases: wheel id,
/// then shop setting id, to the times bought.
/// </summary>
public class WheelEventManager
{
	static WheelEventManager _instance;

	public static WheelEventManager Instance
	{
		get
		{
			if (_instance == null) _instance = new WheelEventManager();
			return _instance;
		}
	}

	public List<WheelEventSetting> events = new List<WheelEventSetting>();
	public Dictionary<string, Dictionary<string, int>> UserPurchaseRecord = new Dictionary<string, Dictionary<string, int>>();

	/// <summary>The event running now (server time), else a blank one.</summary>
	public WheelEventSetting GetCurrentEvent()
	{
		return events.FirstOrDefault(e => e.timeSlot != null && e.timeSlot.inTime(0, false)) ?? new WheelEventSetting();
	}

	/// <summary>Makes sure the wheel has a record, and sets the count of a setting when one is named.</summary>
	public void UpdatePurchaseRecord(string wheelId, string settingId, int count)
	{
		if (!UserPurchaseRecord.ContainsKey(wheelId)) UserPurchaseRecord[wheelId] = new Dictionary<string, int>();
		if (!string.IsNullOrEmpty(settingId)) UserPurchaseRecord[wheelId][settingId] = count;
	}
}
