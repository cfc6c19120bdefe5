/// <summary>Where the tutorial's guide dialog shows on the screen.</summary>
public enum GuideDialogPosition
{
	Top,
	Center,
	Bottom,
}
