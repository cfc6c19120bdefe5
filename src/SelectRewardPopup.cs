using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The choose-a-reward popup of a box item: one option each ("Option" + index); a tap picks it,
/// "ConfirmButton" hands the picked index to onConfirm and closes.
/// </summary>
public class SelectRewardPopup : PopupPageContainer
{
    public UIGrid optionGrid;
    public GameObject optionPrefab;
    public GameObject confirmButton;
    public Action<int> onConfirm;

    readonly List<RewardData> options = new List<RewardData>();
    public int SelectedIndex { get; private set; }

    public void InitPage()
    {
        options.Clear();
        SelectedIndex = -1;
        if (optionGrid != null) Utility.DestroyChildren(optionGrid.transform);
        if (confirmButton != null)
        {
            confirmButton.name = "ConfirmButton";
            UIEventListener.Get(confirmButton).onClick = (g) => Confirm();
        }
    }

    public void SetOptions(List<RewardData> list)
    {
        foreach (RewardData r in list)
        {
            int index = options.Count;
            GameObject go = optionPrefab != null ? (GameObject)Instantiate(optionPrefab) : new GameObject();
            go.name = "Option" + index;
            go.transform.parent = optionGrid != null ? optionGrid.transform : transform;
            go.GetComponent<RewardIconController>().SetupRewardData(r);
            go.GetComponent<RewardIconController>()._iconClicked = (icon) => SelectedIndex = index;
            options.Add(r);
        }
        if (optionGrid != null) optionGrid.Reposition();
    }

    /// <summary>Hands the picked option on (nothing while none is picked).</summary>
    public void Confirm()
    {
        if (SelectedIndex < 0) return;
        if (onConfirm != null) onConfirm(SelectedIndex);
        OnClose();
    }
}
