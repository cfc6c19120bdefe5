using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A function button of the title bar: its label, its button, the listeners its tap runs and a
/// notice badge. shouldShow tells whether the page on screen uses it.
/// </summary>
public class NavTitleButton : MonoBehaviour
{
	public UILabel btnLabel;
	public UIButton button;
	public GameObject notice;
	public bool shouldShow;
	public UnityEvent onClick = new UnityEvent();

	void Awake()
	{
		if (button != null) EventDelegate.Add(button.onClick, OnClick_Button);
	}

	/// <summary>The tap on the button: runs the listeners the page on screen added.</summary>
	public void OnClick_Button()
	{
		onClick.Invoke();
	}

	public void SetActive(bool active)
	{
		if (button != null) button.gameObject.SetActive(active);
	}

	public void ShowNotice(bool show)
	{
		if (notice != null) notice.SetActive(show);
	}
}
