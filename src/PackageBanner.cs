/*
 * Shows one mall package as a banner. Setup fills the purchase-limit and time boards from a
 * MallPackageSetting and loads the banner image. Update refreshes the countdown each frame and, in
 * carousel mode, scales and re-layers the banner by its horizontal position. A tap goes through
 * ShowPackageDetail, which opens a PackageDetailPopup for the same package and passes on the
 * purchase callback.
 */
using UnityEngine;
using System;

public class PackageBanner : MonoBehaviour {

	public UITexture bannerTexture;
	public MallPackageSetting packageSetting;
	public GameObject packageDetailPrefab;

	public Action onPurchaseSuccess;

	public ImageLoader imageLoader;
	public UILabel timeLeftLabel;
	public UISprite timeLeftBoard;
	public UILabel buyLeftLabel;
	public UIWidget buyLeftBoard;

	public bool scaleByPosition = false;
	/// <summary>
	/// var used in scale effect
	/// </summary>
	public bool isFrontbanner = false;

	/// <summary>
	/// Set once the countdown reaches zero; after that Update stops asking for the remaining time
	/// until Setup runs again.
	/// </summary>
	bool isEnd = false;
	/// <summary>
	/// True for a purchase-limited Weekly or Monthly package with no end; its time board then
	/// counts down to the next weekly or monthly reset instead of the package end.
	/// </summary>
	bool showReset = false;

	void Awake()
	{
        // Awake runs before Setup, so the value set on the component decides whether the button's
        // own scale effect is off. When scaleByPosition is true, Update sets the scale instead.
        this.GetComponent<UIButtonScale>().enabled = ! scaleByPosition;
	}
	public void Setup( MallPackageSetting packageSetting , Action onPurchaseSuccess = null , bool scaleByPosition = false)
	{
		this.isEnd = false;
		this.showReset = false;
		this.packageSetting = packageSetting;
		this.onPurchaseSuccess = onPurchaseSuccess;
		this.scaleByPosition = scaleByPosition;

        // The time board appears only for a package that has time slots and an end; for limited
        // packages without an end, the branch below may turn it back on.
        timeLeftBoard.gameObject.SetActive(packageSetting.timeslot.Count > 0 && packageSetting.HasEnd());
		buyLeftBoard.gameObject.SetActive(packageSetting.purchaseLimit > 0);

        if (buyLeftBoard.gameObject.activeInHierarchy)
		{
			PurchasedPackage record = packageSetting.FindPurchaseRecord();
			string dailyLimitText = string.Empty;
			if (packageSetting.HasEnd())
			{
				var next = packageSetting.GetNext();
				if (next != null && next.type == PeriodType.EVERYDAY){
					dailyLimitText += Localization.Get("Today");
				} 
            }
            else
            {
				this.showReset = (packageSetting.packageType == MallPackageSetting.PackageType.Monthly || 
				                   packageSetting.packageType == MallPackageSetting.PackageType.Weekly);
				timeLeftBoard.gameObject.SetActive( showReset );
			}

			// The count shown is the record's purchaseCount, or 0 when no purchase record exists
			// yet.
			dailyLimitText += Localization.Format("purchaseLimitLeft",  record == null ? 0 : record.purchaseCount , packageSetting.purchaseLimit);
			buyLeftLabel.text = dailyLimitText;
		}
        if (packageSetting.bannerPath != null && packageSetting.bannerPath != string.Empty && packageSetting.bannerPath != "null")
            this.imageLoader.LoadImage(packageSetting.bannerPath);
    }

	public DateTime StartOfNextWeek(DateTime dt)
	{
		// Yields midnight of the coming Monday, never today. For example, Wednesday (3) gives
		// (7-3)%7 = 4, plus 1 = 5 days; Sunday (0) gives 0 + 1 = 1 day.
		int daysToAdd = (7 + ((int)DayOfWeek.Sunday) - (int)dt.DayOfWeek) % 7;
		daysToAdd++;
		return dt.AddDays(daysToAdd).Date;
    }

