// The host's chat and co-op prefabs (prefab files are not rebuilt; each is the placeholder prefab of its path, set up
// once as the prefab has it) and the co-op battle's scene. The chat page (the nav bar's chat button opens it): its
// channel tabs, its input panel (the input submits, the preset and emoji buttons open their panel of cells), the global
// room, the guild room (the one the input panel sends to) and the private room with their chat bubbles and the private
// room's friend cells. The settings' preset page with its eight phrase inputs. The co-op lobby (the main page's co-op
// button opens it) with its room cells (their join and full buttons), its password search box, the create popup and
// the waiting room: its seats, its chat (the input panel in its Lobby mode over a room of the lobby channel), its
// ready, start and team buttons. The co-op battle's scene holds the co-op engine (Coop_LinkMatch).
using System;
using UnityEngine;

public static class ChatScenes
{
	public const string ChatPath = "Prefabs/Pages UI/Chat/";
	public const string CoopPath = "Prefabs/Pages UI/CoopBattle/";

	/// <summary>The co-op battle's scene.</summary>
	public static void Register()
	{
		Engine.RegisterScene(GameSceneLevel.Game_Coop_LinkMatch.ToString(), () => BattleScenes.BuildBattle(typeof(Coop_LinkMatch)));
	}

	/// <summary>The main scene's chat and co-op parts: the chat button's page, the main page's co-op lobby and its button, the preset page.</summary>
	public static void Wire(NavBar nav, MainPageController main)
	{
		nav.navChatButton.chatGroupPagePrefab = ChatGroupPage();
		main.prefabCoopLobby = CoopLobby();
		Scenes.OnTap<MainPageController>(Scenes.Button(main.gameObject, "CoopButton"), p => p.coopBattleClicked(null));
		TemplatePage();
	}

	static GameObject ChatGroupPage()
	{
		GameObject prefab = Resources.Load<GameObject>(ChatPath + "ChatGroupPage");
		ChatGroupPage page = prefab.GetComponent<ChatGroupPage>();
		if (page.channelTabs.Length > 0) return prefab;
		// the guild room is a part of the global room's object and draws in its table: a tab's room clears the other's
		GuildChatRoomPage guildRoom = page.chatRoom.gameObject.AddComponent<GuildChatRoomPage>();
		Scenes.Set(guildRoom, "table", Scenes.Get<UITable>(page.chatRoom, "table"));
		Scenes.Set(page, "guildChatRoopm", guildRoom);
		Panel(page, page.guildChatRoopm).mode = MessagerControllerPanel.DisplayMode.Global;
		page.globalTab.normalSprite = "tab_On";
		page.guildTab.normalSprite = page.privateTab.normalSprite = "tab_Off";
		page.channelTabs = new[] { page.globalTab, page.guildTab, page.privateTab };
		Scenes.OnTap<ChatGroupPage>(page.globalTab, p => p.SwitchToGlobalChannel());
		Scenes.OnTap<ChatGroupPage>(page.guildTab, p => p.SwitchToGuildChannel());
		Scenes.OnTap<ChatGroupPage>(page.privateTab, p => p.SwitchToPrivateChannel());
		foreach (GameObject tips in new[] { page.newGlobalMessageTips, page.newGuildMessageTips, page.newPrivateMessageTips }) tips.SetActive(false);
		Room(page.chatRoom);
		Bubbles(page.guildChatRoopm);
		Bubbles(page.prviatePage);
		Scenes.Set(page.prviatePage, "friendCellPrefab", Scenes.PrefabOf<UILabel>(ChatPath + "ChatFriendCell"));
		page.prviatePage.gameObject.SetActive(false);
		return prefab;
	}

	// the page's chat input panel (made in place of its placeholder, so that the fields it leaves empty stay so in each
	// copy): its input submits, its preset and emoji buttons open the panel of cells; the guild room it sends to
	static MessagerControllerPanel Panel(Component page, GuildChatRoomPage guildRoom)
	{
		GameObject go = Engine.CreateObject("messageControl", typeof(MessagerControllerPanel));
		go.transform.SetParent(page.transform, false);
		MessagerControllerPanel panel = go.GetComponent<MessagerControllerPanel>();
		Scenes.Set(page, "messageControl", panel);
		Scenes.Set(panel, "coopgame", null);
		Scenes.Set(panel, "guildChatRoom", guildRoom);
		Scenes.OnSubmit<MessagerControllerPanel>(Scenes.Get<UIInput>(panel, "inputField"), p => p.onSubmit());
		GameObject inputs = Scenes.Get<UIWidget>(panel, "TextInputContainer").gameObject;
		Scenes.OnTap<MessagerControllerPanel>(Scenes.Button(inputs, "TemplateButton"), p => p.OnClick_TemplateMsg());
		Scenes.OnTap<MessagerControllerPanel>(Scenes.Button(inputs, "EmojiButton"), p => p.OnClick_Emoji());
		ChatTemplateDisplayController cells = Scenes.Get<UIWidget>(panel, "chatTemplateContainer").GetComponent<ChatTemplateDisplayController>();
		Scenes.Set(cells, "cellPrefab", Scenes.PrefabOf<ChatTemplateDisplayButton>(ChatPath + "ChatTemplateCell"));
		return panel;
	}

