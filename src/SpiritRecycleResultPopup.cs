/*
 * Shows how much star soul per rarity will be traded and the point total it yields, then posts the
 * trade to the server. SetupData is called first: it stores the type, fills the labels and adds
 * one grid cell per rarity for the Summon and Event buckets. Each cell adds its soul times that
 * rarity's server rate to totalPoint. ExchangeConfirm sends that total to the pet or god endpoint
 * and hands the response to ExchangeCompleted or ModifiedPetData before closing.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

public class SpiritRecycleResultPopup : PopupPageContainer
{
    public delegate void ExchangeCompleteDelegate(JSONNode responseJSONNode);
    /// <summary>
    /// Set by the list page and invoked on a normal success response, before the popup closes.
    /// </summary>
    public ExchangeCompleteDelegate ExchangeCompleted;

    public delegate void ModifiedPetDataDelegate(JSONNode responseJSONNode);
    /// <summary>
    /// Invoked with the modified-data response instead, again followed by closing.
    /// </summary>
    public ModifiedPetDataDelegate ModifiedPetData;

    public UISprite pointSprite;

    public UILabel contentLabel;

    public UILabel summonPetTitleLabel;
    public UILabel eventPetTitleLabel;
    public UILabel rewardNameLabel;

    public UILabel currentLabel;

    public UILabel summonEmptyLabel;
    public UILabel eventEmptyLabel;
    
    /// <summary>
    /// Sum over both buckets of soul times rate; ExchangeConfirm posts this value.
    /// </summary>
    private int totalPoint = 0;
    public UILabel totalLabel;

    public UIGrid SummonExchangeGrid;
    public UIGrid EventExchangeGrid;
    public GameObject ExchangePrefab;

    private SpiritRecyclePage.SpiritShopType shopType;

	public void SetupData(Dictionary<Rarity, int> SummonPetList, Dictionary<Rarity, int> EventPetList, SpiritRecyclePage.SpiritShopType shopType)
    {
        this.shopType = shopType;
        SetupLabel();

        if (SummonPetList.Count != 0)
        {
            foreach (Rarity Rare in SummonPetList.Keys)
            {
                var Value = SummonPetList[Rare];
                // Every rarity in the bucket needs an entry in the summon rate table, or the
                // dictionary indexer throws KeyNotFoundException.
                var recycleSP = ServerSettingManager.SharedManager.dict_SummonPetSpiritRecycle[Rare];

                SpiritExchangeElement Element = Instantiate(ExchangePrefab).GetComponent<SpiritExchangeElement>();
                Element.Setup(Rare, Value, recycleSP);
                Element.transform.parent = SummonExchangeGrid.transform;
                Element.transform.localScale = Vector3.one;
                // For example, 10 soul at a rate of 3 adds 30 points.
                totalPoint += Value * recycleSP;
            }
            SummonExchangeGrid.Reposition();
        }
        else
        {
            // An empty bucket shows its empty label instead of cells.
            summonEmptyLabel.gameObject.SetActive(true);
        }

        if (EventPetList.Count != 0)
        {
            foreach (Rarity Rare in EventPetList.Keys)
            {
                var Value = EventPetList[Rare];
                // Event rarities use their own rate table, with the same lookup rule.
                var recycleSP = ServerSettingManager.SharedManager.dict_EventPetSpiritRecycle[Rare];

                SpiritExchangeElement Element = (Instantiate(Resources.Load("Prefabs/Pages UI/SpiritRecycle/SpiritExchangeCell")) as GameObject).GetComponent<SpiritExchangeElement>();
                Element.Setup(Rare, Value, recycleSP);
                Element.transform.parent = EventExchangeGrid.transform;
                Element.transform.localScale = Vector3.one;
                totalPoint += Value * recycleSP;
            }
            EventExchangeGrid.Reposition();
        }
        else
        {
            eventEmptyLabel.gameObject.SetActive(true);
        }

        totalLabel.text = totalPoint.ToString();
    }

    /// <summary>
    /// Posts totalPoint under the pet or god key. On error only the loading indicator is hidden and
    /// the popup stays open.
    /// </summary>
    public void ExchangeConfirm()
    {
        Utility.showLoadingIndicator(false, 0.5f);

        Hashtable postData = new Hashtable();
        string apiPath = string.Empty;
        
        if (shopType == SpiritRecyclePage.SpiritShopType.Pet)
        {
            postData.Add("target_pet_spirit_point", totalPoint);
            apiPath = APIPath.RecyclePetSpirit;
        }
        else
        {
            postData.Add("target_pet_god_spirit_point", totalPoint);
            apiPath = APIPath.RecycleGodSpirit;
        }

        var request = new APIRequest(apiPath, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode) {
            Utility.hideHalfLoadingIndicator();
            if (ExchangeCompleted != null)
            {
                ExchangeCompleted(responseJSONNode);
            }
            OnClose();
        }, delegate(WWW www, APIError apiError) {
            Utility.hideHalfLoadingIndicator();
        }, delegate(JSONNode modifiedDataNode) {
            Utility.hideHalfLoadingIndicator();
            if (ModifiedPetData != null)
            {
                ModifiedPetData(modifiedDataNode);
            }
            OnClose();
        }, 10f, false);
    }

    /// <summary>
    /// Chooses the localized texts and the current balance for the type. Only God changes the point
    /// sprite, so Pet keeps the prefab's sprite.
    /// </summary>
    public void SetupLabel()
    {
        switch (shopType)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
                contentLabel.text = Localization.Get("SpiritExchangeContent");
                summonPetTitleLabel.text = Localization.Get("ExchangeType_Summon");
                eventPetTitleLabel.text = Localization.Get("ExchangeType_Event");
                rewardNameLabel.text = Localization.Get("ExchangeResultCoin");
                summonEmptyLabel.text = Localization.Get("Exchange_Summon_Empty");
                eventEmptyLabel.text = Localization.Get("Exchange_Event_Empty");
                currentLabel.text = MainGameController.RunningGame.playerInfo.SpiritPoint.ToString();
                break;

            case SpiritRecyclePage.SpiritShopType.God:
                pointSprite.spriteName = "UI_SHOP_celestials";
                contentLabel.text = Localization.Get("GodSpiritExchangeContent");
                summonPetTitleLabel.text = Localization.Get("GodExchangeType_Summon");
                eventPetTitleLabel.text = Localization.Get("GodExchangeType_Event");
                rewardNameLabel.text = Localization.Get("GodExchangeResultCoin");
                summonEmptyLabel.text = Localization.Get("GodExchange_Summon_Empty");
                eventEmptyLabel.text = Localization.Get("GodExchange_Event_Empty");
                currentLabel.text = MainGameController.RunningGame.playerInfo.GodSpiritPoint.ToString();
                break;
        }
    }
}