	public DateTime StartOfNextMonth(DateTime dt){
		
		// First day of the following month, so 15 March gives 1 April; for December, AddMonths
		// rolls over into January of the next year.
		return new DateTime(dt.Year, dt.Month, 1).AddMonths(1);

    }
	
	void Update()
	{
		if (scaleByPosition){
			var globalxPosition = this.transform.position.x;
			// Worked example: a world x of 0.25 gives 142, so scale = 1 - 0.3 * 142/300 ≈ 0.858.
			// Centred gives 1.0, and any offset of 300 or more gives the minimum 0.7.
			var xPosition = (int)System.Math.Abs(globalxPosition * 568.0f);

			float scale = 1.0f - 0.3f * ((float)System.Math.Min(xPosition,300.0f) / 300.0f);
			transform.localScale = new Vector3(scale , scale , scale);

			// A scale of 0.9 corresponds to an offset of 100. The flag makes the depths change
			// only when the banner crosses that point, which puts the front banner's texture and
			// time board above its neighbours.
			if (scale > 0.9f && !isFrontbanner ){
				bannerTexture.depth = 5;
				timeLeftBoard.depth = 6;
				timeLeftLabel.depth = 7;
                isFrontbanner = true;
            }
			else if(scale < 0.9f && isFrontbanner ){
				bannerTexture.depth = 2;
				timeLeftBoard.depth = 3;
				timeLeftLabel.depth = 4;
                isFrontbanner = false;
			}
		}

		if (!isEnd ){
			var remainTime = packageSetting.GetRemainTime();

			if (remainTime.CompareTo(TimeSpan.Zero) > 0){

				if (showReset) {

					DateTime time;
					if (packageSetting.packageType == MallPackageSetting.PackageType.Weekly) {
						time = this.StartOfNextWeek (DateTime.Now);
					} else {
						time = this.StartOfNextMonth (DateTime.Now);
					}
					var span = time - DateTime.Now;
					var totalSeconds = span.TotalSeconds;
					this.timeLeftLabel.text = Localization.Get("remain") + ":" + Utility.TimeLeftString((long)totalSeconds);
				} else {
					timeLeftLabel.text = Localization.Get("remain") + ":"
						+ Utility.TimeLeftString((long)remainTime.TotalSeconds);
				}
			}
			else
			{
				timeLeftLabel.text = Localization.Get("ended");
				isEnd = true;
			}
		}
	}

	public void ShowPackageDetail(){
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (Utility.IS_CLICKED == true)
            return;
        Utility.IS_CLICKED = true;

        // Utility.IS_CLICKED is a shared flag that blocks further taps until
        // DelayShowPackageDetail clears it. Invoke finds the method by its name string, so
        // renaming DelayShowPackageDetail breaks the delayed path.
        if (!scaleByPosition)
            base.Invoke("DelayShowPackageDetail", 0.2f);
        else
        	DelayShowPackageDetail();
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
	public void DelayShowPackageDetail()
	{
		// When a ShopController exists, the popup is registered on it so the shop can reach the
		// open popup. The click guard is cleared afterwards and a view event is sent with the
		// package name.
		var showingPopup = CommonMethod.ShowPopUpPage(packageDetailPrefab, false);
        if (ShopController.instance != null) {
            ShopController.instance.packagePopup = showingPopup.GetComponent<PackageDetailPopup>();
            ShopController.instance.packagePopup.SetData(packageSetting , onPurchaseSuccess );
        }
        else
            showingPopup.GetComponent<PackageDetailPopup>().SetData(packageSetting , onPurchaseSuccess);
		Utility.IS_CLICKED = false;
        var customData = new System.Collections.Generic.Dictionary<string , object>();
        customData.Add( "Name" , packageSetting.name);
        GA.View("PackDetail_View" , customData); 
    }
}
