using System;
using SimpleJSON;

/// <summary>
/// Where the player stands in an online-time event: the steps claimed, the seconds online counted
/// toward the next one, and the server time that count was taken at.
/// </summary>
public class OnlineEventStatus
{
	public string eventId;
	public int completedStep;
	public long onlineSeconds;
	public DateTime serverTime;

	public OnlineEventStatus(string eventId) : this(eventId, 0)
	{
	}

	/// <summary>Just after a claim: step steps done, nothing counted yet, from now.</summary>
	public OnlineEventStatus(string eventId, int step)
	{
		this.eventId = eventId;
		completedStep = step;
		onlineSeconds = 0;
		serverTime = GameTime.ServerTime;
	}

	/// <summary>The server's status {"event_id","completed_step","online_seconds"}, counted at the time it came.</summary>
	public OnlineEventStatus(JSONNode node)
	{
		eventId = node["event_id"].Value;
		completedStep = node["completed_step"].AsInt;
		onlineSeconds = node["online_seconds"].AsLong;
		serverTime = GameTime.ServerTime;
	}
}
