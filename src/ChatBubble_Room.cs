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
}
