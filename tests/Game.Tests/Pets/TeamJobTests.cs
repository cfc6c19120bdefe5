// The team editor's job, from the team tab: pets put in by hand are saved and shown again, and auto-team
// fills the team with the strongest pets.
using System.Linq;
using Xunit;

public class TeamJobTests : PetsTestBase
{
	public TeamJobTests(LoginHost host) : base(host) { }

	string[] ServerTeam(int index)
	{
		lock (Server.Lock) return SeedUser["teams"][index]["pets"].Select(s => (string)s).ToArray();
	}

	static string[] Places(TeamArrangementPage page)
	{
		return page.teamController.CurrentTeamInfoContainer.PetIconList.Select(i => i.name).ToArray();
	}

	[Fact]
	public void PetsPutInByHandAreSavedAndShownAgainAndAutoTeamTakesTheStrongest()
	{
		EnterWithPets();
		TeamArrangementPage page = FromTeamTab<TeamArrangementPage>("TeamButton");
		Assert.Equal(new[] { "PetIcon_1001", "PetIcon_empty", "PetIcon_empty", "PetIcon_empty" }, Places(page));

		// a tap on a place picks the team's pets in the pet list: two more
		Tap("PetIcon_empty");
		Page<CharacterBackpackPage>();
		Tap("PetIcon_1012");
		Tap("PetIcon_1048");
		Tap("ConfirmButton");
		Page<TeamArrangementPage>();
		Idle();
		Assert.Equal(new[] { "2", "3", "1" }, ServerTeam(0));
		// the save leaves no loading up: the back key leaves the page
		Assert.False(Utility.IsLoading);
		Do("back");
		Page<CharacterMenuControllerPage>();
		Tap("TeamButton");
		page = Page<TeamArrangementPage>();
		Assert.Equal(new[] { "PetIcon_1001", "PetIcon_1012", "PetIcon_1048", "PetIcon_empty" }, Places(page));

		// the title bar's auto-team asks first over a team with pets, then takes the pets by their ability
		string[] strongest = Me.PetList.Values.OrderByDescending(p => p.ability).Select(p => p.SerialId).ToArray();
		Tap("navTitleBar/rightBtn");
		Confirm();
		Until(() => ServerTeam(0).SequenceEqual(strongest) && !APIRequester.Instance.isCalling);
		Until(() => Places(page).Take(3).SequenceEqual(strongest.Select(s => "PetIcon_" + Me.PetList[s].pet_id)));
	}
}
