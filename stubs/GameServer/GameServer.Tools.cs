// Stands in for the game's server: the paths that the API load test (Bob_ServerTestWork) calls beyond the login's:
// the development server's test of the game's init ("system/bobbob"), and the guild, mail and top-up-event
// loads, which answer the signed user's section of that path as the login's loads do.
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	[Api("guild/detail"), Api("mail/new"), Api("setting/topup_event")]
	JToken ToolSection(Request req)
	{
		return Section(req);
	}

	/// <summary>The test of the init: the profile of the user of user_id (leading zeros allowed), no token asked.</summary>
	[Api("system/bobbob")]
	JToken InitGameTest(Request req)
	{
		long id;
		long.TryParse(req.Need("user_id"), out id);
		JObject user = (JObject)Users.FirstOrDefault(u => (long)u["user_id"] == id);
		if (user == null) throw new ApiError(UserNotFound, "No such user");
		return new JObject
		{
			["user"] = new JObject { ["display_name"] = user["display_name"], ["level"] = user["level"] },
		};
	}
}
