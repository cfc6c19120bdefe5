using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The popup that tells the player a system has just unlocked (its name and picture); onClose runs
/// once the player closes it.
/// </summary>
public class SystemUnlockedPopup : PopupPageContainer
{
	public UILabel systemLabel;
	public UISprite systemIcon;
	public GameSystem system;

	/// <summary>Shows the popup for the system and waits until it is closed.</summary>
	public static IEnumerator ShowUnlockPopup(GameSystem system, Action onClose = null)
	{
		GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Common/SystemUnlockedPopup") as GameObject, true);
		SystemUnlockedPopup popup = go.GetComponent<SystemUnlockedPopup>();
		popup.Setup(system);
		bool closed = false;
		popup.onCloseDelegate = () => closed = true;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		while (!closed) yield return null;
		if (onClose != null) onClose();
	}

	public void Setup(GameSystem system)
	{
		this.system = system;
		if (TitleLabel != null) TitleLabel.text = Localization.Get("system_unlocked");
		if (systemLabel != null) systemLabel.text = Localization.Get("system_name_" + (int)system);
		if (systemIcon != null) systemIcon.spriteName = "SystemIcon_" + system;
	}
}
