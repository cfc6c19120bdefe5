using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A page of the menu's navigation stack (PagesManager): a root page (a bottom tab's page, the
/// chapter map) or a page pushed over another. The manager runs its steps: loading, then willAppear
/// (coroutines), didAppear; willDisappear and didDisappear when it is covered or popped, WillBeBack
/// when the page over it is popped. Its title and startup modes set the nav bar while it shows.
/// </summary>
public class PageControllerBase : MonoBehaviour
{
	/// <summary>How the content panel fits the screen.</summary>
	public enum contentFitType
	{
		full,
		betweenBars,
	}

	/// <summary>Which page this is (pageSignature sets it).</summary>
	public PageSignature signature;
	/// <summary>The page's signature (as signature).</summary>
	public PageSignature Signature { get { return signature; } }
	/// <summary>The colour of the cover shown while the page comes in.</summary>
	public PagesManagerLayerMaskColor TransitionMaskColor = PagesManagerLayerMaskColor.Black;

	/// <summary>The page's title (the title bar shows it); Title also writes it on the bar now.</summary>
	public string title = string.Empty;

	/// <summary>The bars this page shows.</summary>
	public NavBar.NavBarMode startupUIMode = NavBar.NavBarMode._0Normal;

	/// <summary>The title bar's function buttons this page shows.</summary>
	public NavBar.TtileBarUIMode startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;

	/// <summary>A root page starts a new stack: the pages under it are taken away when it is pushed.</summary>
	public bool isRootPage;

	/// <summary>Destroyed when popped (else kept, inactive, for the next push).</summary>
	public bool destroyWhenPop;

	/// <summary>Set once the page has appeared for the first time.</summary>
	public bool alreadyAppear;

	/// <summary>The panel holding the page's content.</summary>
	public UIPanel ContentPanel;

	/// <summary>When set, the back button runs it instead of popping the page.</summary>
	[NonSerialized]
	public Action backButtonHandler;

	/// <summary>The page manager of the main scene.</summary>
	protected PagesManager pageManager { get { return MainGameController.RunningGame.pageManager; } }

	protected PagesManager pagesManager { get { return MainGameController.RunningGame.pageManager; } }

	public bool IsRootPage { get { return isRootPage; } }

	public NavBar.NavBarMode StartupUIMode
	{
		get { return startupUIMode; }
		set { startupUIMode = value; }
	}

	/// <summary>The page's title; setting it shows it on the title bar when this page is on screen.</summary>
	public string Title
	{
		get { return title; }
		set
		{
			title = value;
			if (NavBar.shardedNavBar != null && pageManager != null && pageManager._currentDisplayConetentLayer == this)
				NavBar.shardedNavBar.SetTitleText(value);
		}
	}

	public virtual void Awake()
	{
		pageSignature();
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>Sets signature to the page's own value.</summary>
	public virtual void pageSignature()
	{
	}

	public void SetSignature(PageSignature signature)
	{
		this.signature = signature;
	}

	/// <summary>Loads what the page shows before it appears (the page manager runs it before willAppear).</summary>
	protected virtual IEnumerator loading()
	{
		yield break;
	}

	/// <summary>The page's loading step, as the page manager runs it.</summary>
	public IEnumerator RunLoading()
	{
		return loading();
	}

	/// <summary>The page is about to show (after loading); it is on screen once this ends.</summary>
	public virtual IEnumerator willAppear()
	{
		yield break;
	}

	public virtual void didAppear()
	{
		alreadyAppear = true;
		// a page restored after a battle carries the restore on
		if (MainGameController.RunningGame != null && MainGameController.RunningGame.RestorePageAction.PageId != RestorePageId.None)
			restorePageActionImplementation();
	}

	/// <summary>The page goes away: covered by nextPage (isPageIn) or popped.</summary>
	public virtual void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
	}

	public virtual void didDisappear()
	{
	}

	/// <summary>The page over this one was popped: this one shows again.</summary>
	public virtual void WillBeBack()
	{
	}

	public virtual void TitleBarBeforeIn()
	{
	}

	public virtual void TitleBarAfterIn()
	{
	}

	public virtual void TitleBarBeforeOut()
	{
	}

	public virtual void TitleBarAfterOut()
	{
	}

	/// <summary>Carries on the running game's page restore (after a battle) from this page.</summary>
	public virtual void restorePageActionImplementation()
	{
	}

	/// <summary>The device's back key: true when the page handled it itself.</summary>
	public virtual bool HandleHwBack()
	{
		return false;
	}

	/// <summary>False keeps the page on screen when the back button is tapped.</summary>
	public virtual bool canCloseThisPage()
	{
		return true;
	}

	/// <summary>Fits the content panel to the screen less the offsets (full: the whole screen).</summary>
	protected virtual void resizeContentPanel(RectOffset offsetZone, contentFitType fitType)
	{
		if (ContentPanel == null) return;
		float width = Screen.width - offsetZone.left - offsetZone.right;
		float height = Screen.height - offsetZone.top - offsetZone.bottom;
		if (fitType == contentFitType.betweenBars) height -= 260f;
		ContentPanel.SetRect(0f, 0f, width, height);
	}
}
