/*
 * Runs the tutorial chapter map. On start it either selects the first battle point at once, when
 * no tutorial battle is finished, or lays out the stage icons from the finished-battle count and
 * fetches a story to show. Selecting an icon prepares and starts a battle, logs the step to the
 * server, then runs enterBattleAfterDelay. That coroutine keeps the black mask alive across the
 * scene load, animates it, waits, fades the battle name and switches to the tutorial game scene.
 * The coroutine field stops a second launch while one is running, and SkipTitle restarts it with a
 * shorter wait.
 */
using UnityEngine;
using GameEngine_Battle;
using System.Collections;

public class ChapterMap_UserGuide: ChapterMap
{


	[SerializeField]
	private UILabel 			_battleNameLabel = null;

	[SerializeField]
	private GameObject          _firstBattlePoint = null;

	[SerializeField]
	private GameObject 			_blockMaskObj;

	[SerializeField]
	private	UISprite            _blackSprite;

	/// <summary>
	/// Holds the running enterBattleAfterDelay coroutine; non-null means a battle launch is under
	/// way, and it is cleared again when that coroutine finishes.
	/// </summary>
	private Coroutine           coroutine;

	/// <summary>
	/// Set once the scene change is committed, by SkipTitle or after the delay; SkipTitle ignores
	/// calls after that, and nothing here resets it.
	/// </summary>
	private bool                _isChangingScene;

	private Transform           MenuPanel;

	private Transform           ScrollView;

	public override void pageSignature()
	{
		signature = PageSignature.ChapterMap;
	}

	public override void Awake()
	{
		base.Awake (); 
		isRootPage = true;
		startupUIMode = NavBar.NavBarMode._6FullScreen;

		ChapterId = "900";
		// Passing true also collects icons under inactive objects; updateMapContent activates
		// every collected icon.
		_stageIcons.AddRange(_stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true));

        SoundManger.PlayBackgroundMusic("pro_map.mp3");

		MenuPanel = transform.Find("MenuPanel");

