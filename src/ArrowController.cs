using UnityEngine;

/// <summary>
/// The two arrows on the chapter map that move to the chapter before or after: pages run from 1 to
/// TotalPages; an arrow shows only when there is a chapter on its side. A tap on the left arrow
/// calls OnArrowClickedDelegate(true), on the right one (false).
/// </summary>
public class ArrowController : MonoBehaviour
{
	public delegate void OnArrowClicked(bool left);
	public OnArrowClicked OnArrowClickedDelegate;

	public GameObject leftArrow;
	public GameObject rightArrow;

	public int TotalPages = 1;
	public int CurrentPage = 1;

	void Awake()
	{
		UIEventListener.Get(leftArrow).onClick = g => OnLeftClicked();
		UIEventListener.Get(rightArrow).onClick = g => OnRightClicked();
	}

	/// <summary>Shows the arrows the chapter has neighbours for.</summary>
	public void SetButtonForMap(int chapter)
	{
		CurrentPage = chapter;
		leftArrow.SetActive(CurrentPage > 1);
		rightArrow.SetActive(CurrentPage < TotalPages);
	}

	public void OnLeftClicked()
	{
		if (CurrentPage <= 1) return;
		if (OnArrowClickedDelegate != null) OnArrowClickedDelegate(true);
	}

	public void OnRightClicked()
	{
		if (CurrentPage >= TotalPages) return;
		if (OnArrowClickedDelegate != null) OnArrowClickedDelegate(false);
	}
}
