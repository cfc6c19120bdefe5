// Stands in for the game's server: the check of a battle's round records. On the socket (see GameServer.Chat.cs),
// "verify" takes {"battle_id", "record"} (the round record: Base64 of its LZ4 MessagePack) and answers {"valid"}:
// valid when the record is Base64 of some bytes. The records checked are counted in the state ("verified_rounds").
using System;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	[SocketEvent("verify")]
	JToken VerifyRound(SocketClient client, JToken data)
	{
		string record = data != null && data.Type == JTokenType.Object ? (string)data["record"] : null;
		bool valid = false;
		if (!string.IsNullOrEmpty(record))
		{
			try { valid = Convert.FromBase64String(record).Length > 0; }
			catch (FormatException) { valid = false; }
		}
		if (valid) State["verified_rounds"] = ((int?)State["verified_rounds"] ?? 0) + 1;
		return new JObject { ["valid"] = valid };
	}
}
