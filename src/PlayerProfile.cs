using UnityEngine;

/// <summary>
/// The player's profile over the main scene: the info popup (ProfileInfo) and, from it, the rename
/// popup (ProfileRename).
/// </summary>
public class PlayerProfile : MonoBehaviour
{
	public ProfileInfo info;
	public ProfileRename rename;

	void Awake()
	{
		if (info != null) info.parent = this;
		if (rename != null) rename.parent = this;
	}

	/// <summary>Opens the profile on its info popup.</summary>
	public void Show()
	{
		gameObject.SetActive(true);
		if (rename != null) rename.gameObject.SetActive(false);
		info.Show();
	}

	/// <summary>The profile goes away (the info popup has faded out).</summary>
	public void Hide()
	{
		if (rename != null) rename.gameObject.SetActive(false);
		info.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>Opens the rename popup over the info popup, the info's backdrop off.</summary>
	public void ShowRename()
	{
		if (info.black != null) info.black.gameObject.SetActive(false);
		rename.Show();
	}
}
