// The co-op jobs through the host's main scene: the lobby (its lock, its password search, its list after leaving a
// room), the waiting room (its chat, ready, team and seats), the co-op battle started by the room's owner and played
// by both seats and the bots to its result, and a second copy of the game on the server already named.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class CoopJobTests : ChatTestBase
{
	public CoopJobTests(LoginHost host) : base(host) { }

	CoopLobbyNavPage OpenLobby()
	{
		EnterMain();
		Do("wait 5");   // the lobby asks for the rooms at most once in 5 s of play
		Tap("CoopButton");
		return Shows<CoopLobbyNavPage>();
	}

	static List<int> Listed(CoopLobbyNavPage page)
	{
		return page.GetComponent<UIScrollModule>().dataList.Select(o => ((JSONNode)o)["lobby_id"].AsInt).ToList();
	}

	// the player creates an open room from the first battle, and waits in it
	CoopRoomWaitingNavPage CreateRoom()
	{
		OpenLobby();
		Tap("Tab1");
		Wait(() => GameObject.Find("Cell0") != null);
		Tap("Cell0/btnJoin");
		Tap("confirmButton");
		return Shows<CoopRoomWaitingNavPage>();
	}

	static string[] Seats(CoopRoomWaitingNavPage room)
	{
		return Enumerable.Range(0, 4).Select(i => room.transform.Find("Seat_" + i).GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void Lobby_IsLockedForANewGuest()
	{
		GuestToQuickLogin();
		EnterGame();
		Shows<MainPageController>();
		Tap("CoopButton");
		Assert.True(Alerted("unlock_require_17"));
		Do("wait 1");
		Assert.NotNull(Top<MainPageController>());
	}

	[Fact]
	public void PasswordRoom_IsFoundAndJoinedWithItsPassword_AndNotWithAWrongOne()
	{
		using (OtherPlayer ally = new OtherPlayer(Server))
		{
			ally.Send("enter_room", new JObject { ["owner"] = true, ["room"] = CoopRoom(), ["pass"] = "4321" });
			CoopLobbyNavPage lobby = OpenLobby();
			Tap("searchBtn");
			Type("popPass/input", "9999");
			Tap("SearchButton");
			Wait(() => lobby.withPass && lobby.GetComponentsInChildren<UILabel>().Any(l => l.text == "no_room"));
			Tap("searchBtn");
			Tap("searchBtn");
			Type("popPass/input", "4321");
			Tap("SearchButton");
			Wait(() => Listed(lobby).SequenceEqual(new[] { 1 }));
			Tap("Cell0/btnJoin");
			CoopRoomWaitingNavPage room = Shows<CoopRoomWaitingNavPage>();
			Assert.Equal(new[] { "Ally", "Seeker", "", "" }, Seats(room));
		}
	}

	[Fact]
	public void Lobby_ListsTheRoomsAgain_AfterLeavingOne()
	{
		using (OtherPlayer ally = new OtherPlayer(Server))
		{
			ally.Send("enter_room", new JObject { ["owner"] = true, ["room"] = CoopRoom() });
			CoopLobbyNavPage lobby = OpenLobby();
			Wait(() => Listed(lobby).Count == 1);
			Tap("Cell0/btnJoin");
			Shows<CoopRoomWaitingNavPage>();
			Do("back");
			Wait(() => Top<CoopLobbyNavPage>() == lobby && Listed(lobby).Count == 1 && GameObject.Find("Cell0") != null);
			lock (Server.Lock) Assert.Single(Server.State["coop_rooms"][0]["members"]);
			// listed again in the same cell, the room's difficulty 2 still shows one star beside the cell's own
			Do("wait 0.1");
			Assert.Equal(1, GameObject.Find("Cell0").GetComponent<CoopBattleRoomCell>().DifficultGrid.transform.childCount);
		}
	}

	[Fact]
	public void WaitingRoom_ChatsAndGetsReady_KeepsTheRoomOverTheTeam_AndFreesTheSeatOfAPlayerGone()
	{
		CoopRoomWaitingNavPage room = CreateRoom();
		OtherPlayer ally = new OtherPlayer(Server);
		using (OtherPlayer stranger = new OtherPlayer(Server, "3003", "Stranger"))
		{
			ally.Send("enter_room", new JObject { ["room"] = new JObject { ["lobby_id"] = 1 } });
			Wait(() => Seats(room)[1] == "Ally");
			Type("inputField", "ready?");
			Assert.InRange(MessagerControllerPanel.coopTalkCoolDownCount - Utility.CurrentUnixTime(), 2, 3);
			Wait(() => Bubbles(room.chatRoom).Count == 1);
			ally.Talk("LobbyChat", "yes");
			Wait(() => Bubbles(room.chatRoom).SequenceEqual(new[] { "ready?", "yes" }));
			Assert.Contains(ally.Got("talk"), t => (string)t["message"] == "ready?");
			Assert.Empty(stranger.Got("talk"));

			Assert.False(room.startButton.isEnabled);
			ally.Send("room_ready", new JObject { ["ready"] = true });
			Wait(() => Seats(room)[1] == "Ally coop_ready");
			Assert.True(room.startButton.isEnabled, string.Join("|", Seats(room)));

			Tap("TeamButton");
			Shows<TeamArrangementPage>();
			Do("back");
			Assert.Same(room, Shows<CoopRoomWaitingNavPage>());
			lock (Server.Lock) Assert.Equal(2, Server.State["coop_rooms"][0]["members"].Count());

			ally.Dispose();
			Wait(() => Seats(room)[1] == "");
		}
	}

	[Fact]
	public void CoopBattle_IsStartedByTheOwner_AndPlayedByBothSeatsAndTheBots_ToItsResult()
	{
		// one open battle, whose enemy lasts some rounds
		lock (Server.Lock)
		{
			JObject battle = CoopRoom();
			battle["start_time"] = 0;
			battle["end_time"] = 4102444800;
			battle["waves"] = JArray.Parse("[{\"pets\":[{\"pet_id\":\"2001\",\"property\":1,\"attack\":5,\"hp\":6000,\"cd\":3}]}]");
			Server.State["coop_battles"] = new JArray(battle);
		}
		CreateRoom();
		using (OtherPlayer ally = new OtherPlayer(Server))
		{
			ally.Send("enter_room", new JObject { ["room"] = new JObject { ["lobby_id"] = 1 } });
			ally.Send("room_ready", new JObject { ["ready"] = true, ["team"] = new JArray("12") });
			Wait(() => Top<CoopRoomWaitingNavPage>().startButton.isEnabled);
			Tap("startButton");
			Wait(() => ActiveScene == GameSceneLevel.Game_Coop_LinkMatch.ToString() && CoopEngine() != null);
			Coop_LinkMatch core = CoopEngine();
			JToken start = ally.Got("coop_start").Single();
			Assert.Equal(new[] { false, false, true, true }, start["seats"].Select(s => (bool)s["bot"]));
			Assert.Equal("1012", (string)start["seats"][1]["pets"][0]["pet_id"]);

			// the player links in its round, Ally (through the server) in its own, the player's copy plays the bots'
			HashSet<int> played = new HashSet<int>();
			int acted = -1;
			Wait(() =>
			{
				if (core._gameEnd) return true;
				List<Block> link = core._gameState == GameState.GAME_PLAYING && (int)core.Mode.moveTotal != acted ? Link(core) : null;
				if (link == null) return false;
				acted = (int)core.Mode.moveTotal;
				int seat = core.turn;
				if (seat == 0) Do("drag " + string.Join(" ", link.Select(b => b.name)));
				else if (seat == 1) ally.Send("coop_move", new JObject { ["seat"] = 1, ["blocks"] = new JArray(link.Select(b => new JArray(b.posGrid.x, b.posGrid.y))) });
				played.Add(seat);
				return false;
			}, 60);
			Assert.Superset(new HashSet<int> { 0, 1, 2 }, played);
			Wait(() => GameObject.Find("confirmButton") != null);
			lock (Server.Lock)
			{
				Assert.Equal(new[] { "1001" }, Server.State["coop_runs"]["C1"]["posted"].Select(u => (string)u));
				Assert.True((bool)Server.State["battle_results"].Last()["win"]);
			}

			// back from the battle: the lobby
			Tap("ResultPage(Clone)/confirmButton");
			Wait(() => Pm != null && Top<CoopLobbyNavPage>() != null);
		}
	}

	// the battle scene's engine
	static Coop_LinkMatch CoopEngine()
	{
		GameObject go = GameObject.Find("CoreGameSystem");
		return go == null ? null : go.GetComponent<Coop_LinkMatch>();
	}

	// three blocks of one colour, each next to the one before, that the board lets the player link
	static List<Block> Link(Coop_LinkMatch core)
	{
		List<Block> all = core._tiles.Cast<Block>().Where(b => b != null && b.CanSelect && b.isColor() && b.blockLock == null).ToList();
		System.Func<Block, Block, bool> near = (a, b) => a != b && a._type == b._type && System.Math.Abs(a.posGrid.x - b.posGrid.x) <= 1 && System.Math.Abs(a.posGrid.y - b.posGrid.y) <= 1;
		foreach (Block a in all)
			foreach (Block b in all.Where(x => near(a, x)))
				foreach (Block c in all.Where(x => x != a && near(b, x)))
					return new List<Block> { a, b, c };
		return null;
	}

	[Fact]
	public void ASecondCopy_PlaysOnTheServerAlreadyNamed()
	{
		GameServer own = ServerHost.Server;
		ServerHost.Server = null;
		try
		{
			ServerHost.Use();
			Assert.Null(ServerHost.Server);
			Assert.Equal(own.BaseUrl, System.Environment.GetEnvironmentVariable("GAME_SERVER_URL"));
		}
		finally { ServerHost.Server = own; }
		FormToQuickLogin("player2", "secret2");
		EnterGame();
		Wait(() => Me.PlayerName == "Ally" && Me.guildData != null && Me.guildData.GuildName == "Moonlit");
	}
}
