/*
 * Shows the player's items in two tabbed scrolling lists, one for material and god level-up items
 * and one for every other item type, plus a third tab listing the user's glyphs, and lets the
 * player use items. setupItemBackPack fills the item dictionaries from player data, the loading
 * coroutine turns them and the glyph map into data lists for three pooled scroll modules, and the
 * Mode setter switches which list is visible. Clicking an item opens either a single-use
 * confirmation or a multi-use popup, and both end in ItemUseCall. That request's success handler
 * opens a gacha box or summon result and refreshes the affected lists. itemUseAmount is the state
 * shared between the popups and ItemUseCall.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class ItemBackpackPage : PageControllerBase
{
    /// <summary>
    /// Values line up with tab indices 0, 1 and 2 in onTabBarSelected.
    /// </summary>
    public enum ItemBackpackMode
    {
        AccItemBackPack
       ,MaterialItemBackpack
       ,GlyphBackPack
    }

    public delegate void ConfirmSelectionDelegate(List<GameEngine_Pet.CharacterBaseInfo_v2> selectedPetDatalist = null);

    public ConfirmSelectionDelegate confirmSelection;


    public ItemBackpackMode mode;

    /// <summary>
    /// Setting Mode shows only the matching scroll view, retitles the nav bar, shows lb_noItem when
    /// the selected source is empty, and points the shared drag area at that view so drags scroll
    /// the visible list.
    /// </summary>
    public ItemBackpackMode Mode
    {
        get
        {
            return mode;
        }
        protected set
        {
            mode = value;
            // faldInOut gets 1 for the view matching the new mode and 0 for the other two, so
            // exactly one of the three views is shown.
            CommonMethod.faldInOut(accItemScrollView.gameObject, mode != ItemBackpackMode.AccItemBackPack ? 0 : 1);
            CommonMethod.faldInOut(materialItemScrollView.gameObject, mode != ItemBackpackMode.MaterialItemBackpack ? 0 : 1);
            CommonMethod.faldInOut(glyphScrollView.gameObject, mode != ItemBackpackMode.GlyphBackPack ? 0 : 1);

            string backGroundTitle = string.Empty;

            Dictionary<string, ItemData> checkDict = null;

            switch (mode)
            {
                case ItemBackpackMode.AccItemBackPack:
                    checkDict = this.dict_accItems;
                    backGroundTitle = Localization.Get("resourceBackPack");
                    if (lb_noItem != null)
                    {
                        // dict_accItems only holds items with quantity above zero, so an empty
                        // dictionary means there is nothing to show.
                        CommonMethod.faldInOut(lb_noItem.gameObject, checkDict.Count != 0 ? 0 : 1);
                    }                    
                    myDragScroll.TargetScrollView = accItemScrollView;
                    myDragScroll.resizeCollisionBox();
                    break;
                case ItemBackpackMode.MaterialItemBackpack:
                    checkDict = this.dict_materialItems;

                    backGroundTitle = Localization.Get("MaterialBackPack");
                    if (lb_noItem != null)
                    {
                        CommonMethod.faldInOut(lb_noItem.gameObject, checkDict.Count != 0 ? 0 : 1);
                    } 
                    myDragScroll.TargetScrollView = materialItemScrollView;
                    myDragScroll.resizeCollisionBox();
                    break;
                case ItemBackpackMode.GlyphBackPack:
                    backGroundTitle = Localization.Get("glyph_button");
                    if (lb_noItem != null)
                    {
                        // Glyphs have no local dictionary, so emptiness is checked against the
                        // live glyph map and checkDict stays null in this case.
                        CommonMethod.faldInOut(lb_noItem.gameObject, ServerSettingManager.SharedManager.userGlyphManager.InfoMap.Count != 0 ? 0 : 1);
                    } 
                    myDragScroll.TargetScrollView = glyphScrollView;
                    myDragScroll.resizeCollisionBox();
                    break;
            }
            NavBar.shardedNavBar.TitleLabel.text = backGroundTitle;
        }
    }

    [SerializeField]
    protected SymeniaDragScrollView myDragScroll;

    public UIScrollView accItemScrollView;
    public UIScrollView materialItemScrollView;
    public UIScrollView glyphScrollView;

    public UIGrid accItemGrid;
    public UIGrid materialItemGrid;
    public UIGrid glyphItemGrid;

    [SerializeField]
    protected UIScrollModule _accItemScrollModule;
    [SerializeField]
    protected UIScrollModule _materialItemScrollModule;
    [SerializeField]
    protected UIScrollModule _glyphScrollModule;

    [SerializeField]
    private TabBar tabBar;

    [SerializeField]
    private UILabel lb_noItem;

    protected const int itemCellDisplatLimit = 60;

    /// <summary>
    /// All three are keyed by the keys of playerData.itemDict and are rebuilt from scratch by
    /// setupItemBackPack.
    /// </summary>
    private Dictionary<string, ItemData> dict_originData = new Dictionary<string, ItemData>();
    private Dictionary<string, ItemData> dict_accItems = new Dictionary<string, ItemData>();
    private Dictionary<string, ItemData> dict_materialItems = new Dictionary<string, ItemData>();

    List<string> canUseList = new List<string>() { "9001001", "9001002", "9001003", "9001004", "9001005" };

    [SerializeField]
    protected GameObject GachaBoxPopup;
    [SerializeField]
    protected GameObject SummonResultPrefab;

    public override void pageSignature()
    {
        signature = PageSignature.CharacterBackpackPage;
    }

    public override void Start()
    {
        base.Start();
        Title = Localization.Get("resourceBackPack");
        // Tab clicks are routed through onTabBarSelected, which maps indices 0 to 2 onto the three
        // modes.
        tabBar.OnTabBarSelected = onTabBarSelected;
        
        if (pageManager != null)
        {
            pageManager.freezeLayer.SetActive(true);
        }
    }

    private void OnDestroy()
    {

    }    

    /// <summary>
    /// Builds the acc, material and glyph data sets in that order, waiting 0.05 s between them and
    /// yielding to the end of a frame after every 50 added entries so a large inventory does not
    /// stall a single frame. Each scroll module's pool of 40 cells is initialised before its data
    /// list is set. The dictionaries are read as they stand, so setupItemBackPack must already have
    /// filled them or the item tabs start empty.
    /// </summary>
    protected override IEnumerator loading()
    {
        Utility.showLoadingIndicator(false);

        yield return new WaitForSeconds(0.05f);
        List<object> dataList = new List<object>();
        int index = 0;
        foreach (var KeyPair in dict_accItems)
        {
            if (KeyPair.Value.ItemQTY <= 0)
            {
                continue;
            }
            object data = (object)KeyPair.Value;
            dataList.Add(data);

            index++;
            // index only counts added entries. For example, the 50th and 100th kept items each
            // trigger a frame wait, while skipped zero-quantity items do not advance the count.
            if (index % 50 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return StartCoroutine(_accItemScrollModule.initPool(40, scrollingUpdate_ItemCell));
        _accItemScrollModule.SetDataList(dataList);

        yield return new WaitForSeconds(0.05f);
        
        dataList = new List<object>();
        index = 0;
        foreach (var KeyPair in dict_materialItems)
        {
            object data = KeyPair.Value as object;
            if (KeyPair.Value.ItemQTY <= 0)
            {
                continue;
            }
            dataList.Add(data);

            index++;
            if (index % 50 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return StartCoroutine(_materialItemScrollModule.initPool(40, scrollingUpdate_ItemCell));
        _materialItemScrollModule.SetDataList(dataList);

        yield return new WaitForSeconds(0.05f);
        
        dataList = new List<object>();
        index = 0;
        // Glyphs are not filtered by quantity, so every entry in the glyph map is listed.
        foreach (var KeyPair in ServerSettingManager.SharedManager.userGlyphManager.InfoMap)
        {
            object data = KeyPair.Value as object;
            dataList.Add(data);

            index++;
            if (index % 50 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        // Orders by shape ascending, then grade, star and level descending. The weights make an
        // earlier key outweigh all later ones when each CompareTo returns -1, 0 or 1. For example,
        // with equal shapes and x having the higher grade, the grade term is -100, which the star
        // (±10) and level (±1) terms cannot cancel, so x sorts first.
        dataList.Sort((x, y) => ((UserGlyph)x).info.shape.CompareTo(((UserGlyph)y).info.shape) * 1000
            + ((UserGlyph)y).info.glyphGrade.CompareTo(((UserGlyph)x).info.glyphGrade) * 100
            + ((UserGlyph)y).star.CompareTo(((UserGlyph)x).star) * 10
            + ((UserGlyph)y).level.CompareTo(((UserGlyph)x).level));
        yield return StartCoroutine(_glyphScrollModule.initPool(40, scrollingUpdate_GlyphCell));
        _glyphScrollModule.SetDataList(dataList);
        
        yield return new WaitForSeconds(0.05f);
        
        // The acc tab is selected through the Mode setter before setupUI repositions the grids.
        onTabBarSelected(0);
        yield return StartCoroutine(setupUI());
    }

    /// <summary>
    /// Sets all three panels to alpha 0 and puts the grids at the fixed origin (-248, 328). It then
    /// waits 0.05 s before calling ResetPosition, so the scroll views reset against the new grid
    /// positions.
    /// </summary>
    protected IEnumerator setupUI()
    {
        accItemScrollView.GetComponent<UIPanel>().alpha = 0f;
        materialItemScrollView.GetComponent<UIPanel>().alpha = 0f;
        glyphScrollView.GetComponent<UIPanel>().alpha = 0f;

        accItemGrid.transform.localPosition = new Vector3(-248, 328, 0);
        materialItemGrid.transform.localPosition = new Vector3(-248, 328, 0);
        glyphItemGrid.transform.localPosition = new Vector3(-248, 328, 0);
        Utility.hideHalfLoadingIndicator();

        yield return new WaitForSeconds(0.05f);

        accItemScrollView.ResetPosition();
        materialItemScrollView.ResetPosition();
        glyphScrollView.ResetPosition();
    }

    protected void onTabBarSelected(int selectedIndex)
    {
        // Indices outside 0 to 2 leave Mode unchanged.
        switch (selectedIndex)
        {
            case 0:
                Mode = ItemBackpackMode.AccItemBackPack;
                break;
            case 1:
                Mode = ItemBackpackMode.MaterialItemBackpack;
                break;
            case 2:
                Mode = ItemBackpackMode.GlyphBackPack;
                break;
        }
    }

    public override void didAppear()
    {
        base.didAppear();
        // Ends a pending page-restore action only when that action targeted this item backpack.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.ItemBackpack)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
    }

    /// <summary>
    /// The scroll module calls this for each pooled cell it fills, binding the item and routing its
    /// clicks to itemClicked.
    /// </summary>
    protected void scrollingUpdate_ItemCell(GameObject go, object data)
    {
        ItemData itemData = (ItemData)data;
        ItemIconController iic = go.GetComponent<ItemIconController>();

        iic.setupItemData(itemData, RestorePageId.ItemBackpack);
        iic._iconClicked = itemClicked;
    }

    /// <summary>
    /// Glyph cells route their clicks to GlyphIconOnClick.
    /// </summary>
    protected void scrollingUpdate_GlyphCell(GameObject go, object data)
    {
        UserGlyph glyphData = (UserGlyph)data;
        GlyphIcon gic = go.GetComponent<GlyphIcon>();
        gic.Setup(glyphData);

        gic.onClick = this.GlyphIconOnClick;
    }

    protected override void resizeContentPanel(RectOffset offsetZone, contentFitType fitType)
    {
        base.resizeContentPanel(offsetZone, fitType);

        this.resizeTableAndSelector(offsetZone);
    }


    /// <summary>
    /// Each frame, lifts ContentPanel above the page manager's panel. For example, manager depth 5
    /// and content depth 5 gives content depth 6, while content already at depth 7 is left alone.
    /// </summary>
    private void Update()
    {
        if (pageManager != null)
        {
            if (ContentPanel != null)
            {
                var pageManagerPanel = pageManager.GetComponent<UIPanel>();
                if (pageManagerPanel.depth >= ContentPanel.depth)
                {
                    ContentPanel.depth = pageManagerPanel.depth + 1;
                }
            }
        }
    }

    private void resizeTableAndSelector(RectOffset offsetZone)
    {
        float h;

        float h1;

        Vector3 topGridPos = accItemGrid.transform.localPosition;

        h = ContentPanel.height;

        h1 = h;
        
        // h1 equals the content height, so the offset term is zero (for example 900 / 2 - 900 /
        // 2). Each panel is therefore a 640-wide rect with the full content height, centred on the
        // content clip region's y.
        accItemScrollView.GetComponent<UIPanel>().SetRect(0, ContentPanel.finalClipRegion.y + (ContentPanel.height / 2 - h1 / 2), 640, h1);
        accItemScrollView.ResetPosition();
        materialItemScrollView.GetComponent<UIPanel>().SetRect(0, ContentPanel.finalClipRegion.y + (ContentPanel.height / 2 - h1 / 2), 640, h1);
        materialItemScrollView.ResetPosition();
        glyphScrollView.GetComponent<UIPanel>().SetRect(0, ContentPanel.finalClipRegion.y + (ContentPanel.height / 2 - h1 / 2), 640, h1);
        glyphScrollView.ResetPosition();

        topGridPos.y = materialItemScrollView.GetComponent<UIPanel>().height / 2 - materialItemScrollView.GetComponent<UIPanel>().clipSoftness.y + materialItemScrollView.GetComponent<UIPanel>().clipOffset.y - 50;
        // The grid top is pinned to 328, the same y that setupUI uses.
        topGridPos.y = (328f);

        topGridPos.x = (-248);

        accItemGrid.transform.localPosition = topGridPos;
        materialItemGrid.transform.localPosition = topGridPos;
    }

    /// <summary>
    /// Rebuilds the three dictionaries from the player's item dictionary, so calling it again after
    /// item counts change replaces any stale entries.
    /// </summary>
    public void setupItemBackPack()
    {
        PlayerData playerData = MainGameController.RunningGame.playerInfo;
        this.dict_originData.Clear();
        this.dict_materialItems.Clear();
        this.dict_accItems.Clear();
        foreach (KeyValuePair<string, ItemData> KeyPair in playerData.itemDict)
        {
            // Items with zero or negative quantity are left out of every dictionary.
            if (KeyPair.Value.ItemQTY <= 0) { continue; }
            dict_originData[KeyPair.Key] = KeyPair.Value;

            // Material and god level-up items go to the material tab and every other type goes to
            // the acc tab, so each kept item lands in exactly one of the two.
            if (KeyPair.Value.Item_Type == ItemData.ItemType.material || KeyPair.Value.Item_Type == ItemData.ItemType.god_level_up_item)
            {
                dict_materialItems[KeyPair.Key] = KeyPair.Value;
                continue;
            }
            else if (KeyPair.Value.Item_Type != ItemData.ItemType.material && KeyPair.Value.Item_Type != ItemData.ItemType.god_level_up_item)
            {
                dict_accItems[KeyPair.Key] = KeyPair.Value;
                continue;
            }
        }
    }

    /// <summary>
    /// On return to this page, rebuilds the dictionaries and refreshes only the list for the
    /// current mode. The other item list keeps its earlier data, and glyph mode refreshes nothing.
    /// </summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        setupItemBackPack();
        List<object> dataList = new List<object>();
        switch (mode)
        {
            case ItemBackpackMode.AccItemBackPack:
                {
                    foreach (KeyValuePair<string, ItemData> KeyPair in dict_accItems)
                    {
                        object data = KeyPair.Value;
                        dataList.Add(data);
                    }
                    _accItemScrollModule.RefreshDataList(dataList);
                }
                break;
            case ItemBackpackMode.MaterialItemBackpack:
                {
                    foreach (KeyValuePair<string, ItemData> KeyPair in dict_materialItems)
                    {
                        object data = KeyPair.Value;
                        dataList.Add(data);
                    }
                    _materialItemScrollModule.RefreshDataList(dataList);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Picks how an item is used from its type. Consumables other than AP items, gacha tickets, and
    /// items with a nonzero effect value and select-box options get a one-item confirmation dialog.
    /// AP consumables and gacha boxes get a popup for choosing an amount. Any other item does
    /// nothing when clicked, as does any item with no quantity left.
    /// </summary>
    protected virtual void itemClicked(ItemIconController sender)
    {
        ItemData item = sender.MyItemData;
        if (item.ItemQTY <= 0)
        {
            return;
        }

        var selectOptions = new List<RewardData>();
        if (ServerSettingManager.SharedManager.dict_SelectBoxSetting.ContainsKey(item.Item_id))
        {
            selectOptions = ServerSettingManager.SharedManager.dict_SelectBoxSetting[item.Item_id];
        }

        if(
            (item.Item_Type == ItemData.ItemType.consumable && (item.Consumable_Item != ItemData.ConsumableItem.Ap_item))
            || item.Item_Type == ItemData.ItemType.gacha_ticket
            || (item.EffectValue != 0 && selectOptions.Count > 0)
            )
        {
            sender.isUsing = true;
            // The confirmation path always uses exactly one item, and ItemUseCall reads this field
            // for the amount.
            itemUseAmount = 1;
            Utility.ShowConfirmPurchaseDialog(
                        Localization.Get("itemUse")
                       , Localization.Format("itemUseStringFormat", new object[] { item.ItemName })
                       , RewardType.Item
                       , itemUseAmount
                       , item.Item_id
                       , delegate {
                           // If this availability check fails, the dialog's action stops here and
                           // no request is sent.
                           if (!Utility.CheckUseItemAvailable(item))
                            {
                                return;
                            }
                           if (selectOptions.Count > 0)
                           {
                               GameObject popupObj = CommonMethod.ShowPopUpPage((GameObject)Resources.Load("Prefabs/PageControllers/PetTablePage/SelectRewardPopup"), false);
                               var popup = popupObj.GetComponent<SelectRewardPopup>();
                               if (popup != null)
                               {
                                   popup.InitPage();
                                   popup.SetOptions(selectOptions);
                                   // The chosen option index picks the RewardData that is sent
                                   // with the request as the selected asset.
                                   popup.onConfirm = (index)=>{ ItemUseCall(sender, selectOptions[index]); };
                               }
                           }
                           else
                           {
                               ItemUseCall(sender);
                           }
                                   
                       }
                       , null
                       , true);
        }
        else if((item.Item_Type == ItemData.ItemType.consumable && (item.Consumable_Item == ItemData.ConsumableItem.Ap_item)) || item.Item_Type == ItemData.ItemType.gacha_box)
        {
            // The chosen amount reaches ItemUseCall only through itemUseAmount.
            sender.isUsing = true;
            GameObject useObj = CommonMethod.ShowPopUpPage((GameObject)Resources.Load("Prefabs/PageControllers/PetTablePage/MultiItemUsePopup"), false);
            MultiItemUsePopup usePopup = useObj.GetComponent<MultiItemUsePopup>();
                
            if(usePopup != null)
            {
                usePopup.SetupData(item);
                // The popup writes the amount through SetitemUseAmount before it closes, and the
                // close delegate then calls ItemUseCall. A cancel writes 0, which makes
                // ItemUseCall return without sending a request.
                usePopup.SetitemUseAmount = this.SetitemUseAmount;
                usePopup.onCloseDelegate = ()=>{ ItemUseCall(sender); };
            }
        }
        
        
        
    }

    /// <summary>
    /// Opens a redirect popup for the glyph's setting id when redirect data exists.
    /// redirectPopupObj blocks a second popup until the first popup's close delegate clears it.
    /// </summary>
    public void GlyphIconOnClick(GlyphIcon icon)
    {
        var gd = icon.glyph;
        RedirectData data = RedirectSetting.SharedSetting.getRedirectDataBy(RewardType.Glyph, gd.setting_id);
        if (data != null && redirectPopupObj == null)
        {
            redirectPopupObj = CommonMethod.ShowPopUpPage((GameObject)Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup"), false);
            RedirectPopup redirectPopup = redirectPopupObj.GetComponent<RedirectPopup>();
            if (redirectPopup != null)
            {
                redirectPopup.onCloseDelegate = () => { ItemBackpackPage.redirectPopupObj = null; };

                Hashtable popupInfo = new Hashtable();
                popupInfo.Add("page_id", RestorePageId.None);
                redirectPopup.setupPopup(
                    data
                   , popupInfo);
            }
        }
    }
    private int itemUseAmount = 0;

    /// <summary>
    /// Static, so the one-popup guard is shared by every instance of this page.
    /// </summary>
    private static GameObject redirectPopupObj = null;


    private void SetitemUseAmount(int amount = 0)
    {
        itemUseAmount = amount;
    }


    /// <summary>
    /// Posts the item id and itemUseAmount to the use-item endpoint, adding the selected asset's
    /// type and id when a select-box reward was chosen.
    /// </summary>
    private void ItemUseCall(ItemIconController sender , RewardData selectReward = null)
    {
        // An amount of zero, such as after a cancelled multi-use popup, sends nothing.
        if (itemUseAmount <= 0)
        { return; }

        ItemData item = sender.MyItemData;

        Hashtable postData = new Hashtable();
        postData.Add("itemID", item.Item_id);
        postData.Add("amount", itemUseAmount);

        if (selectReward != null)
        {
            postData.Add("selected_asset_type",(int)selectReward.RewardType);
            postData.Add("selected_asset_id", selectReward.AssetId);
        }
                            
        Utility.showLoadingIndicator();
        APIRequest request = new APIRequest(APIPath.UseItem, NetworkHandler.HTTP_METHOD_POST, postData);
                    
        APIRequester.Instance.SendAPIRequestWithResponse(request
                  ,(JSONNode responseJSONNode) =>
                  {
                      // The local quantity is reduced by the used amount. For example, 5 held and
                      // 3 used leaves 2, and the cell is redrawn; 5 held and 5 used leaves 0, and
                      // the acc list is rebuilt.
                      item.ItemQTY -= itemUseAmount;
                      bool refreshed = false;
                      switch(item.Item_Type){
                          case ItemData.ItemType.gacha_box:
                              // gacha_box and the default case may rebuild every list and set
                              // refreshed, which skips the per-cell update below. Plain
                              // consumables only get that per-cell update.
                              OpenGachaBox(responseJSONNode, ref refreshed);
                              break;
                          case ItemData.ItemType.gacha_ticket:
                              SummonTicketResult(responseJSONNode);
                              break;
                          case ItemData.ItemType.consumable:
                              break;
                          default:
                              OpenGachaBox(responseJSONNode, ref refreshed);
                              break;
                      }
                      if (!refreshed)
                      {
                          if (item.ItemQTY > 0)
                          {
                              sender.setupItemData(item);
                          }
                          else
                          {
                              // The dictionary still holds the used-up item, so this zero-quantity
                              // filter is what drops it from the rebuilt acc list.
                              List<object> dataList = new List<object>();
                              foreach (var KeyPair in dict_accItems)
                              {
                                  if (KeyPair.Value.ItemQTY <= 0)
                                  {
                                      continue;
                                  }
                                  object data = KeyPair.Value;
                                  dataList.Add(data);
                              }
                              _accItemScrollModule.SetDataList(dataList);
                          }
                      }
                      
                      Utility.hideHalfLoadingIndicator();
                  }
                  ,(www ,apiError) =>
                  {
                      // On failure only the indicator is hidden; quantities stay unchanged.
                      Utility.hideHalfLoadingIndicator();
                  });
    }

    /// <summary>
    /// Shows the summon result screen for a used gacha ticket and hides this page, chat and the
    /// back button until the result's callback restores them.
    /// </summary>
    void SummonTicketResult(JSONNode response)
    {
        MainSceneController.Instance.blockBackButton = true;

        var rewardArray = response["rewards"].AsArray;
        List<RewardData> rewards = new List<RewardData>();
        foreach(JSONNode node in rewardArray)
        {
            RewardData data = new RewardData(node);
            // Rewards with an empty asset id are not shown.
            if (!string.IsNullOrEmpty(data.AssetId))
                rewards.Add(data);
        }

        NavBar.shardedNavBar.SetUIMode(NavBar.NavBarMode._6FullScreen, false);
        GameObject _summonResultObj = (GameObject)GameObject.Instantiate(SummonResultPrefab);
        // Parented beside the controller container rather than inside this page, because the page
        // itself is deactivated below.
        _summonResultObj.transform.parent = MainSceneController.Instance._controllerContainer.transform.parent;
        _summonResultObj.transform.localPosition = Vector3.zero;
        _summonResultObj.transform.localScale = Vector3.one;
        Utility.AddRenderOrder(_summonResultObj, 1);
        SummonResultController result = _summonResultObj.GetComponent<SummonResultController>();
        result.isTicket = true;
        // The callback reactivates the page and its nav bar buttons, unloads unused assets, and
        // redraws the acc cells.
        result.SetResultDetail(0, rewards, () =>
        {
            this.gameObject.SetActive(true);
            NavBar.shardedNavBar.ShowChatButton(true, true);
            NavBar.shardedNavBar.navBackButton.Visible(true, true);
            Resources.UnloadUnusedAssets();
            _accItemScrollModule.RefreshDisplayData();
        });

        this.gameObject.SetActive(false);
        NavBar.shardedNavBar.ShowChatButton(false, true);

        NavBar.shardedNavBar.navBackButton.Visible(false, true);
    }

    /// <summary>
    /// Shows the gacha box popup and refreshes lists according to the reward type that SetRewards
    /// reports. refreshed is set only on the item path, telling ItemUseCall that the lists are
    /// already current.
    /// </summary>
    private void OpenGachaBox(JSONNode response, ref bool refreshed)
    {

        GameObject gachaObj = CommonMethod.ShowPopUpPage(GachaBoxPopup, false);
        GachaBoxPopup gachaBoxPopup = gachaObj.GetComponent<GachaBoxPopup>();
        if (gachaBoxPopup != null)
        {
            gachaBoxPopup.InitPage();
            SoundManger.PlaySound(SoundManger.SoundEffectType.reward_getAll);
            RewardType resultType = gachaBoxPopup.SetRewards(response, "rewards");
            if (resultType == RewardType.Item)
            {
                // The dictionaries are rebuilt from player data first, so both item lists reflect
                // the rewarded items.
                setupItemBackPack();
                List<object> dataList = new List<object>();
                foreach (KeyValuePair<string, ItemData> KeyPair in dict_accItems)
                {
                    if (KeyPair.Value.ItemQTY <= 0)
                    {
                        continue;
                    }
                    object data = KeyPair.Value;
                    dataList.Add(data);
                }
                _accItemScrollModule.RefreshDataList(dataList);
                {
                    dataList = new List<object>();
                    foreach (KeyValuePair<string, ItemData> KeyPair in dict_materialItems)
                    {
                        if (KeyPair.Value.ItemQTY <= 0)
                        {
                            continue;
                        }
                        object data = KeyPair.Value;
                        dataList.Add(data);
                    }
                    _materialItemScrollModule.RefreshDataList(dataList);
                    refreshed = true;
                }
            }
            else if (resultType == RewardType.Glyph)
            {
                // Glyph rewards rebuild the glyph list with the same ordering used in loading.
                // Other reward types leave refreshed false.
                List<object> dataList = new List<object>();
                foreach (KeyValuePair<string, UserGlyph> KeyPair in ServerSettingManager.SharedManager.userGlyphManager.InfoMap)
                {
                    object data = KeyPair.Value;
                    dataList.Add(data);
                }
                dataList.Sort((x, y) => ((UserGlyph)x).info.shape.CompareTo(((UserGlyph)y).info.shape) * 1000
                    + ((UserGlyph)y).info.glyphGrade.CompareTo(((UserGlyph)x).info.glyphGrade) * 100
                    + ((UserGlyph)y).star.CompareTo(((UserGlyph)x).star) * 10
                    + ((UserGlyph)y).level.CompareTo(((UserGlyph)x).level));
                _glyphScrollModule.RefreshDataList(dataList);
            }
        }
    }
}
