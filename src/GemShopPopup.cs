/*
 * On Start, sets the localized title and fills the gem shop. On close, plays the cancel sound,
 * runs the optional close callback, and refreshes the multi-purchase popup's total when the
 * current content layer is a StorePage.
 */
using UnityEngine;
using System.Linq;

public class GemShopPopup : PopupPageContainer 
{

	public GemShopPage gemShop;
	public System.Action onCloseCallBack;

	protected void Awake()
	{
		base.Awake();
	}
	
	protected void Start()
	{
		base.Start ();
		TitleLabel.text = Localization.Get("gemShop");
		gemShop.Setup ();
	}

	public override void OnClose()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
		base.OnClose ();
		if (onCloseCallBack != null) {
			onCloseCallBack();
		}

		if(MainPageController.instance != null && MainPageController.instance.pageManager._currentDisplayConetentLayer is StorePage)
		{
			MainPageController.instance.pageManager.popUpPageList.FirstOrDefault(x=>x is MultiPurchasePopup).GetComponent<MultiPurchasePopup>().RefreshSum();
		}
	}
}
