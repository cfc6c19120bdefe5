using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings' page of the chat's preset phrases: each input holds one of the presets the chat
/// panel offers (the player's own, or the default of the language, as ChatSystemConfig keeps
/// them); the phrases are saved when the page goes away.
/// </summary>
public class ChatTemplatePage : PageControllerBase
{
	/// <summary>The presets of the chat panel (ChatTemplateDisplayController's, 1..8).</summary>
	public const int PhraseCount = 8;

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
			phraseInputs[i].value = ChatSystemConfig.loadTemplateString(i + 1);
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);
		// only a changed phrase is saved (a default left as it is stays the language's)
		for (int i = 0; i < phraseInputs.Count && i < PhraseCount; i++)
			if (phraseInputs[i].value != ChatSystemConfig.loadTemplateString(i + 1))
				ChatSystemConfig.saveTemplateString(i + 1, phraseInputs[i].value);
	}
}