		ScrollView = transform.Find("Scroll View");

	}

	public override void Start()
	{
		SceneLoading.Close ();
		
		// With no finished battles, base.Start and updateMapContent are skipped and the first
		// battle point is selected straight away.
		if(UserGuideManager.CurrentGuideManager.FinishedBattleCount == 0)
		{
			OnStageIconSelected(_firstBattlePoint);
		}
		else
		{
			base.Start();
			updateMapContent();
		}
	}

	/// <summary>
	/// Statuses follow icon order: icons before the finished count are cleared, the one at the
	/// count is current, and later ones are locked. For example, a count of 2 gives cleared,
	/// cleared, current, locked.
	/// </summary>
	public void updateMapContent()
	{
        int passChapter = UserGuideManager.CurrentGuideManager.FinishedBattleCount;

        int index = 0;

        foreach (StageSelectionIcon stage in _stageIcons)
        {
            stage.gameObject.SetActive(true);

            if (index < passChapter)
            {
                stage.Status = StageSelectionStatus.StatusCleared;
            }
            else if (index == passChapter)
            {
                stage.Status = StageSelectionStatus.StatusCurrent;
                // The leader cursor and tap finger are attached only when the current icon has no
                // cursor yet, so repeated calls add no duplicates.
                if (stage._currentStageCursorObj == null)
                {
                    GameObject TeamLeader = InsTeamLeader();

                    Utility.ResetRenderOrder(TeamLeader, 1, true);

                    TeamLeader.transform.parent = stage.gameObject.transform;
                    TeamLeader.transform.localScale = Vector3.one;
                    TeamLeader.transform.localPosition = new Vector2(0, 40);
                    stage._currentStageCursorObj = TeamLeader;

					_tapFinger.SetActive(true);
					_tapFinger.transform.parent = stage.gameObject.transform;
					_tapFinger.transform.localPosition = new Vector3(0, 0, 0);
					Utility.ResetRenderOrder(_tapFinger, 2, true);
                }
            }
            else
            {
                stage.Status = StageSelectionStatus.StatusLocked;
            }

            index++;
        }


		StartCoroutine(loadStory());

	}

	/// <summary>
	/// Does nothing until a battle is finished, and the finished count picks the story id; it
	/// requests the story and polls until a callback answers.
	/// </summary>
	protected IEnumerator loadStory()
	{
		int fin = UserGuideManager.CurrentGuideManager.FinishedBattleCount;
		if(fin > 0)
		{

			string storyId = string.Empty;
			switch(fin)
			{
				case 1: storyId = "54"; break;
				case 2: storyId = "55"; break;
				case 3: storyId = "56"; break;
				
			}

			string filePath = string.Format ("{0}/Assets/Prologue/story{1}", Application.persistentDataPath, storyId);
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
				SimpleJSON.JSONNode story = null;
				if(story == null)
				{
					Utility.showLoadingIndicator(false, 0.5f); 
					bool wait = true;
					APIRequest apiRequest = new APIRequest("story/" + storyId, NetworkHandler.HTTP_METHOD_GET);
					apiRequest.name = storyId;
					APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, 
						delegate(SimpleJSON.JSONNode response) {

                        story = response["story"];

						wait = false; 
					}
						, 
						delegate(WWW www, APIError apiError) {

                        
						wait = false;
					},
					null,
					10,
					false);   

					// Waits one frame at a time until the success or error callback clears the
					// flag; on error story stays null, so no story is shown.
					while(wait)
					{
						yield return null;
					}


				}

				// Reached on both success and error, so the mask and loading indicator are cleared
				// either way.
				_blockMaskObj.SetActive(false);
				Utility.hideHalfLoadingIndicator();

				if(story != null)
				{
					storyPlayer.ConfigForMenu();
					storyPlayer.Show(story);
				}
		}
	}

	/// <summary>
	/// Acts only while a launch is running: it replaces the 7.5-second wait with 2.5 seconds and
	/// blocks any later calls.
	/// </summary>
	public void SkipTitle()
	{
		if (_isChangingScene) return;
		
		if (coroutine != null) {
			StopCoroutine(coroutine);
			coroutine = null;
			_isChangingScene = true;
			coroutine = StartCoroutine (enterBattleAfterDelay (2.5f));
		}
	}



	public void OnStageIconSelected(GameObject _g)
	{
		// An icon named "990" that is not cleared always passes; any other icon must be current.
		// For example, a locked "991" returns here, while a locked "990" goes on.
		if (_g.name != "990" || _g.GetComponent<StageSelectionIcon>().Status == StageSelectionStatus.StatusCleared)
		{
			if (_g.GetComponent<StageSelectionIcon>().Status != StageSelectionStatus.StatusCurrent)
				return;
		}
	
		// Ignored while a launch coroutine runs, so a second battle is never prepared on top of
		// the first.
		if(coroutine == null)
		{
			blackMask.alpha = 1;
			string id = _g.name;

            switch (id)
            {
                case "990":    UILocalize.Set(_battleNameLabel, "map_prologue_1");    break;
                case "991":    UILocalize.Set(_battleNameLabel, "map_prologue_2");    break;
                case "992":    UILocalize.Set(_battleNameLabel, "map_prologue_3");    break;
                case "993":    UILocalize.Set(_battleNameLabel, "map_prologue_4");    break;
            }

            BattleObject bo = new BattleObject(id);
			BattleManager.PrepareBattle(bo);
			BattleManager.StartBattle();
            GuildLog(id);
			coroutine = StartCoroutine(enterBattleAfterDelay(7.5f));
		}
	}

    /// <summary>
    /// Posts a tutorial-step action whose data is the battle id plus "-start", for example
    /// "991-start", with no response callbacks.
    /// </summary>
    private static void GuildLog(string battleId)
    {
        Hashtable playerLoaction = new Hashtable();
        playerLoaction["action"] = "tutorial-step";
        playerLoaction["data"] = battleId + "-start";

        APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, playerLoaction, null, null, 10, false);
    }

    IEnumerator enterBattleAfterDelay(float delay)
    {
        // DontDestroyOnLoad only applies to root objects, so the mask is unparented first to
        // survive the scene switch.
        if(blackMask.transform.parent  != null)
            blackMask.transform.parent = null;

        DontDestroyOnLoad(blackMask.gameObject);
		yield return new WaitForSeconds(0.05f);

		// Enabling the mask's tweeners starts its animation; they are disabled again after the
		// delay.
		foreach (UITweener action in blackMask.GetComponentsInChildren<UITweener>())
		{
            if (action.enabled == false)
			    action.enabled = true;            
		}

        yield return new WaitForSeconds(delay);

		_isChangingScene = true;

        foreach (UITweener action in blackMask.GetComponentsInChildren<UITweener>())
        {
            if (action.enabled)
                action.enabled = false;
        }

        // The label fades over 0.75 seconds, but only 0.5 seconds pass before the screen goes
        // black.
        TweenAlpha.Begin(_battleNameLabel.gameObject, 0.75f, 0);
        yield return new WaitForSeconds(0.5f);



        SceneLoading.ShowFullBlack();
        MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_LinkMatch_UserGuide_v2);
		// Clearing the handle lets OnStageIconSelected accept a selection again.
		coroutine = null;


	}

    /// <summary>
    /// Finds an object named BlackMask and destroys it; does nothing if none exists.
    /// </summary>
    public static void RemoveBlackTutorialMask()
    {
        var blackTutorialMask = GameObject.Find("BlackMask");

        if (blackTutorialMask != null)
        {
            Destroy(blackTutorialMask);
        }
    }
}
