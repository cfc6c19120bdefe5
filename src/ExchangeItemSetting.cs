/*
 * Parses an exchange event's JSON into its settings, its item list and the player's owned counts.
 * The constructor builds the items before applying the player's records, because SetRecord only
 * updates items already in the list. SetOwned and SetRecord are public and update the same object
 * in place.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// An item exchange event: {"id","event_id","banner_url","timeslot_detail":[...],"items":[...],
/// "owned":{ITEM_ID:COUNT}} with the player's records ("user_record":[{"setting_id","count",
/// "status"}]). OwnedItems holds how many of each cost item the player has.
/// </summary>
public class ExchangeItemSetting
{
	public class Settings
	{
		public int Id;
		public string EventId;
		public string GetBannerUrl;
		public PlayerData.Timeslot ExchangeSettingTimeSlot;
	}

	public Settings ExchangeSettings = new Settings();
	public List<ExchangeItemData> ExchangeItemDataList = new List<ExchangeItemData>();
	public Dictionary<string, int> OwnedItems = new Dictionary<string, int>();

	public ExchangeItemSetting(JSONNode node)
	{
		ExchangeSettings.Id = node["id"].AsInt;
		ExchangeSettings.EventId = node["event_id"].Value;
		ExchangeSettings.GetBannerUrl = node["banner_url"].Value;
		ExchangeSettings.ExchangeSettingTimeSlot = new PlayerData.Timeslot(ExchangeSettings.EventId, node["timeslot_detail"]);
		foreach (JSONNode item in node["items"].AsArray) ExchangeItemDataList.Add(new ExchangeItemData(this, item));
		SetOwned(node["owned"]);
		foreach (JSONNode record in node["user_record"].AsArray) SetRecord(record);
	}

	public void SetOwned(JSONNode owned)
	{
		// A null node leaves OwnedItems unchanged; for keys present the count is overwritten, and
		// other keys are kept.
		if (owned == null) return;
		foreach (KeyValuePair<string, JSONNode> pair in owned.JSONDict) OwnedItems[pair.Key] = pair.Value.AsInt;
	}

	public void SetRecord(JSONNode record)
	{
		foreach (ExchangeItemData item in ExchangeItemDataList)
		{
			// Every item whose SettingId matches gets the record's count and status; a record that
			// matches no item is ignored.
			if (item.SettingId == record["setting_id"].AsInt)
			{
				item.BoughtCount = record["count"].AsInt;
				item.Status = (ExchangeItemElement.StatusType)record["status"].AsInt;
			}
		}
	}
}
