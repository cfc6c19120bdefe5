using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The private room of the chat page: the player's friends (the game's friend list) and the players
/// who sent private messages, one cell each, and the private messages with the friend picked, as
/// chat bubbles (ChatBubble_Room, as in ChatRoomPage). Picking a friend (SelectFriend) makes them the
/// one the private messages of the input go to.
/// </summary>
public class PrivateChatRoomPage : MonoBehaviour
{
	[SerializeField] UIGrid friendGrid;
	[SerializeField] GameObject friendCellPrefab;
	[SerializeField] UILabel targetLabel;
	[SerializeField] UITable table;
	[SerializeField] GameObject chatBubblePrefab;

	/// <summary>The private messages shown (those with the friend picked), oldest first.</summary>
	public readonly List<ChatSocket.ChatMessage> messages = new List<ChatSocket.ChatMessage>();

	/// <summary>The friends offered: user id to name.</summary>
	public readonly Dictionary<string, string> friends = new Dictionary<string, string>();

	/// <summary>Shows the room: reads the private messages, clears the unread mark, and follows new ones.</summary>
	public void didAppear()
	{
		ChatSocket.hadNewPrivateMessage = false;
		Refresh();
		MainSceneController main = MainSceneController.Instance;
		if (main != null)
			main.ReceviceFriendChatCallBack = (uid, text) =>
			{
				if (gameObject.activeInHierarchy)
				{
					ChatSocket.hadNewPrivateMessage = false;
					Refresh();
				}
			};
	}

	void OnDisable()
	{
		MainSceneController main = MainSceneController.Instance;
		if (main != null) main.ReceviceFriendChatCallBack = null;
	}

	/// <summary>Lists the friends and the senders of private messages (the player excepted), and shows the messages with the friend picked.</summary>
	public void Refresh()
	{
		string me = MainGameController.RunningGame.playerInfo.UserID;
		foreach (TeamateData friend in APIBattleFriends.Share.Friends) AddFriend(friend.UserID, friend.PlayerName);
		foreach (ChatSocket.ChatMessage msg in ChatSocket.Get(ChatSocket.ChatType.FriendChat))
			if (msg.uid != me) AddFriend(msg.uid, msg.who);
		friendGrid.Reposition();

		string target = ChatSocket.Instance.targetFriendUserId;
		messages.Clear();
		foreach (ChatSocket.ChatMessage msg in ChatSocket.Get(ChatSocket.ChatType.FriendChat))
			if (target != string.Empty && (msg.uid == target || (msg.uid == me && msg.target == target))) messages.Add(msg);
		ChatBubble_Room.ShowAll(table, chatBubblePrefab, messages);
	}

	void AddFriend(string uid, string name)
	{
		if (string.IsNullOrEmpty(uid) || friends.ContainsKey(uid)) return;
		friends[uid] = name;
		GameObject cell = Instantiate(friendCellPrefab, friendGrid.transform);
		cell.name = "Friend_" + uid;
		cell.SetActive(true);
		cell.GetComponent<UILabel>().text = name;
		UIEventListener.Get(cell).onClick = (go) => SelectFriend(uid);
	}

	/// <summary>The player's private messages go to that player from now on; the messages with them show.</summary>
	public void SelectFriend(string userId)
	{
		ChatSocket.Instance.targetFriendUserId = userId ?? string.Empty;
		string name;
		targetLabel.text = userId != null && friends.TryGetValue(userId, out name) ? name : string.Empty;
		Refresh();
	}
}
