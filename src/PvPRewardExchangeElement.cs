/*
 * One row in a PvP reward exchange list, built from a JSON node. SetupEleData fills icon, name,
 * rank, remaining quantity, honor cost and expiry, and enables the button only when quantity and
 * honor allow. A click runs CheckItemPurchasable, opens a multi-purchase dialog, and posts the
 * confirmed amount to the server. On success the node and player's honor are updated locally, the
 * row is rebuilt from that node, and ExechangeClicked fires.
 */
using UnityEngine;
using System.Collections;

public class PvPRewardExchangeElement : ListEleBase
{
	public delegate void ExchangeClickedDelegate();
	/// <summary>
	/// Raised after a successful purchase, once the row has been rebuilt.
	/// </summary>
	public ExchangeClickedDelegate ExechangeClicked;

	[SerializeField] protected RankIconModule m_RankIcon;
	[SerializeField] protected RewardIconController m_ItemIcon;
	[SerializeField] protected UILabel m_LabItemName;
	[SerializeField] protected BtnExchange m_BtnExchange;
	[SerializeField] protected UILabel m_LabExpiryTitle;
	[SerializeField] protected UILabel m_LabExpiry;
	[SerializeField] protected UILabel m_LabRemain;

	/// <summary>
	/// The node given to SetupEleData; SuccessPurchase edits it in place so the refresh sees the
	/// new count.
	/// </summary>
	private SimpleJSON.JSONNode _nodeData = null;

	private void SuccessPurchase(SimpleJSON.JSONNode node)
	{
		Utility.hideHalfLoadingIndicator();

		SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);

		// The count is tracked only for a positive limit, e.g. count 1 plus amount 2 stores "3" as
		// a string.
		if (_nodeData["qty_limit"].AsInt > 0)
		{
			_nodeData["current_count"] = (_nodeData["current_count"].AsInt + node["amount"].AsInt) + "";
		}

		// Cost per item times bought amount, e.g. 50 × 3 = 150 honor deducted.
		int totalCost = _nodeData["exploits_cost"].AsInt * node["amount"].AsInt;
		MainGameController.RunningGame.playerInfo.HonorCrystalAmout -= totalCost;

		UpdateCellData();
	
		if(ExechangeClicked != null)
			ExechangeClicked();

		PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2F, "FFFFFFFF", 10002);
	}

	/// <summary>
	/// Also the API failure callback, so it hides the loading indicator and redraws from unchanged
	/// data.
	/// </summary>
	private void UpdateCellData()
	{
		Utility.hideHalfLoadingIndicator();
		SetupEleData(_nodeData);
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		m_BtnExchange.LabelString = Localization.Get("exchange");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetupEleData(SimpleJSON.JSONNode node)
	{
		// Cleared first; a null node leaves only the name blank and the other widgets as they
		// were.
		m_LabItemName.text = string.Empty;
		_nodeData = node;

		if(node != null)
		{
			RewardData rData = new RewardData(node);

			// The icon is created once from the prefab, parented to this row and reused on later
			// refreshes.
			if(m_ItemIcon == null)
			{
				GameObject rewardGo = Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject;
				m_ItemIcon = rewardGo.GetComponent<RewardIconController>();
				m_ItemIcon.transform.parent = transform;
				m_ItemIcon.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
				m_ItemIcon.transform.localPosition = new Vector3(-235F, 0F, 0F);
			}

			m_ItemIcon.SetupRewardData(rData);
			Utility.AddRenderOrder(m_ItemIcon.gameObject, 40, true);

			m_LabItemName.text = Converter.GetAssetName(rData.RewardType, rData.AssetId);

			if (node["store_id"] != null)
				m_RankIcon.Rank = (PvPData.ERank) node["store_id"].AsInt;

			int limit = node["qty_limit"].AsInt;
			// A negative limit means unlimited: the remaining label is hidden and the button
			// enabled.
			if(limit < 0)
			{
				m_LabRemain.gameObject.SetActive(false);
				m_BtnExchange.Btn.isEnabled = true;
			}
			else
			{
				m_LabRemain.gameObject.SetActive(true);
				// NGUI colour tags wrap remaining and "/limit", e.g. limit 5 and count 2 show 3/5;
				// the button stays enabled only while count is below the limit.
				m_LabRemain.text = "[089744]" + (limit - node["current_count"].AsInt) + "[-][4E3D33]/" + limit + "[-]";
				m_BtnExchange.Btn.isEnabled = node["current_count"].AsInt < limit;
			}

			if (node["exploits_cost"] != null) 
			{
				m_BtnExchange.IconType = RewardType.Honor;
				m_BtnExchange.ExchangeCost = node["exploits_cost"].AsInt;

				// Can only narrow: an already disabled button stays off, otherwise it needs an
				// enabled UIButton here and enough honor for one item.
				if(m_BtnExchange.Btn.isEnabled)
				{
					m_BtnExchange.Btn.isEnabled = GetComponent<UIButton>().enabled 
						&& MainGameController.RunningGame.playerInfo.HonorCrystalAmout >= m_BtnExchange.ExchangeCost;
				}
			}

			int expirationTime = node["expiry_time"].AsInt;
			// 2000000000 is treated as no expiry: the labels are cleared here and the expiry check
			// below skips it.
			if(expirationTime == 2000000000)
			{
				m_LabExpiryTitle.text = string.Empty;
				m_LabExpiry.text = string.Empty;
			}
			else
			{
				m_LabExpiryTitle.text = Localization.Get("endTime") + " :";
				m_LabExpiry.text = Utility.TimeLeftStringByDateTime(Converter.UnixtimeToDate(expirationTime, true));
			}
		}
	}

	/// <summary>
	/// Checks run in order: missing data, rank, quantity, expiry; the first failure is returned.
	/// PEE_MAX has no message in ShowErrorMsg.
	/// </summary>
	private PvPExchangeError CheckItemPurchasable()
	{
		if(_nodeData == null)
		{
			return PvPExchangeError.PEE_MAX;
		}

		// Blocks when the row's rank is above the rank derived from the player's ELO score.
		if(m_RankIcon.Rank > Converter.EloScoreToRank(MainGameController.RunningGame.playerInfo.PvPInfo.ELOScore))
		{
			return PvPExchangeError.PEE_Rank;
		}
		else
		{
			int limit = _nodeData["qty_limit"].AsInt;
			if(limit > 0 && _nodeData["current_count"].AsInt >= limit)
			{
				return PvPExchangeError.PEE_Quantity;
			}
		}
		
		int expirationTime = _nodeData["expiry_time"].AsInt;
		if(expirationTime != 2000000000)
		{
			if(expirationTime < Utility.CurrentUnixTime(false, true))
			{
				return PvPExchangeError.PEE_Expired;
			}
		}
		
		return PvPExchangeError.PEE_None;
	}

	public void OnBtnExchangeClicked()
	{
		PvPExchangeError error = CheckItemPurchasable();
		if (error == PvPExchangeError.PEE_None) 
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			// For a limited item this passes the remaining count to the dialog, e.g. limit 5 and
			// count 2 give 3; unlimited items pass 0.
			int purchaseQty = 0;
			if (_nodeData["qty_limit"].AsInt > 0)
			{
				purchaseQty = _nodeData["qty_limit"].AsInt - _nodeData["current_count"].AsInt;
			}

			Utility.ShowMultiPurchaseDialog(RewardType.Honor, _nodeData["exploits_cost"].AsInt, m_ItemIcon.MyRewardData, purchaseQty, OnConfirmPurchaseClicked, 0, 0, null);
		} 
		else 
		{
			ShowErrorMsg(error);
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
		}
	}

	private void OnConfirmPurchaseClicked(int amount)
	{
		Hashtable param = new Hashtable();
		param.Add("gift_id", _nodeData["gift_id"].AsInt);
		param.Add("amount", amount);
		
		// Both callbacks hide this indicator again.
		Utility.showLoadingIndicator(false, 0.5F);
		APIRequest.APICall(APIPath.PVP_purchase_gift, NetworkHandler.HTTP_METHOD_POST, param, SuccessPurchase, UpdateCellData);
	}
	
	private void ShowErrorMsg(PvPExchangeError ErrorCode)
	{
		string text = string.Empty;
		switch (ErrorCode)
		{
		case PvPExchangeError.PEE_Rank:
			text = Localization.Get("peeRank");
			break;
		case PvPExchangeError.PEE_Quantity:
			text = Localization.Get("peeQuantity");
			break;
		case PvPExchangeError.PEE_Expired:
			text = Localization.Get("peeExpired");
			break;
		}
		
		// Codes without a message, such as PEE_MAX, show no alert.
		if (text != string.Empty) 
		{
			Utility.ShowAlertMessageBox(Localization.Get("notice"), text, string.Empty);
		}
	}	
}
