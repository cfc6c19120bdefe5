// The team editor's job: a changed team is saved, and auto-team fills the team with the strongest pets.
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class TeamJobTests : PetsTestBase
{
	public TeamJobTests(LoginHost host) : base(host) { }

	string[] ServerTeam(int index)
	{
		lock (Server.Lock) return SeedUser["teams"][index]["pets"].Select(s => (string)s).ToArray();
	}

	[Fact]
	public void TheTeamEditorSavesAChangedTeamAndAutoTeamPutsTheStrongestIn()
	{
		EnterWithPets();
		// as the team editor is pushed (TeamArrangementPage.PushPage)
		TeamArrangementPage page = Msc.GetTeamEditor().GetComponent<TeamArrangementPage>();
		page.mode = page.modeOrigin = TeamArrangementPage.TeamPageMode.TeamEditor;
		page.Visible(true);
		Pm.PushNewNavPageLayer(page);
		Until(() => Pm._currentDisplayConetentLayer == page && !Pm.isChanging);
		PlayerBattleTeam team = page.teamController.currentTeamData;
		Assert.Equal(new[] { "2" }, team.PetList.Select(p => p.SerialId));

		// a pet put in the team is saved as the team's
		team.PetList.Add(Me.PetList["3"]);
		page.SaveTeamPets();
		Idle();
		Assert.Equal(new[] { "2", "3" }, ServerTeam(0));

		// auto-team over a team with pets asks first, then takes the pets by their ability
		string[] strongest = Me.PetList.Values.OrderByDescending(p => p.ability).Select(p => p.SerialId).ToArray();
		page.AutoSetTeam();
		Confirm();
		Until(() => ServerTeam(0).Length == 3 && !APIRequester.Instance.isCalling);
		Assert.Equal(strongest, ServerTeam(0));
		Until(() => page.teamController.currentTeamData.PetList.Count == 3);
		Assert.Equal(strongest, page.teamController.currentTeamData.PetList.Select(p => p.SerialId));
	}
}
