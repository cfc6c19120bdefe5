/*
 * Builds and runs one row of a battle-selection list for the BattleObject assigned to BattleObj
 * before Start runs. Start fills the labels, reward icons, mission crowns, a Clear or New badge,
 * the lock overlay and the pet and team restriction entries from the battle meta and the running
 * player's data. The completed-mission count that Start gathers in numOfCown feeds
 * UpdateRaidButtonStatus, and its canRaid and canRaid10 flags gate the raid-once and raid-ten
 * handlers. A locked cell goes through a confirm dialog, an unlock API call and a success callback
 * that spends keys. A raid goes through an AP check, a ticket confirm dialog, a raid API call and
 * a result popup, while RefreshBattleData lets a caller apply consumed tries to the shared
 * _dEBattle counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameEngine_Battle;
using System;
using SimpleJSON;

/// <summary>
/// The public fields are scene references. Start uses most of them without null checks; it checks
/// only BattleObj, PetRestrictionContainer, the ticket sprites and the restriction prefab, icon and
/// grids.
/// </summary>
public class BattleSelectionCell : MonoBehaviour {

    /// <summary>
    /// Receives the cell's own GameObject when OnCellSelected fires.
    /// </summary>
    public delegate void OnSelectedDelgate(GameObject sender);

    /// <summary>
    /// SwitchDisplayMode steps through these in the order Detail, Mission, Restriction, then back
    /// to Detail.
    /// </summary>
    public enum DisplayMode {
        Detail,
        Mission,
        Restriction,
    };

    /// <summary>
    /// When this is null, OnCellSelected does nothing, not even the click sound.
    /// </summary>
    public BattleSelectionCell.OnSelectedDelgate OnSelected;
    public UILabel NumberLabel;
    public UILabel NameLabel;
    public UILabel ApCostLabel;
    public UILabel WavesLabel;
    public UILabel CountLabel;
    public UILabel CountTitleLabel;
    /// <summary>
    /// The mission loop in Start indexes Crowns, MissionCrowns and MissionDescLabels by mission
    /// position. Each list therefore needs at least as many entries as the battle has missions.
    /// </summary>
    public List<UISprite> Crowns = new List<UISprite>();         // Lists done/undone states of all the Missions
    /// <summary>
    /// Every reward icon that Start creates is appended here in the same order as the reward pool.
    /// </summary>
    public List<RewardIconController> rewardIcons = new List<RewardIconController>();
    public UIGrid TreasureBoxesGrid;
    public UI2DSprite IconSprite;
    public UILabel StageType;
    /// <summary>
    /// Start sets this badge to "Clear" or "New". New is applied later, so it replaces Clear when
    /// both conditions hold.
    /// </summary>
    public UISprite stageSprite;        // that's the new icon
    public UIGrid StagePetRestrictionGroup;
    public PetRestrictionIcon PetRestrictionIcon;
    public PetRestrictionDescription PetRestrictionDescriptionPrefeb;
    public UIGrid PetRestrictionDescriptionGrid;
    public GameObject PetRestrictionContainer;
    public UIGrid rewardGrid;

    public UIButton AddCountButton;

    public GameObject DetailContainerObj;
    public List<UISprite> MissionCrowns = new List<UISprite>();
    public List<UILabel> MissionDescLabels = new List<UILabel>();

    public GameObject MissionContainerObj;

    public BattleObject BattleObj;
    /// <summary>
    /// The parent of this sprite is the whole lock overlay. The code toggles the parent to show or
    /// hide the overlay, and this sprite's enabled flag on its own. That lets the overlay appear
    /// without the lock image once the tries are used up.
    /// </summary>
    public UISprite m_LockSprite;       // that's the lock icon at the right side
    public UILabel m_KeyLabel;          // that's the label beneath the lock icon
    public UILabel m_LevelUnlockLabel;
    public UI2DSprite keyIcon;

    public UIButton battleButton;
    public UIButton raidOneButton;          // "掃蕩一次" button
    public UIButton raidTenButton;
    public UI2DSprite ticketSprite1;
    public UI2DSprite ticketSprite2;
    public UILabel challengeLabel;          // "挑戰次數：0"

    public GameObject raidResultPopupPrefab;

    /// <summary>
    /// When this is false, UpdateRaidButtonStatus leaves canRaid and canRaid10 false, so both raid
    /// handlers only show the warning.
    /// </summary>
    public bool hasRaidFunction = false;
    public delegate void UpdateRaidTicketDisplay();
    /// <summary>
    /// Invoked after a successful raid; updateKeyDisplay is invoked after a successful unlock.
    /// Either may be null, and is then skipped.
    /// </summary>
    public UpdateRaidTicketDisplay updateRaidTicketDisplay;
    public delegate void UupdateKeyDisplay();
    public UupdateKeyDisplay updateKeyDisplay;

    /// <summary>
    /// The player's counter record for this battle from DataEventBattleList. It is null when there
    /// is no entry, and every count check treats null as zero or as still locked.
    /// </summary>
    DataEventBattle _dEBattle;
    private DisplayMode _mode = DisplayMode.Detail;

    /// <summary>
    /// Set while an unlock request is in flight, so that OnLockedCellClicked ignores repeated
    /// clicks. The success callback clears it, and so does the failure callback.
    /// </summary>
    private bool dailyUnlocking = false;
    /// <summary>
    /// Written only by UpdateRaidButtonStatus and read by the two raid click handlers.
    /// </summary>
    private bool canRaid = false;
    private bool canRaid10 = false;
    
    // Use this for initialization
    void Start () {
        // Detail is the starting panel, matching the initial value of _mode.
        DetailContainerObj.SetActive (true);
        MissionContainerObj.SetActive (false);
        if (PetRestrictionContainer != null) {
            PetRestrictionContainer.SetActive (false);
        }
        // The lock overlay starts hidden; the lock branches further down turn it back on where
        // needed.
        m_LockSprite.transform.parent.gameObject.SetActive (false);

      // 新增 sweep ticket
      if (ticketSprite1 != null)
      {
        // The ticket icon uses item "9004004". UpdateRaidButtonStatus counts the same item, and
        // the raid confirm dialog charges it.
        ticketSprite1.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.SharedManager.dict_AllItemBaseInfo["9004004"].ItemIconPath);
      }
      if (ticketSprite2 != null)
      {
        // The second ticket image shares the Sprite just created for the first.
        ticketSprite2.sprite2D = ticketSprite1.sprite2D;
      }

        // Everything below needs BattleObj; without it the cell keeps its prefab content.
        if (BattleObj != null) {
            Utility.Log( "Icon file Path: " + BattleObj.Meta.iconPath);

            NameLabel.text = Localization.Get (BattleObj.BattleName);
            ApCostLabel.text = BattleObj.Meta.ApCost.ToString ();
            WavesLabel.text = BattleObj.WaveCount.ToString ();
            NumberLabel.text = BattleObj.BattleNumber;

            // 當使用 default icon 時指定名字與顯示的種類
            if (IconSprite.sprite2D == null)
            {
                string iconPath = string.Empty;
                string battleType = string.Empty;
                // Only used when the prefab supplies no icon. An unknown ssType falls through to
                // the story icon, because default shares that case. Coop types get the elite icon
                // and label unless Config.coopEnable is set.
                switch (BattleObj.ssType)
                {
                    default:
                    case "story":
                        iconPath = "/battle/StoryIcon.png";
                        battleType = "stage_story";
                        break;
                    case "coop":
                    case "guild_coop":
                        if (Config.coopEnable)
                        {
                            iconPath = "/battle/CoopIcon.png";
                            battleType = "stage_coop";
                        }
                        else
                        {
                            iconPath = "/battle/EliteIcon.png";
                            battleType = "stage_elite";
                        }
                        break;
                    case "normal":
                    case "elite":
                        iconPath = "/battle/EliteIcon.png";
                        battleType = "stage_elite";
                        break;
                  case "evo":
                    iconPath = "/battle/EvoIcon.png";
                    battleType = "stage_evo";
                    break;
                }
                IconSprite.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(iconPath);
                UILocalize.Set(StageType, battleType);
            }

            // A DailyEntering of zero means no daily cap. The count text is blank for battles that
            // need unlocking and shows "no limit" otherwise.
            if (BattleObj.Meta.DailyEntering == 0) {
                if (BattleObj.Meta.NeedUnlock) {
                    CountTitleLabel.text = string.Empty;
                    CountLabel.text = string.Empty;
                } else {
                    CountTitleLabel.text = Localization.Get ("numberOfTries") + ":";
                    CountLabel.text = Localization.Get ("noLimit");
                }
            } else {
                CountTitleLabel.text = Localization.Get ("numberOfTries") + ":";
                // Example with DailyEntering 3: BattleCount 4 gives remainder 1 and shows "2/3".
                // BattleCount 3 gives remainder 0 with the count at the cap, so it shows "3/3".
                // BattleCount 0 also has remainder 0 but falls to the else branch, which shows
                // 3-0, also "3/3".
                int iRefreshCount = BattleObj.BattleCount % BattleObj.Meta.DailyEntering;
                if (BattleObj.BattleCount >= BattleObj.Meta.DailyEntering && iRefreshCount == 0) {       // 所有嘗試次數都已經用完: 最大數量
                    CountLabel.text = BattleObj.Meta.DailyEntering + "/" + BattleObj.Meta.DailyEntering;
                } else {    // 還沒使用完嘗試次數：餘下可挑戰次數
                    CountLabel.text = (BattleObj.Meta.DailyEntering - iRefreshCount) + "/" + BattleObj.Meta.DailyEntering;
                }
            }

            int index = 0;

            Dictionary<string, RewardData> pubRewardsPool = BattleObj.Meta.RewardsPool;

            // For stage "1003" with a null or empty reward pool, a single coin reward of amount 1
            // is put in so the grid shows one icon.
            if (BattleObj.StageId == "1003" && (null == pubRewardsPool || 0 == pubRewardsPool.Count))
            {
                pubRewardsPool = new Dictionary<string, RewardData>();

                RewardData newRewardData = new RewardData(RewardType.Coin, "coin", 1);
                pubRewardsPool.Add(newRewardData.AssetId, newRewardData);
            }

            foreach (KeyValuePair<string, RewardData> kvp in pubRewardsPool) {
                // Each reward loads the shared prefab from Resources and is parented under
                // rewardGrid at 0.6 scale. It is drawn five depth units above NumberLabel and has
                // its amount label hidden.
                RewardIconController rewardObject = (GameObject.Instantiate (Resources.Load ("Prefabs/Common/RewardIconPrefab")) as GameObject).GetComponent<RewardIconController>();
                rewardObject.SetupRewardData (kvp.Value);
                rewardObject.transform.parent = rewardGrid.transform;
                rewardObject.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
                rewardObject.name = "RewardIcon_" + index;      //for position refresh display
                rewardObject.setDepth (NumberLabel.depth + 5);
                rewardObject.CommonAmountLabel.gameObject.SetActive (false);
                rewardIcons.Add (rewardObject);

                index++;
            }
            // Repositioning only after every icon is parented lays them all out in one pass.
            this.rewardGrid.Reposition ();


            int iMissionCount = 0;
            PlayerData dataPlayer = MainGameController.RunningGame.playerInfo;
            // Shows one crown per mission and hides the surplus. With 3 crowns and 2 missions,
            // crowns 0 and 1 are shown and crown 2 is hidden.
            for (int i = 0; i < Crowns.Count; i ++ ) {
                if (BattleObj.Meta.Missions.Count > i) {
                    Crowns[i].gameObject.SetActive(true);
                } else {
                    Crowns[i].gameObject.SetActive(false);
                }
            }

            JSONArray missionDoneArray = null;
            // Chapters "997" and "998" are looked up in the player's event_battle_mission node,
            // and all others in battle_mission. Both nodes map chapter id to battle id to an array
            // of completed mission serial ids. If nothing matches, missionDoneArray stays null and
            // no crown is switched on. The break leaves only the inner battle loop.
            if (BattleObj.ChapterId == "997" || BattleObj.ChapterId == "998") {
                JSONNode battleMissionList = dataPlayer.MetaNode["event_battle_mission"];
                foreach (KeyValuePair<string, JSONNode> kvpChapter in battleMissionList.JSONDict) {
                    if (kvpChapter.Key == BattleObj.ChapterId) {
                        foreach (KeyValuePair<string, JSONNode> kvpBattle in kvpChapter.Value.JSONDict) {
                            if (kvpBattle.Key == BattleObj.BattleId) {
                                missionDoneArray = kvpBattle.Value.AsArray;
                                break;
                            }
                        }
                    }
                }
            }
            else {
                JSONNode battleMissionList = dataPlayer.MetaNode["battle_mission"];
                foreach (KeyValuePair<string, JSONNode> kvpChapter in battleMissionList.JSONDict) {
                    if (kvpChapter.Key == BattleObj.ChapterId) {
                        foreach (KeyValuePair<string, JSONNode> kvpBattle in kvpChapter.Value.JSONDict) {
                            if (kvpBattle.Key == BattleObj.BattleId) {
                                missionDoneArray = kvpBattle.Value.AsArray;
                                break;
                            }
                        }
                    }
                }
            }

            // Every label starts as "none", so slots past the battle's mission count keep that
            // text.
            foreach (UILabel label in MissionDescLabels) {
                label.text = Localization.Get ("none");
            }
            // For each mission in order, a match of its SerialId in the done array turns both
            // crowns to "Crown_On" and adds one to numOfCown. The description is looked up by
            // MissionId in the system config's battle_mission_setting and then localized.
            foreach (BattleMission mission in BattleObj.Meta.Missions) {
                
                if (missionDoneArray != null) {
                    foreach (JSONNode nodeMissionId in missionDoneArray) {
                        if (nodeMissionId.Value == mission.SerialId) {
                            Crowns [iMissionCount].spriteName = "Crown_On";
                            MissionCrowns[iMissionCount].spriteName = "Crown_On";
                            numOfCown++;
                            break;
                        }
                    }
                }

                MissionDescLabels [iMissionCount].text = Localization.Get (
                    Config.CurrentSetting [ConfigKey.kSysConfig] ["battle_mission_setting"] [mission.MissionId]["description"].Value);
                iMissionCount++;
            }

            // do tween and update the completed icons
            stageSprite.gameObject.SetActive(false);
            // The badge is hidden and any earlier New tween is stopped and its scale reset before
            // the badge is chosen again.
            if (ts != null)
                ts.enabled = false;
            stageSprite.transform.localScale = Vector3.one;

            // Clear needs every mission done and at least one mission. Without the second test, a
            // battle with zero missions would match a numOfCown of 0.
            if (numOfCown == BattleObj.Meta.Missions.Count && BattleObj.Meta.Missions.Count > 0) {
                stageSprite.gameObject.SetActive(true);
                stageSprite.spriteName = "Clear";
            }

            // check if battle played, if not then show New icon
            if (!dataPlayer.IsPlayedBattle(BattleObj.BattleId)) {
                // The New tween is stored in ts so that the reset step above can disable it on a
                // later pass.
                stageSprite.gameObject.SetActive(true);
                stageSprite.spriteName = "New";
                ts = CommonMethod.scaleTo(stageSprite.gameObject, EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE,
                   EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE_TWEEN_DURATION, 0, UITweener.Style.PingPong, UITweener.Method.EaseOut);
                ts.enabled = true;
            }

            // 掃蕩
            UpdateRaidButtonStatus();
            
            // 設置挑戰次數
            if (MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(BattleObj.BattleId)) {
                // CheckVersion receives the meta's version before this record's counts are read
                // below.
                _dEBattle = MainGameController.RunningGame.playerInfo.DataEventBattleList[BattleObj.BattleId];
                _dEBattle.CheckVersion(BattleObj.Meta.version);
            }

            // 設定挑戰次數顯示
            challengeLabel.gameObject.SetActive(
                (BattleObj.Meta.UnlockAmount > 0|| BattleObj.Meta.DailyEntering > 0 || BattleObj.Meta.CompleteLimit > 0) 
                && BattleObj.Meta.KeyAmount == 0);

            // Shows what is left of the first positive limit, checked in the order UnlockAmount,
            // CompleteLimit, DailyEntering. For example, CompleteLimit 5 with CompleteCount 2
            // shows ":3". The label is visible only when some limit is set and KeyAmount is 0.
            if (BattleObj.Meta.UnlockAmount > 0) {
              challengeLabel.text = Localization.Get("unlockRemain") + ":" + (BattleObj.Meta.UnlockAmount - (_dEBattle == null ? 0 : _dEBattle.UnlockCount));
            } else if (BattleObj.Meta.CompleteLimit > 0) {
                challengeLabel.text = Localization.Get("challengeRemain") + ":" + (BattleObj.Meta.CompleteLimit - (_dEBattle == null ? 0 : _dEBattle.CompleteCount));
            } else if (BattleObj.Meta.DailyEntering > 0) {
                challengeLabel.text = Localization.Get("dailyChallengeRemain") + ":" + (BattleObj.Meta.DailyEntering - (_dEBattle == null ? 0 : _dEBattle.DailyCompleteCount));
            }

            // The overlay has three states. A player level below UnlockLevel shows the lock with
            // the level text instead of the key. A NeedUnlock battle shows the lock with a key
            // icon and amount. Otherwise a used-up limit shows the overlay without the lock image.
            if (dataPlayer.Level < BattleObj.Meta.UnlockLevel)
            {
                // DailyUnlock stage can not be challenge by player level is lower than BattleObj.Meta.UnlockLevel 
                m_LockSprite.enabled = true;
                m_LockSprite.transform.parent.gameObject.SetActive(true);
                keyIcon.gameObject.SetActive(false);
                m_KeyLabel.gameObject.SetActive(false);
                m_LevelUnlockLabel.gameObject.SetActive(true);
                m_LevelUnlockLabel.text = Localization.Format("levelLimitUnlock", BattleObj.Meta.UnlockLevel);
            }
            else
            if (BattleObj.Meta.NeedUnlock) {        // 每日開放 && battleCount == 解鑰匙數量
                m_LockSprite.enabled = true;
                
                // With no counter record, the battle is treated as locked.
                if (_dEBattle == null || _dEBattle.IsLocked) {
                    m_LockSprite.transform.parent.gameObject.SetActive(true);
                } else {
                    m_LockSprite.transform.parent.gameObject.SetActive(false);
                }

                // The key requirement is built as an item reward so that FindItemDataByRewardData
                // can resolve its icon. The prefab icon stays if either the item or its sprite is
                // missing.
                RewardData needData = new RewardData();
                needData.RewardType = RewardType.Item;
                needData.AssetId = BattleObj.Meta.KeyID;
                needData.Value =  BattleObj.Meta.KeyAmount;

                ItemData keyItemData = RewardData.FindItemDataByRewardData(needData);

                if (keyItemData != null) {
                    Sprite keySprite = AssetsManager.CreateSpriteFromDocumentPath(keyItemData.ItemIconPath);
                    if (keySprite != null) {
                        keyIcon.sprite2D = keySprite;
                    }
                }

                m_KeyLabel.text = "x " + BattleObj.Meta.KeyAmount.ToString();
                m_LevelUnlockLabel.gameObject.SetActive(false);
            } else {
                // Example: DailyEntering 3 with DailyCompleteCount 3 blocks the cell. The
                // UnlockAmount test applies only while the record is still IsLocked, and nothing
                // is blocked when _dEBattle is null.
                if (_dEBattle != null && (
                      ((BattleObj.Meta.CompleteLimit > 0) && (_dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit))
                        || ((_dEBattle.IsLocked && BattleObj.Meta.UnlockAmount > 0) && (_dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount))
                        || ((BattleObj.Meta.DailyEntering > 0) && (_dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering))
                  )
                ) {
                    m_LockSprite.transform.parent.gameObject.SetActive(true);
                    m_LockSprite.enabled = false;       // set lockSprite invisible

                    keyIcon.gameObject.SetActive(false);
                    m_KeyLabel.gameObject.SetActive(false);
                    m_LevelUnlockLabel.gameObject.SetActive(false);
                } else {
                    m_LockSprite.transform.parent.gameObject.SetActive(false);
                }
            }

            // Each pet restriction gets an icon in the group. When the description prefab and grid
            // exist, it also gets a matching description entry.
            if (PetRestrictionIcon != null && StagePetRestrictionGroup != null) {
                List<PetRestriction> stageRestrictions = BattleObj.getPetRestrictions();

                foreach (var restriction in stageRestrictions) {
                    var instantiatedIcon = Instantiate(PetRestrictionIcon, StagePetRestrictionGroup.transform);
                    instantiatedIcon.transform.localScale = Vector3.one;
                    instantiatedIcon.setRestriction(restriction);
                    if (PetRestrictionDescriptionPrefeb != null && PetRestrictionDescriptionGrid != null) {
                        PetRestrictionDescription newRestrictionDescription = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                        newRestrictionDescription.setRestriction(restriction);
                    }
                }

                // All team restrictions share a single icon, but each gets its own description
                // entry.
                List<string> teamRestrictions = BattleObj.getTeamRestriction();
                if (teamRestrictions.Count > 0) {
                    var instantiatedIcon = Instantiate(PetRestrictionIcon, StagePetRestrictionGroup.transform);
                    instantiatedIcon.setTeamRestriction();
                    foreach (string teamRestri in teamRestrictions) {
                        if (PetRestrictionDescriptionPrefeb != null && PetRestrictionDescriptionGrid != null) {
                            PetRestrictionDescription newRestrictionDescription = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                            newRestrictionDescription.setTeamRestriction(teamRestri);
                        }
                    }
                }

                // A battle with neither kind of restriction gets one NoRestriction description, so
                // the restriction panel is not empty.
                if (teamRestrictions.Count == 0 && stageRestrictions.Count == 0 && PetRestrictionDescriptionPrefeb != null && PetRestrictionDescriptionGrid != null) {
                    PetRestrictionDescription newRestrictionDescription = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                    newRestrictionDescription.setRestriction(new PetRestriction(PetRestrictionType.NoRestriction));
                }

                // Runs after every icon and description has been added, so both grids lay out
                // their final children.
                StagePetRestrictionGroup.Reposition();
                if (PetRestrictionDescriptionGrid != null) {
                    PetRestrictionDescriptionGrid.Reposition();
                }

            }
        }
    }

    // Refresh RaidOneButton & RaidTenButton activation status
    public void UpdateRaidButtonStatus() {
        // Both raids need every mission completed, so this depends on numOfCown being counted
        // first in Start. One raid needs at least 1 ticket; ten raids need more than 9. Each
        // button's default colour and sprite colour are both set, to white when available and
        // mid-grey otherwise.
        if (hasRaidFunction) {
            int iCount = 0;
            if (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey ("9004004")) {
                iCount = MainGameController.RunningGame.playerInfo.itemDict ["9004004"].ItemQTY;
            }
            canRaid = iCount > 0 && numOfCown == BattleObj.Meta.Missions.Count;
            canRaid10 = iCount > 9 && numOfCown == BattleObj.Meta.Missions.Count;

            raidOneButton.defaultColor = raidOneButton.GetComponent<UISprite>().color = (canRaid) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1);
            raidTenButton.defaultColor = raidTenButton.GetComponent<UISprite>().color = (canRaid10) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1);
        }
    }

    /// <summary>
    /// The number of completed missions counted by Start. The Clear badge and
    /// UpdateRaidButtonStatus compare it with Missions.Count.
    /// </summary>
    private int numOfCown = 0;
    /// <summary>
    /// Waits 0.2 seconds, starts a one-shot linear 0.3-second scale of the badge to one, then waits
    /// 1.2 seconds.
    /// </summary>
    System.Collections.IEnumerator stageSpriteAnimation(){
        yield return new WaitForSeconds(0.2f);

        CommonMethod.scaleTo(stageSprite.gameObject, Vector3.one,
            0.3f, 0, UITweener.Style.Once, UITweener.Method.Linear);
        yield return new WaitForSeconds(1.2f);
    }

    /// <summary>
    /// The ping-pong scale tween created for the New badge in Start.
    /// </summary>
    TweenScale ts;
    /// <summary>
    /// Each call moves to the next panel, so three calls return to Detail.
    /// </summary>
    public void SwitchDisplayMode () {
        switch (_mode) {
        case DisplayMode.Detail:
            switchToMission ();
            break;
        case DisplayMode.Mission:
            switchToRestriction ();
            break;
        case DisplayMode.Restriction:
            switchToDetail ();
            break;
        }
    }

    /// <summary>
    /// The battle button is hidden outside the Detail panel.
    /// </summary>
    public void switchToMission () {
        _mode = DisplayMode.Mission;
        DetailContainerObj.SetActive (false);
        MissionContainerObj.SetActive (true);
        if (PetRestrictionContainer != null) {
            PetRestrictionContainer.SetActive (false);
        }
        battleButton.gameObject.SetActive (false);
    }

    /// <summary>
    /// Without PetRestrictionContainer no panel changes, but _mode still becomes Restriction, so
    /// the next SwitchDisplayMode returns to Detail.
    /// </summary>
    public void switchToRestriction () {
        _mode = DisplayMode.Restriction;
        if (PetRestrictionContainer != null) {
            _mode = DisplayMode.Restriction;
            DetailContainerObj.SetActive (false);
            MissionContainerObj.SetActive (false);
            battleButton.gameObject.SetActive (false);
            PetRestrictionContainer.SetActive (true);
        }
    }

    /// <summary>
    /// Restores the battle button that the other panels hide.
    /// </summary>
    public void switchToDetail () {
        _mode = DisplayMode.Detail;
        DetailContainerObj.SetActive (true);
        MissionContainerObj.SetActive (false);
        if (PetRestrictionContainer != null) {
            PetRestrictionContainer.SetActive (false);
        }
        battleButton.gameObject.SetActive (true);
    }

    // 選擇關卡
    public void OnCellSelected() {
        if (OnSelected != null) {
            SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
            OnSelected (this.gameObject);
        }
    }
    // 點擊了鎖住的關卡
    public void OnLockedCellClicked() {
        // 每日開放次數已滿
        if (dailyUnlocking || 
            MainGameController.RunningGame.playerInfo.Level < BattleObj.Meta.UnlockLevel || // player level is lower than daily unlock requirement. cannot proceed
            (_dEBattle != null && BattleObj.Meta.UnlockAmount > 0 && _dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount) ||
            (_dEBattle != null && BattleObj.Meta.CompleteLimit > 0 && _dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit) || 
            (_dEBattle != null && BattleObj.Meta.DailyEntering > 0 && _dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering)) {
            // The click is ignored while an unlock is in flight, while the player level is below
            // UnlockLevel, or when any set limit has been reached.
            return;
        }

        // The dialog shows KeyAmount of item KeyID as the cost; confirming it calls
        // OnConfirmUnlockClicked.
        RewardData needData = new RewardData();
        needData.RewardType = RewardType.Item;
        needData.AssetId = BattleObj.Meta.KeyID;
        needData.Value = BattleObj.Meta.KeyAmount;

        Utility.ShowConfirmUnlockDialog(Localization.Get ("unlockMsg"), Localization.Get ("unlock"), needData, OnConfirmUnlockClicked);
    }

    // 點擊 確認 解開關卡
    void OnConfirmUnlockClicked () {
        // The flag is raised before the request so that OnLockedCellClicked ignores clicks until
        // one of the two callbacks clears it.
        dailyUnlocking = true;
        Hashtable h = new Hashtable();
        h.Add("battle_id", BattleObj.BattleId);

        Utility.showLoadingIndicator(false, 0.5f);

        APIRequest.APICall(APIPath.UnlockBattle, NetworkHandler.HTTP_METHOD_POST, h, OnUnlockSuccessCallback, delegate {
            dailyUnlocking = false;
            Utility.hideHalfLoadingIndicator();
        }, 10f);
    }

    // 解除關卡 成功 函式
    void OnUnlockSuccessCallback (JSONNode response) {
        // The overlay is hidden and KeyAmount keys are deducted from the local player data without
        // re-reading the response.
        dailyUnlocking = false;
        m_LockSprite.transform.parent.gameObject.SetActive(false);  // lockSprite show up in parent.gameObject
        // 扣除鑰匙
        MainGameController.RunningGame.playerInfo.ReduceAsset(RewardType.Item, BattleObj.Meta.KeyID, BattleObj.Meta.KeyAmount);

        SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
        StartCoroutine(AnimationManager.PlayLevelUpAnimation(gameObject.transform, 0.1f, Vector3.zero, 2000));

        // While the StageClockTowerBattle1 tutorial step is not done, a forced finger points at
        // the battle button, and tapping it hides the tutorial.
        if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.StageClockTowerBattle1).AsBool()) {
            PagesManager pagesManager = MainGameController.RunningGame.pageManager;
            pagesManager.TutorialControl.ShowFingerOnTarget(
                battleButton.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate {
                pagesManager.TutorialControl.Hide();
            }, false);
        }
        if (updateKeyDisplay != null) {
            updateKeyDisplay();
        }

      // The loading indicator is hidden last, after the key display has been refreshed.
      Utility.hideHalfLoadingIndicator();
    }

    // 掃蕩一次
    public void OnRaidOneTimeClick() {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        // Without canRaid, only the warning shows. Otherwise CheckAP is given the AP needed, and
        // the confirm popup opens only if APAmount still covers that when the callback runs.
        if (!canRaid) {
            PopupAlert.ShowAlertMessage(Localization.Get ("raidWarnig"), 2, "eb3b1e", 10002);
            return;
        }

        int needAP = BattleObj.Meta.ApCost;
        CheckAPBeforeBattle checkAPBeforeBattle = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
        checkAPBeforeBattle.CheckAP(needAP, delegate () {
            if (me.APAmount >= needAP) {
                ShowRaidComfirmPopup();
            }
        });
    }
    // 掃蕩十次
    public void OnRaidTenTimeClick() {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        if (!canRaid10) {
            PopupAlert.ShowAlertMessage(Localization.Get ("raidWarnig"), 2, "eb3b1e", 10002);
            return;
        }

        // Ten raids cost ten times the stage AP; for example, an ApCost of 6 needs 60.
        int needAP = BattleObj.Meta.ApCost * 10;
        CheckAPBeforeBattle checkAPBeforeBattle = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
        checkAPBeforeBattle.CheckAP(needAP, delegate () {
            if (me.APAmount >= needAP) {
                ShowRaidComfirmPopup(true);
            }
        });
    }

    /// <summary>
    /// The number of tickets the latest raid dialog asked for: 1 for a single raid, 10 for ten.
    /// </summary>
    int raidTicketCost = 0;

    public void ShowRaidComfirmPopup(bool isMulti = false) {

        RewardData raidNeedData = new RewardData();
        raidNeedData.RewardType = RewardType.Item;
        raidNeedData.AssetId = "9004004";
        // The ticket count also replaces "@num" in the dialog text.
        raidNeedData.Value = raidTicketCost = (!isMulti) ? 1 : 10;

        Utility.ShowConfirmUnlockDialog(Localization.Get ("raidMsg").Replace("@num", raidTicketCost.ToString()), Localization.Get ("raid"), raidNeedData, delegate () {
            OnConfirmRaidClicked (isMulti);
        });
    }

    // 點擊 確認 掃蕩關卡
    void OnConfirmRaidClicked (bool isMulti = false) {
        // "multi" is sent as 1 for ten raids and 0 for one. No failure callback is passed, so a
        // failed raid leaves the cell unchanged.
        Hashtable h = new Hashtable();
        h.Add("battle_id", BattleObj.BattleId);
        h.Add("multi", (isMulti) ? 1 : 0);

        APIRequest.APICall(APIPath.BattleRaid, NetworkHandler.HTTP_METHOD_POST, h, OnRaidSuccessCallback, null, 10f);
    }

    // 掃蕩關卡 成功
    void OnRaidSuccessCallback(JSONNode response) {

        // InitPage runs before SetData receives the server response, and only when the popup
        // carries a RaidResultPopup.
        GameObject raidResultPage = CommonMethod.ShowPopUpPage(raidResultPopupPrefab, false);

        if (raidResultPage.GetComponent<RaidResultPopup>() != null) {
            raidResultPage.GetComponent<RaidResultPopup>().InitPage();
            raidResultPage.GetComponent<RaidResultPopup>().SetData(response);
        }

        // Re-reads the ticket count from itemDict to refresh both raid buttons.
        UpdateRaidButtonStatus();

        // patch for display pet Status
        if (PetQualityPage.instance != null && PetQualityPage.instance.PetData != null) {
            PetQualityPage.instance.setupPetData(PetQualityPage.instance.PetData);
        }

        // update inventory
        if (updateRaidTicketDisplay != null) {
            updateRaidTicketDisplay();
        }
    }

    /// <summary>
    /// For NeedUnlock battles, the record is marked locked and the overlay shown, so keys are
    /// needed again. Otherwise sweepCount is added to the counter of the first positive limit, in
    /// the same order as Start, and the label is updated. Example: CompleteLimit 5, CompleteCount 3
    /// and sweepCount 2 give 5, ":0", and the overlay without the lock image.
    /// </summary>
    public void RefreshBattleData(int sweepCount) {
        if (BattleObj.Meta.NeedUnlock) {
            if (_dEBattle != null) {
                _dEBattle.IsLocked = true;
            }
            m_LockSprite.transform.parent.gameObject.SetActive(true);
        } else {
            if (_dEBattle != null) {
                if (BattleObj.Meta.CompleteLimit > 0 || BattleObj.Meta.UnlockAmount > 0 || BattleObj.Meta.DailyEntering > 0) {
                    bool unlocked = false;
                    if (BattleObj.Meta.UnlockAmount > 0) {
                        _dEBattle.UnlockCount += sweepCount;
                        challengeLabel.text = Localization.Get("unlockRemain") + ":" + (BattleObj.Meta.UnlockAmount - _dEBattle.UnlockCount);
                        unlocked = _dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount;
                    } else if (BattleObj.Meta.CompleteLimit > 0) {
                        _dEBattle.CompleteCount += sweepCount;
                        challengeLabel.text = Localization.Get("challengeRemain") + ":" + (BattleObj.Meta.CompleteLimit - _dEBattle.CompleteCount);
                        unlocked = _dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit;
                    } else if (BattleObj.Meta.DailyEntering > 0) {
                        _dEBattle.DailyCompleteCount += sweepCount;
                        challengeLabel.text = Localization.Get("dailyChallengeRemain") + ":" + (BattleObj.Meta.DailyEntering - _dEBattle.DailyCompleteCount);
                        unlocked = _dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering;
                    }
                    // unlocked is true once the counter reaches its limit, and it then shows the
                    // same overlay that Start shows for used-up tries.
                    if (unlocked) {
                        m_LockSprite.transform.parent.gameObject.SetActive(true);
                        m_LockSprite.enabled = false;
                        keyIcon.gameObject.SetActive(false);
                        m_KeyLabel.gameObject.SetActive(false);
                        m_LevelUnlockLabel.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
