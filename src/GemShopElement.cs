using UnityEngine;

/// <summary>An element of the gem shop's bundle list: shows a gem offer's name and price.</summary>
public class GemShopElement : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel priceLabel;
	public GemShopBundleData data;

	public void SetupEleData(GemShopBundleData data)
	{
		this.data = data;
		nameLabel.text = data.name;
		priceLabel.text = Converter.GetCurrency() + data.setting.price.ToString("#0.00");
	}
}
