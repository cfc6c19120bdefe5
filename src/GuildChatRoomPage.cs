using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild's chat room. Its messages come from the server's guild chat log (not the chat
/// socket); each has a log id, and currentChatID is the newest one shown, so that a send asks
/// only for what came after it. They are drawn as chat bubbles (ChatBubble_Room) in the table of
/// the global room (ChatRoomPage), whose object it shares: each room clears the other's bubbles as
/// its tab shows; a guild message told on the chat socket loads the ones after the newest.
/// </summary>
public partial class GuildChatRoomPage : MonoBehaviour
{
    public int currentChatID = -1;

    [SerializeField] UITable table;
    [SerializeField] GameObject chatBubblePrefab;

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
        ChatBubble_Room.ShowAll(table, chatBubblePrefab, messages);
        yield return null;
    }

    /// <summary>Set while another channel is shown: a history answer that comes then is not shown.</summary>
    public bool forceStopSetup;

    /// <summary>Loads the guild's chat log from the start and shows it; new guild messages are loaded as they are told.</summary>
    public void Loading()
    {
        ClearBubbleList();
        LoadAfterShown();
        MainSceneController main = MainSceneController.Instance;
        if (main != null) main.ReceviceCallBack = () => { if (!forceStopSetup) LoadAfterShown(); };
    }

    // asks for the log after the newest message shown
    void LoadAfterShown()
    {
        Hashtable param = new Hashtable();
        param.Add("log_id", currentChatID);
        APIRequest req = new APIRequest(APIPath.GuildChatRoom_GetMessage, NetworkHandler.HTTP_METHOD_GET, param);
        APIRequester.Instance.SendAPIRequestWithResponse(req, (json) =>
        {
            if (!forceStopSetup && json["message"] != null) StartCoroutine(setupHistory(json["message"]));
        }, null, true);
    }

    /// <summary>Forgets the messages shown (the next load starts from the first).</summary>
    public void ClearBubbleList()
    {
        messages.Clear();
        currentChatID = -1;
        ChatBubble_Room.ShowAll(table, chatBubblePrefab, messages);
    }
}
