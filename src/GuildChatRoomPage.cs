using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild's chat room. Its messages come from the server's guild chat log (not the chat
/// socket); each has a log id, and currentChatID is the newest one shown, so that a send asks
/// only for what came after it.
/// </summary>
public class GuildChatRoomPage : MonoBehaviour
{
    public int currentChatID = -1;

    public readonly List<ChatSocket.ChatMessage> messages = new List<ChatSocket.ChatMessage>();

    /// <summary>Adds the messages of the answer that are newer than currentChatID, oldest first.</summary>
    public IEnumerator setupHistory(JSONNode history)
    {
        foreach (JSONNode node in history.Childs)
        {
            int id = node["log_id"].AsInt;
            if (id <= currentChatID) continue;
            ChatSocket.ChatMessage msg = new ChatSocket.ChatMessage();
            msg.type = ChatSocket.ChatType.GuildChat;
            msg.uid = node["user_id"].Value;
            msg.who = node["name"].Value;
            msg.message = node["message"].Value;
            msg.time = node["time"].AsLong;
            messages.Add(msg);
            currentChatID = id;
        }
        yield return null;
    }
}
