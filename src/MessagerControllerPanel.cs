/*
 * Runs a chat input panel with a slide-in emoji or preset-message picker and a free-text box, and
 * sends the result through ChatSocket or, for guild chat, through an HTTP API request. The current
 * DisplayMode picks the layout used by resetPage, openTemplatePanel and closeTemplatePanel, and
 * sets the send cooldown length. Each send stores a unix-second deadline in a static field that
 * every instance shares; while talkCoolDown is set, Update polls that deadline every frame to lock
 * the input and show the seconds left. showTemplateAnimation decides whether to open, close or
 * swap the picker, and the picker's send callback comes back into onSendTemplateMessage. Incoming
 * battle chats are drawn as bubbles above the sender's pet holder.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class MessagerControllerPanel : MonoBehaviour

    {
        /// <summary>
        /// Target Y for the picker when it slides in in every mode except Battle, which uses a
        /// fixed -327 instead.
        /// </summary>
        public float templatePanelShowY = -232;
        /// <summary>
        /// Y at which resetPage parks the text input container in Lobby and GuildChat modes.
        /// </summary>
        public float msgInputPanelShowY = -524;

        public Coop_LinkMatch coopgame;
        [SerializeField]
        GuildChatRoomPage guildChatRoom;
        /// <summary>
        /// Read once by resetPage in Awake, so the inspector value decides the first layout;
        /// DisplayModeUpdate changes it later without re-laying out the panel.
        /// </summary>
        public DisplayMode mode = DisplayMode.Battle;
        [SerializeField]
        UIWidget blocker;
        [SerializeField]
        UIWidget chatTemplateContainer;
        [SerializeField]
        UIWidget TextInputContainer;
        [SerializeField]
        UIWidget battleModeContainer;
        [SerializeField]
        UIInput inputField;
        [SerializeField]
        UISprite btn_battle_chat;

        /// <summary>
        /// Sent along with Lobby and Global messages, and with typed Private messages in onSubmit.
        /// </summary>
        public static string iconPetId;

        /// <summary>
        /// Set before any tween starts, so a second click during an animation already sees the new
        /// state.
        /// </summary>
        bool isOpenTemplate = false;
        public bool IsOpenTemplate
        {
            get { return isOpenTemplate; }
        }
        ChatTemplateDisplayController.TemplateMode templateMode = ChatTemplateDisplayController.TemplateMode.None;

        /// <summary>
        /// Grows by one for each received chat and is passed to the bubble, so every new bubble
        /// gets a larger value than the one before; Awake resets it to zero.
        /// </summary>
        public static int depthcount = 0;

        /// <summary>
        /// Seconds added to the current unix time on each send. DisplayModeUpdate sets 3 for Lobby,
        /// 5 for GuildChat, Global and Private, and 0 for Battle.
        /// </summary>
        private long TALK_COOL_DOWN = 3;
        /// <summary>
        /// While true, Update re-checks the channel deadline every frame and the emoji and preset
        /// buttons ignore clicks; Update clears it once the deadline has passed.
        /// </summary>
        bool talkCoolDown = false;
        /// <summary>
        /// Unix-second deadlines, one per channel, written as CurrentUnixTime() + TALK_COOL_DOWN
        /// when a message is sent.
        /// </summary>
        public static long coopTalkCoolDownCount = 0;
        public static long globaltalkCoolDownCount = 0;
        public static long privateTalkCoolDownCount = 0;
    public static long guildTalkCoolDownCount = 0;

    public enum DisplayMode
    {
        Battle,
        GuildChat,
        Lobby,
        Global,
        Private
    }
    
    void Awake() {
        resetPage();
        inputField.label.text = Localization.Get("chatroom_tips");
            // Routes picks from the template picker into onSendTemplateMessage.
            chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().OnSendMessage = onSendTemplateMessage;
            inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
            depthcount = 0;
        }

        /// <summary>
        /// Also sets talkCoolDown so the next Update re-evaluates the input for the new channel.
        /// For example, switching to Global when globaltalkCoolDownCount is already in the past
        /// makes Update re-enable the input and clear the flag.
        /// </summary>
        public void DisplayModeUpdate(DisplayMode mode) {
            this.mode = mode;
            switch (mode) {
                case DisplayMode.Lobby:
                    TALK_COOL_DOWN = 3;
                    break;
                case DisplayMode.GuildChat:
                case DisplayMode.Global:
                case DisplayMode.Private:
                    TALK_COOL_DOWN = 5;
                    break;
                default:
                    TALK_COOL_DOWN = 0;
                    break;
            }

            talkCoolDown = true;
        }
       


        internal void ReceivceChat(ChatSocket.ChatMessage chat) {
            // Chats are dropped after switching to single play or when the sender's uid is in the
            // kicked list.
            if (coopgame.switchToSingle) return;
            if(coopgame.coopKicked.Contains(chat.uid))return;
            var holder = coopgame.GetPetHolder(chat.seat);
            // Incremented even when no pet holder exists for the seat.
            depthcount++;
            if (holder != null) {
                var bubble = holder.GetComponentInChildren<ChatBubble>();
                // Emoji messages are placed at y 32 and passed 44; plain text sits at y 36 and is
                // passed 22.
                if (UIEmojiLabel.HasEmoji(chat.message)) {
                    bubble.message.transform.localPosition = new Vector3(0, 32, 0);
                    bubble.saySomthing(chat.message, 44, depthcount);
                } else {
                    bubble.message.transform.localPosition = new Vector3(0, 36, 0);
                    bubble.saySomthing(chat.message, 22, depthcount);
                }
            }
        }

        void Start() {
        }

        void Update() {
            // Closes the picker once the coop game has ended.
            if (coopgame != null && coopgame._gameEnd && isOpenTemplate) {
                closeMessager();
            }
            if (talkCoolDown || (mode == DisplayMode.Private && ChatSocket.Instance.targetFriendUserId == string.Empty)) {
                // Private chat with no target friend keeps the input locked and returns before the
                // cooldown check, leaving talkCoolDown unchanged.
                if (mode == DisplayMode.Private && ChatSocket.Instance.targetFriendUserId == string.Empty) {
                    inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
                    inputField.GetComponent<BoxCollider>().enabled = false;
                    return;
                }
                long lastCoolCount = 0;
                switch (mode) {
                    case DisplayMode.Lobby:
                        lastCoolCount = coopTalkCoolDownCount;
                        break;
                    case DisplayMode.Global:
                        lastCoolCount = globaltalkCoolDownCount;
                        break;
                    case DisplayMode.GuildChat:
                        lastCoolCount = guildTalkCoolDownCount;
                        break;
                    // Battle mode also falls through to the private deadline.
                    default:
                        lastCoolCount = privateTalkCoolDownCount;
                        break;
                }
                long unix = Utility.CurrentUnixTime();
                // The comparison is strict. With a deadline of 1005 the label shows " (3)" at unix
                // time 1002 and " (0)" at 1005, and the input only unlocks at 1006.
                if (lastCoolCount < unix) {
                    inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
                    inputField.GetComponent<BoxCollider>().enabled = true;
                    talkCoolDown = false;
                } else {
                    inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50") + " (" + Mathf.CeilToInt(lastCoolCount - unix) + ")";
                    inputField.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        public void closeMessager() {
            // Cleared before the close coroutine starts, so a following open is treated as a fresh
            // open.
            isOpenTemplate = false;
            StartCoroutine(closeTemplatePanel());
        }

        /// <summary>
        /// In a coop game, opening is allowed only after entry and before the game ends. Any mode
        /// other than Emoji opens the preset list.
        /// </summary>
        public void openMessager(ChatTemplateDisplayController.TemplateMode mode) {
            if (coopgame != null) {
                if(!coopgame.alreadyEntry)return;
                if (coopgame._gameEnd) return;
            }
            StartCoroutine(showTemplateAnimation(mode == ChatTemplateDisplayController.TemplateMode.Emoji));
        }

        #region ClickEvents
        public void OnClick_Emoji()
        {
        if (coopgame != null && coopgame._gameEnd) return;
        if (talkCoolDown) return;
        StartCoroutine(showTemplateAnimation(true));
        }

        public void OnClick_TemplateMsg()
        {
        if (coopgame != null && coopgame._gameEnd) return;
        if (talkCoolDown) return;
        StartCoroutine(showTemplateAnimation(false));
        }

        #endregion

        /// <summary>
        /// If the picker is open with the same kind requested, it closes. If the other kind is
        /// requested, it slides out, swaps content and slides back in. If it is closed, it opens
        /// with the requested kind. A templateMode of None counts as the preset kind, so a preset
        /// request while in None closes the panel.
        /// </summary>
        IEnumerator showTemplateAnimation(bool isEmoji = false)
        {
            if (isOpenTemplate)
            {
                if ((templateMode == ChatTemplateDisplayController.TemplateMode.Emoji && isEmoji == true) || (templateMode != ChatTemplateDisplayController.TemplateMode.Emoji && isEmoji == false))
                {
                    isOpenTemplate = false;
                    yield return StartCoroutine(closeTemplatePanel());
                }
                else if (templateMode != ChatTemplateDisplayController.TemplateMode.Emoji && isEmoji == true)
                {
                    templateMode = ChatTemplateDisplayController.TemplateMode.Emoji;
                    yield return StartCoroutine(closeTemplatePanel());
                    chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                    yield return StartCoroutine(openTemplatePanel());
                }
                else if (templateMode == ChatTemplateDisplayController.TemplateMode.Emoji && isEmoji == false)
                {
                    templateMode = ChatTemplateDisplayController.TemplateMode.PresetMsg;
                    yield return StartCoroutine(closeTemplatePanel());
                    chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                    yield return StartCoroutine(openTemplatePanel());
                }
            }
            else
            {
                isOpenTemplate = true;
                if (isEmoji == true)
                {
                    templateMode = ChatTemplateDisplayController.TemplateMode.Emoji;

                    chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                    // Not awaited, so the coroutine ends while the slide-in is still running.
                    StartCoroutine(openTemplatePanel());
                }
                else
                {
                    templateMode = ChatTemplateDisplayController.TemplateMode.PresetMsg;

                    chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                    StartCoroutine(openTemplatePanel());
                }
            }
        }

        IEnumerator closeTemplatePanel()
        {
            // Slides the picker to just below its panel. With a height of 200 the target Y is -568
            // - 100 - 20 = -688.
            CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, -568 - chatTemplateContainer.height / 2 - 20, 0), 0.15f, 0, UITweener.Style.Once, UITweener.Method.Linear);
            switch (mode)
            {
                case DisplayMode.Battle:
                    // Only Battle also fades out the picker and the text input, because resetPage
                    // keeps both transparent in that mode.
                    CommonMethod.faldInOut(chatTemplateContainer.gameObject, 0.0f, 0.15f, delay: 0, style: UITweener.Style.Once, method: UITweener.Method.EaseOut);
                    CommonMethod.faldInOut(TextInputContainer.gameObject, 0.0f, 0.2f, delay: 0, style: UITweener.Style.Once, method: UITweener.Method.EaseOut);
                    break;
                case DisplayMode.Lobby:
                case DisplayMode.GuildChat:
                    break;
            }
            // Waits out the 0.15 s slide before hiding the blocker, so the blocker stays up until
            // the panel has left.
            yield return new WaitForSeconds(0.15f);
            blocker.gameObject.SetActive(false);
            yield return null;
        }

        IEnumerator openTemplatePanel()
        {
            switch (mode)
            {
                case DisplayMode.Battle:
                    // The slide takes 0.3 s; the fade-in starts halfway through and the blocker
                    // appears when the slide ends.
                    CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, -327, 0), 0.3f, 0, UITweener.Style.Once, UITweener.Method.EaseOut);
                    yield return new WaitForSeconds(0.15f);
                    CommonMethod.faldInOut(chatTemplateContainer.gameObject, 1.0f, 0.15f, delay: 0, style: UITweener.Style.Once, method: UITweener.Method.EaseOut);
                    yield return new WaitForSeconds(0.15f);
                    blocker.gameObject.SetActive(true);
                    break;
                case DisplayMode.Lobby:
                case DisplayMode.GuildChat:
                case DisplayMode.Global:
                case DisplayMode.Private:
                    // Global and Private get a slide only, with no fade, relying on the picker
                    // already being opaque.
                    CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, templatePanelShowY, 0), 0.15f, 0, UITweener.Style.Once, UITweener.Method.EaseOut);
                    yield return new WaitForSeconds(0.15f);
                    blocker.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

        }

        void resetPage()
        {
            blocker.gameObject.SetActive(false);
            // Global and Private change nothing here except hiding the blocker.
            switch (mode)
            {
                case DisplayMode.Battle:
                    chatTemplateContainer.transform.localPosition = new Vector3(0, -705, 0);
                    chatTemplateContainer.alpha = 0;

                    // Battle parks the input container below the 568 line and hides it with zero
                    // alpha.
                    TextInputContainer.transform.localPosition = new Vector3(0, (-568 - TextInputContainer.height / 2 - 45), 0);
                    TextInputContainer.alpha = 0;

                    break;
                case DisplayMode.Lobby:
                case DisplayMode.GuildChat:
                    chatTemplateContainer.transform.localPosition = new Vector3(0, (-568 - chatTemplateContainer.height / 2 - 20), 0);
                    chatTemplateContainer.alpha = 1;
                    // In Lobby and GuildChat the picker stays opaque, its bottom element is
                    // hidden, and the text input stays visible at msgInputPanelShowY.
                    chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().bottom.gameObject.SetActive(false);

                    TextInputContainer.transform.localPosition = new Vector3(0, msgInputPanelShowY, 0);
                    TextInputContainer.alpha = 1;
                    break;
            }

        }

        void onSendTemplateMessage(string msg) {
            if (mode == DisplayMode.Battle)
            {
                // Battle sends without a cooldown deadline and without setting talkCoolDown.
                ChatSocket.Talk(msg, ChatSocket.ChatType.Battle, string.Empty);
            } else if (mode == DisplayMode.Lobby || mode == DisplayMode.Global || mode == DisplayMode.Private) {
                switch (mode) {//依模式送出訊息
                    case DisplayMode.Lobby://聯機
                        ChatSocket.Talk(msg, ChatSocket.ChatType.LobbyChat, iconPetId);
                        coopTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                        break;
                    case DisplayMode.Global://世界頻道
                        // Global chat needs level 10 or more; a lower level only shows an alert,
                        // and no deadline is written.
                        if (MainGameController.RunningGame.playerInfo.Level < 10) {
                            PopupAlert.ShowAlertMessage(Localization.Format("unlock_require_18", 10));
                        } else {
                            ChatSocket.Talk(msg, ChatSocket.ChatType.GlobalChat, iconPetId);
                            globaltalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                        }
                        break;
                    case DisplayMode.Private://悄悄話
                        if(ChatSocket.Instance.targetFriendUserId != string.Empty){
                            ChatSocket.Talk(msg, ChatSocket.ChatType.FriendChat,string.Empty);
                            privateTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                        }else{
                            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
                        }
                        break;
                }
                // Set even when a send was refused, so Update re-checks the lock on the next
                // frame.
                talkCoolDown = true;
            } else if (mode == DisplayMode.GuildChat) {//公會
                // Guild chat goes through sendToServer over HTTP instead of ChatSocket.
                guildTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                talkCoolDown = true;
            StartCoroutine(sendToServer(msg));
            }
            // Every template send, refused or not, ends by closing the picker.
            closeMessager();
        }
        
        #region Input Panel

        /// <summary>
        /// 輸入框監聽
        /// </summary>
        public void onInputChanged()
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
            // Strips emoji from typed text on every change, so only the picker can add them.
            inputField.value = Config.RemoveEmoji(inputField.value);
        }

        /// <summary>
        /// 送出訊息
        /// </summary>
        public void onSubmit()
        {
            // The trimmed copy only decides whether to send; the untrimmed inputField.value is
            // what goes out, and whitespace-only input sends nothing.
            string msg = inputField.value.Trim();
            if (isOpenTemplate)
            {
                // Starts the close tween without clearing isOpenTemplate; Lobby, Global and
                // Private clear it later through closeMessager.
                StartCoroutine(closeTemplatePanel());
            }

            if (!string.IsNullOrEmpty(msg))
            {
				if (mode == DisplayMode.Lobby || mode == DisplayMode.Global || mode == DisplayMode.Private)
                {
					switch (mode) {//依模式送出訊息
						case DisplayMode.Lobby://聯機
							ChatSocket.Talk(inputField.value, ChatSocket.ChatType.LobbyChat, iconPetId);
							coopTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
							break;
						case DisplayMode.Global://世界頻道
                            if (MainGameController.RunningGame.playerInfo.Level < 10) {
                                PopupAlert.ShowAlertMessage(Localization.Format("unlock_require_18", 10));
                            } else {
                            ChatSocket.Talk(inputField.value, ChatSocket.ChatType.GlobalChat, iconPetId);
                                globaltalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                            }
                            break;
						case DisplayMode.Private://悄悄話
                            if(ChatSocket.Instance.targetFriendUserId != string.Empty){
                                ChatSocket.Talk(inputField.value, ChatSocket.ChatType.FriendChat, iconPetId);
                                privateTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                            }else{
                                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
                            }
							break;
					}
                    // The box is cleared even when the send was refused, such as a level below 10
                    // or no private target.
                    inputField.value = string.Empty;
                    talkCoolDown = true;

					if (IsOpenTemplate) {
						closeMessager ();
					}
                }
                else if (mode == DisplayMode.GuildChat) {//公會
                guildTalkCoolDownCount = Utility.CurrentUnixTime() + TALK_COOL_DOWN;
                talkCoolDown = true;
                // In guild mode the box is cleared only by the success callback in sendToServer,
                // so text stays after a failed request.
                StartCoroutine(sendToServer(inputField.value));
                }
            }
        }
        #endregion

        /// <summary>
        /// Posts the message with the current guild chat log id, after passing it through
        /// Config.MessageRule. On success, a "message" node in the response is handed to
        /// guildChatRoom.setupHistory and the input is cleared; on failure the error is traced and
        /// the input kept. Both callbacks hide the loading indicator.
        /// </summary>
        IEnumerator sendToServer(string msg)
        {
            Hashtable param = new Hashtable();
            param.Add("log_id", guildChatRoom.currentChatID);
            param.Add("message", Config.MessageRule(msg));
            APIRequest req = new APIRequest(APIPath.GuildChatRoom_SendMessage, NetworkHandler.HTTP_METHOD_POST, param);
            Utility.showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(req, (responseJSONNode) => {
                if (responseJSONNode["message"] != null && guildChatRoom != null) {
                    StartCoroutine(guildChatRoom.setupHistory(responseJSONNode["message"]));
                }

                inputField.value = string.Empty;
                Utility.hideHalfLoadingIndicator();
            }, (www, apiError) => {
                Utility.Trace("Update chat room fail!!!!!");
                Utility.hideHalfLoadingIndicator();
            }, true);
            // The request is driven by callbacks, so this coroutine finishes after one frame
            // without waiting for the response.
            yield return null;
        }

    }
