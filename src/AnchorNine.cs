using UnityEngine;

/// <summary>The nine anchor points of the screen (corners, edges' middles and centre) that widgets pin to.</summary>
public class AnchorNine : MonoBehaviour
{
	public GameObject TopLeft;
	public GameObject Top;
	public GameObject TopRight;
	public GameObject Left;
	public GameObject Center;
	public GameObject Right;
	public GameObject BottomLeft;
	public GameObject Bottom;
	public GameObject BottomRight;
}
