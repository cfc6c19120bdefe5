using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map: a button for each chapter the player has opened (the chapters completed and the
/// next one); a tap on one goes to its chapter map, the back key to the chapter it came from.
/// </summary>
public class WorldMap : PageControllerBase
{
	public UIGrid chapterGrid;
	public GameObject chapterButtonPrefab;

	public int openChapters = 1;
	public string returnChapter = "1";
	public List<GameObject> chapterButtons = new List<GameObject>();

	public override void pageSignature() { signature = PageSignature.WorldMap; }

	public override void Awake()
	{
		base.Awake();
		destroyWhenPop = true;
		startupUIMode = NavBar.NavBarMode._0Normal;
	}

	/// <summary>With n chapters completed, chapters 1 to n + 1 are open (up to the server's last chapter).</summary>
	public void SetMapOpenProgress(int completedChapter)
	{
		openChapters = completedChapter + 1;
		int last = ServerSettingManager.SharedManager.finalChapterId;
		if (last > 0 && openChapters > last) openChapters = last;
		foreach (GameObject b in chapterButtons) Destroy(b);
		chapterButtons.Clear();
		for (int i = 1; i <= openChapters; i++)
		{
			GameObject button = Instantiate(chapterButtonPrefab);
			button.name = "Chapter_" + i;
			button.transform.SetParent(chapterGrid.transform, false);
			button.SetActive(true);
			string id = i.ToString();
			UIEventListener.Get(button).onClick = g => OnChapterSelected(id);
			chapterButtons.Add(button);
		}
		chapterGrid.Reposition();
	}

	public void SetReturnChapter(string chapterId)
	{
		returnChapter = chapterId;
	}

	public void OnChapterSelected(string chapterId)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		MainSceneController.LoadChapterMap(chapterId, PagesManagerLayerMaskColor.Black);
	}

	public override bool HandleHwBack()
	{
		MainSceneController.LoadChapterMap(returnChapter, PagesManagerLayerMaskColor.Black);
		return true;
	}
}
