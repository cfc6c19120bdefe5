/*
 * Page listing purchasable packages in a pooled scroll list. GetPackageData collects packages from
 * MainGameController.GetCanBuyPackage and orders them with Sort. Start and the purchase callback
 * SetupRewardData both feed that list into the scroll module, after which SetupNoPackageLabel
 * shows or hides a "sellout" label depending on whether the list is empty.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class PackageListPage : PageControllerBase {

	public GameObject addonBanner;

	public delegate void OnQuestDataUpdateDelegate();
	public OnQuestDataUpdateDelegate OnQuestDataUpdate;

	UIScrollModule _scrollModule;

	public delegate void UpdateNotifiationDelegate();
	public UpdateNotifiationDelegate UpdateNotification;

    List<object> m_PackageDataList = new List<object>();
	UILabel lb_NoPackage;

	public override void pageSignature()
	{
		signature = PageSignature.PackageListPage;
	}
	
	void UpdateQuestCellFunction(GameObject go, object data)
	{
		PackageBanner bannerItem = go.GetComponent<PackageBanner>();
		// SetupRewardData is passed as the purchase callback, so a finished purchase rebuilds and
		// re-sorts the whole list.
		bannerItem.Setup ( (MallPackageSetting)data, SetupRewardData);
	}

	void SetupRewardData()
	{
		_scrollModule.SetDataList(GetPackageData());
        ShopController.instance.bannerHadUpdate = true;
        SetupNoPackageLabel();
	}

	List<object> GetPackageData()
	{		
		m_PackageDataList = new List<object>();
        List<MallPackageSetting> canBuyPackages = MainGameController.GetCanBuyPackage();
        foreach (MallPackageSetting package in canBuyPackages)
        {
            m_PackageDataList.Add(package);
        }
        m_PackageDataList.Sort(Sort);
		return m_PackageDataList;
	}

    /// <summary>
    /// Packages with a finite remaining time come first, soonest ending first, and those with
    /// TimeSpan.MaxValue follow by ascending id. Example: 5h, MaxValue id 3, 2h, MaxValue id 1
    /// sorts to 2h, 5h, id 1, id 3.
    /// </summary>
    public int Sort(object x, object y)
    {
        TimeSpan remainX = ((MallPackageSetting)x).GetRemainTime();
        TimeSpan remainY = ((MallPackageSetting)y).GetRemainTime();
        if (remainX != TimeSpan.MaxValue && remainY != TimeSpan.MaxValue)
        {
            return remainX.CompareTo(remainY);
        }
        else if (remainX != TimeSpan.MaxValue)
        {
            return -1;
        }
        else if (remainY != TimeSpan.MaxValue)
        {
            return 1;
        }

        return ((MallPackageSetting)x).id.CompareTo(((MallPackageSetting)y).id);
    }

	public override void Start()
	{
		base.Start();
		this.title = Localization.Get("packageShop");

		this.addonBanner.SetActive(ServerSettingManager.SharedManager.showAddonBanner);
		_scrollModule = this.GetComponent<UIScrollModule>();
		_scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        // Builds a pool of 5 cells in a coroutine, with UpdateQuestCellFunction filling each cell
        // from its data item.
        StartCoroutine(_scrollModule.initPool(5 , UpdateQuestCellFunction, 1));
		_scrollModule.SetDataList(GetPackageData());
        SetupNoPackageLabel();
	}


	void SetupNoPackageLabel()
	{
		if (_scrollModule.dataList.Count == 0)
		{
			// The label is created once, the first time the list is empty, and later calls reuse
			// it.
			if (lb_NoPackage == null )
			{
				lb_NoPackage = NGUITools.AddWidget<UILabel>(gameObject);
			}
			lb_NoPackage.gameObject.SetActive(true);
			lb_NoPackage.applyGradient = false;
			lb_NoPackage.effectStyle = UILabel.Effect.Outline;
			lb_NoPackage.width = 450;
			lb_NoPackage.height = 80;
			lb_NoPackage.trueTypeFont = AssetsManager.GetFontFromCache("MElleHK-Medium");
			lb_NoPackage.fontSize = 30;
			lb_NoPackage.text = Localization.Get("sellout");
			lb_NoPackage.alpha = 0.8f;
            return;
        }
        else if (_scrollModule.dataList.Count != 0 && lb_NoPackage != null)
        {
            lb_NoPackage.gameObject.SetActive(false);
        }
	}
	
}
