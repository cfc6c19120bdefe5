/*
 * Parses one quest event from its JSON node; the time slot is built from timeslot_detail together
 * with the event's id.
 */
using SimpleJSON;

/// <summary>A quest event (the seven-day mission): {"id","type","banner_url","timeslot_detail":[...]}.</summary>
public class QuestEventSetting
{
	public string id;
	public QuestEventType type;
	public string bannerUrl;
	public PlayerData.Timeslot timeSlot;

	public QuestEventSetting(JSONNode node)
	{
		id = node["id"].Value;
		type = (QuestEventType)node["type"].AsInt;
		bannerUrl = node["banner_url"].Value;
		timeSlot = new PlayerData.Timeslot(id, node["timeslot_detail"]);
	}
}
