using System.Collections.Generic;
using SimpleJSON;

/// <summary>The player's event-shop data: the event points held, by point id ({"event_points":{"ID":N}}).</summary>
public class UserEventShopData
{
	public Dictionary<string, int> eventPoints = new Dictionary<string, int>();

	public UserEventShopData()
	{
	}

	public UserEventShopData(JSONNode node)
	{
		if (node == null || node["event_points"] == null) return;
		foreach (KeyValuePair<string, JSONNode> p in node["event_points"].JSONDict)
			eventPoints[p.Key] = p.Value.AsInt;
	}
}
