using UnityEngine;

/// <summary>
/// A buy button that shows its cost: the asset's icon and CostTag + Value (or LabelString while
/// its cost elements are hidden).
/// </summary>
public class PurchaseButtonModule : MonoBehaviour
{
    public UISprite AssetIcon;
    public UILabel CostLabel;
    public string CostTag = string.Empty;
    public string LabelString = string.Empty;

    RewardType assetType = RewardType.Gem;
    string assetId = string.Empty;
    int value;
    bool showCost = true;

    public RewardType AssetType { get { return assetType; } set { assetType = value; Refresh(); } }
    public string AssetID { get { return assetId; } set { assetId = value ?? string.Empty; Refresh(); } }
    public int Value { get { return value; } set { this.value = value; Refresh(); } }

    /// <summary>Shows the cost (true) or the plain label (false).</summary>
    public void ActivateUIElements(bool active)
    {
        showCost = active;
        Refresh();
    }

    /// <summary>Whether the player holds the cost; gems too few show the gem shortage notice.</summary>
    public bool HasEnoughAsset()
    {
        bool enough = MainGameController.RunningGame.playerInfo.HasEnoughAsset(assetType, assetId, value);
        if (!enough && assetType == RewardType.Gem) Utility.ShowGemNotEnoughDialog();
        return enough;
    }

    void Refresh()
    {
        if (AssetIcon != null) AssetIcon.spriteName = "asset_" + (int)assetType;
        if (CostLabel != null) CostLabel.text = showCost ? CostTag + value : LabelString;
    }
}
