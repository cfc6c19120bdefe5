/*
 * Renders one purchasable entry in a shop grid from a ShopItemData, the common item form that the
 * four ShopItemData constructors build from a mall item, a JSON node, a carnival item or explicit
 * values. SetData picks the icon (a gem-size sprite for mall items, a reward icon for anything
 * else), limit and sold-out overlays, the price text and whether the player holds enough of the
 * payment currency. For mall items it also builds the PayGems object in payItem. Clicks reach
 * onClickCallBack either right away through the reward icon or after a 0.2 s debounce through
 * OnCellClick.
 */
using UnityEngine;
using SimpleJSON;

public class ShopItemCell : MonoBehaviour 
{
	/// <summary>
	/// Receives the clicked cell and the data it was last given by SetData.
	/// </summary>
	public delegate void OnClickCallBack(ShopItemCell cell,ShopItemData data);

	public UIWidget widget;
	public UILabel itemNameLabel;
	public UILabel extraDescritionLabel;
	public RewardIconController rewardIcon;
	public UISprite gemIcon;
	public UILabel priceLabel;
	public UILabel pointLabel;
	public UILabel amountLabel;
	public UILabel firstPurchaseGemLabel;
	public UILabel discountLabel;
	public AssetIconModule m_AssetIcon;
	public UI2DSprite pointIcon;

	public UISprite blackMask;
	public UISprite soldOutSprite;

	public OnClickCallBack onClickCallBack;
	
	/// <summary>
	/// Holds the data from the latest SetData call; both click paths hand it to the callback.
	/// </summary>
	ShopItemData _itemData;
	[SerializeField]
	public Payable payItem;
	/// <summary>
	/// Mini cells put the created reward icon at 0.8 scale and 10 units higher (y = 20 instead of
	/// 10).
	/// </summary>
	public bool isMini;
	
