// The co-op lobby page (CoopLobbyNavPage) on a logged-in main scene against the server stand-in's socket: the room
// list with its rank, password and version filters, the chapter filter popup, the password search, creating a room
// from an open battle and joining one into the waiting page.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class CoopLobbyTests : MainSceneTestBase
{
	public CoopLobbyTests(LoginHost host) : base(host) { }

	CoopLobbyNavPage OpenLobby()
	{
		LogIn();
		Me.APAmount = 50;
		Engine.Run(5f); // the lobby asks for rooms at most once in 5 s of play
		return Push<CoopLobbyNavPage>(p =>
		{
			p.sortFilterPrefab = Prefab<CoopRoomFilterPopup>();
			p.prefabPopupCreate = Prefab<CoopCreateRoomPopup>();
			p.coopRoomPrefab = Prefab<CoopRoomWaitingNavPage>();
		});
	}

	static GameObject Prefab<T>() where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Test/" + typeof(T).Name);
		prefab.GetComponent<T>();
		return prefab;
	}

	static JObject Room(int lobby, string chapter, int lv, string pass = null, string version = "100")
	{
		JObject room = new JObject
		{
			["lobby_id"] = lobby, ["battle_id"] = chapter + "03", ["chapter_id"] = chapter, ["number"] = "3", ["name"] = "Room " + lobby,
			["owner"] = "Owner" + lobby, ["message"] = "", ["lv"] = lv, ["version_number"] = version,
			["meta"] = new JObject { ["ap_require"] = 8, ["ap_cost"] = 8, ["difficulty"] = 1 },
			["members"] = new JArray(new JObject { ["user_id"] = "30" + lobby, ["name"] = "Owner" + lobby, ["seat"] = 0 }),
		};
		if (pass != null) room["room_id"] = pass;
		return room;
	}

	static List<int> Listed(CoopLobbyNavPage page)
	{
		return page.GetComponent<UIScrollModule>().dataList.Select(o => ((JSONNode)o)["lobby_id"].AsInt).OrderBy(i => i).ToList();
	}

	[Fact]
	public void RoomList_KeepsOpenRoomsForTheRank_ThenFiltersByChapter_AndSearchesByPassword()
	{
		lock (Server.Lock)
			Server.State["coop_rooms"] = new JArray(Room(1, "1", -1), Room(2, "901", -1), Room(3, "1", -1, "1234"),
				Room(4, "1", 30), Room(5, "1", 15), Room(6, "1", -1, null, "99"), Room(7, "1", 17), Room(8, "1", 18));
		CoopLobbyNavPage page = OpenLobby();
		Wait(() => Listed(page).Count > 0);
		// level 12 takes rooms up to coopRoomRankNear (5) levels above it; no passworded or other-version rooms
		Assert.Equal(new List<int> { 1, 2, 5, 7 }, Listed(page));

		// the chapter filter: without event rooms only the story chapter's rooms stay
		NavBar.shardedNavBar.sortFilterButton.OnClick();
		CoopRoomFilterPopup filter = MainGameController.RunningGame.pageManager.popUpPageList.OfType<CoopRoomFilterPopup>().Single();
		Assert.True(filter.toggles[CoopRoomFilterPopup.FilterEnum.Event].value);
		filter.toggles[CoopRoomFilterPopup.FilterEnum.Event].value = false;
		filter.OnClose();
		Assert.Equal(new List<int> { 1, 5, 7 }, Listed(page));

		// the password search keeps the room of that password only, and remembers it
		page.OnClick_Search();
		Assert.Equal("0000", page.popPass.password);
		page.popPass.Set("1234");
		page.OnClick_SearchRoom();
		Wait(() => Listed(page).SequenceEqual(new[] { 3 }));
		Assert.Equal("1234", PlayerPrefs.GetString(PopupPassword.PrefsKey));
	}

	[Fact]
	public void RoomIsCreatedFromAnOpenBattle_AndAnotherIsJoined_IntoTheWaitingPage()
	{
		CoopLobbyNavPage page = OpenLobby();
		page.TabBar.OnTabBarSelected(1);
		Wait(() => page.GetComponent<UIScrollModule>().dataList.Count == 2);

		CoopBattleRoomCell cell = page.GetComponentsInChildren<CoopBattleRoomCell>().Single(c => c.BattleObject.BattleId == "10103");
		Assert.Equal("1-3", cell.lb_Chapter.text);
		cell.OnPlayButtonClicked();
		CoopCreateRoomPopup create = page.GetComponentInChildren<CoopCreateRoomPopup>();
		create.passwordToggle.value = true;
		create.passwordInput.value = "4321";
		create.OnClick_Confirm();
		PagesManager pm = MainGameController.RunningGame.pageManager;
		Wait(() => pm._currentDisplayConetentLayer is CoopRoomWaitingNavPage && !pm.isChanging);
		lock (Server.Lock)
		{
			JToken room = Server.State["coop_rooms"].Single();
			Assert.Equal("4321", (string)room["room_id"]);
			Assert.Equal("10103", (string)room["battle_id"]);
		}
		Assert.Equal("4321", CoopRoomSocket.Instance.roomPass);

		// going back leaves (and so closes) the room
		pm.OnBackButtonTapped();
		Wait(() => { lock (Server.Lock) return ((JArray)Server.State["coop_rooms"]).Count == 0; });
		Assert.False(CoopLobbySocket.Instance.isInRoom);

		using (OtherPlayer other = new OtherPlayer(Server, "2002", "Other"))
		{
			other.Send("enter_room", new JObject { ["owner"] = true, ["room"] = Room(0, "1", -1), ["version_number"] = "100" });
			page.TabBar.OnTabBarSelected(0);
			Wait(() => Listed(page).Count == 1);
			page.GetComponentInChildren<CoopBattleRoomCell>().OnPlayButtonClicked();
			Wait(() => pm._currentDisplayConetentLayer is CoopRoomWaitingNavPage && !pm.isChanging);
			CoopRoomWaitingNavPage waiting = (CoopRoomWaitingNavPage)pm._currentDisplayConetentLayer;
			Engine.Step();
			string[] seats = waiting.GetComponentsInChildren<UILabel>().Where(l => l.name.StartsWith("Seat_")).Select(l => l.text).ToArray();
			Assert.Equal(new[] { "Other", "Seeker", "", "" }, seats);
			Assert.False(waiting._isRoomOwner);
		}
	}
}
