/*
 * Popup that offers the PvP arena, the PvP tower and death match. Start greys out the tower below
 * its unlock level. It also starts a coroutine that hides death match when there is neither a
 * season nor a start time. Otherwise the coroutine keeps death match locked until a season exists
 * and refreshes its label every second until it has ended.
 */
using System.Collections;
using UnityEngine;

public class PVPModeSelection : PopupPageContainer
{
	public PVPTowerDifficultySelection difficultySelection;

	public UISprite pvpTowerLockIcon;

	public UITexture pvpTowerBtn;

	public UISprite deathMatchLockIcon;

	public UIButton deathMatchBtn;

	public UILabel deathMatchTimeLabel;

	public bool deathMatchOpen;

	public new void Start()
	{
		base.Start();
		// Below the unlock level the tower button is only greyed and marked with a lock; its click
		// handler still switches pages.
		if (MainGameController.RunningGame.playerInfo.Level < ServerSettingManager.SharedManager.pvpTowerNormalUnlockLevel)
		{
			this.pvpTowerLockIcon.gameObject.SetActive(true);
			this.pvpTowerBtn.color = new Color(0.4f, 0.4f, 0.4f);
		}
		else
		{
			this.pvpTowerLockIcon.gameObject.SetActive(false);
		}
		StartCoroutine(this.UpdateDeathMatch());
	}

	private IEnumerator UpdateDeathMatch()
	{
		// No season and no start time means no death match at all, so all three of its widgets are
		// hidden and the coroutine ends.
		if (DeathMatchManager.instance.season == 0 && DeathMatchManager.instance.startTime < 1)
		{
			this.deathMatchLockIcon.gameObject.SetActive(false);
			this.deathMatchBtn.gameObject.SetActive(false);
			this.deathMatchTimeLabel.gameObject.SetActive(false);
			yield break;
		}
		WaitForSeconds wos = new WaitForSeconds(1f);
		bool loop = true;
		this.deathMatchOpen = (DeathMatchManager.instance.season != 0);
		this.deathMatchLockIcon.gameObject.SetActive(!this.deathMatchOpen);
		this.deathMatchBtn.isEnabled = this.deathMatchOpen;
		while (loop)
		{
			// While open the label shows time left; a remaining time of zero or less outside the
			// open window ends the loop, otherwise the label counts down to the start.
			bool inTime = DeathMatchManager.instance.IsOpen;
			if (inTime)
			{
				this.deathMatchTimeLabel.text = Localization.Format("questTimeLeft", Utility.TimeLeftString(DeathMatchManager.instance.GetRemainTime));
			}
			else if (DeathMatchManager.instance.GetRemainTime <= 0)
			{
				this.deathMatchTimeLabel.text = Localization.Get("ended");
				loop = false;
			}
			else
			{
				this.deathMatchTimeLabel.text = Localization.Format("BeforeStartTime", Utility.TimeLeftString(DeathMatchManager.instance.GetRemainTime));
			}
			yield return wos;
		}
	}

	public void OnPVPClicked()
	{
		MainPageController.instance.ToPVPArena(null);
		OnClose();
	}

	public void OnPVPTowerClicked()
	{
		PVPTowerManager.instance.SwithcToModeSelectPage();
		OnClose();
	}

	public void OnDeathMatchClicked()
	{
		if (!this.deathMatchOpen)
		{
			return;
		}
		DeathMatchManager.instance.SwtichMainPage();
		OnClose();
	}
}
