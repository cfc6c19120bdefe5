/*
 * Page for picking the PvP tower's Normal or Hard difficulty. Either choice stores the difficulty
 * on the tower manager and then, behind the half-screen loading overlay, pushes a fresh
 * member-selection page. The Hard option's lock state is rechecked both before and after the page
 * appears. The page opens the tower shop directly when the game's restore action points to it or
 * when SwitchToShopPage is called.
 */
using System.Collections;
using UnityEngine;

public class PVPTowerDifficultySelection : PageControllerBase
{
	public PVPTowerMemberSelectionPage pvpTowerMemberSelectionPage;

	public PVPTowerShopPage pvpTowerShopPrefab;

	private PetIconController_v2 petIcon;

	public UITexture hardBanner;

	public UILabel hardUnlockLabel;

	public GameObject hardLockLayer;

	public UIButton hardButton;

	/// <summary>
	/// The difficulty is set before the loading overlay runs the delegate that instantiates the
	/// member-selection page.
	/// </summary>
	public void OnNormalSelected()
	{
		PVPTowerManager.instance.difficulty = PVPTowerDifficulty.Normal;
		Utility.ShowHalfLoadingBeforeFinish(delegate
		{
			PVPTowerMemberSelectionPage pvpTowerMemberSelectionPage = UnityEngine.Object.Instantiate(this.pvpTowerMemberSelectionPage) as PVPTowerMemberSelectionPage;
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(pvpTowerMemberSelectionPage, null, true);
		});
	}

	public void OnHardSelected()
	{
		PVPTowerManager.instance.difficulty = PVPTowerDifficulty.Hard;
		Utility.ShowHalfLoadingBeforeFinish(delegate
		{
			PVPTowerMemberSelectionPage pvpTowerMemberSelectionPage = UnityEngine.Object.Instantiate(this.pvpTowerMemberSelectionPage) as PVPTowerMemberSelectionPage;
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(pvpTowerMemberSelectionPage, null, true);
		});
	}

	/// <summary>
	/// flag is never changed, so the locked branch always greys the banner, shows the lock layer
	/// and hides the button.
	/// </summary>
	private void CheckHardBtnState()
	{
		bool flag = true;
		// When neither condition holds the lock is cleared and the hard button is shown again.
		if (PVPTowerManager.instance.challengableLevel == PVPTowerDifficulty.Normal || MainGameController.RunningGame.playerInfo.Level < ServerSettingManager.SharedManager.pvpTowerHardUnlockLevel)
		{
			if (flag)
			{
				this.hardBanner.color = new Color(0.4f, 0.4f, 0.4f);
			}
			this.hardLockLayer.SetActive(flag);
			this.hardUnlockLabel.gameObject.SetActive(true);
			// Needing a cleared Normal tier takes precedence over the rank message when both
			// conditions hold.
			if (PVPTowerManager.instance.challengableLevel == PVPTowerDifficulty.Normal)
			{
				this.hardUnlockLabel.text = Localization.Get("PVPTower_UnlockByNormal");
			}
			else if (MainGameController.RunningGame.playerInfo.Level < ServerSettingManager.SharedManager.pvpTowerHardUnlockLevel)
			{
				this.hardUnlockLabel.text = Localization.Format("tipsStringFormat_rank", ServerSettingManager.SharedManager.pvpTowerHardUnlockLevel.ToString());
			}
			this.hardButton.gameObject.SetActive(!flag);
		}
		else
		{
			this.hardBanner.color = Color.white;
			this.hardLockLayer.SetActive(false);
			this.hardUnlockLabel.gameObject.SetActive(false);
			this.hardButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Called before appearing so the lock state is set before the page shows; didAppear checks
	/// again.
	/// </summary>
	public override IEnumerator willAppear()
	{
		this.CheckHardBtnState();
		return base.willAppear();
	}

	public override void didAppear()
	{
		this.CheckHardBtnState();
		NavBar.shardedNavBar.navBackButton.Visible(true, true);
		// A pending restore to the tower shop opens the shop as soon as this page appears.
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop)
		{
			this.SwitchToShopPage();
		}
	}

	public override void pageSignature()
	{
		signature = PageSignature.PVPTower;
	}

	public override void TitleBarBeforeIn()
	{
		Title = Localization.Get("PVPTower");
		base.TitleBarBeforeIn();
		NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
		NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("ruleDescription"));
		// Listeners are cleared first so repeated entries do not stack extra rule-description
		// handlers on the shared button.
		navTitleBar.rightBtn.onClick.RemoveAllListeners();
		navTitleBar.rightBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(PVPTowerManager.instance.ShowGamePlay));
		navTitleBar.leftBtn.button.gameObject.SetActive(false);
		navTitleBar.sortBtn.button.gameObject.SetActive(false);
	}

	public override void didDisappear()
	{
		base.didDisappear();
	}

	private void OnDestory()
	{
		Resources.UnloadUnusedAssets();
	}

	public override void Start()
	{
		base.Start();
		startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		// Coming back to this page restores the chat button and keeps the sort button hidden.
		NavBar.shardedNavBar.ShowChatButton(true);
		NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
		navTitleBar.sortBtn.button.gameObject.SetActive(false);
	}

	public void SwitchToShopPage()
	{
		base.StartCoroutine(this.WaitShopPageSetup());
	}

	private IEnumerator WaitShopPageSetup()
	{
		PVPTowerShopPage shopPageObj = UnityEngine.Object.Instantiate(this.pvpTowerShopPrefab) as PVPTowerShopPage;
		// The shop is pushed only after its SetupPage coroutine has finished.
		yield return StartCoroutine(shopPageObj.SetupPage());
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(shopPageObj, null, true);
		yield return null;
	}
}
