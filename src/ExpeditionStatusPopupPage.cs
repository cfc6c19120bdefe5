using UnityEngine;

/// <summary>
/// The running expedition: its battle, how many runs, and the time left, counted down each
/// second; "finish" once its time is over.
/// </summary>
public class ExpeditionStatusPopupPage : PopupPageContainer
{
	public UILabel battleLabel;
	public UILabel amountLabel;
	public UILabel countdownLabel;

	GameEngine_Battle.BattleObject battle;
	ExpeditionRecord record;
	float nextTick;

	public void SetBattle(GameEngine_Battle.BattleObject battle)
	{
		this.battle = battle;
	}

	/// <summary>Shows the expedition given, or the player's own when none is given.</summary>
	public void SetupExpedition(ExpeditionData data = null)
	{
		record = data ?? MainGameController.RunningGame.playerInfo.ExpeditionRecord;
		if (TitleLabel != null) TitleLabel.text = Localization.Get("expedition");
		battleLabel.text = battle != null ? battle.BattleNumber + " " + Localization.Get(battle.BattleName) : (record != null ? record.battleID : string.Empty);
		ExpeditionData full = record as ExpeditionData;
		amountLabel.text = full != null ? full.amount.ToString() : string.Empty;
		UpdateCountdown();
	}

	protected override void Update()
	{
		base.Update();
		if (Time.time < nextTick) return;
		nextTick = Time.time + 1f;
		UpdateCountdown();
	}

	void UpdateCountdown()
	{
		if (record == null) return;
		long left = record.endTime - GameTime.ServerUnixForCountDown;
		if (left <= 0)
		{
			countdownLabel.text = Localization.Get("finish") + "!";
			return;
		}
		System.TimeSpan t = System.TimeSpan.FromSeconds(left);
		countdownLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
	}
}
