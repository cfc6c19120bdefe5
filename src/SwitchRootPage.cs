using System;

/// <summary>
/// A blank root page put up while the main scene switches its root (it covers the old stack):
/// didAppearCallBack runs once it is on screen.
/// </summary>
public class SwitchRootPage : PageControllerBase
{
	public Action didAppearCallBack;

	public override void Awake()
	{
		base.Awake();
		isRootPage = true;
		destroyWhenPop = true;
		startupUIMode = NavBar.NavBarMode._NoBars;
	}

	public override void pageSignature()
	{
		signature = PageSignature.SwitchRootPage;
	}

	public override void didAppear()
	{
		base.didAppear();
		Action callback = didAppearCallBack;
		didAppearCallBack = null;
		if (callback != null) callback();
	}

	public override void didDisappear()
	{
		base.didDisappear();
		Destroy(gameObject);
	}
}
