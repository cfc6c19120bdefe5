using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One message in a chat room: the sender's name and the text (a message with emoji tokens is
/// drawn larger); isMine tells the player's own messages.
/// </summary>
public class ChatBubble_Room : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] UIEmojiLabel messageLabel;

	public string senderName = string.Empty;
	public string message = string.Empty;

	/// <summary>True once the bubble shows its message (the room lays bubbles out only then).</summary>
	public bool isReady;

	/// <summary>True when the player sent the message.</summary>
	public bool isMine;

	public void SetupBubble(ChatSocket.ChatMessage msg)
	{
		senderName = msg.who;
		message = msg.message;
		isMine = msg.uid == MainGameController.RunningGame.playerInfo.UserID;
		nameLabel.text = senderName;
		messageLabel.text = message;
		messageLabel.fontSize = UIEmojiLabel.HasEmoji(message) ? 44 : 22;
		isReady = true;
	}

	/// <summary>Draws the messages in the table, one bubble each, oldest first (reusing the bubbles shown before).</summary>
	public static void ShowAll(UITable table, GameObject bubblePrefab, List<ChatSocket.ChatMessage> messages)
	{
		int n = 0;
		foreach (ChatBubble_Room shown in table.GetComponentsInChildren<ChatBubble_Room>(true))
		{
			if (n < messages.Count) shown.SetupBubble(messages[n++]);
			else
			{
				// out of the table at once: a second draw in the same frame must not reuse a bubble that goes
				shown.transform.parent = null;
				Destroy(shown.gameObject);
			}
		}
		for (; n < messages.Count; n++)
		{
			GameObject go = Instantiate(bubblePrefab, table.transform);
			go.name = "chatBubble_" + n;
			go.SetActive(true);
			go.GetComponent<ChatBubble_Room>().SetupBubble(messages[n]);
		}
		table.Reposition();
	}
}
