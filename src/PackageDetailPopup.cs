/*
 * Detail popup for one package; SetData must be called first. It stores the package and callback,
 * fills the labels, spawns reward icons, picks the gem or real-money price display and builds
 * payItem. PurchasePackage spends payItem through DirectPurchase and PayKit. On success the
 * package records are refreshed, the popup closes and PurchasePackageAfter shows the claimed
 * rewards, and closing that result popup runs the callback. Update keeps the time label current
 * until the component disables itself.
 */
using UnityEngine;
using System.Collections;
using System;
using SimpleJSON;

public class PackageDetailPopup : PopupPageContainer {


	public UIScrollView rewardScrollView;
	public UIGrid rewardGrid;

	public UILabel oriCostLabel;
	public UILabel extraValueLabel;
	public UILabel realMoneyPriceLabel;
	public UILabel priceLabel;
	public UILabel timeLeftLabel;
	public UILabel buyLimitLabel;

	public ImageLoader imageloader;

	private Action _onPurchaseSuccess;
	private MallPackageSetting _package;
	
	public Payable payItem;


	public GameObject claimRewardResultPrefab;

	public UIButton purchaseBtn;
	public UIButton cancelBtn;
    [HideInInspector]
    public bool isPurchase = false;

	public void SetData( MallPackageSetting package , Action onPurchaseSuccess ){

		this._package = package;
		this._onPurchaseSuccess = onPurchaseSuccess;

        if (_package.bgPath != null && _package.bgPath != string.Empty && _package.bgPath != "null")
            imageloader.LoadImage(_package.bgPath);
        // The label's parent badge is shown only for a positive value, and the same rule applies
        // to the original cost below.
        if (_package.extraValue > 0)
        {
            extraValueLabel.transform.parent.gameObject.SetActive(true);
            extraValueLabel.text = "x" + _package.extraValue;
        }
        else
        {
            extraValueLabel.transform.parent.gameObject.SetActive(false);
        }
        if (_package.oriCost > 0)
        {
            oriCostLabel.transform.parent.gameObject.SetActive(true);
            oriCostLabel.text = Localization.Get("oriCost").Replace("@num", _package.oriCost.ToString());
        }
        else
        {
            oriCostLabel.transform.parent.gameObject.SetActive(false);
        }

        // Each reward gets its own new icon under the grid, scaled to 1.1 and given render order
        // 400.
        for (int i = 0; i < package.rewards.Count; i++)
		{
			var rewardIcon = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
			rewardIcon.SetupRewardData(package.rewards[i]);
			rewardIcon.transform.parent = rewardGrid.transform;
			rewardIcon.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			rewardIcon.name = "RewardIcon_" + i;
			Utility.AddRenderOrder(rewardIcon.gameObject, 400);
		}

		if (_package.costType == RewardType.Gem)
		{
			priceLabel.gameObject.SetActive(true);
			realMoneyPriceLabel.gameObject.SetActive(false);
			priceLabel.text = _package.price.ToString();

		}
		else
		{
			priceLabel.gameObject.SetActive(false);
			realMoneyPriceLabel.gameObject.SetActive(true);
			// The store's localized price string is preferred. Without it the label shows the
			// currency prefix plus the price with two decimals, so 4.5 becomes "4.50".
			if (QuasaRiaDK.instance != null && QuasaRiaDK.instance.ProductDict.ContainsKey(package.productId)){
				realMoneyPriceLabel.text = QuasaRiaDK.instance.ProductDict[package.productId].price;
            }
			else 
			realMoneyPriceLabel.text = Converter.GetCurrency() + package.price.ToString("#0.00");
		}

		// Copies the package fields PayKit needs; isPayCash is true only when the cost type is
		// RealMoney.
		payItem = new PayPack()
		{
			id = package.id,
			name = package.name,
			price = package.price,
			productId = package.productId,
			adjustTrackToken = package.adjustToken,
			adjustPrice = package.adjustPrice,
			isPayCash = _package.costType == RewardType.RealMoney,
			currencyType = package.currencyType
		};

        buyLimitLabel.gameObject.SetActive(package.purchaseLimit > 0);
		if (buyLimitLabel.gameObject.activeInHierarchy)
		{
			PurchasedPackage record = package.FindPurchaseRecord();
			string buyLimitLabelString = string.Empty;
			if (package.HasEnd()){
				var next = package.GetNext();
				if (next != null && next.type == PeriodType.EVERYDAY){
					buyLimitLabelString += Localization.Get("Today");
				}
			}
			buyLimitLabelString += Localization.Format("purchaseLimitLeft",  record == null ? 0 : record.purchaseCount , package.purchaseLimit);
			buyLimitLabel.text = buyLimitLabelString;
		}


		rewardGrid.Reposition();
		// Pushes the grid to z -300 and rewinds the scroll bar so the rewards start from the left.
		rewardGrid.transform.localPosition = new Vector3( rewardGrid.transform.localPosition.x , rewardGrid.transform.localPosition.y  , -300);
		rewardScrollView.horizontalScrollBar.value = 0;
		
		// First-purchase packages are not bought from this popup. The price label becomes a
		// go-to-purchase prompt, and on the shop or package list page the purchase button is
		// hidden and the cancel button is centred.
		if (_package.packageType == MallPackageSetting.PackageType.FristPurchase){

			realMoneyPriceLabel.text = Localization.Get("goToPurchase");
			PageControllerBase currentPage = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer;
			if (currentPage is ShopController || currentPage is PackageListPage){
				purchaseBtn.gameObject.SetActive(false);
                cancelBtn.transform.localPosition = new Vector3(0, cancelBtn.transform.localPosition.y, 0);
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateTimeLeftLabel();
	}
	public void UpdateTimeLeftLabel(){

		if (_package.HasEnd()){
			var remainTime = _package.GetRemainTime();
			if (remainTime.CompareTo(TimeSpan.Zero) > 0){
				timeLeftLabel.text = Localization.Format("purchasTimeLeft" , "[A5EB00]" + Utility.TimeLeftString((long)remainTime.TotalSeconds) + "[-]");
			}else{
				timeLeftLabel.text = Localization.Get("Timeup");
				// A disabled component gets no Update, base.Update included, so the label stays at
				// "Timeup", or empty when the package has no end.
				this.enabled = false;
			}
		}else{
			timeLeftLabel.text = string.Empty;
			this.enabled = false;
		}
	}
	
	void DirectPurchase()
    {
        isPurchase = true;
	    // The first callback handles success: it reloads the user's package records, then closes
	    // the popup and sets PurchasePackageAfter as the close delegate. The second handles
	    // failure and only re-enables purchasing.
	    PayKit.PayForIt<Payable>(payItem, (response) => {
            MainGameController.GetUserPackageRecord(()=>{
                this.OnClose();
                onCloseDelegate = PurchasePackageAfter;
            },null);
        },()=>{
            isPurchase = false;
        },false);
    }
	
	public void PurchasePackage(){
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // For a first-purchase package this logs a click event to the server and opens the shop
        // page, then returns without paying.
        if (_package.packageType == MallPackageSetting.PackageType.FristPurchase){
            Hashtable content = new Hashtable();
            content["action"] ="userorbit";
            var node = JSONNode.Parse("{}");
            node.Add("module" , "firstCharge");
            node.Add("action" , "click");
            var param  = JSONNode.Parse("{}");
            param.Add("item" , "firstCharge&click");
            node.Add("param" , param);
            content["data"] = node;
            APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, content);

            MainSceneController.Instance.OnClick_PageShop();
            return;
        }

        if (payItem != null && !isPurchase)
        {
            if (!payItem.isPayCash)
            {
				// Gem purchases need confirmation first, and the price is cut to an int for the
				// dialog; cash purchases go straight to DirectPurchase.
				Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"),
				                                  payItem.desc,
				                                  RewardType.Gem,
				                                  (int)payItem.price,
				                                  payItem.name,
				() =>
				{
				    DirectPurchase();
				}, null, true);
			}
            else
                DirectPurchase();
        }
	} 
	
	public void PurchasePackageAfter()
	{
		// The second argument is true when no MainSceneController instance exists.
		var resultPage = CommonMethod.ShowPopUpPage(claimRewardResultPrefab ,  MainSceneController.Instance == null );
		var resultComponent = resultPage.GetComponent<MailClaimAllPopup>();
		resultComponent.InitPage();
		// The rewards shown come from the "reward_list" key of the package's raw JSON node.
		resultComponent.SetAllMailRewards(_package.node , "reward_list");
		resultComponent.onCloseDelegate = CloseResultAfter;
	}

	public void CloseResultAfter()
	{
		if (_onPurchaseSuccess != null)
			_onPurchaseSuccess();
	}
}
