// Rules the welfare events rest on: the growing pack's bit layout of claimed levels, the first week's row
// states, the seven-day mission's day count, the pack buyers' tier bits, the online reward's next time and the
// wheel service's handling of the server's answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Xunit;

public class WelfareRuleTests : WelfareTestBase
{
	public WelfareRuleTests(LoginHost host) : base(host) { }

	static void SetClock()
	{
		GameTime.Timezone = 0;
		GameTime.ServerUnix = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	[Fact]
	public void GrowingPack_LevelIdNIsBitNMinus1OfItsWord()
	{
		lock (Server.Lock) Config.CurrentSetting[ConfigKey.kRewardSetting] = JSON.Parse(Server.Welfare["reward_setting"].ToString());
		ServerSettingManager.SharedManager.dict_MallPackageSetting[GameServer.GrowingPackId] = new MallPackageSetting(JSON.Parse("{\"id\":35,\"price\":9.99}"));
		MainGameController.RunningGame.packageNormal["35"] = new PurchasedPackage { purchaseCount = 1 };
		Me.Level = 50;
		PlayerPrefs.SetString("Welfare2", "1");

		// levels 1, 2, 3 are bits 0..2 of the first word; level 33 is bit 0 of the second
		MainGameController.RunningGame.userPackageGrowthRecord = JSON.Parse("{\"reward_data_1\":\"7\",\"reward_data_2\":\"0\"}");
		Assert.True(Welfare_GrowingPack.HadNew());
		MainGameController.RunningGame.userPackageGrowthRecord = JSON.Parse("{\"reward_data_1\":\"7\",\"reward_data_2\":\"1\"}");
		Assert.False(Welfare_GrowingPack.HadNew());
		MainGameController.RunningGame.userPackageGrowthRecord = JSON.Parse("{\"reward_data_1\":\"6\",\"reward_data_2\":\"1\"}");
		Assert.True(Welfare_GrowingPack.HadNew());
		MainGameController.RunningGame.packageNormal.Clear();	// not bought: nothing to claim
		Assert.False(Welfare_GrowingPack.HadNew());
	}

	[Fact]
	public void FirstWeek_AMissedDayIsNeitherClaimedNorNext_SigningWaitsForTheNextDay()
	{
		SetClock();
		SignInRecord r = new SignInRecord(JSON.Parse("{\"count\":\"10\",\"update_time\":\"" + GameTime.ServerTime.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "\"}"));
		Assert.True(r.canSign(GameTime.ServerTime));
		Assert.False(r.canSign(r.updateTime.Date.AddHours(23)));
		Assert.True(new SignInRecord(JSON.Parse("{\"count\":\"\",\"update_time\":\"0000-00-00 00:00:00\"}")).canSign(GameTime.ServerTime));

		lock (Server.Lock) Server.Welfare["user"]["sign_in_record"]["99"] = JObject.Parse("{\"count\":\"10\",\"update_time\":\"" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "\"}");
		EnterMain();
		SignRewardElement[] rows = OpenWelfareOn<Welfare_FirstWeek>().GetComponentsInChildren<SignRewardElement>();
		Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 1 }, rows.Select(x => x.data.day.Value));
		Assert.Equal(new[] { 3 }, rows.Where(x => x.data.isNext).Select(x => x.data.day.Value));
		Assert.Equal(new[] { 1 }, rows.Where(x => x.data.isClaimed).Select(x => x.data.day.Value));
		Assert.False(rows[0].m_BtnModule.Btn.isEnabled);
	}

	[Fact]
	public void SevenDay_DaysOpenAtMidnight_AndTheDoneCountIsCappedByTheDaysGone()
	{
		lock (Server.Lock)
		{
			JObject w = Server.Welfare;
			w["quest_event"][0]["timeslot_detail"][0]["start_datetime"] = DateTime.Now.Date.AddDays(-2).AddHours(10).ToString("yyyy-MM-dd HH:mm:ss");
			w["event_quest"] = new JArray(new[] { 0, 1, 2, 3, 5 }.Select(cat => JObject.Parse("{\"id\":\"q" + cat + "\",\"event_id\":\"7\",\"event_cat\":" + cat + ",\"total_count\":1,\"reward_list\":[]}")));
			w["user"]["event_quest"] = JObject.Parse("{\"q1\":{\"count\":1,\"status\":0},\"q2\":{\"count\":1,\"status\":0},\"q3\":{\"count\":1,\"status\":0},\"q5\":{\"count\":1,\"status\":0}}");
		}
		SevenDayMissionPage page = OpenSevenDay();

		Assert.Equal("3/4", page.claimAllProgressLabel.text);	// 4 days done, but only 3 days gone; 4 days have quests
		// days 1..3 have opened (day 3 at midnight, before the start hour); day 4 has no quests, day 5 is not open
		Assert.Equal(new[] { false, false, false, true, true, true, true }, page.DaySelectMask.Select(m => m.gameObject.activeSelf));
	}

	[Fact]
	public void GlobalReward_TierNIsBitNMinus1_OfTheSecondWordPast31()
	{
		Me.globalRewardProgress = new Dictionary<int, GlobalRewardProgress>
		{
			{ 5, new GlobalRewardProgress(JSON.Parse("{\"event_id\":5,\"reward_data_1\":\"5\",\"reward_data_2\":\"1\"}")) },
		};
		Func<int, int, bool> claimed = (ev, tier) => new GlobalRewardConditionSetting { eventId = ev, settingId = tier }.isClaimed();

		Assert.True(claimed(5, 1));
		Assert.False(claimed(5, 2));
		Assert.True(claimed(5, 3));
		Assert.False(claimed(5, 32));	// bit 31 of the second word
		Assert.True(claimed(5, 33));	// the shift wraps: bit 0 of the second word
		Assert.False(claimed(6, 1));	// no progress for the event
	}

	[Fact]
	public void OnlineReward_NextTimeIsTheStepsMinutesLessTheTimeCounted()
	{
		EnterMain();
		OnlineRewardEventSetting ev = ServerSettingManager.SharedManager.dict_OnlineRewardEventSetting["1"];
		OnlineEventStatus status = new OnlineEventStatus(JSON.Parse("{\"event_id\":\"1\",\"completed_step\":1,\"online_seconds\":600}"));
		OnlineRewardManager.instance.SetOnlineDuration(new[] { status });
		Assert.Equal(status.serverTime.AddMinutes(20), ev.GetNextRewardTime());	// step 2 takes 30 minutes, 10 counted

		OnlineRewardManager.instance.SetOnlineDuration(new[] { new OnlineEventStatus("1", 3) });
		Assert.InRange(ev.GetNextRewardTime(), DateTime.Now.AddSeconds(-5), DateTime.Now);	// every step claimed: due now

		OnlineRewardManager.instance.SetOnlineDuration(new OnlineEventStatus[0]);
		Assert.Equal(0, OnlineRewardManager.instance.GetEventStatus("1").completedStep);
		Assert.True(ev.GetNextRewardTime() > GameTime.ServerTime.AddMinutes(9));
	}

	[Fact]
	public void WheelService_KeepsTheRecordsItIsAnswered()
	{
		SpinResult spin = new SpinResult(JSON.Parse("{\"reward_list\":[{\"id\":\"w3\"},{\"id\":\"w1\"}],\"user_record\":{\"coin\":4,\"chip\":2,\"spin_count\":6}}"));
		Assert.Equal(new[] { "w3", "w1" }, spin.rewards);
		Assert.Equal(4, spin.record.coin.Value);

		lock (Server.Lock) Server.Welfare["user"]["wheel_purchase"]["1"] = new JObject { ["a"] = new JObject { ["setting_id"] = "1", ["purchase_count"] = 2 } };
		EnterMain();
		WheelEventManager.Instance.UserPurchaseRecord.Clear();
		Dictionary<string, int> bought = null;
		WheelService.instance.QueryUserPurchaseRecord("1").Subscribe(d => bought = d);
		Assert.True(WheelEventManager.Instance.UserPurchaseRecord.ContainsKey("1"));	// made before the answer
		Until(() => bought != null);
		Assert.Equal(2, bought["1"]);

		lock (Server.Lock) User["welfare"]["wheel_purchase"]["1"]["a"]["purchase_count"] = 5;
		bought = null;
		WheelService.instance.QueryUserPurchaseRecord("1").Subscribe(d => bought = d);
		Until(() => bought != null);
		Assert.Equal(2, bought["1"]);	// from the kept record

		UserWheelData seen = null;
		WheelService.instance.QueryUserRecord(WheelType.Normal).Subscribe(d => seen = WheelEventHelper.GetUserRecord(WheelType.Normal));
		Until(() => seen != null);
		Assert.Equal(10, seen.coin.Value);	// the helper's record is updated before the value comes
	}
}
