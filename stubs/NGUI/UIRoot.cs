// Stand-in for NGUI's UIRoot: the top of the interface; it keeps whether it fits the screen's width or height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool fitWidth = false;
	public bool fitHeight = true;
}
