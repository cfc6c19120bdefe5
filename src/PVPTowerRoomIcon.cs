using UnityEngine;

/// <summary>
/// A room of the tower map: its number, whether it is cleared, the current one or still ahead; a tap
/// shows its opponent (PVPTowerEnemyDetailPopup), whose challenge is open on the current room only.
/// </summary>
public class PVPTowerRoomIcon : MonoBehaviour
{
	public enum RoomState { Cleared, Current, Locked }

	public int index;
	public UILabel levelLabel;
	public UISprite roomSprite;
	public GameObject clearedMark;
	public GameObject enemyDetailPrefab;

	public RoomState State { get; private set; }

	public void SetupIcon()
	{
		name = "Room" + (index + 1);
		levelLabel.text = (index + 1).ToString();
		int current = PVPTowerManager.instance.currentLevel;
		State = index < current ? RoomState.Cleared : (index == current ? RoomState.Current : RoomState.Locked);
		roomSprite.spriteName = "tower_room_" + State.ToString().ToLowerInvariant();
		clearedMark.SetActive(State == RoomState.Cleared);
	}

	public void OnClick()
	{
		if (index >= PVPTowerManager.instance.battleList.Count) return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		GameObject prefab = enemyDetailPrefab != null ? enemyDetailPrefab : Resources.Load("Prefabs/PageControllers/PVPTowerUI/PVPTowerEnemyDetailPopup") as GameObject;
		GameObject popup = CommonMethod.ShowPopUpPage(prefab, true);
		popup.GetComponent<PVPTowerEnemyDetailPopup>().Setup(PVPTowerManager.instance.battleList[index]);
	}
}
