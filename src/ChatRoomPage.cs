/*
 * Shows one chat room's messages as a scrolling table of bubbles, and stores per-user chat
 * template text. When the page appears, it sets a receive callback on the main scene controller
 * that rebuilds the history. For non-global chat types, that same callback is also used as the
 * talk callback. SetUpHistory restarts a single coroutine that matches bubbleList to the message
 * list for chatType and waits for every bubble to report ready. It then lays out the table and
 * resets the scroll view. ChatSystemConfig reads template text from PlayerPrefs, keyed by user ID,
 * and falls back to localized defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class ChatRoomPage : PageControllerBase 
{
	#region static
	public bool isLobbyRoom;
	/// <summary>
	/// Set in Awake and cleared in didDisappear, so it is null once the page has gone.
	/// </summary>
	public static ChatRoomPage instance;
	#endregion
	
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UITable table;
	[SerializeField] private SymeniaDragScrollView _dragScrollView;
	[SerializeField] private UIProgressBar progressBar;
	[SerializeField] private GameObject chatBubblePrefab;
	[SerializeField] private GameObject manageMessagePrefab;
	
	/// <summary>
	/// Only gives each created bubble a distinct object name; ClearBubbleList does not reset it.
	/// </summary>
	public int index;
	/// <summary>
	/// Kept in the same order as the message list for chatType, because setupHistory pairs bubbles
	/// and messages by index.
	/// </summary>
	private List<ChatBubble_Room> bubbleList = new List<ChatBubble_Room>();
	
	
	
	public ChatSocket.ChatType chatType = ChatSocket.ChatType.GlobalChat;
	public int currentChatID = -1;
		
	/// <summary>
	/// Handle to the running history coroutine, so that a new SetUpHistory call can stop it before
	/// starting another.
	/// </summary>
	private IEnumerator _setHistoryCoroutine;
	public bool isFirstTime = true;
	
	public override void pageSignature()
	{
		signature = PageSignature.GuildChatRoomPage;
	}
	
	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		this.Title = Localization.Get("chatRoom");
		PlayerData _playerInfo = MainGameController.RunningGame.playerInfo;
		destroyWhenPop = true;
	}
	
	void OnDestroy()
	{
		
	}
	
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// Leaves the co-op room and tears down the global socket only when both instances
			// exist.
			if(GlobalSocket.Instance != null && CoopRoomSocket.Instance != null)
			{
				CoopRoomSocket.Leave();
				GlobalSocket.Instance.SelfDestroy();
			}
		}
	}
	
	protected override IEnumerator loading()
	{
		yield return 0;
	}
	

	
	public override void willDisappear (bool isPageIn = false, PageControllerBase nextPage = null)
	{
	}

    public void ClearBubbleList()
    {  
		// GetComponentsInChildren also returns the table's own transform, so the check below keeps
		// the table and destroys only its contents.
		var trans = table.GetComponentsInChildren<Transform>();

		foreach (var tran in trans)
		{
			if (tran != table.transform)
			{
				Destroy(tran.gameObject);
			}
		}
		this.bubbleList.Clear();
    }
	
	public override void didDisappear ()
	{
		base.didDisappear ();
		instance = null;
	}
	
	public override void didAppear ()
	{
		// Lobby chat keeps its existing bubbles and shows the title bar; every other type starts
		// from an empty table.
		if(chatType == ChatSocket.ChatType.LobbyChat)
		{
			NavBar.shardedNavBar.navTitleBar.Visible(true);
		}	
		else
		{
			ClearBubbleList();
		}
		
		MainSceneController.Instance.ReceviceCallBack = () => {
				SetUpHistory();
			};
		MainSceneController.Instance.TalkCallBack = null;
		
		if(chatType == ChatSocket.ChatType.GlobalChat)
		{
			MainSceneController.Instance.TalkCallBack = null;
		}
		else
		{
			// Non-global chats also rebuild the history when a talk event arrives.
			MainSceneController.Instance.TalkCallBack = MainSceneController.Instance.ReceviceCallBack;
		}
		
        if (isFirstTime)
        {
            // The isFirstTime flag limits the render-order bump to the page's first appearance.
            Utility.AddRenderOrder(this.gameObject, 10);
            isFirstTime = false;
        }

		
	}
	
	public void SetUpHistory()
	{
		if(_setHistoryCoroutine != null)
		{
			StopCoroutine (_setHistoryCoroutine);
		}
		_setHistoryCoroutine = setupHistory();
		StartCoroutine (_setHistoryCoroutine);
	}
	
	public IEnumerator setupHistory()
	{
		List<ChatSocket.ChatMessage> messageList = ChatSocket.Get(chatType);
		// With no list for this chat type, nothing is rebuilt and the loading indicator is left
		// untouched.
		if ( messageList != null )
		{

            Utility.showLoadingIndicator(false, 0.5f);
			// Equal counts drop the oldest bubble so the next block runs. For example, 20 messages
			// and 20 bubbles leave 19 bubbles, index 19 gets a new bubble, and indices 0 to 18 are
			// refreshed where the sender or text differ.
			if (messageList.Count > 0 && bubbleList.Count == messageList.Count)
			{
				GameObject removeOne = bubbleList[0].gameObject;
				bubbleList.RemoveAt(0);
				GameObject.Destroy(removeOne);
			}

			if (messageList.Count > bubbleList.Count)
			{
				int diff = messageList.Count - bubbleList.Count;
				
				for (int i = 0; i < messageList.Count; i++)
				{
					ChatSocket.ChatMessage msg = messageList[i];

					// New bubbles are made only for indices past the current count; existing ones
					// are redrawn only when the sender name or text changed.
					if (i >= bubbleList.Count)
					{
						//create bubble
						GameObject chatBubble = GameObject.Instantiate(chatBubblePrefab) as GameObject;

						chatBubble.name = "chatBubble_" + index;
						index++;

						if (chatBubble != null)
						{
							// Parks the bubble far off-screen until table.Reposition places it.
							chatBubble.transform.localPosition = new Vector3(-5000, -5000, 0);
							ChatBubble_Room bubble = chatBubble.GetComponent<ChatBubble_Room>();
							if (bubble != null)
							{
								bubble.SetupBubble(msg);
								bubbleList.Add(bubble);
								bubble.transform.parent = table.transform;
								bubble.transform.localPosition = new Vector3(-5000, -5000, 0);
								bubble.transform.localScale = Vector3.one;
							}
						}
					}
					else
					{
						var b = bubbleList[i];
						if (b.senderName != msg.who || b.message != msg.message)
						{
							b.SetupBubble(msg);
						}
					}
				}
			}
			
			if(bubbleList != null)
			{
				if (bubbleList.Count > 0)
				{
					for (int bubbleIndex = 0; bubbleIndex < bubbleList.Count; bubbleIndex++)
					{
						// Waits frame by frame until every bubble is ready, so the table is laid
						// out with final sizes; a bubble that never becomes ready stalls the
						// coroutine here.
						while (bubbleList[bubbleIndex].isReady == false)
						{
							yield return new WaitForEndOfFrame();
						}
					}
				}
			}
			
			
			table.Reposition();
			scrollView.ResetPosition();
			
			// Deactivating and reactivating the scroll view runs its disable and enable handlers
			// again after the layout.
			scrollView.gameObject.SetActive(false);
			scrollView.gameObject.SetActive(true);
			
			_dragScrollView.resizeCollisionBox();
			progressBar.value = 1;
			
            Utility.hideHalfLoadingIndicator();
		}
	}
}

public class ChatSystemConfig
{
	/// <summary>
	/// In preset mode, ID 7 reads the key "&lt;UserID&gt;_chat_template_07" and falls back to the
	/// localized "chat_template_07". In emoji mode, ID 7 gives "$F007". Any other mode gives an
	/// empty string.
	/// </summary>
	public static string loadTemplateString(int tenplateID, ChatTemplateDisplayController.TemplateMode mode = ChatTemplateDisplayController.TemplateMode.PresetMsg)
	{
		if(mode == ChatTemplateDisplayController.TemplateMode.PresetMsg)
		{
			PlayerData player = MainGameController.RunningGame.playerInfo;
			if(player != null)
			{
				string key = player.UserID + "_chat_template_" + tenplateID.ToString("D2");
				if(PlayerPrefs.HasKey(key))
				{
					return PlayerPrefs.GetString(key);
				}
				else
				{
					return Localization.Get("chat_template_" + tenplateID.ToString("D2"));
				}
			}
			else
			{
				return Localization.Get("chat_template_" + tenplateID.ToString("D2"));
			}
		}
		else if(mode == ChatTemplateDisplayController.TemplateMode.Emoji)
		{
			return "$F" + tenplateID.ToString("D3");
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Uses the same key as loadTemplateString; a null or empty string deletes the key, so loading
	/// falls back to the localized default. Nothing is stored without player info.
	/// </summary>
	public static void saveTemplateString(int tenplateID, string templateString)
	{
	    PlayerData player = MainGameController.RunningGame.playerInfo;
		if(player != null)
		{
			string key = player.UserID + "_chat_template_" + tenplateID.ToString("D2");
			if(string.IsNullOrEmpty(templateString))
			{
				PlayerPrefs.DeleteKey(key);
			}
			else
			{
				PlayerPrefs.SetString(key, templateString);
			}
			PlayerPrefs.Save();
		}
	}
}
