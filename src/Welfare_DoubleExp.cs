/*
 * Double-experience welfare page that never reports itself available; after the base page-in it
 * moves its display widget under the page widget, and on page-out it moves the display back and
 * hides it.
 */
using System.Collections;

//double exp
public class Welfare_DoubleExp : WelfareSub {
	public UIWidget widget;
	public UIWidget display;

	public override string Title { get {  return Localization.Get("welfare_doubleexp"); } } 
	public override string FileBanner {get {return "Welfare_TopBG_5.png";} }
	public override string FileCatalog {get { return "Welfare_5.png"; }}

	public override bool IsAvailable() { return false; }

	public override IEnumerator PageIn()
	{
		yield return StartCoroutine(base.PageIn ());

		display.transform.parent = widget.transform;
		display.transform.Reset();
		display.gameObject.SetActive(true);
	}

	public override IEnumerator PageOut()
	{
		display.transform.parent = transform;
		display.gameObject.SetActive(false);
		return base.PageOut();
	}
}
