// A pet's level-up and quality-up from its detail page's buttons: each paid to the server, the popup showing
// the pet's next step, and refused when the coins or the items are short.
using Xunit;

public class PetGrowthJobTests : PetsTestBase
{
	public PetGrowthJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void APetRisesInQualityForItsItemsAndLevelsUpForCoinsUntilTheyAreShort()
	{
		// pet 1012 (serial 3): quality 1 to 2 takes the seed's 2 stones and 500 coins, level 4 to 5 400 coins
		EnterWithPets(coins: 900);
		PetDetailPage_v2 detail = Detail("1012");
		Tap("btnM");
		PetQualityPage quality = Pm.popUpPageList.Find(p => p is PetQualityPage) as PetQualityPage;
		Assert.Equal("item_stone x2", quality.costLabel.text);
		Tap("QualityUpButton");
		Idle();
		Assert.Equal(2, (int)ServerPet("3")["quality"]);
		Assert.Equal(0, ServerItem("7"));
		Assert.Equal(2, Me.PetList["3"].QualityData.Id);
		Assert.Equal("112", detail.info.atk.text);   // the detail under the popup shows the new stats
		Assert.Equal("item_stone x4", quality.costLabel.text);
		// the next step's 4 stones are not there: nothing is asked
		Tap("QualityUpButton");
		Assert.False(APIRequester.Instance.isCalling);
		Tap("PetQualityPopup/closeButton");

		Tap("btnR");
		LevelUpPageController_v2 levelUp = Pm.popUpPageList.Find(p => p is LevelUpPageController_v2) as LevelUpPageController_v2;
		Assert.Equal("4 / 20", levelUp.levelLabel.text);
		Assert.Equal("400", levelUp.costLabel.text);
		Tap("LevelUpButton");
		Idle();
		Assert.Equal(5, (int)ServerPet("3")["level"]);
		Assert.Equal("5 / 20", levelUp.levelLabel.text);
		// the detail under the popup shows the new level and stats
		Assert.Equal("5", detail.info.levelCur.text);
		Assert.Equal("120", detail.info.atk.text);
		Assert.Equal(0, Me.CoinsAmount);
		// 500 coins for the next level are not there: nothing is asked
		Tap("LevelUpButton");
		Assert.False(APIRequester.Instance.isCalling);
		Assert.Equal(5, (int)ServerPet("3")["level"]);
	}
}
