using System.Collections;
using UnityEngine;

/// <summary>
/// The title bar under the top bar: the page's title, a left and a right function button and the
/// sort/filter button (which of them show is the nav bar's title bar mode).
/// </summary>
public class NavTitleBar : NavTweenSlide
{
	public UILabel titleLabel;

	/// <summary>Writes the bar's title.</summary>
	public void SetTitle(string title)
	{
		if (titleLabel != null) titleLabel.text = title ?? string.Empty;
	}
	public NavTitleButton leftBtn;
	public NavTitleButton rightBtn;
	public NavTitleButton sortBtn;
	/// <summary>The search button (the co-op lobby's room search).</summary>
	public TitleButton searchBtn;

	/// <summary>A function button of the title bar (as NavTitleButton).</summary>
	public class TitleButton : NavTitleButton
	{
	}
	public NavBar.TtileBarUIMode mode = NavBar.TtileBarUIMode._0HiddenAllFunButton;

	/// <summary>Shows the chosen sort on the sort button: the label fades out, changes, and fades in.</summary>
	public IEnumerator playSortFilter(string sortName, bool animated)
	{
		UILabel label = sortBtn.btnLabel;
		if (animated)
		{
			TweenAlpha.Begin(label.gameObject, 0.1f, 0f);
			yield return new WaitForSeconds(0.1f);
		}
		label.text = sortName;
		if (animated)
		{
			TweenAlpha.Begin(label.gameObject, 0.1f, 1f);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
