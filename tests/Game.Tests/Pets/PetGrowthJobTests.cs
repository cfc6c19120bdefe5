// A pet's level-up and quality-up from its detail page: each paid to the server, the page showing the new pet.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PetGrowthJobTests : PetsTestBase
{
	public PetGrowthJobTests(LoginHost host) : base(host) { }

	JToken ServerPet(string serial)
	{
		lock (Server.Lock) return SeedUser["pets"].First(p => (string)p["serial"] == serial).DeepClone();
	}

	[Fact]
	public void APetLevelsUpForCoinsAndRisesInQualityForItsItems()
	{
		lock (Server.Lock) SeedUser["coin"] = 1000;
		SetServerItem("7", 2);
		EnterWithPets();
		Open<CharacterBackpackPage>(p => p.setupPetListOutMode(true));
		Until(() => GameObject.Find("PetIcon_1048") != null);
		Tap("PetIcon_1048");
		Until(() => Pm._currentDisplayConetentLayer is PetDetailPage_v2 && !Pm.isChanging);
		PetDetailPage_v2 detail = (PetDetailPage_v2)Pm._currentDisplayConetentLayer;

		// a level for 100 coins a level it has: 10 to 11 takes the 1000; then the coins are too few
		detail.OnClick_Right();
		LevelUpPageController_v2 levelUp = Pm.popUpPageList.OfType<LevelUpPageController_v2>().Last();
		Assert.Equal("10 / 30", levelUp.levelLabel.text);
		levelUp.OnClick_LevelUp();
		Idle();
		Assert.Equal(11, (int)ServerPet("1")["level"]);
		Assert.Equal("11 / 30", levelUp.levelLabel.text);
		Assert.Equal(11, Me.PetList["1"].currentLv);
		Assert.Equal(0, Me.CoinsAmount);
		levelUp.OnClick_LevelUp();
		Assert.False(APIRequester.Instance.isCalling);
		levelUp.OnClose();
		Engine.Step();

		// quality 1 to 2 for its 2 stones and 500 coins
		lock (Server.Lock) SeedUser["coin"] = 500;
		detail.OnClick_Middle();
		PetQualityPage quality = Pm.popUpPageList.OfType<PetQualityPage>().Last();
		quality.OnClick_QualityUp();
		Idle();
		Assert.Equal(2, (int)ServerPet("1")["quality"]);
		Assert.Equal(0, ServerItem("7"));
		Assert.Equal(2, Me.PetList["1"].QualityData.Id);
		Assert.Equal(0, Me.itemDict["7"].ItemQTY);
		// the next step's 4 stones are not there: nothing is asked
		quality.OnClick_QualityUp();
		Assert.False(APIRequester.Instance.isCalling);
		Assert.Equal(2, (int)ServerPet("1")["quality"]);
	}
}
