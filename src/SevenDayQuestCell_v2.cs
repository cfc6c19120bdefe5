/*
 * Seven-day quest row built on QuestElement that overrides the claim click. After ManagerQuest
 * claims the quest, it hides the claim button and writes 1 into the cached quest status. When a
 * popup prefab is set, it also shows the rewards and calls claimFinsh so the page can redraw.
 */
using UnityEngine;
using System;

public class SevenDayQuestCell_v2 : QuestElement
{
    public GameObject boxPopup;
    public System.Action claimFinsh;
    public UISprite finishIcon;
    public override void OnClaimRewardClick()
    {
        ManagerQuest.Instance.ClaimEventQuest(m_EventQuestSetting, () =>
        {
            m_ClaimBtnModule.gameObject.SetActive(false);
            m_EventQuestSetting.Data.status = 1;
            if (boxPopup != null)
            {
                var popupBox = CommonMethod.ShowPopUpPage(boxPopup);
                finishIcon.gameObject.SetActive(true);
                if (popupBox != null)
                {
                    var gbox = popupBox.GetComponent<GachaBoxPopup>();
                    gbox.InitPage();
                    gbox.SetRewards(m_EventQuestSetting.rewardList, false);
                }
                claimFinsh?.Invoke();
            }
        });
    }


}
