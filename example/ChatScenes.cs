// The host's chat and co-op prefabs (prefab files are not rebuilt; each is the placeholder prefab of its path, set up
// once as the prefab has it) and the co-op battle's scene. The chat page (the nav bar's chat button opens it): its
// channel tabs, its input panel (the input submits, the preset and emoji buttons open their panel of cells), the global
// room, the guild room (the one the input panel sends to) and the private room with their chat bubbles and the private
// room's friend cells. The settings' preset page with its eight phrase inputs. The co-op lobby (the main page's co-op
// button opens it) with its room cells (their join and full buttons), its password search box, the create popup and
// the waiting room: its seats, its chat (the input panel in its Lobby mode over a room of the lobby channel), its
// ready, start and team buttons. The co-op battle's scene holds the co-op engine (Coop_LinkMatch). A button of a prefab
// keeps its handler as NGUI's serialized EventDelegate does (a component type and a method, found again above each
// copy): TapHandler runs it on a tap, SubmitHandler on an input's submit.
using System;
using System.Reflection;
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
		Button(main.gameObject, "CoopButton", "MainPageController", "coopBattleClicked");
		TemplatePage();
	}

	static GameObject ChatGroupPage()
	{
		GameObject prefab = Resources.Load<GameObject>(ChatPath + "ChatGroupPage");
		ChatGroupPage page = prefab.GetComponent<ChatGroupPage>();
		if (page.channelTabs.Length > 0) return prefab;
		Panel(page, page.guildChatRoopm).mode = MessagerControllerPanel.DisplayMode.Global;
		page.globalTab.normalSprite = "tab_On";
		page.guildTab.normalSprite = page.privateTab.normalSprite = "tab_Off";
		page.channelTabs = new[] { page.globalTab, page.guildTab, page.privateTab };
		Handler<TapHandler>(page.globalTab.gameObject, "ChatGroupPage", "SwitchToGlobalChannel");
		Handler<TapHandler>(page.guildTab.gameObject, "ChatGroupPage", "SwitchToGuildChannel");
		Handler<TapHandler>(page.privateTab.gameObject, "ChatGroupPage", "SwitchToPrivateChannel");
		foreach (GameObject tips in new[] { page.newGlobalMessageTips, page.newGuildMessageTips, page.newPrivateMessageTips }) tips.SetActive(false);
		Room(page.chatRoom);
		Bubbles(page.guildChatRoopm);
		page.guildChatRoopm.gameObject.SetActive(false);
		Bubbles(page.prviatePage);
		Set(page.prviatePage, "friendCellPrefab", Asset(ChatPath + "ChatFriendCell", typeof(UILabel)));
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
		Set(page, "messageControl", panel);
		Set(panel, "coopgame", null);
		Set(panel, "guildChatRoom", guildRoom);
		Handler<SubmitHandler>(Get<UIInput>(panel, "inputField").gameObject, "MessagerControllerPanel", "onSubmit");
		GameObject inputs = Get<UIWidget>(panel, "TextInputContainer").gameObject;
		Button(inputs, "TemplateButton", "MessagerControllerPanel", "OnClick_TemplateMsg");
		Button(inputs, "EmojiButton", "MessagerControllerPanel", "OnClick_Emoji");
		ChatTemplateDisplayController cells = Get<UIWidget>(panel, "chatTemplateContainer").GetComponent<ChatTemplateDisplayController>();
		Set(cells, "cellPrefab", Asset(ChatPath + "ChatTemplateCell", typeof(ChatTemplateDisplayButton)));
		return panel;
	}

	// a chat room's bubbles (the room draws them from this prefab)
	static void Room(ChatRoomPage room)
	{
		Bubbles(room);
		Set(room, "manageMessagePrefab", null);
	}

	static void Bubbles(Component room)
	{
		Set(room, "chatBubblePrefab", Asset(ChatPath + "ChatBubble_Room", typeof(ChatBubble_Room)));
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
		if (page.joinRoomPrefab.transform.parent != prefab.transform) return prefab;
		Set(page, "sortFilterPrefab", PrefabOf<CoopRoomFilterPopup>(CoopPath + "CoopRoomFilterPopup"));
		Set(page, "prefabPopupCreate", PrefabOf<CoopCreateRoomPopup>(CoopPath + "CoopCreateRoomPopup"));
		Set(page, "coopRoomPrefab", WaitingRoom());
		Set(page, "joinRoomPrefab", Cell("CoopBattleRoomCell"));
		Set(page, "createRoomPrefab", Cell("CoopBattleCreateCell"));
		Set(prefab.GetComponent<UIScrollModule>(), "elementPrefab", page.joinRoomPrefab);
		page.popPass.transform.SetParent(page.popup.transform, false);
		Button(page.popup.gameObject, "SearchButton", "CoopLobbyNavPage", "OnClick_SearchRoom");
		Button(page.popup.gameObject, "CloseButton", "CoopLobbyNavPage", "CloseSearchPopup");
		page.popup.gameObject.SetActive(false);
		return prefab;
	}

	// a room cell (the lobby loads the create tab's by its path): its join button, or the full room's
	static GameObject Cell(string name)
	{
		GameObject prefab = PrefabOf<CoopBattleRoomCell>(CoopPath + name);
		CoopBattleRoomCell cell = prefab.GetComponent<CoopBattleRoomCell>();
		if (cell.btnJoin.GetComponents<TapHandler>().Length > 0) return prefab;
		Handler<TapHandler>(cell.btnJoin.gameObject, "CoopBattleRoomCell", "OnPlayButtonClicked");
		Handler<TapHandler>(cell.btnFull.gameObject, "CoopBattleRoomCell", "OnClick_RoomisFull");
		cell.btnFull.gameObject.SetActive(false);
		return prefab;
	}

	// the waiting room: four seats, the room's chat, the ready, start and team buttons
	static GameObject WaitingRoom()
	{
		GameObject prefab = PrefabOf<CoopRoomWaitingNavPage>(CoopPath + "CoopRoomWaitingNavPage");
		CoopRoomWaitingNavPage page = prefab.GetComponent<CoopRoomWaitingNavPage>();
		System.Collections.Generic.List<UILabel> seats = Get<System.Collections.Generic.List<UILabel>>(page, "seatLabels");
		if (seats.Count > 0) return prefab;
		for (int i = 0; i < 4; i++)
		{
			GameObject seat = new GameObject("Seat_" + i);
			seat.transform.SetParent(prefab.transform, false);
			seats.Add(seat.AddComponent<UILabel>());
		}
		Panel(page, null).mode = MessagerControllerPanel.DisplayMode.Lobby;
		Room(page.chatRoom);
		Handler<TapHandler>(page.readyButton.gameObject, "CoopRoomWaitingNavPage", "OnClick_Ready");
		Handler<TapHandler>(page.startButton.gameObject, "CoopRoomWaitingNavPage", "OnClick_Start");
		Button(prefab, "TeamButton", "CoopRoomWaitingNavPage", "OnClick_Team");
		return prefab;
	}

	// ----- prefab parts -----

	/// <summary>A handler a prefab keeps for its button or input: a component type above it and its method.</summary>
	public abstract class PrefabHandler : MonoBehaviour
	{
		public string type;
		public string method;

		protected void Run()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c == null) continue;
				MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { gameObject });
				return;
			}
		}
	}

	/// <summary>A button's handler: a tap runs it.</summary>
	public class TapHandler : PrefabHandler
	{
		void OnClick() { Run(); }
	}

	/// <summary>An input's handler: its submit runs it.</summary>
	public class SubmitHandler : PrefabHandler
	{
		void Start() { EventDelegate.Add(GetComponent<UIInput>().onSubmit, Run); }
	}

	static void Handler<T>(GameObject go, string type, string method) where T : PrefabHandler
	{
		T handler = go.AddComponent<T>();
		handler.type = type;
		handler.method = method;
	}

	static void Button(GameObject parent, string name, string type, string method)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		Handler<TapHandler>(go, type, method);
	}

	// a prefab of the path holding the component (and its parts)
	static GameObject Asset(string path, Type component)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		prefab.GetComponent(component);
		return prefab;
	}

	static GameObject PrefabOf<T>(string path) where T : Component
	{
		return Asset(path, typeof(T));
	}

	static T Get<T>(object o, string field) where T : class
	{
		return (T)Field(o, field).GetValue(o);
	}

	// sets a serialized field; the placeholder it held before goes
	static void Set(object o, string field, object value)
	{
		FieldInfo f = Field(o, field);
		Component old = f.GetValue(o) as Component;
		GameObject oldObject = old != null ? old.gameObject : f.GetValue(o) as GameObject;
		if (oldObject != null && oldObject != (object)value && oldObject.transform.parent != null) UnityEngine.Object.DestroyImmediate(oldObject);
		f.SetValue(o, value);
	}

	static FieldInfo Field(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}
}
