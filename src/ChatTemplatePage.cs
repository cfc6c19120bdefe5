using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings' page of the chat's preset phrases: each input holds one phrase (the player's own,
/// kept in the player prefs, or the default of the language); the phrases are saved when the page
/// goes away.
/// </summary>
public class ChatTemplatePage : PageControllerBase
{
	public const int PhraseCount = 6;

	public List<UIInput> phraseInputs = new List<UIInput>();

	public override void pageSignature()
	{
		signature = PageSignature.ChatTamplatePage;
	}

	public override void Start()
	{
		base.Start();
		title = Localization.Get("chat_template_title");
		for (int i = 0; i < phraseInputs.Count && i < PhraseCount; i++)
			phraseInputs[i].value = GetPhrase(i);
	}

	/// <summary>The phrase of the slot: the player's own, or the default of the language.</summary>
	public static string GetPhrase(int index)
	{
		string key = "chat_template_" + index;
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : Localization.Get("chat_template_default_" + index);
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);
		for (int i = 0; i < phraseInputs.Count && i < PhraseCount; i++)
			PlayerPrefs.SetString("chat_template_" + i, phraseInputs[i].value);
		PlayerPrefs.Save();
	}
}
