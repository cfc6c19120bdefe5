/*
 * Shows one seven-day quest row and handles its two buttons. SetUp stores the quest and a
 * callback, sets the text and progress, and uses the quest status to choose which of the finish
 * icon, claim button and redirect button are visible. OnClick_Claim claims through ManagerQuest
 * and shows the rewards. OnClick_Redirect opens the page tied to the quest's game system.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SevenDayQuestCell : MonoBehaviour
{
    public UISprite finishIcon;
    public UILabel missionDesc;
    public RewardIconController rewardIcon;
    public UILabel progressLabel;
    public UIButton redirectBtn;
    public UILabel redirectText;
    public UIButton cliamBtn;
    public GameObject boxPopup;
    protected EventQuestSetting questSetting;
    System.Action claimFinsh;
    /// <summary>
    /// Only the first reward is shown on the icon; a quest without rewards leaves the icon as it
    /// was.
    /// </summary>
    public void SetUp(EventQuestSetting questSetting, System.Action claimFinsh)
    {
        this.claimFinsh = claimFinsh;
        this.questSetting = questSetting;
        if (questSetting.rewardList.Count > 0)
            rewardIcon.SetupRewardData(questSetting.rewardList[0]);
        // Progress counts as 0 when the quest has no Data yet.
        int count = 0;
        if (questSetting.Data != null)
        {
            count = questSetting.Data.count;
        }
        missionDesc.text = questSetting.description;
        finishIcon.gameObject.SetActive(questSetting.Status == QuestStatus.Collected);

        // Progress is capped at the target, so a count of 7 against a target of 5 shows 5/5.
        progressLabel.text = string.Format("{0}/{1}", Mathf.Min(count, questSetting.totalCount), questSetting.totalCount);
        // Claim shows only for Completed, redirect only for Active and the finish icon only for
        // Collected, so at most one of them is visible for a given status.
        cliamBtn.gameObject.SetActive(questSetting.Status == QuestStatus.Completed);
        redirectBtn.gameObject.SetActive(questSetting.Status == QuestStatus.Active);

        // Quests of the Quest system keep the redirect button disabled with the inProgress text;
        // any other system gets the goto text.
        if (questSetting.gameSystem == GameSystem.Quest)
        {
            redirectBtn.isEnabled = false;
            redirectText.text = Localization.Get("inProgress");
        }
        else
        {
            redirectText.text = Localization.Get("goto");
        }
    }

    public void OnClick_Claim()
    {
        // The callback hides the claim button; the popup, the finish icon and the claimFinsh
        // callback all run only when boxPopup is assigned.
        ManagerQuest.Instance.ClaimEventQuest(questSetting, () =>
        {
            cliamBtn.gameObject.SetActive(false);
            if (boxPopup != null)
            {
                var popupBox = CommonMethod.ShowPopUpPage(boxPopup);
                finishIcon.gameObject.SetActive(true);
                // The popup is expected to carry a GachaBoxPopup, which is reset and then given
                // the full reward list.
                if (popupBox != null)
                {
                    var gbox = popupBox.GetComponent<GachaBoxPopup>();
                    gbox.InitPage();
                    gbox.SetRewards(questSetting.rewardList, false);
                }
                claimFinsh?.Invoke();
            }
        });
    }

    public void OnClick_Redirect()
    {

        // Plays the button sound first, then maps the quest's game system to a page; systems with
        // no page, and any value not listed, do nothing beyond the sound.
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        MainSceneController controller = MainSceneController.Instance;


        switch (questSetting.gameSystem)
        {
            case GameSystem.SYSTEM:
                break;
            // Battle, Stage and Story all open the chapter view, just as Mall and VIP both open
            // the shop.
            case GameSystem.BATTLE:
                {
                    MainPageController.instance.OnChapterClicked(null);
                }
                break;
            case GameSystem.Stage:
                {
                    MainPageController.instance.OnChapterClicked(null);
                }
                break;
            case GameSystem.Story:
                {
                    MainPageController.instance.OnChapterClicked(null);
                }

                break;
            case GameSystem.GM:
                break;
            case GameSystem.GUILD:
                {
                    controller.OnClick_PageGuild(false);
                }
                break;
            case GameSystem.MAIL:
                {
                    MainPageController.instance.onMailClick(null);
                }
                break;
            case GameSystem.PvP:
                {
                    MainPageController.instance.OnPVPClicked(null);
                }

                break;
            case GameSystem.Friend:
                {
                    controller.OnClick_PageFriend();
                }
                break;
            case GameSystem.SignInReward:
                {
                    MainPageController.instance.onDailySigninClicked();
                }
                break;
            case GameSystem.Summon:
                {
                    controller.OnClick_PageSummon();
                }
                break;
            case GameSystem.CMS:
                break;
            case GameSystem.Auth:
                break;
            case GameSystem.Mall:
                {
                    controller.OnClick_PageShop();
                }
                break;
            case GameSystem.Pet:
                {
                    // Opens summon only when the blocker dictionary does not contain PetLevelUp;
                    // otherwise it shows the unlock requirement alert.
                    if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PetLevelUp))
                    {
                        controller.pageTeam.GetComponent<CharacterMenuControllerPage>().OnClick_Summon();
                    }
                    else
                    {
                        PopupAlert.ShowAlertMessage(Localization.Get("unlock_require_3"), 2, "ff0000",10002, false);
                    }
                }
                break;
            case GameSystem.God:
                {
                    controller.pageTeam.GetComponent<CharacterMenuControllerPage>().OnClick_God();
                }
                break;
            case GameSystem.PushNotification:
                break;
            case GameSystem.Achievement:
                {
                    MainPageController.instance.OnRewardClick(null);
                }
                break;
            case GameSystem.Coop:
                {
                    MainPageController.instance.coopBattleClicked(null);
                }
                break;
            case GameSystem.User:
                break;
            case GameSystem.VIP:
                {
                    controller.OnClick_PageShop();
                }
                break;

            // If the blocker dictionary holds a ClockTower entry, its tip text is shown and the
            // method returns. Otherwise a view event is logged, the panel prefab is loaded from
            // Resources, and it is pushed as a new navigation layer in the controller container.
            case GameSystem.ClockTower:
                {
                    // Nothing happens here when the main scene controller is missing.
                    if (controller)
                    {
                        Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide> dict_blockSysGuide = MainGameController.RunningGame.dict_blockSysGuide;

                        if (dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
                        {
                            PopupAlert.ShowAlertMessage(dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.ClockTower].Tips, 2, "eb3b1e", 10002, false);
                            return;
                        }
                        Transform _controllerContainer = controller._controllerContainer.transform;


                        GA.View("ClockTower_View");

                        // A new panel is instantiated on every tap, so repeated taps push separate
                        // panels.
                        GameObject tempPage = Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/ClockTowerPagePanel")) as GameObject;
                        ClockTowerChapter clockTowerChapter = tempPage.GetComponent<ClockTowerChapter>();
                        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(clockTowerChapter, _controllerContainer);
                    }
                }
                break;
            case GameSystem.Explore:
                {
                    MainPageController.instance.onMaterialStageClicked(null);
                }
                break;
        }

    }

}
