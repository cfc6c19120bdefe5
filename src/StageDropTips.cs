/*
 * Shows one drop-reward icon for a stage. The list overload stores all rewards and displays only
 * the first. The single overload creates the icon from prefabIcon on first use, then fills it with
 * pet or god base info looked up by the reward's key. Rewards of any other type hide the icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;

public class StageDropTips : MonoBehaviour {
    public GameObject prefabIcon;
    public RewardIconController icon;

    public void Set(List<BattleReward> rewards) {
        this.rewards = rewards;
        if(rewards != null && rewards.Count > 0)
            Set(rewards.First());
    }

    public void Set(BattleReward rewards) {

        if(rewards != null) {
            // The icon is created once and reused on later calls. The render order of this
            // object's hierarchy is reset after the new child is attached.
            if(icon == null) {
                GameObject iconObj = null;
                iconObj = (GameObject)GameObject.Instantiate(prefabIcon);

                icon = iconObj.GetComponent<RewardIconController>();

                iconObj.transform.SetParent(transform);
                iconObj.transform.Reset();
                Utility.ResetRenderOrder(gameObject, 11, true);
            }

            if(icon != null) {
                icon.gameObject.SetActive(true);

                if(rewards.type == RewardType.PetFragment) {

                    // An unknown key leaves the icon active, still showing whatever it displayed
                    // before.
                    if(ServerSettingManager.SharedManager.dict_AllPetBaseInfo.ContainsKey(rewards.key)) {
                        icon.SetPetIcon(ServerSettingManager.SharedManager.dict_AllPetBaseInfo[rewards.key]);
                    }
                } else if(rewards.type == RewardType.GodFragment) {

                    if(ServerSettingManager.SharedManager.dict_AllGodBaseInfo.ContainsKey(rewards.key)) {
                        GameEngine_Pet.GodBaseInfo bonusGod = ServerSettingManager.SharedManager.dict_AllGodBaseInfo[rewards.key];
                        icon.SetGodIcon(bonusGod);
                    }
                }else
                    icon.gameObject.SetActive(false);
            }
        }
    }

    public List<BattleReward> rewards;
    public BattleReward show;
}
