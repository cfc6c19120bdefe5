// "Where to get it" typed through the main scene: the seed's glyph in the item backpack lists its routes (a battle,
// the summon page, the mall in a closed time slot); a pet's route to a battle comes back to the pet.
using System.Linq;
using UnityEngine;
using Xunit;

public class RedirectJobTests : MapTestBase
{
	public RedirectJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void AGlyphsRoutesOpenTheBattleConfirmAndTheSummonPage_AClosedSlotIsRefused()
	{
		EnterMain();
		Until(() => RedirectSetting.SharedSetting.glyph.ContainsKey("3001"));
		Tap("SettingButton");
		Tap("ItemBackpackButton");
		Until(() => Shown("Tab2"));
		Tap("Tab2");
		Until(() => Shown("Glyph_gl1"));
		Tap("Glyph_gl1");
		Until(() => Find<RedirectCell>() != null);
		Assert.Equal(new[] { "[A]", "[C]", "[N]010001000300001003" }, Find<RedirectPopup>().GetComponentsInChildren<RedirectCell>().Select(c => c.name).OrderBy(n => n));

		// the mall's one slot is long over: its cell is shut, a tap on it opens nothing
		RedirectCell mall = Find<RedirectCell>(c => c.name == "[C]");
		Assert.False(mall.IsOpenTime());
		Assert.True(Shown("[C]/blockedLayerContainer"));
		Tap("[C]");
		Engine.Run(0.5f);
		Assert.Null(Find<ShopController>());

		Tap("[N]010001000300001003");
		Until(() => Find<RedirectBattleConfirmPopup>() != null);
		Assert.Equal("1-3 battle_1003", Find<RedirectBattleConfirmPopup>().battleNameLabel.text);
		Tap("RedirectBattleConfirmPopup/closeButton");

		Tap("[A]");
		Page<SummonPageController>(p => true);
	}

	/// <summary>The where-to-get of the pet's detail on screen: its route to a battle (1001's to chapter 2's battle 2001),
	/// confirmed: the helper page.</summary>
	static void RouteToHelperPage(string route = "[N]020001000100002001")
	{
		Tap(route);
		Until(() => Find<RedirectBattleConfirmPopup>() != null);
		Tap("RedirectBattleConfirmPopup/confirmButton");
		Page<FriendSelectionPage>(p => true);
	}

	[Fact]
	public void APetsRouteBattleComesBackToThePetsDetailWithItsDrop_TheBackKeyLeavesItsHelperPage()
	{
		EnterMain();
		Tap("TeamTab");
		Tap("SummonButton");
		Until(() => Shown("PetIcon_1001"));
		Tap("PetIcon_1001");
		PetDetailPage_v2 detail = Page<PetDetailPage_v2>(p => true);
		Assert.Equal("10/50", detail.info.fragmentCount.text);
		Tap("btn_getWay");
		RouteToHelperPage();
		Do("back");
		Assert.Same(detail, Page<PetDetailPage_v2>(p => true));

		// its battle starts (the main scene goes with no exception) and is won: the pet's detail again, with the
		// battle's fragments, the loading screen gone and the back key working
		Assert.Empty(Logged(LogType.Exception, () =>
		{
			RouteToHelperPage();
			WinTheBattle(EnterBattle());
		}));
		detail = Page<PetDetailPage_v2>(p => true);
		Assert.Equal("12/50", detail.info.fragmentCount.text);
		Assert.False(SceneLoading.isShowLoading);
		Do("back");
		Page<CharacterBackpackPage>(p => true);
	}

	[Fact]
	public void APetHeldOnlyAsFragmentsOpensItsDetail_ItsRouteBattleComesBackToIt_TheBackKeyToItsList()
	{
		lock (Server.Lock) Server.MapSettings["battles"]["1003"]["waves"] = WeakWave;
		Assert.Empty(Logged(LogType.Exception, () =>
		{
			// player2 holds no 1048: stage 1's battle 1003 drops its fragments
			OpenMap("player2", "secret2");
			OpenStage(1);
			WinTheBattle(EnterBattle("Battle_1003", true));
			Page<PageControllerBase>(p => true);
			Tap("TeamTab");
			Tap("NonSummonButton");
			Until(() => Shown("PetIcon_1048"));
			Tap("PetIcon_1048");
			Assert.Equal("2/30", Page<PetDetailPage_v2>(p => true).info.fragmentCount.text);

			Tap("btn_getWay");
			RouteToHelperPage("[N]010001000300001003");
			WinTheBattle(EnterBattle());
			Assert.Equal("4/30", Page<PetDetailPage_v2>(p => true).info.fragmentCount.text);
		}));
		Do("back");
		Page<CharacterBackpackPage>(p => true);
		Assert.Equal("nonSummonedPet", GameObject.Find("navTitleBar/titleLabel").GetComponent<UILabel>().text);
	}
}
