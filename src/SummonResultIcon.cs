/*
 * Shows one summon reward as an icon and a name label, with RewardName reading and writing that
 * label directly.
 */
using System;
using UnityEngine;

public class SummonResultIcon : MonoBehaviour
{
    [SerializeField]
    public RewardIconController m_RewardIcon;
    [SerializeField]
    protected UILabel m_PetName;

    /// <summary>
    /// The name comes from Converter.GetAssetName; PetFragment and GodFragment rewards get a fixed
    /// suffix appended.
    /// </summary>
    public void SetResultData(RewardData data)
    {
        m_RewardIcon.SetupRewardData(data);
        string rewardName = Converter.GetAssetName(data.RewardType, data.AssetId);
        if (data.RewardType == RewardType.PetFragment || data.RewardType == RewardType.GodFragment)
            rewardName += "(碎片)";
        m_PetName.text = rewardName;
    }

    public string RewardName
    {
        get
        {
            return m_PetName.text;
        }
        set
        {
            m_PetName.text = value;
        }
    }

}
