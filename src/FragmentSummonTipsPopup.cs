using UnityEngine;

/// <summary>
/// The tip shown back from a battle when a pet's fragments are enough to summon it: names the pet;
/// its button closes it and runs what waits for it (OnPageClose).
/// </summary>
public class FragmentSummonTipsPopup : MonoBehaviour
{
	public delegate void OnPageCloseDelegate();
	public event OnPageCloseDelegate OnPageClose;

	public UILabel messageLabel;
	public GameObject closeButton;

	public void Setup()
	{
		messageLabel.text = Localization.Get("fragment_summon_tips");
		UIEventListener.Get(closeButton).onClick = g => Close();
	}

	public void Close()
	{
		OnPageCloseDelegate closed = OnPageClose;
		OnPageClose = null;
		Destroy(gameObject);
		if (closed != null) closed();
	}
}
