/// <summary>The page where a god levels up; the settings do not open over it.</summary>
public class GodLevelUpPage : PageControllerBase
{
	public override void pageSignature()
	{
		signature = PageSignature.GodLevelUpPage;
	}
}
