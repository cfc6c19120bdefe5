using UnityEngine;

/// <summary>
/// The second prologue battle (991): its first move of each wave drops a row of one colour so a
/// link is there to draw, the finger shows how to draw it in the first wave, and from wave 2 the
/// guide points at a pet whose skill is ready (CoreGameSystem.showTapFingerForSkillUserGuide).
/// </summary>
public class BattleMode_Guide991 : BattleMode_Guide
{
	/// <summary>
	/// A refill pass drops one block in each column, so a pass of one colour makes a row to link: the board's
	/// first fill (0, 0, 0) and the refill after each wave's first move (the round's moves count from 1).
	/// </summary>
	internal override void FakeBlocks(int wave, int round, int moveRound)
	{
		if (moveRound > 1 || round > 1) return;
		BlockType colour = wave % 2 == 0 ? BlockType.COLOR_RED : BlockType.COLOR_BLUE;
		for (int i = 0; i < ECoreGame.GAME_TILE_COLUMN; i++) drops.Enqueue(colour);
	}

	internal override void ShowGuides(int wave, int round, int moveRound)
	{
		if (round != 1 || moveRound != 1) return;
		if (wave <= 1)
		{
			ShowFinger("LinkRow");
			ShowGuide("guide_msg_2.01.1");
		}
		else if (wave == 2)
		{
			ShowGuide("guide_msg_2.02.1");
			core.showTapFingerForSkillUserGuide();
		}
	}

	/// <summary>The cast takes the tap hint on the pet away.</summary>
	public override void SkillCast(Pet pet)
	{
		base.SkillCast(pet);
		HideGuideSkill();
	}

	/// <summary>The guide line (with its voice) over the board; a tap on it takes it away.</summary>
	void ShowGuide(string key)
	{
		PlayVoice(key);
		ShowGuideBlocks = true;
		GuideDialog.ShowGuideText(Localization.Get(key), GuideDialogPosition.Top, () =>
		{
			SoundManger.SharedInstance.StopVoice();
			GuideDialog.DismissGuideText();
		});
	}
}