	public void SetData(ShopItemData itemData)
	{
		
		_itemData = itemData;
		itemNameLabel.text = _itemData.name;
		
		// Mall items show a gem sprite sized by gem count, and every other item shows a reward
		// icon.
		if (_itemData.oriDataObject is MallItemSetting)
		{
			MallItemSetting mailItemSetting = (MallItemSetting)_itemData.oriDataObject;
			
			gemIcon.gameObject.SetActive(true);
			
			// The tiers are inclusive upper bounds: for example, 300 gems gives Diamond_2, 301
			// gives Diamond_Bag and 1491 gives Diamond_Box_2.
			if (mailItemSetting.gems <= 90)
			{
				gemIcon.spriteName = "Diamond_1";
			}
			else if (mailItemSetting.gems <= 300)
			{
				gemIcon.spriteName = "Diamond_2";
			}
			else if (mailItemSetting.gems <= 890)
			{
				gemIcon.spriteName = "Diamond_Bag";
			}
			else if (mailItemSetting.gems <= 1490)
			{
				gemIcon.spriteName = "Diamond_Box_1";
			}
			else
			{
				gemIcon.spriteName = "Diamond_Box_2";
			}
			
			if (firstPurchaseGemLabel != null)
			{
				// The first-purchase label shows while this item's id, as a string, does not
				// appear in the first-purchase record.
				bool isActive = ServerSettingManager.SharedManager.firstPurchaseGemRecord.IndexOf(mailItemSetting.id.ToString()) == -1;
				firstPurchaseGemLabel.gameObject.SetActive(isActive);
				if (isActive)
					firstPurchaseGemLabel.text = Localization.Format("firstPurchaseGem", mailItemSetting.gems.ToString());
			}
		}
		else
		{
			
			if (firstPurchaseGemLabel != null)
			{
				firstPurchaseGemLabel.gameObject.SetActive(false);
			}
			
			gemIcon.gameObject.SetActive(false);
			// The reward icon is created once, on the first non-mall SetData, and reused after
			// that. Its depth sits 3 above the cell widget so it draws on top.
			if (rewardIcon == null)
			{
				rewardIcon = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
				rewardIcon.transform.parent = transform;
				rewardIcon.transform.localScale = !isMini? Vector3.one : new Vector3(0.8f,0.8f,0.8f);
				rewardIcon.transform.localPosition = new Vector3(0, !isMini ? 10 : 20, 0);
				rewardIcon.setDepth(widget.depth + 3);
				// Clicks on the reward icon go to OnCellClick2, which skips the debounce used by
				// OnCellClick.
				rewardIcon._iconClicked = OnCellClick2;
			}
			else
			{
				rewardIcon.gameObject.SetActive(true);
			}
			
			rewardIcon.SetupRewardData(itemData.rewardData);
		}
		
		extraDescritionLabel.gameObject.SetActive(_itemData.extraDescription != string.Empty);
		extraDescritionLabel.text = _itemData.extraDescription;
		// The amount label shows only for limited items (limit > 0) that have no extra
		// description; a limit of 0 or less means no count and never sold out.
		amountLabel.gameObject.SetActive(_itemData.limit > 0 && _itemData.extraDescription == string.Empty);
		if (itemData.limit > 0)
		{
			// The text has the form current/limit, and the current count gets a different color
			// tag when it is 0.
			if (itemData.currentAmount > 0)
				amountLabel.text = "[4E3D33]" + itemData.currentAmount + "/" + itemData.limit + "[-]";
			else
				amountLabel.text =  "[AF090F]" + itemData.currentAmount + "[-][4E3D33]/" + itemData.limit + "[-]";
		}
		
		// Cash items show priceLabel and all others show pointLabel, so exactly one of the two is
		// visible.
		priceLabel.gameObject.SetActive(_itemData.itemPayment == ShopItemData.ItemPayment.Cash);
		pointLabel.gameObject.SetActive(!(_itemData.itemPayment == ShopItemData.ItemPayment.Cash));
		
		// The asset icon is used by the payment types that go through m_AssetIcon.SetAsset. Event
		// and carnival points use pointIcon instead, which is switched off here and turned back on
		// in their switch cases.
		m_AssetIcon.gameObject.SetActive(_itemData.itemPayment == ShopItemData.ItemPayment.GuildPoint || _itemData.itemPayment == ShopItemData.ItemPayment.PvPPoint
			|| _itemData.itemPayment == ShopItemData.ItemPayment.Gem || _itemData.itemPayment == ShopItemData.ItemPayment.SpiritPoint
			|| _itemData.itemPayment == ShopItemData.ItemPayment.GodSpiritPoint || _itemData.itemPayment == ShopItemData.ItemPayment.PVPTowerPoint
			|| _itemData.itemPayment == ShopItemData.ItemPayment.WheelCoin || _itemData.itemPayment == ShopItemData.ItemPayment.DeathMatchPoint );
		pointIcon.gameObject.SetActive(false);
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		// Sold out means a limited item with no purchases left, for example 0 of 5.
		bool isSoldOut = _itemData.limit > 0 && _itemData.currentAmount == 0;
		blackMask.gameObject.SetActive(isSoldOut);
		soldOutSprite.gameObject.SetActive(isSoldOut);
		
		
		// The affordability check uses the discounted price whenever discount is positive.
		float currPrice;
		if(_itemData.discount <= 0)
			currPrice = _itemData.price ;
		else
			currPrice = _itemData.discountPrice;
		
		// For Cash this stays false; the point label it colors is hidden for cash items.
		bool isCurrencyEnough = false;
		switch (_itemData.itemPayment)
		{
		case ShopItemData.ItemPayment.Cash:
			MallItemSetting mailItemSetting;
			// Uses the store product table's own price string when it has this productId.
			// Otherwise the price is formatted with Converter.GetCurrency and two decimals, for
			// example 4.99.
			if((mailItemSetting=_itemData.oriDataObject as MallItemSetting)!=null && 
				QuasaRiaDK.instance!=null && QuasaRiaDK.instance.ProductDict.ContainsKey(mailItemSetting.productId))
				priceLabel.text = QuasaRiaDK.instance.ProductDict[mailItemSetting.productId].price;
			else
				priceLabel.text = Converter.GetCurrency() + _itemData.price.ToString("#0.00");
			break;
		case ShopItemData.ItemPayment.Gem:
			m_AssetIcon.SetAsset(RewardType.Gem, string.Empty);
			isCurrencyEnough = playerData.GemsAmount >= currPrice;
			break;
		case ShopItemData.ItemPayment.GuildPoint:
			m_AssetIcon.SetAsset(RewardType.GuildCoin, string.Empty);
			isCurrencyEnough = playerData.GuildCoin >= currPrice;
			break;
		case ShopItemData.ItemPayment.PvPPoint:
			m_AssetIcon.SetAsset(RewardType.Honor, string.Empty);
			isCurrencyEnough = playerData.HonorCrystalAmout >= currPrice;
			break;
		case ShopItemData.ItemPayment.EventPoint:
			pointIcon.gameObject.SetActive(true);
			pointIcon.sprite2D = Converter.GetEventPointIcon(_itemData.assetID);
			// A missing event point entry counts as 0, so the check compares 0 with the price.
			int eventPoint = (!MainGameController.RunningGame.userEventShopData.eventPoints.ContainsKey (_itemData.assetID)) ? 0 : MainGameController.RunningGame.userEventShopData.eventPoints[_itemData.assetID];
			isCurrencyEnough = eventPoint >= currPrice;
			break;
		case ShopItemData.ItemPayment.SpiritPoint:
			m_AssetIcon.SetAsset(RewardType.SpiritPoint, string.Empty);
			isCurrencyEnough = playerData.SpiritPoint >= currPrice;
			break;
		case ShopItemData.ItemPayment.GodSpiritPoint:
			m_AssetIcon.SetAsset(RewardType.GodSpiritPoint, string.Empty);
			isCurrencyEnough = playerData.GodSpiritPoint >= currPrice;
			break;
		case ShopItemData.ItemPayment.PVPTowerPoint:
			m_AssetIcon.SetAsset(RewardType.PVPTowerPoint, string.Empty);
			isCurrencyEnough = playerData.PVPTowerPoint >= currPrice;
			break;
		case ShopItemData.ItemPayment.CarnivalPoint:
			pointIcon.gameObject.SetActive(true);
			// The carnival icon comes from the game currency setting for the current carnival's
			// currency id.
			pointIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath (ServerSettingManager.SharedManager.dict_GameCurrencySetting[CarnivalManager.instance.setting.currencyId].iconPath);
			isCurrencyEnough = CarnivalManager.instance.currency >= currPrice;
			break;
		case ShopItemData.ItemPayment.WheelCoin:
			m_AssetIcon.SetAsset(RewardType.Wheel_Coin, _itemData.assetID);
			isCurrencyEnough = playerData.WheelRecord.coin.Value >= currPrice;
			break;
		case ShopItemData.ItemPayment.DeathMatchPoint:
			m_AssetIcon.SetAsset(RewardType.DeathMatchPoint, string.Empty);
			isCurrencyEnough = playerData.DeathMatchPoint >= currPrice;
			break;
		}
		
		// With a discount, the label shows the struck-through original price followed by the
		// discounted one, for example "[s]100[/s] 80", and moves to x = -30 to fit both.
		if(_itemData.discount > 0)
		{
			UpdateCostLabel(pointLabel, "[s]" + _itemData.price.ToString("0")  + "[/s] [AEFF00FF]"+ _itemData.discountPrice.ToString("0")+"[-]",isCurrencyEnough);

			pointLabel.transform.localPosition = new Vector3(-30,pointLabel.transform.localPosition.y);
			discountLabel.gameObject.SetActive(true);
			discountLabel.text = Localization.Format("DiscountFormat", _itemData.discount);
		}
		else
		{
			UpdateCostLabel(pointLabel, _itemData.price.ToString("0"), isCurrencyEnough);
			discountLabel.gameObject.SetActive(false);
		}
		
		if(_itemData.oriDataObject is MallItemSetting)
		{
			MallItemSetting itemSettting = _itemData.oriDataObject as MallItemSetting;
			payItem = new PayGems()
			{
				id = itemSettting.id,
				price = itemSettting.price,
				gems = itemSettting.gems,
				name = _itemData.name,
				desc = _itemData.extraDescription,
				productId = itemSettting.productId,
				adjustTrackToken = itemSettting.adjustToken,
				adjustPrice = itemSettting.adjustPrice,
				isPayCash = _itemData.itemPayment == ShopItemData.ItemPayment.Cash,
				currencyType = itemSettting.currencyType,
			};
		}
	}
	
