/*
 * Fills the shop cells with one entry per mall item setting held by the server setting manager,
 * and handles purchase taps. A tap starts a payment only when the cell has a pay item and no
 * payment is pending; both the success and failure callbacks clear isPurchase. On success the
 * first-purchase markers are hidden, the item id is recorded, and the package record is requested
 * in the background when the first-purchase check fails.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;
using System.Linq;

public class GemShopPage : MonoBehaviour
{
	public ShopCellGroup shopCellGroup;
	public GameObject firstPurchaseTips;
	public bool isPurchase = false;


	//初始化Item
	public void Setup()
	{
		if (firstPurchaseTips != null)
			firstPurchaseTips.SetActive (true);
		
		List<MallItemSetting> sourceList = ServerSettingManager.SharedManager.dict_MallItemSetting.Values.ToList();
		List<object> itemList = new List<object>();
		foreach(MallItemSetting item in sourceList)
		{
			itemList.Add(new ShopItemData(item));
		}
		shopCellGroup.Setup (itemList,OnBtnPurhcaseClicked);
	}

	public void OnBtnPurhcaseClicked(ShopItemCell cell, ShopItemData data)
	{
		
		if (cell.payItem != null && !isPurchase) {
			isPurchase = true;
			PayKit.PayForIt (cell.payItem, delegate(JSONNode response) {
				int oriCount = 0;
				if(MainGameController.RunningGame.playerInfo.MetaNode["purchase_gem_count"] != null)
				{
					oriCount = MainGameController.RunningGame.playerInfo.MetaNode["purchase_gem_count"].AsInt;
				}

				if (firstPurchaseTips != null)
					firstPurchaseTips.SetActive (false);

				// 更新購買記錄
				if (ServerSettingManager.SharedManager.firstPurchaseGemRecord.IndexOf (cell.payItem.id.ToString()) == -1) {
					ServerSettingManager.SharedManager.firstPurchaseGemRecord.Add (cell.payItem.id.ToString());
				}
				cell.firstPurchaseGemLabel.gameObject.SetActive (false);

				isPurchase = false;
				if(!MainGameController.CheckFirstPurchasePackageRecord())
				{
					APIRequest req = new APIRequest(APIPath.GetUserPackageRecord,NetworkHandler.HTTP_METHOD_GET);
					req.isBackground = true;
					APIRequester.Instance.SendAPIRequestWithResponse(req,null);
				}
			}, delegate() {
				isPurchase = false;
			},!cell.payItem.isPayCash);

		}
	}
}
