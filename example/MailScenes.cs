// The host's mailbox parts (prefab files are not rebuilt): the main page's mail button (wired to onMailClick) with its
// new-mail badge on it, and the mailbox page's prefab ("Prefabs/Pages UI/Mail/MailBoxPage"): its mail row, kept out
// of sight as the rows' prefab, holding its claim button.
using UnityEngine;

public static class MailScenes
{
	public const string MailBoxPath = "Prefabs/Pages UI/Mail/MailBoxPage";

	/// <summary>The main page's mail button and its mailbox prefab.</summary>
	public static void Wire(MainPageController main)
	{
		GameObject button = new GameObject("MailButton");
		button.transform.SetParent(main.transform, false);
		Scenes.OnTap<MainPageController>(button.transform, p => p.onMailClick(null));
		main.mailNotice.transform.SetParent(button.transform, false);
		main.prefabMail.SetActive(false);
		main.prefabMail = Resources.Load<GameObject>(MailBoxPath);
		UILabel row = main.prefabMail.GetComponent<MailBoxPage>().mailPrefab;
		if (!row.gameObject.activeSelf) return;   // set up at an earlier start
		row.gameObject.SetActive(false);
		GameObject claim = new GameObject("claimButton");
		claim.transform.SetParent(row.transform, false);
		claim.AddComponent<UIButton>();
	}
}
