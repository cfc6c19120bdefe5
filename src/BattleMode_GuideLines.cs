using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prologue's other battles (990, 992, 993): no scripted drops; at the battle's start its guide lines (the
/// keys of BattleMode_Guide.PlayVoice's table for that battle: 1.* for 990, 3.* for 992, 4.* for 993; 992's last
/// one, 3.02, is shown by its end) come one after another over the board with their voices, a tap on the dialog
/// taking a line away and showing the next. The board takes no finger while a line shows.
/// </summary>
public class BattleMode_GuideLines : BattleMode_Guide
{
	static readonly Dictionary<string, string[]> Lines = new Dictionary<string, string[]>
	{
		{ "990", new[] { "guide_msg_1.01.1", "guide_msg_1.01.2", "guide_msg_1.02", "guide_msg_1.021", "guide_msg_1.03", "guide_msg_1.04",
			"guide_msg_1.06.0", "guide_msg_1.06.1", "guide_msg_1.07", "guide_msg_1.09.1", "guide_msg_1.09.2", "guide_msg_1.11.1", "guide_msg_1.11.2" } },
		{ "992", new[] { "guide_msg_3.00", "guide_msg_3.01.1", "guide_msg_3.01.2" } },
		{ "993", new[] { "guide_msg_4.00", "guide_msg_4.01" } },
	};

	/// <summary>The white cover that closes the prologue (GoToRegisterScene), hidden until then.</summary>
	void Awake()
	{
		white = new GameObject("White").AddComponent<UISprite>();
		white.transform.parent = transform;
		white.gameObject.SetActive(false);
	}

	internal override void FakeBlocks(int wave, int round, int moveRound) { }

	internal override void ShowGuides(int wave, int round, int moveRound)
	{
		if (wave <= 1 && round == 1 && moveRound == 1) ShowLine(0);
	}

	void ShowLine(int i)
	{
		string[] keys = Lines[battle.BattleId];
		if (i >= keys.Length) return;
		PlayVoice(keys[i]);
		GuideDialog.ShowGuideText(Localization.Get(keys[i]), GuideDialogPosition.Top, () =>
		{
			SoundManger.SharedInstance.StopVoice();
			GuideDialog.DismissGuideText();
			ShowLine(i + 1);
		});
	}
}
