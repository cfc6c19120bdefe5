using System.Linq;
using System;
using UniRx;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;

/// <summary>The chat connection; the login clears its new-message mark.</summary>
public partial class ChatSocket : MonoBehaviour
{
    public static bool hadNewGlobalMessage;

    public enum ChatType
    {
        Battle,
        LobbyChat,
        GlobalChat,
        GuildChat,
        FriendChat
    }

    /// <summary>One message of a channel: who sent it (user id, name, seat in a co-op battle) and its text.</summary>
    public class ChatMessage
    {
        public ChatType type;
        public string uid = string.Empty;
        public string who = string.Empty;
        public string message = string.Empty;
        public string iconPetId = string.Empty;
        /// <summary>The user a private message went to.</summary>
        public string target = string.Empty;
        public int seat;
        public long time;

        public static ChatMessage FromJson(JSONObject data)
        {
            ChatMessage msg = new ChatMessage();
            ChatType type;
            if (data["type"] != null && System.Enum.TryParse(data["type"].str, out type)) msg.type = type;
            if (data["user_id"] != null) msg.uid = data["user_id"].str ?? string.Empty;
            if (data["name"] != null) msg.who = data["name"].str ?? string.Empty;
            if (data["message"] != null) msg.message = data["message"].str ?? string.Empty;
            if (data["icon"] != null) msg.iconPetId = data["icon"].str ?? string.Empty;
            if (data["target"] != null) msg.target = data["target"].str ?? string.Empty;
            if (data["seat"] != null) msg.seat = (int)data["seat"].i;
            if (data["time"] != null) msg.time = data["time"].i;
            return msg;
        }
    }

    public const int MaxMessages = 50;

    static ChatSocket instance;

