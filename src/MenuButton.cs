using UnityEngine;

/// <summary>
/// A bottom tab's button: the tab it stands for, the page it opens, and its glow while that tab
/// is the one on screen.
/// </summary>
public partial class MenuButton : MonoBehaviour
{
	public MenuPageEnum pageFlag;
	public GameObject connectPagePrefab;
	public GameObject glowEffect;

	public bool isGlowing { get { return glowEffect != null && glowEffect.activeSelf; } }

	public void SetGlowEffect(bool turnOn)
	{
		if (glowEffect != null) glowEffect.SetActive(turnOn);
	}

	/// <summary>The button's text.</summary>
	public UILabel lb_btnText;

	/// <summary>Enables or disables the button's UIButton.</summary>
	public void setEnable(bool enable)
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null) button.isEnabled = enable;
	}
}
