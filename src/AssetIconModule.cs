using UnityEngine;

/// <summary>The small icon of a currency or asset a price is paid in.</summary>
public class AssetIconModule : MonoBehaviour
{
	public UISprite m_Icon;

	public RewardType AssetType { get; private set; }
	public string AssetId { get; private set; }

	public void SetAsset(RewardType type, string assetId)
	{
		AssetType = type;
		AssetId = assetId ?? string.Empty;
		if (m_Icon != null) m_Icon.spriteName = string.IsNullOrEmpty(AssetId) ? "asset_" + type : "asset_" + type + "_" + AssetId;
	}
}
