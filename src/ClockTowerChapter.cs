/*
 * Runs the clock tower chapter page. loading() fetches the stage list of the chapter in
 * currentChapter and builds one grid button per stage. A tab tap switches the chapter and fetches
 * again, but only once the first load has happened. A button tap loads the stage page prefab,
 * hands it the stage and the static isRedirent flag, and pushes it onto the page stack; isRedirent
 * is cleared when this page is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The clock tower: its daily stages (chapter 997) and its event stages (chapter 998) on two tabs,
/// a button a stage; a tap on one opens its stage page. isRedirent is set when the page is opened
/// from a "where to get it" route.
/// </summary>
public class ClockTowerChapter : PageControllerBase
{
	public const string DailyChapter = "997";
	public const string EventChapter = "998";
	public const string StagePagePath = "Prefabs/Pages UI/StageSelection/ClockTowerStagePagePanel";

	public static bool isRedirent;

	public UIGrid stageGrid;
	public GameObject stageButtonPrefab;

	public string currentChapter = DailyChapter;
	public List<StageObject> stages = new List<StageObject>();
	public List<GameObject> stageButtons = new List<GameObject>();
	bool loaded;

	public override void pageSignature() { signature = PageSignature.ChapterMap; }

	public override void Awake()
	{
		base.Awake();
		destroyWhenPop = true;
		title = Localization.Get("clock_tower");
	}

	public void OnClick_TabDaily() { ShowTab(DailyChapter); }

	public void OnClick_TabEvent() { ShowTab(EventChapter); }

	void ShowTab(string chapter)
	{
		currentChapter = chapter;
		// Before loading() runs, a tab tap only records the chapter, so the first load fetches
		// that tab.
		if (loaded) StartCoroutine(LoadStages());
	}

	protected override IEnumerator loading()
	{
		loaded = true;
		yield return StartCoroutine(LoadStages());
		yield return base.loading();
	}

	IEnumerator LoadStages()
	{
		bool wait = true;
		APIRequest request = new APIRequest(APIPath.Chapter.Replace("%CHAPTER_ID%", currentChapter), NetworkHandler.HTTP_METHOD_GET);
		APIRequester.Instance.SendAPIRequestWithResponse(request, (JSONNode response) =>
		{
			// Both callbacks clear wait so the coroutine can end; after an error the old stages
			// and buttons stay as they were.
			wait = false;
			stages = new ChapterData(response).StageList;
			BuildButtons();
		}, (WWW www, APIError error) => { wait = false; });
		while (wait) yield return null;
	}

	void BuildButtons()
	{
		// Old buttons are destroyed first, so a tab switch replaces the grid rather than adding to
		// it.
		foreach (GameObject b in stageButtons) Destroy(b);
		stageButtons.Clear();
		foreach (StageObject stage in stages)
		{
			GameObject button = Instantiate(stageButtonPrefab);
			button.name = "Stage_" + stage.StageId;
			button.transform.SetParent(stageGrid.transform, false);
			button.SetActive(true);
			// A local copy, so each button's handler keeps its own stage.
			StageObject s = stage;
			UIEventListener.Get(button).onClick = g => OpenStage(s);
			stageButtons.Add(button);
		}
		stageGrid.Reposition();
	}

	public void OpenStage(StageObject stage)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>(StagePagePath));
		ClockTowerStagePage page = go.GetComponent<ClockTowerStagePage>();
		page.SetStage(stage, isRedirent);
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, transform.parent, true);
	}

	void OnDestroy()
	{
		isRedirent = false;
	}
}
