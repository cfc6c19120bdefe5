using System.Collections.Generic;
using GameEngine_Battle;
using GameEngine_Pet;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The waiting page of a co-op room: the room's battle, its message, its members in their seats as
/// the room socket tells them (each marked when ready), the room's chat (the chat panel in its Lobby
/// mode over a ChatRoomPage of the lobby channel) and the player's team (the team page, pushed over
/// it). A member gets ready with its team; the owner starts the battle once the others are ready, and
/// it starts for every member. Going back leaves the room.
/// </summary>
public class CoopRoomWaitingNavPage : PageControllerBase
{
	public JSONNode battleNode;
	public GameEngine_Battle.BattleObject CoopBattle;
	public bool _isRoomOwner;
	public int LobbyId;
	public bool roomConnected;
	public string SocketID = string.Empty;

	/// <summary>The room's message (the owner may change it).</summary>
	public UIInput InputField;

	[SerializeField] UILabel battleLabel;

	/// <summary>The label of each seat.</summary>
	[SerializeField] List<UILabel> seatLabels = new List<UILabel>();

	/// <summary>The room's chat: the input panel and the room of the lobby channel.</summary>
	public MessagerControllerPanel messageControl;
	public ChatRoomPage chatRoom;

	/// <summary>A member's ready button, the owner's start button.</summary>
	public UIButton readyButton;
	public UIButton startButton;

	/// <summary>True once the player told the room it is ready.</summary>
	public bool isReady;

	public override void pageSignature()
	{
		signature = PageSignature.GuildLobbyNavPage;
	}

	/// <summary>Shows the room: its battle, its seats, its chat, and the owner's start or a member's ready.</summary>
	public void InitRoom()
	{
		destroyWhenPop = true;
		Title = Localization.Get("coop_waiting_room");
		battleLabel.text = CoopBattle == null ? string.Empty : CoopBattle.BattleName;
		while (seatLabels.Count < SeatCount)
		{
			GameObject go = new GameObject("Seat_" + seatLabels.Count);
			go.transform.SetParent(transform, false);
			seatLabels.Add(go.AddComponent<UILabel>());
		}
		ChatSocket.Get(ChatSocket.ChatType.LobbyChat).Clear();
		messageControl.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Lobby);
		chatRoom.chatType = ChatSocket.ChatType.LobbyChat;
		chatRoom.isLobbyRoom = true;
		readyButton.gameObject.SetActive(!_isRoomOwner);
		startButton.gameObject.SetActive(_isRoomOwner);
		CoopRoomSocket.Instance.onStart = StartCoopBattle;
		ShowMembers();
	}

	const int SeatCount = 4;

	/// <summary>The name in each seat (empty seats blank), marked when the member is ready.</summary>
	public void ShowMembers()
	{
		string[] names = new string[seatLabels.Count];
		JSONNode members = CoopRoomSocket.Instance.members;
		if (members != null)
			foreach (JSONNode m in members.AsArray)
			{
				int seat = m["seat"].AsInt;
				if (seat >= 0 && seat < names.Length) names[seat] = m["name"].Value + (m["ready"].AsBool ? " " + Localization.Get("coop_ready") : string.Empty);
			}
		for (int i = 0; i < seatLabels.Count; i++) seatLabels[i].text = names[i] ?? string.Empty;
	}

	/// <summary>True when every member but the owner is ready.</summary>
	public bool OthersReady()
	{
		JSONNode members = CoopRoomSocket.Instance.members;
		if (members == null) return false;
		string me = MainGameController.RunningGame.playerInfo.UserID;
		foreach (JSONNode m in members.AsArray)
			if (m["user_id"].Value != me && !m["ready"].AsBool) return false;
		return true;
	}

	public override void Update()
	{
		base.Update();
		if (!roomConnected) return;
		ShowMembers();
		if (_isRoomOwner) startButton.isEnabled = OthersReady();
	}

	public override void didAppear()
	{
		base.didAppear();
		chatRoom.didAppear();
		chatRoom.SetUpHistory();
	}

	/// <summary>Ready (or no longer) with the player's team.</summary>
	public void OnClick_Ready()
	{
		isReady = !isReady;
		CoopRoomSocket.Ready(isReady, TeamSerials());
	}

	/// <summary>The owner starts the battle (once the others are ready) with its team.</summary>
	public void OnClick_Start()
	{
		if (!_isRoomOwner || !OthersReady()) return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		CoopRoomSocket.StartBattle(TeamSerials());
	}

	/// <summary>The team the player takes: the team page, over this one.</summary>
	public void OnClick_Team()
	{
		TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.TeamEditor);
	}

	// the serials of the pets of the player's selected team
	static JSONObject TeamSerials()
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		JSONObject serials = new JSONObject();
		if (me.battleTeams.Count > 0)
			foreach (PetSerializedData_v2 pet in me.battleTeams[Mathf.Clamp(me.SelectedTeamIndex, 0, me.battleTeams.Count - 1)].PetList)
				serials.Add(pet.SerialId);
		return serials;
	}

	/// <summary>The room's battle has started: it is fought by the pets of every seat (the room is kept for its moves).</summary>
	void StartCoopBattle()
	{
		JSONNode start = CoopRoomSocket.Instance.startNode;
		BattleObject battle = new BattleObject(start["battle"]);
		battle.Team = new PlayerBattleTeam();
		foreach (JSONNode seat in start["seats"].AsArray)
			foreach (JSONNode pet in seat["pets"].AsArray) battle.Team.PetList.Add(new PetSerializedData_v2(pet));
		roomConnected = false;
		BattleManager.PrepareBattle(battle);
		SceneLoading.Show();
		MainGameController.StartBattle();
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);
		// Going back leaves the room; a page pushed over it (a pet's detail) keeps it.
		if (!isPageIn && roomConnected)
		{
			roomConnected = false;
			CoopRoomSocket.Leave();
		}
	}
}
