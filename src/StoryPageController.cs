using UnityEngine;

/// <summary>
/// The page of a story shown over the game: while it is on screen (IsShowing), the battle takes no
/// touches on its board.
/// </summary>
public class StoryPageController : MonoBehaviour
{
	public static bool IsShowing;

	void OnEnable()
	{
		IsShowing = true;
	}

	void OnDisable()
	{
		IsShowing = false;
	}
}
