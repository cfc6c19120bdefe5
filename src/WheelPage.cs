using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// The wheel of fortune's page (MainPageController.OpenWheelPage, from a redirect or a quest): the
/// wheel event, the player's wheel coins and chips, and one spin or ten through WheelService, the
/// rewards won shown in a popup.
/// </summary>
public class WheelPage : PageControllerBase
{
	public UILabel coinLabel;
	public UILabel chipLabel;

	WheelEventSetting wheel;
	bool spinning;

	public override void pageSignature()
	{
		signature = PageSignature.WheelPage;
	}

	public override void Awake()
	{
		base.Awake();
		destroyWhenPop = true;
	}

	/// <summary>The wheel event of the id; the running one when the id is empty.</summary>
	public void SetUp(string eventId)
	{
		WheelEventManager manager = WheelEventManager.Instance;
		wheel = string.IsNullOrEmpty(eventId) ? manager.GetCurrentEvent() : manager.events.FirstOrDefault(e => e.id == eventId) ?? new WheelEventSetting();
	}

	public override void didAppear()
	{
		base.didAppear();
		if (wheel == null) SetUp(string.Empty);
		WheelService.instance.QueryUserRecord(wheel.type).Subscribe(ShowRecord, e => Debug.Log(e.Message));
	}

	void ShowRecord(UserWheelData record)
	{
		if (coinLabel != null) coinLabel.text = record.coin.ToString();
		if (chipLabel != null) chipLabel.text = record.chip.ToString();
	}

	public void OnClick_Spin()
	{
		Spin(false);
	}

	public void OnClick_MultiSpin()
	{
		Spin(true);
	}

	// a spin costs the event's price in wheel coins; the record the server answers is the player's
	void Spin(bool multi)
	{
		if (spinning || wheel == null || string.IsNullOrEmpty(wheel.id)) return;
		int cost = multi ? wheel.multiCost : wheel.cost;
		UserWheelData mine = WheelEventHelper.GetUserRecord(wheel.type);
		if (mine.coin < cost)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("notEnough"), 2f, "ff0000");
			return;
		}
		spinning = true;
		Utility.showLoadingIndicator();
		WheelService.instance.Spin(multi, int.Parse(wheel.id), cost).Subscribe(result =>
		{
			spinning = false;
			Utility.hideHalfLoadingIndicator();
			mine.Update(result.record);
			ShowRecord(mine);
			Utility.ShowRewardListPopup(result.rewards.Where(id => wheel.rewards.ContainsKey(id)).Select(id => wheel.rewards[id]).ToArray());
		}, e =>
		{
			spinning = false;
			Utility.hideHalfLoadingIndicator();
		});
	}
}
