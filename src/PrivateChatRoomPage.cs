using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The private room of the chat page: the players who sent private messages, one cell each, and
/// the private messages. Picking a player (SelectFriend) makes them the one the private messages
/// of the input go to.
/// </summary>
public class PrivateChatRoomPage : MonoBehaviour
{
	[SerializeField] UIGrid friendGrid;
	[SerializeField] GameObject friendCellPrefab;
	[SerializeField] UILabel targetLabel;

	/// <summary>The private messages shown, oldest first.</summary>
	public readonly List<ChatSocket.ChatMessage> messages = new List<ChatSocket.ChatMessage>();

	/// <summary>The players who wrote to the player: user id to name.</summary>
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

	/// <summary>Reads the private messages and lists their senders (the player excepted).</summary>
	public void Refresh()
	{
		string me = MainGameController.RunningGame.playerInfo.UserID;
		messages.Clear();
		messages.AddRange(ChatSocket.Get(ChatSocket.ChatType.FriendChat));
		foreach (ChatSocket.ChatMessage msg in messages)
		{
			if (msg.uid == me || friends.ContainsKey(msg.uid)) continue;
			friends[msg.uid] = msg.who;
			GameObject cell = Instantiate(friendCellPrefab, friendGrid.transform);
			cell.name = "Friend_" + msg.uid;
			cell.SetActive(true);
			cell.GetComponent<UILabel>().text = msg.who;
			string uid = msg.uid;
			UIEventListener.Get(cell).onClick = (go) => SelectFriend(uid);
		}
		friendGrid.Reposition();
	}

	/// <summary>The player's private messages go to that player from now on.</summary>
	public void SelectFriend(string userId)
	{
		ChatSocket.Instance.targetFriendUserId = userId ?? string.Empty;
		string name;
		targetLabel.text = userId != null && friends.TryGetValue(userId, out name) ? name : string.Empty;
	}
}