	// a chat room's bubbles (the room draws them from this prefab)
	static void Room(ChatRoomPage room)
	{
		Bubbles(room);
		Scenes.Set(room, "manageMessagePrefab", null);
	}

	static void Bubbles(Component room)
	{
		Scenes.Set(room, "chatBubblePrefab", Scenes.PrefabOf<ChatBubble_Room>(ChatPath + "ChatBubble_Room"));
	}

	// the settings' preset page: an input for each preset the chat panel offers
	static void TemplatePage()
	{
		ChatTemplatePage page = Resources.Load<GameObject>(ChatPath + "ChatTemplatePage").GetComponent<ChatTemplatePage>();
		if (page.phraseInputs.Count > 0) return;
		for (int i = 1; i <= ChatTemplatePage.PhraseCount; i++)
		{
			GameObject input = Engine.CreateObject("Phrase_" + i, typeof(UIInput));
			input.transform.SetParent(page.transform, false);
			page.phraseInputs.Add(input.GetComponent<UIInput>());
		}
	}

	// the co-op lobby with its room cells, its search box, its create popup and its waiting room
	static GameObject CoopLobby()
	{
		GameObject prefab = Resources.Load<GameObject>(CoopPath + "CoopLobbyNavPage");
		CoopLobbyNavPage page = prefab.GetComponent<CoopLobbyNavPage>();
		if (page.joinRoomPrefab.name != "joinRoomPrefab") return prefab;
		Scenes.Set(page, "sortFilterPrefab", Scenes.PrefabOf<CoopRoomFilterPopup>(CoopPath + "CoopRoomFilterPopup"));
		Scenes.Set(page, "prefabPopupCreate", Scenes.PrefabOf<CoopCreateRoomPopup>(CoopPath + "CoopCreateRoomPopup"));
		Scenes.Set(page, "coopRoomPrefab", WaitingRoom());
		Scenes.Set(page, "joinRoomPrefab", Cell("CoopBattleRoomCell"));
		Scenes.Set(page, "createRoomPrefab", Cell("CoopBattleCreateCell"));
		Scenes.Set(prefab.GetComponent<UIScrollModule>(), "elementPrefab", page.joinRoomPrefab);
		page.popPass.transform.SetParent(page.popup.transform, false);
		Scenes.OnTap<CoopLobbyNavPage>(Scenes.Button(page.popup.gameObject, "SearchButton"), p => p.OnClick_SearchRoom());
		Scenes.OnTap<CoopLobbyNavPage>(Scenes.Button(page.popup.gameObject, "CloseButton"), p => p.CloseSearchPopup());
		page.popup.gameObject.SetActive(false);
		return prefab;
	}

	// a room cell (the lobby loads the create tab's by its path): its join button, or the full room's
	static GameObject Cell(string name)
	{
		GameObject prefab = Scenes.PrefabOf<CoopBattleRoomCell>(CoopPath + name);
		CoopBattleRoomCell cell = prefab.GetComponent<CoopBattleRoomCell>();
		if (!cell.btnFull.gameObject.activeSelf) return prefab;
		Scenes.OnTap<CoopBattleRoomCell>(cell.btnJoin, p => p.OnPlayButtonClicked());
		Scenes.OnTap<CoopBattleRoomCell>(cell.btnFull, p => p.OnClick_RoomisFull());
		cell.btnFull.gameObject.SetActive(false);
		return prefab;
	}

	// the waiting room: four seats, the room's chat, the ready, start and team buttons
	static GameObject WaitingRoom()
	{
		GameObject prefab = Scenes.PrefabOf<CoopRoomWaitingNavPage>(CoopPath + "CoopRoomWaitingNavPage");
		CoopRoomWaitingNavPage page = prefab.GetComponent<CoopRoomWaitingNavPage>();
		System.Collections.Generic.List<UILabel> seats = Scenes.Get<System.Collections.Generic.List<UILabel>>(page, "seatLabels");
		if (seats.Count > 0) return prefab;
		for (int i = 0; i < 4; i++)
		{
			GameObject seat = new GameObject("Seat_" + i);
			seat.transform.SetParent(prefab.transform, false);
			seats.Add(seat.AddComponent<UILabel>());
		}
		Panel(page, null).mode = MessagerControllerPanel.DisplayMode.Lobby;
		Room(page.chatRoom);
		Scenes.OnTap<CoopRoomWaitingNavPage>(page.readyButton, p => p.OnClick_Ready());
		Scenes.OnTap<CoopRoomWaitingNavPage>(page.startButton, p => p.OnClick_Start());
		Scenes.OnTap<CoopRoomWaitingNavPage>(Scenes.Button(prefab, "TeamButton"), p => p.OnClick_Team());
		return prefab;
	}
}
