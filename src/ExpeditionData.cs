using SimpleJSON;

/// <summary>
/// An expedition as the server records it: the battle sent out, how many runs, when it started and
/// ends (Unix time) and its status ("processing", "complete" once its time is over, "finished" once
/// claimed).
/// </summary>
public class ExpeditionData : ExpeditionRecord
{
	public int amount;
	public long startTime;
	public ExpeditionStatus status = ExpeditionStatus.NONE;

	public ExpeditionData(JSONNode node) : base(node)
	{
		amount = node["amount"].AsInt;
		startTime = node["start_time"].AsLong;
		switch (node["status"].Value)
		{
			case "processing": status = ExpeditionStatus.PROCESSING; break;
			case "complete": status = ExpeditionStatus.COMPLETE; break;
			case "finished": status = ExpeditionStatus.FINISHED; break;
		}
	}

	/// <summary>Seconds left until the end on the server's clock (0 once over).</summary>
	public long SecondsLeft()
	{
		long left = endTime - GameTime.ServerUnixForCountDown;
		return left > 0 ? left : 0;
	}
}
