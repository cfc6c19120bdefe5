using UnityEngine;

/// <summary>A button with its caption: Btn is the button, LabelString its text.</summary>
public class UIButtonModule : MonoBehaviour
{
	public UIButton Btn;
	public UILabel Label;

	public string LabelString
	{
		get { return Label != null ? Label.text : string.Empty; }
		set { if (Label != null) Label.text = value; }
	}
}
