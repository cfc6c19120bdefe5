using UnityEngine;

/// <summary>The chat button of the nav bar: opens the chat (ChatGroupPage) over the page on screen; its badge tells unread messages.</summary>
public class NavChatButton : NavTweenSlide
{
	public UISprite newMessageIcon;
	public GameObject chatGroupPagePrefab;

	void Update()
	{
		if (newMessageIcon == null) return;
		NavBar nav = NavBar.shardedNavBar;
		bool unread = ChatSocket.hadNewGlobalMessage || ChatSocket.hadNewPrivateMessage || (nav != null && nav.hadNewGuildChatMessage);
		if (newMessageIcon.gameObject.activeSelf != unread) newMessageIcon.gameObject.SetActive(unread);
	}

	/// <summary>A tap: the chat page is pushed (its going away shows this button again).</summary>
	void OnClick()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm == null || chatGroupPagePrefab == null || pm.isChanging || pm._currentDisplayConetentLayer is ChatGroupPage) return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		ChatGroupPage page = ((GameObject)Instantiate(chatGroupPagePrefab)).GetComponent<ChatGroupPage>();
		Visible(false, true);
		pm.PushNewNavPageLayer(page);
	}
}
