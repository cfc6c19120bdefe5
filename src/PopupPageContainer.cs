using UnityEngine;

/// <summary>
/// A popup over the pages: it joins the page manager's open popups when it shows and leaves them
/// when it closes; closing (its close button, the back key on the main page, OnClose) destroys it,
/// and onCloseDelegate runs when it is gone.
/// </summary>
public class PopupPageContainer : MonoBehaviour
{
	public delegate void OnCloseDelegate();

	/// <summary>Runs once when the popup closes.</summary>
	public OnCloseDelegate onCloseDelegate;

	public UILabel TitleLabel;

	/// <summary>Where the popup's content goes.</summary>
	public GameObject ContentContainer;

	/// <summary>The popup's close button.</summary>
	public GameObject closeButton;

	bool closed;

	protected virtual void Awake()
	{
		register();
	}

	protected virtual void Start()
	{
		register();
		if (closeButton != null) UIEventListener.Get(closeButton).onClick = (go) => OnClose();
	}

	protected virtual void Update()
	{
	}

	void OnEnable()
	{
		register();
	}

	void OnDestroy()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm != null) pm.removePopupPage(this);
		// the close ends when the popup is gone: then its delegate runs (one set after OnClose too)
		if (!closed) return;
		OnCloseDelegate close = onCloseDelegate;
		onCloseDelegate = null;
		if (close != null) close();
	}

	void register()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm != null && !closed) pm.addPopupPage(this);
	}

	/// <summary>Closes the popup: destroys it, and once it is gone (the end of the frame) runs onCloseDelegate.</summary>
	public virtual void OnClose()
	{
		if (closed) return;
		closed = true;
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm != null) pm.removePopupPage(this);
		Destroy(gameObject);
	}
}