    /// <summary>The chat connection, made (and connected) on first use.</summary>
    public static ChatSocket Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("ChatSocket");
                DontDestroyOnLoad(go);
                SocketIOComponent socket = go.AddComponent<SocketIOComponent>();
                socket.autoConnect = false;
                socket.url = SocketUrl();
                instance = go.AddComponent<ChatSocket>();
                instance.socket = socket;
                socket.On("talk", instance.OnTalk);
                socket.Connect();
            }
            return instance;
        }
    }

    /// <summary>The friend a private message goes to; empty while none is chosen.</summary>
    public string targetFriendUserId = string.Empty;

    SocketIOComponent socket;
    readonly Dictionary<ChatType, List<ChatMessage>> messages = new Dictionary<ChatType, List<ChatMessage>>();

    /// <summary>The messages received on a channel, oldest first.</summary>
    public List<ChatMessage> this[ChatType type]
    {
        get
        {
            List<ChatMessage> list;
            if (!messages.TryGetValue(type, out list)) messages[type] = list = new List<ChatMessage>();
            return list;
        }
    }

    /// <summary>
    /// The chosen server's socket address: its API address (http://HOST/PREFIX/) as ws://HOST/PREFIX/socket.io/
    /// (before a server is chosen, the system-property server's).
    /// </summary>
    static string SocketUrl()
    {
        string domain = APIRequester.Instance.apiDomain;
        if (string.IsNullOrEmpty(domain)) domain = APIPath.API_SYS_PROPERTY;
        if (!domain.EndsWith("/")) domain += "/";
        if (domain.StartsWith("https://")) domain = "wss://" + domain.Substring(8);
        else if (domain.StartsWith("http://")) domain = "ws://" + domain.Substring(7);
        return domain + "socket.io/";
    }

    /// <summary>
    /// Sends a message on a channel as the signed-in player, with the pet icon shown beside it; a
    /// private message goes to targetFriendUserId.
    /// </summary>
    public static void Talk(string message, ChatType type, string iconPetId)
    {
        ChatSocket chat = Instance;
        PlayerData player = MainGameController.RunningGame.playerInfo;
        JSONObject data = new JSONObject();
        data.AddField("type", type.ToString());
        data.AddField("user_id", player.UserID);
        data.AddField("name", player.PlayerName);
        data.AddField("message", message ?? string.Empty);
        data.AddField("icon", iconPetId ?? string.Empty);
        if (type == ChatType.FriendChat) data.AddField("target", chat.targetFriendUserId);
        chat.socket.Emit("talk", data);
    }

    void OnTalk(SocketIOEvent e)
    {
        if (e.data == null) return;
        ChatMessage msg = ChatMessage.FromJson(e.data);
        List<ChatMessage> list = this[msg.type];
        list.Add(msg);
        if (list.Count > MaxMessages) list.RemoveAt(0);
        if (msg.type == ChatType.GlobalChat && msg.uid != MainGameController.RunningGame.playerInfo.UserID) hadNewGlobalMessage = true;
    }

	/// <summary>The server's verdict on the last round record sent (verify_request): true when it is valid. A new stream each record; it ends with the verdict.</summary>
	public Subject<bool> verifyResultStream = new Subject<bool>();

	/// <summary>
	/// Sends a round record (Base64 of the LZ4 MessagePack of its JSON) to the server to check, as
	/// "verify" with the battle id; the answer goes on verifyResultStream.
	/// </summary>
	public static void verify_request(CoreGameSystem core, string record)
	{
		ChatSocket chat = Instance;
		Subject<bool> stream = new Subject<bool>();
		chat.verifyResultStream = stream;
		JSONObject data = new JSONObject();
		data.AddField("battle_id", core != null && core._currentBattle != null ? core._currentBattle.BattleId : string.Empty);
		data.AddField("record", record ?? string.Empty);
		chat.socket.Emit("verify", data, (answer) =>
		{
			bool valid = answer != null && answer["valid"] != null && answer["valid"].b;
			stream.OnNext(valid);
			stream.OnCompleted();
		});
	}

	/// <summary>
	/// Claims an online-time reward step on the socket ("online_bonus_claim"); the server's answer
	/// (the steps now done and the rewards) goes to OnlineRewardManager.OnGetCliamReward.
	/// </summary>
	public void ClaimOnlineBonus(string eventId, int step)
	{
		JSONObject data = new JSONObject();
		data.AddField("user_id", MainGameController.RunningGame.playerInfo.UserID);
		data.AddField("event_id", eventId);
		data.AddField("step", step);
		socket.Emit("online_bonus_claim", data, (ack) =>
		{
			SimpleJSON.JSONNode answer = SimpleJSON.JSON.Parse(ack.ToString());
			if (answer == null) return;
			// refused before the step is due: how long is left
			if (answer["remain_seconds"] != null)
				PopupAlert.ShowAlertMessage(Localization.Get("remain") + ":" + Utility.TimeLeftString(answer["remain_seconds"].AsLong));
			if (answer["completed_step"] == null) return;
			RewardData[] rewards = answer["reward_list"].AsArray.Childs.Select(r => new RewardData(r)).ToArray();
			OnlineRewardManager.instance.OnGetCliamReward(eventId, answer["completed_step"].AsInt, rewards);
		});
	}

    /// <summary>A private message came from someone else while the private room was not read.</summary>
    public static bool hadNewPrivateMessage;

    /// <summary>The address of the game's node server (the chat socket's; the global socket uses it too).</summary>
    public static string NodeServerUrl { get { return SocketUrl(); } }

    bool registered;

    /// <summary>The messages received on a channel, oldest first.</summary>
    public static List<ChatMessage> Get(ChatType type)
    {
        return Instance[type];
    }

    /// <summary>{user_id, name, level} of the signed-in player, as the sockets register it.</summary>
    public static JSONObject PlayerNode()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        JSONObject data = new JSONObject();
        data.AddField("user_id", player.UserID);
        data.AddField("name", player.PlayerName);
        data.AddField("level", player.Level);
        return data;
    }

    /// <summary>
    /// Names the signed-in player on the chat socket, so that private messages reach it; from then
    /// on each message received runs the main scene's receive callbacks, and a private or guild one
    /// from someone else raises the private or guild unread mark.
    /// </summary>
    public void Register()
    {
        if (!registered)
        {
            registered = true;
            socket.On("talk", OnTalkReceived);
        }
        socket.Emit("register", PlayerNode());
    }

    void OnTalkReceived(SocketIOEvent e)
    {
        if (e.data == null) return;
        ChatMessage msg = ChatMessage.FromJson(e.data);
        bool mine = msg.uid == MainGameController.RunningGame.playerInfo.UserID;
        if (msg.type == ChatType.FriendChat && !mine) hadNewPrivateMessage = true;
        // a guild member wrote in the guild room (the server tells the guild's members)
        if (msg.type == ChatType.GuildChat && !mine && NavBar.shardedNavBar != null) NavBar.shardedNavBar.hadNewGuildChatMessage = true;
        MainSceneController main = MainSceneController.Instance;
        if (main == null) return;
        if (msg.type == ChatType.FriendChat)
        {
            if (main.ReceviceFriendChatCallBack != null) main.ReceviceFriendChatCallBack(msg.uid, msg.message);
        }
        else if (main.ReceviceCallBack != null) main.ReceviceCallBack();
    }
}
