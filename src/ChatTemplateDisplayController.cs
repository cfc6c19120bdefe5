using System;
using UnityEngine;

/// <summary>
/// The panel of preset phrases and emoji under the chat input. showTemplate shows the container of
/// the mode; its cells (ChatTemplateDisplayButton) hand the text picked to OnSendMessage.
/// </summary>
public class ChatTemplateDisplayController : MonoBehaviour
{
    public enum TemplateMode
    {
        None,
        PresetMsg,
        Emoji
    }

    /// <summary>Receives the text of the phrase or emoji picked.</summary>
    public Action<string> OnSendMessage;

    /// <summary>The bar under the phrases; the lobby and guild layouts hide it.</summary>
    public UIWidget bottom;

    [SerializeField] GameObject presetContainer;
    [SerializeField] GameObject emojiContainer;

    TemplateMode currentMode = TemplateMode.None;
    public TemplateMode CurrentMode { get { return currentMode; } }

    /// <summary>Shows the phrases (PresetMsg) or the emoji (Emoji), hiding the other.</summary>
    public void showTemplate(TemplateMode mode)
    {
        currentMode = mode;
        presetContainer.SetActive(mode == TemplateMode.PresetMsg);
        emojiContainer.SetActive(mode == TemplateMode.Emoji);
    }
}
