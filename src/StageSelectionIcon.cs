/*
 * A stage node on the selection map: the base class carries the stage data, and the derived icon
 * changes its look and clickability through the Status setter. Disabled shows a lock sprite, hides
 * the cursor and leader markers, and turns off the collider. Current and Cleared both clear the
 * sprite and turn the collider back on.
 */
using UnityEngine;
using GameEngine_Pet;

public class StageSelectionIconBase : MonoBehaviour
{
	public StageObject StageObj;
}

public class StageSelectionIcon : StageSelectionIconBase
{
	[SerializeField]
	protected UISprite _iconSprite;
	protected GameObject _currentStageCursorPrefab;
	private StageSelectionStatus _status;
	public GameObject _currentStageCursorObj;

	public GameObject mapLeader;
	public GameObject unlockTips;
	public StageDropTips dropTips;

	public GameObject missionTab;
	public UISprite missionCrown;
	public UILabel missionCount;

	public StageSelectionStatus Status
	{
		get
		{
			return _status;
		}
		set
		{
			_status = value;

			if (value == StageSelectionStatus.StatusDisabled)
			{
				if (_currentStageCursorObj != null)
					_currentStageCursorObj.SetActive(false);
				if (mapLeader != null)
					mapLeader.SetActive(false);
				_iconSprite.spriteName = "lock_icon";

				// Without the collider the node gets no touches, so a locked stage cannot be
				// selected.
				GetComponent<BoxCollider>().enabled = false;
			}
			else if (value == StageSelectionStatus.StatusCurrent)
			{
				// Current keeps the cursor and leader markers as they are; only Cleared hides
				// them.
				_iconSprite.spriteName = " ";

				GetComponent<BoxCollider>().enabled = true;
			}
			else if (value == StageSelectionStatus.StatusCleared)
			{
				if (_currentStageCursorObj != null)
					_currentStageCursorObj.SetActive(false);
				if (mapLeader != null)
					mapLeader.SetActive(false);
				_iconSprite.spriteName = " ";

				GetComponent<BoxCollider>().enabled = true;
			}
		}
	}

	public void ChangeIconSprite(string spriteName)
	{
		_iconSprite.spriteName = spriteName;
		_iconSprite.MakePixelPerfect();
		Vector2 size = _iconSprite.localSize;

		// Halves the pixel-perfect size, so a 64x48 sprite ends at 32x24. Odd sizes round down
		// through the int cast.
		_iconSprite.SetDimensions((int)(size.x * 0.5f), (int)(size.y * 0.5f));
	}
}
