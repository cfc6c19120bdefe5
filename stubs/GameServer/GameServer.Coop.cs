// Stands in for the game's server: the co-op lobby and the socket registration. On the socket (see GameServer.Chat.cs):
// "register" names the user of a connection; "get_rooms" answers the open co-op rooms; "enter_room" creates a room
// from a battle or enters one (with its password); "leave_room" leaves it; "room_ready" marks a member ready with its
// team; the owner's "coop_start" starts the room's battle for its members, and "coop_move" hands a move of the battle
// to every member (the sender too, so that each copy plays the moves in one order). The members of a room get
// "room_update" whenever it changes. Rooms live in the state ("coop_rooms"), started battles in "coop_runs" (by
// their battle_coop_id) until each member has posted its end ("coop/battle_end"). The API also answers the co-op
// battles open now ("coop/battle_list").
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
				["rewards"] = new JObject { ["coin"] = new JObject { ["asset_type"] = 0, ["asset_id"] = "coin", ["value"] = 100 } },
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
		return new JObject { ["rooms"] = new JArray(CoopRooms.Where(r => r["started"] == null).Select(RoomForList)) };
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
			if (room == null || room["started"] != null || ((JArray)room["members"]).Count >= CoopRoomSize) return fail;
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

	/// <summary>The room the connection sits in (null when none).</summary>
	JObject RoomOf(SocketClient client)
	{
		return (JObject)CoopRooms.FirstOrDefault(r => client.Room != null && ((int)r["lobby_id"]).ToString() == client.Room);
	}

	static JObject MemberOf(JObject room, string userId)
	{
		return (JObject)room["members"].FirstOrDefault(m => (string)m["user_id"] == userId);
	}

	/// <summary>{ready, team: [serial...]}: the member is ready (or no longer) with the pets of its team.</summary>
	[SocketEvent("room_ready")]
	JToken RoomReady(SocketClient client, JToken data)
	{
		JObject room = RoomOf(client);
		if (room == null || data == null || data.Type != JTokenType.Object) return new JObject { ["ok"] = false };
		JObject member = MemberOf(room, client.UserId);
		member["ready"] = (bool?)data["ready"] ?? false;
		if (data["team"] is JArray team) member["team"] = team.DeepClone();
		EmitRoomUpdate(room);
		return new JObject { ["ok"] = true };
	}

	/// <summary>
	/// The owner starts the room's battle ({team}: its pets), once every other member is ready. The members get
	/// "coop_start" {lobby_id, host, seed, battle, seats}: the battle with its waves and its battle_coop_id, the seed of
	/// its random table, and each seat {seat, user_id, name, bot, pets} (two pets of the member's team; a seat without
	/// a player is a bot, "BOT" and its seat, with the owner's pets). The room leaves the list.
	/// </summary>
	[SocketEvent("coop_start")]
	JToken CoopStart(SocketClient client, JToken data)
	{
		JObject fail = new JObject { ["ok"] = false };
		JObject room = RoomOf(client);
		if (room == null || (string)room["owner_id"] != client.UserId || room["started"] != null) return fail;
		JArray members = (JArray)room["members"];
		if (members.Any(m => (string)m["user_id"] != client.UserId && (bool?)m["ready"] != true)) return fail;
		if (data != null && data["team"] is JArray team) MemberOf(room, client.UserId)["team"] = team.DeepClone();
		room["started"] = true;

		string coopId = "C" + room["lobby_id"];
		JObject battle = (JObject)room.DeepClone();
		foreach (string roomKey in new[] { "members", "started", "lobby_id", "owner", "owner_id", "message", "lv", "room_id", "version_number" })
			battle.Remove(roomKey);
		BattleSetup(battle, (string)battle["battle_id"]);
		battle["meta"]["battle_coop_id"] = coopId;
		JArray seats = new JArray();
		JArray ownerPets = SeatPets(client.UserId, MemberOf(room, client.UserId)["team"]);
		for (int seat = 0; seat < CoopRoomSize; seat++)
		{
			JToken m = members.FirstOrDefault(x => (int)x["seat"] == seat);
			if (m != null)
			{
				seats.Add(new JObject { ["seat"] = seat, ["user_id"] = m["user_id"], ["name"] = m["name"], ["bot"] = false, ["pets"] = SeatPets((string)m["user_id"], m["team"]) });
				continue;
			}
			string bot = "BOT" + seat;
			JArray pets = (JArray)ownerPets.DeepClone();
			foreach (JToken pet in pets)
			{
				pet["serial"] = bot + "_" + pet["serial"];
				pet["user_id"] = bot;
			}
			seats.Add(new JObject { ["seat"] = seat, ["user_id"] = bot, ["name"] = bot, ["bot"] = true, ["pets"] = pets });
		}
		if (State["coop_runs"] == null) State["coop_runs"] = new JObject();
		State["coop_runs"][coopId] = new JObject
		{
			["battle_id"] = battle["battle_id"], ["meta"] = battle["meta"].DeepClone(), ["posted"] = new JArray(),
			["members"] = new JArray(members.Select(m => m["user_id"])),
		};
		JObject start = new JObject { ["lobby_id"] = room["lobby_id"], ["host"] = client.UserId, ["seed"] = Guid.NewGuid().ToString("N"), ["battle"] = battle, ["seats"] = seats };
		Emit(socketClients.Where(c => c.Room == client.Room), "coop_start", start);
		return new JObject { ["ok"] = true };
	}

	/// <summary>Two pets of the user's team (the serials given, else its leader) as pet/user answers them, each with its user_id.</summary>
	JArray SeatPets(string userId, JToken team)
	{
		JObject user = (JObject)Users.FirstOrDefault(u => (string)u["user_id"] == userId);
		if (user == null) return new JArray();
		EnsurePetState(user);
		List<string> serials = team is JArray t && t.Count > 0 ? t.Select(x => (string)x).ToList() : new List<string> { (string)user["leader_pet"] };
		JArray rows = PetRows(user, null);
		JArray pets = new JArray(serials.Select(sr => rows.FirstOrDefault(r => (string)r["serial"] == sr)).Where(r => r != null).Take(2));
		foreach (JToken pet in pets) pet["user_id"] = userId;
		return pets;
	}

	/// <summary>A move of the room's battle ({seat, blocks: [[x, y]...]} or {seat, skill: serial}), handed to every member.</summary>
	[SocketEvent("coop_move")]
	JToken CoopMove(SocketClient client, JToken data)
	{
		if (client.Room != null && data != null) Emit(socketClients.Where(c => c.Room == client.Room), "coop_move", data);
		return null;
	}

	/// <summary>
	/// A member's end of a started co-op battle (posted as "e", with battle_coop_id and win): its AP is spent; a win
	/// clears the battle and grants its rewards. Each member posts once.
	/// </summary>
	[Api("coop/battle_end")]
	JToken CoopBattleEnd(Request req)
	{
		JObject user = SignedUser(req);
		JObject body = BattleEndBody(req);
		string userId = (string)user["user_id"];
		JObject run = State["coop_runs"]?[(string)body["battle_coop_id"] ?? ""] as JObject;
		if (run == null || !run["members"].Any(m => (string)m == userId) || run["posted"].Any(m => (string)m == userId))
			throw new ApiError(BattleLogUnknown, "No such co-op battle");
		((JArray)run["posted"]).Add(userId);
		bool win = BattleWin(body);
		user["ap"] = Math.Max(0, MapAP(user) - ((int?)run["meta"]["ap_cost"] ?? 0));
		JArray rewards = new JArray();
		if (win)
		{
			JObject completed = (JObject)(user["meta"]["completed_battle_id"] ?? (user["meta"]["completed_battle_id"] = new JObject()));
			completed[(string)run["battle_id"]] = new JObject { ["completed"] = "True" };
			foreach (JProperty r in ((JObject)run["meta"]["rewards"] ?? new JObject()).Properties())
			{
				AddAsset(user, r.Value);
				rewards.Add(r.Value.DeepClone());
			}
		}
		BattleRecord(user, req.Path, body, win);
		return new JObject { ["win"] = win, ["ap"] = user["ap"], ["rewards"] = rewards, ["coins"] = (int?)user["coin"] ?? 0, ["gems"] = (int?)user["gems"] ?? 0 };
	}

	void EmitRoomUpdate(JObject room)
	{
		string lobby = ((int)room["lobby_id"]).ToString();
		JObject update = new JObject { ["lobby_id"] = room["lobby_id"], ["members"] = room["members"].DeepClone() };
		Emit(socketClients.Where(c => c.Room == lobby), "room_update", update);
	}
}
