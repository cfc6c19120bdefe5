// Stand-in for NGUI's UICamera, which sends the touches' messages: only where the last touch was on the screen (the
// device sets it before it sends a touch's messages; the host has no camera, so the screen's x and y are the world's).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static public Vector2 lastEventPosition;
}
