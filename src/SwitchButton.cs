using System;
using UnityEngine;

/// <summary>
/// An on/off switch of the settings popups: a tap flips it (its sprite shows the side) and tells
/// OnValueChanged.
/// </summary>
public class SwitchButton : MonoBehaviour
{
	public UISprite switchSprite;
	public string onSprite = "Switch_R";
	public string offSprite = "Switch_L";

	[NonSerialized]
	public Action<SwitchButton> OnValueChanged;

	bool on;

	public bool On { get { return on; } }

	/// <summary>Sets the switch; notify tells OnValueChanged.</summary>
	public void SetOn(bool value, bool notify = true)
	{
		on = value;
		if (switchSprite != null) switchSprite.spriteName = on ? onSprite : offSprite;
		if (notify && OnValueChanged != null) OnValueChanged(this);
	}

	void OnClick()
	{
		SetOn(!on, true);
	}
}
