using System;
using UnityEngine;

/// <summary>
/// The popup that creates a co-op room: open to all, for players near the player's rank, or with
/// a four-digit password; its confirm button runs what Setup was given, then it closes.
/// </summary>
public class CoopCreateRoomPopup : PopupPageContainer
{
	public UIToggle rankNearToggle;
	public UIToggle passwordToggle;
	public UIInput passwordInput;
	[SerializeField] GameObject confirmButton;

	public bool shouldRankNear;
	public bool withPassword;
	public string password = string.Empty;

	Action onConfirm;

	public void Setup(Action onConfirm)
	{
		this.onConfirm = onConfirm;
		gameObject.SetActive(true);
		UIEventListener.Get(confirmButton).onClick = (go) => OnClick_Confirm();
	}

	public void OnClick_Confirm()
	{
		shouldRankNear = rankNearToggle.value;
		withPassword = passwordToggle.value;
		password = string.Empty;
		foreach (char c in passwordInput.value ?? string.Empty)
			if (char.IsDigit(c) && password.Length < 4) password += c;
		// A password needs all four digits.
		if (withPassword && password.Length < 4)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("coop_password_digits"));
			return;
		}
		Action confirm = onConfirm;
		onConfirm = null;
		OnClose();
		if (confirm != null) confirm();
	}
}
