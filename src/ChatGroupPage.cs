using UnityEngine;


/// <summary>
/// Chat screen hosting the global, guild and private rooms, with one tab each and a new-message
/// marker per tab.
/// </summary>
public class ChatGroupPage : PageControllerBase 
{
	public MessagerControllerPanel messageControl;
	public GuildChatRoomPage guildChatRoopm;
	public ChatRoomPage chatRoom;
	public PrivateChatRoomPage prviatePage;
	
	public GameObject newGlobalMessageTips;
	public GameObject newGuildMessageTips;
	public GameObject newPrivateMessageTips;
	
	public ChatSocket.ChatType type = ChatSocket.ChatType.GlobalChat;
	
	public UIButton[] channelTabs;
	public UIButton globalTab;
	public UIButton guildTab;
	public UIButton privateTab;
	
	public UIPanel buttonPanel;
	
	public bool creatingList;
	public bool titleIn;
	private float switchTime;
	
	public override void pageSignature()
	{
		signature = PageSignature.ChatGroupPage;
	}
	
	public override void Start()
	{
		base.Start();
		destroyWhenPop = true;
		
		this.SetUp(ChatSocket.ChatType.GlobalChat);
		
	}
	
	public void SetUp(ChatSocket.ChatType type)
	{
		#region new message handler
		// This reads the channel being left, before this.type is overwritten below, so its unread
		// flag and marker are cleared on the way out.
		switch(this.type)
		{
		case ChatSocket.ChatType.GlobalChat:	
			ChatSocket.hadNewGlobalMessage = false;
			newGlobalMessageTips.SetActive(false);
			break;
		case ChatSocket.ChatType.GuildChat:
			NavBar.shardedNavBar.hadNewGuildChatMessage = false;
			newGuildMessageTips.SetActive(false);
			break;
		}
		#endregion
		
		
		#region buttons & room type controll
		ChatSocket.ChatType _oldType = this.type;
		this.type = type;
		
		// Any guild history setup still running is halted whichever channel is picked; only the
		// guild branch sets forceStopSetup back to false.
		this.guildChatRoopm.StopAllCoroutines();
        this.guildChatRoopm.forceStopSetup = true;
		UIButton selectedButton = null;
		
		switch(type)
		{
		case ChatSocket.ChatType.GlobalChat:
			this.Title=Localization.Get("global_chatroom");
			selectedButton = globalTab;
			MessagerControllerPanel.iconPetId = MainGameController.RunningGame.playerInfo.LeaderPetData.pet_id;
			messageControl.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Global);
			chatRoom.chatType = ChatSocket.ChatType.GlobalChat;
			ChatSocket.hadNewGlobalMessage = false;
			chatRoom.didAppear();
			chatRoom.SetUpHistory();
			prviatePage.gameObject.SetActive(false);
			break;
		case ChatSocket.ChatType.GuildChat:
			this.Title=Localization.Get("guild_chatroom");
			selectedButton = guildTab;
			messageControl.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.GuildChat);
			// Global and private rooms must not keep receiving the shared talk and receive
			// callbacks that another room registered.
			MainSceneController.Instance.TalkCallBack = MainSceneController.Instance.ReceviceCallBack = null;
			guildChatRoopm.forceStopSetup = false;
			guildChatRoopm.Loading();
			prviatePage.gameObject.SetActive(false);
			NavBar.shardedNavBar.hadNewGuildChatMessage = false;
			break;
		case ChatSocket.ChatType.FriendChat:
			// Only the room being left is cleared. Anything other than global is treated as guild.
			if(_oldType == ChatSocket.ChatType.GlobalChat)
			{
				chatRoom.ClearBubbleList();
			}
			else
			{
				guildChatRoopm.ClearBubbleList();
			}
			this.Title=Localization.Get("private_chatroom");
			selectedButton = privateTab;
			messageControl.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Private);
			MainSceneController.Instance.TalkCallBack = MainSceneController.Instance.ReceviceCallBack = null;
			prviatePage.gameObject.SetActive(true);
			prviatePage.didAppear();
			break;
		}
		
		// Tab sprites swap "Off" and "On" in their names, so every tab sprite name must contain
		// exactly one of these words.
		foreach(UIButton bt in channelTabs)
		{
			if(bt == selectedButton){
				bt.normalSprite = bt.normalSprite.Replace("Off", "On");
			}
			else{
				bt.normalSprite = bt.normalSprite.Replace("On", "Off");
			}
		}
		#endregion
	}
	
	
	void Update()
	{
		// A guild flag raised after the player has left their guild is dropped, so the guild
		// marker cannot stay lit.
		if(NavBar.shardedNavBar.hadNewGuildChatMessage && MainGameController.RunningGame.playerInfo.guildData == null)
		{
			NavBar.shardedNavBar.hadNewGuildChatMessage = false;
		}
		
		// Each branch refreshes the markers of the tabs not on screen. SetActive is called only on
		// a change, not every frame.
		switch(type)
		{
		case ChatSocket.ChatType.GlobalChat:	
			if(newGuildMessageTips.activeSelf != NavBar.shardedNavBar.hadNewGuildChatMessage)
			{
				newGuildMessageTips.SetActive(NavBar.shardedNavBar.hadNewGuildChatMessage);	
			}
			break;
		case ChatSocket.ChatType.GuildChat:
			if(newGlobalMessageTips.activeSelf != ChatSocket.hadNewGlobalMessage)
			{
				newGlobalMessageTips.SetActive(ChatSocket.hadNewGlobalMessage);	
			}		
			break;
		case ChatSocket.ChatType.FriendChat:
			if(newGuildMessageTips.activeSelf != NavBar.shardedNavBar.hadNewGuildChatMessage)
			{
				newGuildMessageTips.SetActive(NavBar.shardedNavBar.hadNewGuildChatMessage);	
			}
			if(newGlobalMessageTips.activeSelf != ChatSocket.hadNewGlobalMessage)
			{
				newGlobalMessageTips.SetActive(ChatSocket.hadNewGlobalMessage);	
			}	
			break;
		}	
		
		
		// The private marker is refreshed in every channel.
		if(newPrivateMessageTips.activeSelf != ChatSocket.hadNewPrivateMessage)
		{
			newPrivateMessageTips.SetActive(ChatSocket.hadNewPrivateMessage);	
		}		
		
	}
	void OnDestroy()
	{
	}
	
	public override void didDisappear()
	{
		base.didDisappear();

        NavBar.shardedNavBar.ShowChatButton(true);
		switch(type)
		{
			case ChatSocket.ChatType.GlobalChat:	
				ChatSocket.hadNewGlobalMessage = false;
				break;
			case ChatSocket.ChatType.GuildChat:
				NavBar.shardedNavBar.hadNewGuildChatMessage = false;
				break;
		}	
	}
	
	public override void didAppear()
	{
		NavBar.shardedNavBar.navTitleBar.Visible(true);
		Utility.ResetRenderOrder(this.messageControl.gameObject, 30);
	}
	
	
	public override void willDisappear (bool isPageIn = false, PageControllerBase nextPage = null)
    {
		base.willDisappear(isPageIn, nextPage);
		
	}
	
	public override void TitleBarAfterIn()
	{ 
		base.TitleBarAfterIn();
		titleIn = true;
	}
	
	public override void TitleBarBeforeOut()
	{
		base.TitleBarBeforeOut();
		titleIn = false;
	}
	
	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();
	
		NavTitleBar navBar = NavBar.shardedNavBar.navTitleBar;
	}
	
	#region Buttons & Other Callbacks
	public void ChangeChatRoom()
	{		
		// Switches are throttled to one per second. The timestamp is taken before the titleIn
		// check, so a tap made while the title bar is out still starts the one-second wait.
		if(Time.time - switchTime > 1 )
		{
			switchTime = Time.time;
			
			if(titleIn)
			{
				// Global and guild toggle into each other. Friend chat runs SetUp on itself again,
				// which reloads the private page.
				switch(type)
				{
				case ChatSocket.ChatType.Battle:
					break;
				
				case ChatSocket.ChatType.LobbyChat:
					break;
				
				case ChatSocket.ChatType.GlobalChat:
					ChatSocket.hadNewGlobalMessage = false;
					SetUp(ChatSocket.ChatType.GuildChat);
					break;
				
				case ChatSocket.ChatType.GuildChat:
					NavBar.shardedNavBar.hadNewGuildChatMessage = false;
					SetUp(ChatSocket.ChatType.GlobalChat);
					break;
				
				case ChatSocket.ChatType.FriendChat:
					SetUp(ChatSocket.ChatType.FriendChat);
					break;
				}
			}
		}
	}
	
	public void SwitchToGlobalChannel()
	{
		// Tapping the tab of the channel already open does nothing and does not reset the
		// throttle.
		if(Time.time - switchTime > 1 && type != ChatSocket.ChatType.GlobalChat )
		{
			switchTime = Time.time;
			
			if(titleIn)
			{
				ChatSocket.hadNewGlobalMessage = false;
				newGlobalMessageTips.SetActive(false);
				SetUp(ChatSocket.ChatType.GlobalChat);
			}
		}
	}
	public void SwitchToGuildChannel()
	{
		if(Time.time - switchTime > 1 && type != ChatSocket.ChatType.GuildChat)
		{
			switchTime = Time.time;
			if(titleIn)
			{
				// Each case gets its own notice. A guild lock shows that lock's Tips; having no
				// guild shows the "noGuild" text.
				if(MainSceneController.Instance.lockGuild != null || MainGameController.RunningGame.playerInfo.guildData == null)
				{
                    string str = (MainSceneController.Instance.lockGuild == null) ? Localization.Get("noGuild") : MainSceneController.Instance.lockGuild.Tips;
                    PopupAlert.ShowAlertMessage(str, 2f, "eb3b1e", 10002);
					return;
				}

				NavBar.shardedNavBar.hadNewGuildChatMessage = false;
				newGuildMessageTips.SetActive(false);
				SetUp(ChatSocket.ChatType.GuildChat);
			}
		}
	}
	
	public void SwitchToPrivateChannel()
	{
		if(Time.time - switchTime > 1 && type != ChatSocket.ChatType.FriendChat )
		{
			switchTime = Time.time;

			if(titleIn)
			{
				if(MainSceneController.Instance.lockFriend != null)
				{
                    string str = MainSceneController.Instance.lockFriend.Tips;
                    PopupAlert.ShowAlertMessage(str, 2f, "eb3b1e", 10002);
					return;
				}
				SetUp(ChatSocket.ChatType.FriendChat);
			}
		}
	}
	#endregion
}
