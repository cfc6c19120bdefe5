using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The waiting page of a co-op room: the room's battle, its message, and its members in their
/// seats as the room socket tells them. Leaving the page leaves the room.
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

	public override void pageSignature()
	{
		signature = PageSignature.GuildLobbyNavPage;
	}

	/// <summary>Shows the room: its battle and its seats.</summary>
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
		ShowMembers();
	}

	const int SeatCount = 4;

	/// <summary>The name in each seat (empty seats blank).</summary>
	public void ShowMembers()
	{
		string[] names = new string[seatLabels.Count];
		JSONNode members = CoopRoomSocket.Instance.members;
		if (members != null)
			foreach (JSONNode m in members.AsArray)
			{
				int seat = m["seat"].AsInt;
				if (seat >= 0 && seat < names.Length) names[seat] = m["name"].Value;
			}
		for (int i = 0; i < seatLabels.Count; i++) seatLabels[i].text = names[i] ?? string.Empty;
	}

	public override void Update()
	{
		base.Update();
		if (roomConnected) ShowMembers();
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
