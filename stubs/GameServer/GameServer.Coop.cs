// Stands in for the game's server: the co-op lobby and the socket registration. On the socket (see GameServer.Chat.cs):
// "register" names the user of a connection; "get_rooms" answers the open co-op rooms; "enter_room" creates a room
// from a battle or enters one (with its password); "leave_room" leaves it. The members of a room get "room_update"
// whenever it changes. Rooms live in the state ("coop_rooms"). The API answers the co-op battles open now
// ("coop/battle_list") and the guild chat log ("guild/chat/list").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	/// <summary>The most players a co-op room holds.</summary>
	public const int CoopRoomSize = 4;

	readonly Dictionary<string, JObject> socketUsers = new Dictionary<string, JObject>();

	JArray CoopRooms
	{
		get
		{
			JArray rooms = State["coop_rooms"] as JArray;
			if (rooms == null) State["coop_rooms"] = rooms = new JArray();
			return rooms;
		}
	}

	/// <summary>The co-op battles: the state's "coop_battles" or, by default, one story and one event battle open a week.</summary>
	JArray CoopBattles()
	{
		JArray battles = State["coop_battles"] as JArray;
		if (battles != null) return battles;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		return new JArray(
			CoopBattle("10103", "1", "3", "Forest Gate", 2, now),
			CoopBattle("90101", "901", "1", "Festival Boss", 3, now));
	}

	static JObject CoopBattle(string id, string chapter, string number, string name, int difficulty, long now)
	{
		return new JObject
		{
			["battle_id"] = id, ["chapter_id"] = chapter, ["number"] = number, ["name"] = name, ["type"] = 3,
			["start_time"] = now - 3600, ["end_time"] = now + 7 * 86400,
			["meta"] = new JObject
			{
				["ap_require"] = 8, ["ap_cost"] = 8, ["difficulty"] = difficulty,
				["rewards"] = new JObject { ["coin"] = new JObject { ["asset_type"] = 2, ["asset_id"] = "coin", ["value"] = 100 } },
			},
		};
	}

	/// <summary>{"stage_detail":[{"chapter_id","battles":[...]}]}: the co-op battles by chapter.</summary>
	[Api("coop/battle_list")]
	JToken CoopBattleList(Request req)
	{
		SignedUser(req);
		JArray chapters = new JArray();
		foreach (var g in CoopBattles().GroupBy(b => (string)b["chapter_id"]))
			chapters.Add(new JObject { ["chapter_id"] = g.Key, ["battles"] = new JArray(g) });
		return new JObject { ["stage_detail"] = chapters };
	}

	/// <summary>{"message":[...]}: the guild chat log after log_id.</summary>
	[Api("guild/chat/list")]
	JToken GuildChatList(Request req)
	{
		SignedUser(req);
		int after;
		if (!int.TryParse(req["log_id"], out after)) after = -1;
		JArray log = State["guild_chat"] as JArray ?? new JArray();
		return new JObject { ["message"] = new JArray(log.Where(m => (int)m["log_id"] > after)) };
	}

	/// <summary>{user_id, name, level}: who talks on this connection. Answers {"ok":true,"sid"}.</summary>
	[SocketEvent("register")]
	JToken Register(SocketClient client, JToken data)
	{
		if (data == null || data.Type != JTokenType.Object || string.IsNullOrEmpty((string)data["user_id"]))
			return new JObject { ["ok"] = false };
		client.UserId = (string)data["user_id"];
		socketUsers[client.Sid] = (JObject)data.DeepClone();
		return new JObject { ["ok"] = true, ["sid"] = client.Sid };
	}

	/// <summary>The open rooms (without their members' connections): {"rooms":[...]}.</summary>
	[SocketEvent("get_rooms")]
	JToken GetRooms(SocketClient client, JToken data)
	{
		return new JObject { ["rooms"] = new JArray(CoopRooms.Select(RoomForList)) };
	}

	static JObject RoomForList(JToken room)
	{
		JObject copy = (JObject)room.DeepClone();
		copy.Remove("members");
		copy["amount"] = ((JArray)room["members"]).Count;
		return copy;
	}

	/// <summary>
	/// Creates a room (owner true: from the battle in "room", with "pass" as its password or, when "near", for the
	/// owner's rank) or enters the room "room"."lobby_id" (its password must be "pass"; it must not be full).
	/// Answers {"ok", "lobby_id", "room", "message"}; the room's members get "room_update".
	/// </summary>
	[SocketEvent("enter_room")]
	JToken EnterRoom(SocketClient client, JToken data)
	{
		JObject fail = new JObject { ["ok"] = false };
		if (data == null || data.Type != JTokenType.Object || client.UserId == null) return fail;
		LeaveRoom(client, null);
		JObject user;
		socketUsers.TryGetValue(client.Sid, out user);
		string name = user == null ? "" : (string)user["name"];
		JObject given = data["room"] as JObject ?? new JObject();
		string pass = (string)data["pass"] ?? "";
		JObject room;
		if ((bool?)data["owner"] == true)
		{
			int next = (int?)State["coop_next_lobby"] ?? 1;
			State["coop_next_lobby"] = next + 1;
			room = (JObject)given.DeepClone();
			room.Remove("amount");
			room["lobby_id"] = next;
			room["owner"] = name;
			room["owner_id"] = client.UserId;
			room["message"] = (string)data["message"] ?? "";
			room["lv"] = (bool?)data["near"] == true && user != null ? (int)user["level"] : -1;
			if (!string.IsNullOrEmpty(pass)) room["room_id"] = pass;
			if (data["version_number"] != null) room["version_number"] = data["version_number"];
			room["members"] = new JArray();
			CoopRooms.Add(room);
		}
		else
		{
			room = (JObject)CoopRooms.FirstOrDefault(r => (int)r["lobby_id"] == ((int?)given["lobby_id"] ?? -1));
			if (room == null || ((JArray)room["members"]).Count >= CoopRoomSize) return fail;
			if (room["room_id"] != null && (string)room["room_id"] != pass) return fail;
		}
		JArray members = (JArray)room["members"];
		int seat = Enumerable.Range(0, CoopRoomSize).First(s => !members.Any(m => (int)m["seat"] == s));
		members.Add(new JObject { ["user_id"] = client.UserId, ["name"] = name, ["seat"] = seat });
		string lobby = ((int)room["lobby_id"]).ToString();
		foreach (SocketClient c in socketClients.Where(c => c.UserId == client.UserId))
		{
			c.Room = lobby;
			c.Seat = seat;
		}
		EmitRoomUpdate(room);
		return new JObject { ["ok"] = true, ["lobby_id"] = room["lobby_id"], ["room"] = RoomForList(room), ["message"] = room["message"] };
	}

	/// <summary>Leaves the co-op room the connection's user sits in; an empty room closes.</summary>
	[SocketEvent("leave_room")]
	JToken LeaveRoom(SocketClient client, JToken data)
	{
		if (client.Room == null) return new JObject { ["ok"] = true };
		string lobby = client.Room;
		foreach (SocketClient c in socketClients.Where(c => c.UserId == client.UserId)) c.Room = null;
		client.Room = null;
		JObject room = (JObject)CoopRooms.FirstOrDefault(r => ((int)r["lobby_id"]).ToString() == lobby);
		if (room != null)
		{
			JArray members = (JArray)room["members"];
			foreach (JToken m in members.Where(m => (string)m["user_id"] == client.UserId).ToList()) m.Remove();
			if (members.Count == 0) room.Remove();
			else EmitRoomUpdate(room);
		}
		return new JObject { ["ok"] = true };
	}

	void EmitRoomUpdate(JObject room)
	{
		string lobby = ((int)room["lobby_id"]).ToString();
		JObject update = new JObject { ["lobby_id"] = room["lobby_id"], ["members"] = room["members"].DeepClone() };
		Emit(socketClients.Where(c => c.Room == lobby), "room_update", update);
	}
}
