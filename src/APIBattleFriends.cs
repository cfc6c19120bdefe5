using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The players the server offers as battle friends (their leader pet helps in a stage battle):
/// RequestList asks the server for them and keeps the answer.
/// </summary>
public class APIBattleFriends
{
	static APIBattleFriends share;
	public static APIBattleFriends Share
	{
		get
		{
			if (share == null) share = new APIBattleFriends();
			return share;
		}
	}

	/// <summary>The friends of the last answer.</summary>
	public List<TeamateData> Friends = new List<TeamateData>();

	/// <summary>Set once an answer came.</summary>
	public bool Loaded;

	public void RequestList()
	{
		APIRequest.APICall(APIPath.GetBattleFriends, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), delegate(JSONNode json) {
			Friends.Clear();
			if (json["friend_list"] != null)
			{
				foreach (JSONNode node in json["friend_list"].AsArray)
					Friends.Add(new TeamateData(node));
			}
			Loaded = true;
		}, null, 10f, false, false, false, null);
	}
}
