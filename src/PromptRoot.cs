using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A notice badge (the red dot on a tab or button): it shows while its own notice is on or any of
/// the badges under it shows.
/// </summary>
public partial class PromptRoot : MonoBehaviour
{
	/// <summary>This badge's own notice.</summary>
	public bool isOn;
	public List<PromptRoot> subPrompts = new List<PromptRoot>();

	/// <summary>Shows or hides the badge from its notices (and its sub badges' when checkChildren).</summary>
	public bool checkPrompt(bool checkChildren)
	{
		bool show = isOn;
		foreach (PromptRoot sub in subPrompts)
		{
			if (sub == null) continue;
			show |= checkChildren ? sub.checkPrompt(true) : sub.gameObject.activeSelf;
		}
		gameObject.SetActive(show);
		return show;
	}

	public string promptKey = string.Empty;
	public PromptInspector.PromptType promptType;

	/// <summary>Makes the badge show whether the pet has that thing to do (asked of the pet inspector at each checkPrompt).</summary>
	public void setupProperty(string petId, PromptInspector.PromptType type)
	{
		promptKey = petId;
		promptType = type;
		isOn = MainGameController.RunningGame.petInspector.Check(petId, type);
		gameObject.SetActive(isOn);
	}
}