	/// <summary>
	/// White text when the player can afford the item, light red when not.
	/// </summary>
	public void UpdateCostLabel(UILabel label, string text, bool isCurrencyEnough)
	{
		label.text = Converter.ColorString(text,(isCurrencyEnough? EColor.WHITE : EColor.LIGHT_RED));
	}
	
	/// <summary>
	/// Reward icon click path: plays the sound and fires the callback right away.
	/// </summary>
	public void OnCellClick2(RewardIconController icon)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		if (onClickCallBack != null)
			onClickCallBack(this, _itemData);
	}
	
	/// <summary>
	/// Debounced click: the global Utility.IS_CLICKED flag drops further taps on any cell for 0.2
	/// s, and the callback fires when the delay ends.
	/// </summary>
	public void OnCellClick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		if(Utility.IS_CLICKED)
			return;
		
		Utility.IS_CLICKED = true;
		// re-enable the flag in 0.2 second
		Invoke("DelayOnCellClick", 0.2f);
	}

	/// <summary>
	/// Invoke finds this method by the name string in OnCellClick, so the two names must stay the
	/// same.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename ]
	void DelayOnCellClick()
	{
		Utility.IS_CLICKED = false;
		if (onClickCallBack != null)
			onClickCallBack(this, _itemData);
	}
}

