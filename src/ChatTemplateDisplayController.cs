using System;
using UnityEngine;

/// <summary>
/// The panel of preset phrases and emoji under the chat input. showTemplate shows the container of
/// the mode; its cells (ChatTemplateDisplayButton) hand the text picked to OnSendMessage.
/// </summary>
public partial class ChatTemplateDisplayController : MonoBehaviour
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
        FillCells();
        currentMode = mode;
        presetContainer.SetActive(mode == TemplateMode.PresetMsg);
        emojiContainer.SetActive(mode == TemplateMode.Emoji);
    }

    /// <summary>How many preset phrases and emoji the panel offers.</summary>
    public int presetCount = 8;
    public int emojiCount = 12;

    /// <summary>The cell of one phrase or emoji (a ChatTemplateDisplayButton).</summary>
    [SerializeField] GameObject cellPrefab;

    bool filled;

    /// <summary>
    /// Makes the cells once (phrases 1..presetCount, emoji 1..emojiCount) and reads each phrase
    /// again, so that a preset saved meanwhile shows; a picked cell's text goes to OnSendMessage.
    /// </summary>
    public void FillCells()
    {
        if (!filled)
        {
            filled = true;
            for (int i = 1; i <= presetCount; i++) AddCell(presetContainer, "Preset_" + i);
            for (int i = 1; i <= emojiCount; i++)
                AddCell(emojiContainer, "Emoji_" + i).SetEmoji(ChatSystemConfig.loadTemplateString(i, TemplateMode.Emoji), OnCellClicked);
        }
        ChatTemplateDisplayButton[] presets = presetContainer.GetComponentsInChildren<ChatTemplateDisplayButton>(true);
        for (int i = 0; i < presets.Length; i++) presets[i].setTemplateID(i + 1, OnCellClicked, TemplateMode.PresetMsg);
        foreach (UIGrid grid in GetComponentsInChildren<UIGrid>(true)) grid.Reposition();
    }

    ChatTemplateDisplayButton AddCell(GameObject container, string name)
    {
        GameObject go = Instantiate(cellPrefab, container.transform);
        go.name = name;
        go.SetActive(true);
        ChatTemplateDisplayButton cell = go.GetComponent<ChatTemplateDisplayButton>();
        UIEventListener.Get(go).onClick = (g) => cell.onClicked();
        return cell;
    }

    void OnCellClicked(ChatTemplateDisplayButton sender)
    {
        if (OnSendMessage != null) OnSendMessage(sender.Text);
    }
}
