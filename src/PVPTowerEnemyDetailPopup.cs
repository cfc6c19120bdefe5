/*
 * Popup describing one PvP tower stage's opponent: stage number, name with server prefix,
 * death-match title, HP bar, pet and god icons, total glyph speed and rewards. Only the current
 * stage can be challenged. Confirming hands the stored battle info to the tower manager's
 * battle-ready page before closing.
 */
using System.Linq;
using UnityEngine;

public class PVPTowerEnemyDetailPopup : PopupPageContainer
{
	public PetIconController_v2 petIconPrefab;

	public GodIcon godIconPrefab;

	public RewardIconController rewardIconPrefab;

	public UILabel nameLabel;

	public UISprite deathMacthTitle;

	public UILabel speedLabel;

	public TeamPropertyIcon property1;

	public UIGrid petGrid;

	public UIGrid rewardGrid;

	public HpBar hpBar;

	public UIScrollView rewardScroll;

	public UIButton challengeButton;

	private PVPBattleInfo battleInfo;

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(PVPBattleInfo battleInfo)
	{
		this.battleInfo = battleInfo;
		// Stage numbers are shown one-based: index 0 of 10 reads as stage 1 of 10.
		TitleLabel.text = Localization.Format("PVPTowerStage", battleInfo.index + 1, PVPTowerManager.instance.battleList.Count);
		nameLabel.text = Localization.Get("PVPTower_" + battleInfo.serverPrefix) + battleInfo.playerName;
		Utility.GetDeathMatchTitle(battleInfo.playerData.UserID, deathMacthTitle);
		// Without a positive full HP the bar is filled by the current HP and its text replaced by
		// question marks.
		if (battleInfo.fullHP > 0)
		{
			hpBar.Set(battleInfo.currentHP, battleInfo.fullHP, true);
		}
		else
		{
			hpBar.Set(battleInfo.currentHP, battleInfo.currentHP, false);
			hpBar.label.text = string.Format("{0}/{1}", "???", "???");
		}
		int num = 0;
		int num2 = 0;
		int i;
		for (i = 0; i < battleInfo.team.PetList.Count; i++)
		{
			PetIconController_v2 petIconController_v = Object.Instantiate(this.petIconPrefab, this.petGrid.transform) as PetIconController_v2;
			petIconController_v.setupIcon(battleInfo.team.PetList[i], PetIconController_v2.Mode.PetDetailIcon, false, true, false);
			petIconController_v.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			petIconController_v.lb_level.gameObject.SetActive(true);
			// Speed is the sum of each pet's equipped glyph speeds, floored per pet: 3.6 and 2.5
			// give 3 + 2 = 5.
			num += Mathf.FloorToInt(GlyphHelper.GetEquipedGlyph(battleInfo.team.PetList[i], true, false).Sum((UserGlyph x) => GlyphHelper.BattleAbility(x).speed));
			num2 += Mathf.FloorToInt((float)battleInfo.team.PetList[i].ability);
		}
		for (i = 0; i < battleInfo.team.GodList.Count; i++)
		{
			GodIcon godIcon = Object.Instantiate(this.godIconPrefab, this.petGrid.transform) as GodIcon;
			godIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			godIcon.SetGodIcon(battleInfo.team.GodList[i], false, 1, false);
			num2 += battleInfo.team.GodList[i].ability;
		}
		this.property1.gameObject.SetActive(true);
		this.property1.Show(TeamPropertyType.Speed, num);
		for (i = 0; i < battleInfo.rewards.Count; i++)
		{
			RewardIconController rewardIconController = Object.Instantiate(this.rewardIconPrefab, this.rewardGrid.transform) as RewardIconController;
			rewardIconController.SetupRewardData(battleInfo.rewards[i]);
		}
		this.rewardScroll.ResetPosition();
		// Earlier or later stages show their details but keep the challenge button disabled.
		this.challengeButton.isEnabled = (battleInfo.index == PVPTowerManager.instance.currentLevel);
	}

	public void ConfirmClick()
	{
		// PVPBattleInfo is a struct, so the manager receives a copy of the fields stored at Setup.
		PVPTowerManager.instance.SwitchToBattleReadyPage(battleInfo);
		OnClose();
	}
}
