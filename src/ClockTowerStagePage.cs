/// <summary>
/// A stage of the clock tower (chapter 997, daily) or of an event (998, with its event shop): the
/// stage page of its battles, opened from the clock tower chapter or from a redirect.
/// </summary>
public class ClockTowerStagePage : StageSelectionLayer
{
	public bool fromRedirect;

	public void SetStage(StageObject stage, bool fromRedirect)
	{
		StageObj = stage;
		this.fromRedirect = fromRedirect;
		destroyWhenPop = true;
	}
}
