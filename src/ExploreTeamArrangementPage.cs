/// <summary>
/// The team editor of the exploration (the main scene keeps one, or makes a throwaway copy that is
/// destroyed when popped): the team page under its own signature.
/// </summary>
public class ExploreTeamArrangementPage : PageControllerBase
{
	public override void pageSignature() { signature = PageSignature.ExploreTeamArrangementPage; }
}