/// <summary>
/// The shop item form that ShopItemCell displays, with the original source object kept in
/// oriDataObject.
/// </summary>
public class ShopItemData
{
	public enum ItemPayment
	{
		Cash,
		Gem,
		GuildPoint,
		PvPPoint,
		EventPoint,
		SpiritPoint,
		GodSpiritPoint,
		PVPTowerPoint,
		CarnivalPoint,
		DeathMatchPoint,
		GameCurrency,
		WheelCoin,
	}
	
	public ItemPayment itemPayment;
	public RewardData rewardData;
	public float price;
	public int currentAmount;
	public int limit;
	public string assetID;
	public string name;
	public string extraDescription;
	/// <summary>
	/// A value of 0 or less means no discount; above 0, discountPrice is used and the discount is
	/// shown through the DiscountFormat text.
	/// </summary>
	public int  discount;
	public float discountPrice;
	/// <summary>
	/// -1 means no item id; the JSON constructor replaces it only when the node has item_id.
	/// </summary>
	public int  itemId = -1;
	/// <summary>
	/// SetData reads this to tell mall items apart; it holds the MallItemSetting, JSONNode or
	/// CarnivalShopItem an entry was built from.
	/// </summary>
	public object oriDataObject;
	
	public ShopItemData(object oriDataObject,RewardData rewardData, ItemPayment itemPayment, float price, int currentAmount = 0, int limit = 0, string assetID = "", string name = "", string extraDescription = "",int discount = 0,float discountPrice = 0.0f , int itemId = -1)
	{
		this.oriDataObject = oriDataObject;
		this.rewardData = rewardData;
		this.itemPayment = itemPayment;
		this.price = price;
		this.currentAmount = currentAmount;
		this.limit = limit;
		this.assetID = assetID;
		this.name = name;
		this.extraDescription = extraDescription;
		this.discount = discount;
		this.discountPrice = discountPrice;
		this.itemId = itemId;
	}
	public ShopItemData(MallItemSetting mailItemSetting)
	{
		this.oriDataObject = mailItemSetting;
		itemPayment = ItemPayment.Cash;	
		price = mailItemSetting.price;
		this.name = Localization.Get("gemCountName").Replace("@num", mailItemSetting.gems.ToString());
	}
	
	/// <summary>
	/// Builds an entry from a shop JSON node with asset_type, asset_id, value, cost and
	/// purchase_limit. itemPayment is not set here, so it stays at Cash, the enum's first member,
	/// unless the caller changes it.
	/// </summary>
	public ShopItemData(JSONNode dataNode)
	{
		oriDataObject = dataNode;
		this.rewardData = new RewardData((RewardType)dataNode["asset_type"].AsInt, dataNode["asset_id"], dataNode["value"].AsInt);
		
		this.price = dataNode["cost"].AsFloat;
		this.limit = dataNode["purchase_limit"].AsInt;
		this.assetID = dataNode["asset_id"];
		this.name = Converter.GetAssetName(this.rewardData.RewardType, this.assetID);
		this.extraDescription = string.Empty;
		
		// When the node has no item_id, itemId keeps its -1 initializer.
		if( dataNode["item_id"] != null)
		{
			itemId = dataNode["item_id"].AsInt;
		}
	}
	
	/// <summary>
	/// The payment type is always CarnivalPoint, and the reward, cost, stock and limit come from
	/// the carnival item.
	/// </summary>
	public ShopItemData(CarnivalShopItem carnivalShopItem)
	{
		oriDataObject = carnivalShopItem;
		this.rewardData = carnivalShopItem.item;
		itemPayment = ItemPayment.CarnivalPoint;
		this.price = carnivalShopItem.cost;
		this.currentAmount = carnivalShopItem.currentAmmount;
		this.limit = carnivalShopItem.limit;
		this.assetID = this.rewardData.AssetId;
		this.extraDescription = string.Empty;
		this.name = Converter.GetAssetName(this.rewardData.RewardType, this.assetID);
	}
	
	/// <summary>
	/// Copies every field through the full constructor; oriDataObject and rewardData are shared by
	/// reference, not duplicated.
	/// </summary>
	public ShopItemData Clone()
	{
		ShopItemData itemData = new ShopItemData(oriDataObject,
		                                         rewardData,
		                                         itemPayment,
		                                         price,
		                                         currentAmount,
		                                         limit,
		                                         assetID,
		                                         name,
		                                         extraDescription,
		                                         discount,
		                                         discountPrice
		                                         ,itemId);
		// Glyph entries get their name recomputed from the asset name rather than the copied one.
		if (this.rewardData.RewardType == RewardType.Glyph)
		{
			itemData.name = Converter.GetAssetName(this.rewardData.RewardType, this.assetID);
		}
		return itemData;
	}
}
