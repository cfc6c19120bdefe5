using System;
using UnityEngine;

/// <summary>
/// An alert box on its own panel: a title, a message, an OK button and, for a confirm popup, a
/// cancel button. While it is open it is Utility.lastAlert.
/// </summary>
public partial class UIAlert : MonoBehaviour
{
    public UIPanel panel;
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel buttonLabel;
    public GameObject okButton;
    public GameObject cancelButton;

    Action onOK;

    public static UIAlert Create(GameObject prefab)
    {
        return CommonMethod.ShowPopUpPage(prefab).GetComponent<UIAlert>();
    }

    public void Setup(string title, string message, string buttonText, Action onOK, bool withCancel)
    {
        this.onOK = onOK;
        titleLabel.text = title;
        messageLabel.text = message;
        buttonLabel.text = string.IsNullOrEmpty(buttonText) ? Localization.Get("ok") : buttonText;
        UIEventListener.Get(okButton).onClick = (go) => Close(true);
        cancelButton.SetActive(withCancel);
        UIEventListener.Get(cancelButton).onClick = (go) => Close(false);
        // an alert carries no reward unless its caller shows one after the setup
        if (rewardIcon != null) rewardIcon.gameObject.SetActive(false);
        Utility.lastAlert = this;
    }

    public void Close(bool ok)
    {
        if (Utility.lastAlert == this) Utility.lastAlert = null;
        Destroy(gameObject);
        if (panel != null && panel.transform.parent != transform) Destroy(panel.gameObject);
        if (ok && onOK != null) onOK();
    }

	/// <summary>The reward icon an alert shows (the exchange's confirm), null when none.</summary>
	public RewardIconController rewardIcon;
}
