using System;
using SimpleJSON;
using UnityEngine;
using GameEngine_Battle;

/// <summary>
/// Shown after a battle whose end opened a co-op battle (the server's "coop_battle", already
/// prepared in BattleManager): it names that battle; "go" returns to the main scene on the co-op
/// page with the battle kept, "later" drops it and returns to the main scene.
/// </summary>
public class CoopTriggerPanel : MonoBehaviour
{
	public UILabel battleNameLabel;
	public GameObject btnGo;
	public GameObject btnLater;

	/// <summary>The battle's handler of pet animation events (for the boss the panel shows).</summary>
	public Action<Pet, Spine.Event> OnPetAnimFinished;

	/// <summary>The co-op battle that was opened.</summary>
	public BattleObject battle;

	public void ImportEventTriggerData(JSONNode coopBattle)
	{
		battle = BattleManager.CurrentBattle ?? new BattleObject(coopBattle);
		string nameKey = ServerSettingManager.SharedManager.battleName.TryGet(battle.BattleId, battle.BattleName);
		battleNameLabel.text = Localization.Get(nameKey);
		UIEventListener.Get(btnGo).onClick = OnGo;
		UIEventListener.Get(btnLater).onClick = OnLater;
		SceneLoading.Close();
	}

	void OnGo(GameObject sender)
	{
		MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.CoopEvent;
		BackToMainScene();
	}

	void OnLater(GameObject sender)
	{
		BattleManager.EndCurrentBattle();
		BackToMainScene();
	}

	void BackToMainScene()
	{
		SceneLoading.Show();
		MainGameController.initMainGameScene(true);
	}
}
