// Rules the main scene rests on: which systems the player's progress unlocks, the tutorial's step order,
// the daily reminders' times, and the page stack's push and back.
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class MainRuleTests : LoginTestBase
{
	public MainRuleTests(LoginHost host) : base(host)
	{
		// Clearing the kept map makes the first checkSystemIsBlock call in each test the one that
		// fills it.
		MainGameController.RunningGame.dict_oriBlockSysGuide = null;
	}

	static PlayerData Player(int level, string meta)
	{
		// The running game's single player object is changed and returned, so each call overwrites
		// the level and meta that an earlier call set.
		PlayerData p = MainGameController.RunningGame.playerInfo;
		p.Level = level;
		p.MetaNode = JSON.Parse(meta);
		return p;
	}

	[Fact]
	public void BattlesAndRankUnlockSystems()
	{
		// At level 25 with battle 14 won, summon, team edit and explore are open, while pet
		// level-up and Kizuna stay locked.
		PlayerData p = Player(25, "{\"completed_battle_id\":{\"14\":{\"completed\":\"True\"}}}");
		var locked = GameSystemBlocker.checkSystemIsBlock(p);

		Assert.DoesNotContain(GameSystemBlocker.BlockedSystemType.Summon, locked.Keys);
		Assert.DoesNotContain(GameSystemBlocker.BlockedSystemType.TeamPetEdit, locked.Keys);
		Assert.Contains(GameSystemBlocker.BlockedSystemType.PetLevelUp, locked.Keys);
		Assert.DoesNotContain(GameSystemBlocker.BlockedSystemType.Explore, locked.Keys);
		Assert.Contains(GameSystemBlocker.BlockedSystemType.Kizuna, locked.Keys);
		// the first check keeps the battle-gated locks only, and later checks leave it as it was
		var ori = MainGameController.RunningGame.dict_oriBlockSysGuide;
		Assert.Contains(GameSystemBlocker.BlockedSystemType.PetLevelUp, ori.Keys);
		Assert.DoesNotContain(GameSystemBlocker.BlockedSystemType.Kizuna, ori.Keys);
		// Winning battle 1006 opens pet level-up in a fresh check. The kept map still lists it,
		// because only the first check fills that map.
		p.MetaNode["completed_battle_id"]["1006"]["completed"] = "True";
		Assert.DoesNotContain(GameSystemBlocker.BlockedSystemType.PetLevelUp, GameSystemBlocker.checkSystemIsBlock(p).Keys);
		Assert.Contains(GameSystemBlocker.BlockedSystemType.PetLevelUp, ori.Keys);
	}

	[Fact]
	public void TutorialStepsComeInOrder()
	{
		// With the explore rank set to 20, raising the level to 20 further down is what brings in
		// the explore intro.
		ServerSettingManager.SharedManager.exploreUnlockRank = 20;
		TutorialManager t = TutorialManager.CurrentTutorial;
		// No battle won gives stage 1 battle 1. Battle 14 won with no draw gives the draw step.
		// One draw with TeamEdit recorded gives the represent step.
		Player(5, "{}");
		Assert.Equal(TutorialStepID.Stage1Battle1, t.CurrentTutorialStep());
		Player(5, "{\"completed_battle_id\":{\"14\":{\"completed\":\"True\"}},\"gacha_draw_count\":0}");
		Assert.Equal(TutorialStepID.DrawPet, t.CurrentTutorialStep());
		// tutorial_step_record is a JSON string inside the meta, hence the doubly escaped quotes.
		Player(5, "{\"completed_battle_id\":{\"14\":{\"completed\":\"True\"}},\"gacha_draw_count\":1,\"tutorial_step_record\":\"{\\\"TeamEdit\\\":\\\"True\\\"}\"}");
		Assert.Equal(TutorialStepID.SetRepresent, t.CurrentTutorialStep());
		// the exploration's intro goes first once the player reaches its rank
		MainGameController.RunningGame.playerInfo.Level = 20;
		Assert.Equal(TutorialStepID.ExploreIntro, t.CurrentTutorialStep());
	}

	[Fact]
	public void DailyLoginRemindersAtNoonAndSixForNoticeDays()
	{
		UTNotifications.Manager m = NotificationManager.UINM;
		m.SetNotificationsEnabled(true);
		// Both lists are cleared, so only this call's cancels and schedules are compared.
		m.Scheduled.Clear();
		m.Cancelled.Clear();
		Config.Notification_DAILY_LOGIN = true;
		Config.noticeDays = 3;
		DateTime before = DateTime.Now;

		NM.ScheduleDailyLogin();

		// All daily-login ids, 11 through 17, are cancelled first and in order.
		Assert.Equal(Enumerable.Range(11, 7), m.Cancelled);
		// For notice day i, id 11+i fires at noon (Today plus i plus 0.5 days) and id 14+i fires
		// at 18:00 (plus 0.75). For example, i=2 gives ids 13 and 16 two days from today. A time
		// less than five minutes after the test started must not be scheduled.
		for (int i = 0; i < 3; i++)
		{
			foreach (var slot in new[] { Tuple.Create(11 + i, 0.5), Tuple.Create(14 + i, 0.75) })
			{
				DateTime at = DateTime.Today.AddDays(i + slot.Item2);
				var note = m.Scheduled.FirstOrDefault(n => n.id == slot.Item1);
				if (at - before >= TimeSpan.FromMinutes(5)) Assert.Equal(at, note.triggerTime);
				else Assert.Null(note);
			}
		}

		Config.Notification_DAILY_LOGIN = false;
		NM.ScheduleDailyLogin();
		// With the setting off, the call leaves none of the ids 11 to 17 scheduled.
		Assert.DoesNotContain(m.Scheduled, n => n.id >= 11 && n.id <= 17);
	}

	/// <summary>
	/// A root page that counts WillBeBack calls, so the test can see the back step reach it. Awake
	/// marks it as the root.
	/// </summary>
	class RootPage : PageControllerBase
	{
		public int backs;
		public override void Awake() { base.Awake(); isRootPage = true; }
		public override void WillBeBack() { backs++; }
	}

	[Fact]
	public void PushedPageAppearsAndBackPopsIt()
	{
		PagesManager pm = new GameObject("PagesManager").AddComponent<PagesManager>();
		pm.pageStore = new GameObject("PageStore").transform;
		RootPage root = new GameObject("Root").AddComponent<RootPage>();
		pm.PushNewNavPageLayer(root, null, true);
		GiftCodeInputPage gift = Engine.CreateObject("GiftCode", typeof(GiftCodeInputPage)).GetComponent<GiftCodeInputPage>();
		pm.PushNewNavPageLayer(gift, null, true);
		// The newest pushed page becomes the current layer, and the touch blocker stays on until
		// the page has appeared.
		Assert.Same(gift, pm._currentDisplayConetentLayer);
		Assert.True(pm._touchBlocker.activeSelf);
		Until(() => !pm._touchBlocker.activeSelf);
		// The gift page's claim button starts disabled, and the root page underneath is hidden.
		Assert.False(gift.claimButton.isEnabled);
		Assert.False(root.gameObject.activeSelf);

		// Back pops the gift page: the root shows again and gets one WillBeBack, and the gift page
		// is hidden and moved back under pageStore.
		PagesManager.TapBackButton();

		Assert.Same(root, pm._currentDisplayConetentLayer);
		Assert.True(root.gameObject.activeSelf);
		Assert.Equal(1, root.backs);
		Assert.False(gift.gameObject.activeSelf);
		Assert.Same(pm.pageStore, gift.transform.parent);
		// Back on the root page pops nothing.
		PagesManager.TapBackButton();
		Assert.Same(root, pm._currentDisplayConetentLayer);
	}
}
