using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;

/// <summary>
/// Lobby page with two tabs, a room list (JoinRoom) and battles to create rooms from (CreateRoom),
/// and an optional password search.
/// </summary>
public class CoopLobbyNavPage : PageControllerBase 
{
	#region Page Signature

	public override void pageSignature()
	{
		signature = PageSignature.GuildLobbyNavPage;
	}

	#endregion


	private IEnumerator _socketCoroutine;
	private IEnumerator _awaitingNextWaveCoroutine;
	private float _socketConnectionTimeout = 10f;
	private float _retrySocketTimeout = 5f;

	public UIPanel popup;
	public PopupPassword popPass;
	/// <summary>
	/// When origin is true, dataList is raw server data. It is filtered by level, password and
	/// version, and the kept nodes are stored in roomsNode for the chapter filter to use later.
	/// When origin is false, the list is already filtered and is shown as is.
	/// </summary>
	public void SetDataList (List<object> dataList, bool origin = true)
	{
		if (origin) 
		{
			PlayerData me = MainGameController.RunningGame.playerInfo;
			int maxLv = me.Level;
			var _list = new List<object>();
			roomsNode = new List<JSONNode>();
			foreach (object node in dataList)
			{
				JSONNode tmp = node as JSONNode;
				if (tmp != null)
				{
					bool toAdd = true;
					string pass = string.Empty;
					if (tmp["room_id"] != null) {
						pass = tmp["room_id"].Value;
					}

					int rank = 0;
					if (tmp["lv"] != null)
					{
						rank = tmp["lv"].AsInt;
					}

					// Check near room
					if (rank > 0)
						toAdd &= maxLv >= (rank - Config.coopRoomRankNear);

					// In password search only exact matches are kept, and otherwise only rooms
					// without a password are kept.
					if (withPass)
						toAdd &= pass.Equals(popPass.password);
					else
						toAdd &= string.IsNullOrEmpty(pass);

					// A room from a different build version is hidden, but a room without a
					// version is kept.
					if (tmp["version_number"] != null) {
						toAdd &= Config.BuildVersion.Equals(tmp["version_number"].Value);
					}

					if (toAdd) {
						_list.Add(node);
						roomsNode.Add(tmp);
					}
				}
			}
			_scrollModule.SetDataList(_list);
		}
		else
			_scrollModule.SetDataList (dataList);


		if(_scrollModule.dataList.Count == 0)
		{
			// The empty-list label is created once and reused on later calls.
			if(lb_noroom == null) lb_noroom = NGUITools.AddWidget<UILabel>(gameObject);
			lb_noroom.gameObject.SetActive(true);
			lb_noroom.applyGradient = false;
			lb_noroom.effectStyle = UILabel.Effect.Outline;
			lb_noroom.width = 450;                          
			lb_noroom.height = 80;               
			lb_noroom.trueTypeFont = AssetsManager.GetFontFromCache("MElleHK-Medium");
			lb_noroom.fontSize = 30;                        
			lb_noroom.text = Localization.Get("no_room");
			lb_noroom.alpha = 0.8f;
		}
		else if(_scrollModule.dataList.Count != 0 && lb_noroom != null)
		{
			lb_noroom.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Pool callback for each row. The mode and join handler are set before the import because
	/// ImportBattleNode reads PageMode.
	/// </summary>
	private void MemberCellUpdate (GameObject go, System.Object data)
	{
		CoopBattleRoomCell cell = go.GetComponent<CoopBattleRoomCell>();
		cell.PageMode = _pageMode;
		cell.OnPlay = onJoinRoom;
		// a room listed by the password search passed SetDataList's check: its join carries that password
		cell.roomPass = withPass ? popPass.password : string.Empty;
		cell.ImportBattleNode((JSONNode)data);
	}

	public void ClearGrid()
	{
		if (_scrollModule != null)
		{
			_scrollModule.ClearGrid();
		}
	}

	private NavTitleBar.TitleButton btnSearch;

	public bool withPass;
	public GameObject coopRoomPrefab;
	public UIPanel memberPage;

	private UIScrollModule _scrollModule;

	private JSONNode _battleNode = null;

	public GameObject createRoomPrefab;
	public GameObject joinRoomPrefab;
	public GameObject sortFilterPrefab;
	public GameObject prefabPopupCreate;

	public List<JSONNode> roomsNode;
	
	private UILabel lb_noroom = null;

	public TabBar TabBar;

	private bool isLoading;

	public override void Awake ()
	{
		base.Awake ();
		
		if (TabBar != null)
		{
			TabBar.OnTabBarSelected = onTabbarClicked;
		}

		startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
		NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
		startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
		NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;
		
		_scrollModule = this.GetComponent<UIScrollModule>();

		_tabBarLabel1.text = Localization.Get("room_list");
		_tabBarLabel2.text = Localization.Get("create_room");
		
		//set content panel anchor
		AnchorNine anchors = MainSceneController.Instance.ScreenAnchor;
		ContentPanel.leftAnchor.target = anchors.TopLeft.transform;
		ContentPanel.topAnchor.target = anchors.TopLeft.transform;
		ContentPanel.rightAnchor.target = anchors.BottomRight.transform;
		ContentPanel.bottomAnchor.target = anchors.BottomRight.transform;
		ContentPanel.leftAnchor.Set(0.5f,0);
		ContentPanel.rightAnchor.Set(0.5f,0);
		ContentPanel.topAnchor.Set(0.5f,-160);
		ContentPanel.bottomAnchor.Set(0.5f,110);
		
		ContentPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		
		_scrollModule.ElementPrefab = Resources.Load("Prefabs/Pages UI/CoopBattle/CoopBattleRoomCell") as GameObject;

		var titleBar = NavBar.shardedNavBar.navTitleBar;
		btnSearch = titleBar.searchBtn;
		btnSearch.btnLabel.text = Localization.Get("lobby_search");

		btnSearch.onClick.RemoveAllListeners();
		btnSearch.onClick.AddListener(OnClick_Search);

		Title = Localization.Get("room_list");
	}


	#region UI

	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();

		var navBar = NavBar.shardedNavBar;
		var titleBar = navBar.navTitleBar;

		if (_pageMode == CoopLobbyPageMode.CreateRoom)
		{
			btnSearch.button.gameObject.SetActive(false);
			btnSearch.shouldShow = false;

			titleBar.sortBtn.button.gameObject.SetActive(true);
			titleBar.sortBtn.shouldShow = true;
		}
		else if (_pageMode == CoopLobbyPageMode.JoinRoom)
		{
			btnSearch.button.gameObject.SetActive(true);
			btnSearch.btnLabel.text = Localization.Get("lobby_search");
			btnSearch.shouldShow = true;

			titleBar.sortBtn.button.gameObject.SetActive(true);
			titleBar.sortBtn.shouldShow = true;
		}
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);

		popup.gameObject.SetActive(false);
		btnSearch.shouldShow = false;
		withPass = false;
		ClearGrid();
	}

	public override void didAppear ()
	{
		base.didAppear();

		StartCoroutine(loadList());
	}

	#region Sort & Filter
	
	public override void WillBeBack()
	{
		base.WillBeBack ();
		NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
		startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
		NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;
	}
	
	public override void Start()
	{
		base.Start();

		// During the co-op intro tutorial, the player is made to tap the create tab, and the step
		// is then marked done on the server.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.CoopIntro && _pageMode != CoopLobbyPageMode.CreateRoom)
		{
			var pagesManager = MainGameController.RunningGame.pageManager;
			pagesManager.TutorialControl.ShowFingerOnTarget(TabBar.TabBtns[1].GetComponent<UIWidget>(),TutorialManager.TutorialMode.Forcibly, () => {
				pagesManager.TutorialControl.Hide();
				GuideDialog.ShowGuideText(Localization.Get("guide_msg_7.01.0"), GuideDialogPosition.Center, () => {
					GuideDialog.DismissGuideText();

					Utility.showLoadingIndicator(false, 0.5f);
					TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.CoopIntro, true.ToString(), (success) => {
						Utility.hideHalfLoadingIndicator();
						MainSceneController.CheckTutorialFingerBottomBar();
					});
				});
			});
		}

		StartCoroutine(ConnectLobby());
	}

	/// <summary>
	/// The full list of eleven entries means no filtering; setupPetListWithSortFilter checks for
	/// exactly this count.
	/// </summary>
	protected List<CoopRoomFilterPopup.FilterEnum> current_filterList= new List<CoopRoomFilterPopup.FilterEnum>{
		CoopRoomFilterPopup.FilterEnum.Story,
		CoopRoomFilterPopup.FilterEnum.Event,
		CoopRoomFilterPopup.FilterEnum.Chapter1,
		CoopRoomFilterPopup.FilterEnum.Chapter2,
		CoopRoomFilterPopup.FilterEnum.Chapter3,
		CoopRoomFilterPopup.FilterEnum.Chapter4,
		CoopRoomFilterPopup.FilterEnum.Chapter5,
		CoopRoomFilterPopup.FilterEnum.Chapter6,
		CoopRoomFilterPopup.FilterEnum.Chapter7,
		CoopRoomFilterPopup.FilterEnum.Chapter8,
		CoopRoomFilterPopup.FilterEnum.Chapter9
	};
	
	protected void OpenSortFilterPopup(PopupPageContainer popup)
	{
		CoopRoomFilterPopup sortFilterPopup = popup as CoopRoomFilterPopup;
		sortFilterPopup.importSortFilterData(current_filterList, null);
		sortFilterPopup.OnSortingFilterColsed = setupPetListWithSortFilter;
	}

	protected void setupPetListWithSortFilter(List<CoopRoomFilterPopup.FilterEnum> filterList, List<CoopRoomFilterPopup.SortingEnum> sortList)
	{
		current_filterList = filterList;
		var _list = new List<object>();
		if (roomsNode == null) return;
		foreach (JSONNode node in roomsNode)
		{
			// Eleven selected means all filters are on, so every room passes.
			if (current_filterList.Count == 11)
			{
				_list.Add(node);
			}
			else if (node["chapter_id"] != null)
			{
				// int.Parse throws if chapter_id is not numeric.
				int chapter_id = int.Parse(node["chapter_id"].Value);
				if (chapter_id > 900)
				{
					if (current_filterList.Contains(CoopRoomFilterPopup.FilterEnum.Event)) {
						_list.Add(node);
					}
				}
				else
				{
					// Story chapter c needs both Story and the enum value c + 1 to be selected.
					// This assumes Chapter1 lies one above chapter id 0 in the enum order.
					if (current_filterList.Contains(CoopRoomFilterPopup.FilterEnum.Story) &&
					    current_filterList.Contains((CoopRoomFilterPopup.FilterEnum)chapter_id + 1))
					{
						_list.Add(node);
					}
				}
			}
			else
			{
				_list.Add(node);
			}
		}
		SetDataList(_list, false);
	}

	#endregion

	private IEnumerator ConnectLobby()
	{
		yield return StartCoroutine(GlobalSocket.WaitSocket());

		if (GlobalSocket.Instance.isRegistered)
		{
			CoopLobbySocket.Instance.onGetRooms = OnGetRooms;
		}
	}

	private IEnumerator loadList()
	{
		// A second load is skipped only while one is in progress and rooms are already listed.
		if(isLoading && (roomsNode != null && roomsNode.Count > 0))
			yield break;

		isLoading = true;

		while (!GlobalSocket.Instance.isRegistered) yield return null;

		_scrollModule.ClearGrid();
		if (_pageMode == CoopLobbyPageMode.CreateRoom)
		{
			withPass = false;
			_scrollModule.ElementPrefab = createRoomPrefab;
			_scrollModule._listGrid.itemSize = 175;

			List<object> dataList = new List<object>();

			// This prefab replaces the createRoomPrefab assigned just above.
			_scrollModule.ElementPrefab = Resources.Load("Prefabs/Pages UI/CoopBattle/CoopBattleCreateCell") as GameObject;
			
			StartCoroutine(_scrollModule.initPool(6, MemberCellUpdate, 1, 2));
			
			Utility.showLoadingIndicator(false, 0.5f);
			
			APIRequest request = new APIRequest(APIPath.CoopBattleList, NetworkHandler.HTTP_METHOD_GET);
			
			APIRequester.Instance.SendAPIRequestWithResponse(
				request, 
				(responseJSONNode) =>
			{
				Utility.hideHalfLoadingIndicator();
				
				if (responseJSONNode["stage_detail"] != null)
				{
					
					long serverTime = GameTime.ServerUnix; 
					
					foreach (JSONNode chapter in responseJSONNode["stage_detail"].AsArray)
					{
						foreach (JSONNode battle in chapter["battles"].AsArray)
						{
							long start = battle["start_time"].AsLong;
							long end = battle["end_time"].AsLong;
							
							// Only battles running at this moment by server time are listed, and
							// both bounds are exclusive.
							if (serverTime > start && serverTime < end)
							{
								var data = (object)battle;
								dataList.Add(data);
							}
						}
					}
					SetDataList(dataList, true);
				}
			}
			, (www, apiError) => {
				Utility.hideHalfLoadingIndicator();
			}
			, null, 10);
		}
		else if(_pageMode == CoopLobbyPageMode.JoinRoom)
		{
			tmReflash = 0f;
			withPass = false;
			GetRooms();
		}
		
		// For CreateRoom this is cleared before the HTTP callback arrives, so it covers only the
		// setup work.
		isLoading = false;
	}

	#endregion 

	#region CoopTabbar

	public UILabel _tabBarLabel1;
	public UILabel _tabBarLabel2;

	private void onTabbarClicked(int index)
	{
		if (index == 0 && _pageMode != CoopLobbyPageMode.JoinRoom)
		{
			_pageMode = CoopLobbyPageMode.JoinRoom;

			btnSwapInfo.SetActive(true);
			StartCoroutine(
				NavBar.shardedNavBar.changeTitle(this, Localization.Get("room_list"))
				);
			GA.View("CoopTab_Rooms");
			StartCoroutine(loadList());
		}
		else if (index == 1 && _pageMode != CoopLobbyPageMode.CreateRoom)
		{
			_pageMode = CoopLobbyPageMode.CreateRoom;

			btnSwapInfo.SetActive(false);
			StartCoroutine(
				NavBar.shardedNavBar.changeTitle(this, Localization.Get("create_room"))
				);
			GA.View("CoopTab_Create");
			StartCoroutine(loadList());
		}
	}
	#endregion

	#region JoinRoom

	public UISprite btn_reflesh;
	private float tmReflash = 0f;

	public GameObject btnSwapInfo;

	protected CoopLobbyPageMode _pageMode;
	private Coroutine coJoin = null;
	private void onJoinRoom(CoopBattleRoomCell sender)
	{
		// Only one join or create may run at a time; coJoin is cleared when SocketAndEnter ends.
		if(coJoin != null)
			return;

		PlayerData me = MainGameController.RunningGame.playerInfo;
		int battle_APCost = sender.BattleNode["meta"]["ap_require"].AsInt;
		CheckAPBeforeBattle checkAP = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(this.gameObject);
		bool create = _pageMode == CoopLobbyPageMode.CreateRoom;

		JSONNode battleNode = sender.BattleNode;

		if (create)
		{
			checkAP.CheckAP(
				battle_APCost, () => {
					// The AP amount is checked again after the CheckAP callback, before the create
					// popup opens.
					if (me.APAmount >= battle_APCost)
					{
						GameObject go = UnityEngine.Object.Instantiate(prefabPopupCreate) as GameObject;
						go.transform.parent = this.gameObject.transform;
						go.transform.localPosition = new Vector3(0, 0, -100);
						go.transform.localScale = Vector3.one;
	
						CoopCreateRoomPopup popup = go.GetComponent<CoopCreateRoomPopup>();
						popup.Setup(()=>{
							string pass = string.Empty;
							bool near = false;
							// The rank-near option takes priority, so a room with it set gets no
							// password.
							if (popup.shouldRankNear) near = true;
							else if (popup.withPassword) pass = popup.password;
							CallSocketJoinRoom(battleNode, true, pass, near);
						});
					}
				}
			);
		}
		else
		{
			checkAP.CheckAP(
				battle_APCost, () => {
					CallSocketJoinRoom(battleNode, create, sender.roomPass);
				}
			);
		}
	}


	public void CallSocketJoinRoom(JSONNode battleNode, bool createRoom = true, string pass = "", bool near = false)
	{
		if(coJoin == null)
		{
			Utility.showLoadingIndicator(false, 0.5f);
			
			NavBar.shardedNavBar.EnableBlocker();
			
			coJoin = StartCoroutine(SocketAndEnter(battleNode, createRoom, pass, near));
		}
	}

	public IEnumerator SocketAndEnter(JSONNode room, bool owner, string pass, bool near)
	{
		FullScreenLoading load = Utility.showLoadingIndicator(false, 0.5f);

		// Waits until the loading overlay is really showing, so the entry steps happen behind it.
		while (load == null || !load.gameObject.activeInHierarchy)
			yield return new WaitForSeconds(0.1f);

		#region connect socket

		CoopLobbySocket lobby = CoopLobbySocket.Instance;
		CoopRoomSocket rooms = CoopRoomSocket.Instance;

		yield return StartCoroutine(lobby.EnterRoom(room, owner, pass, near, false));

		yield return new WaitForSeconds(0.5f);
		CoopRoomWaitingNavPage navPage = null;
		// Being "in" the room also requires that room details were received.
		lobby.isInRoom &= (GlobalSocket.Room.RoomDetailNode != null);

		if (lobby.isInRoom)
		{
			GameObject go = UnityEngine.Object.Instantiate(coopRoomPrefab) as GameObject;
			navPage = go.GetComponent<CoopRoomWaitingNavPage>();
			navPage.battleNode = GlobalSocket.Room.RoomDetailNode;
			navPage.CoopBattle = new GameEngine_Battle.BattleObject(room);

			navPage._isRoomOwner = owner;
			navPage.LobbyId = GlobalSocket.Room.lobbyId;
			navPage.InputField.value = Config.MessageRule(GlobalSocket.Room.roomMessage, 150);
			navPage.InitRoom();
			navPage.roomConnected = true;
			navPage.SocketID = GlobalSocket.Socket.sid;

			// The waiting page is built in advance, then the room has up to 10 s to finish
			// loading; if it does not, the page is destroyed and the join counts as failed.
			float timeout = Time.time + 10;
			while (!rooms.roomLoaded && Time.time.CompareTo(timeout) < 0)
			{
				yield return null;
			}

			lobby.isInRoom = rooms.roomLoaded;
			if (!rooms.roomLoaded)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		#endregion
		
		#region goto wait room

		if (lobby.isInRoom)
		{
			GA.CoopEnterRoom(owner, navPage.CoopBattle);

			// Log code for the room type: "1" has a password, "2" is rank-near, and "3" is open.
			string near_game = "3";
			if (!string.IsNullOrEmpty(CoopRoomSocket.Instance.roomPass))
				near_game = "1";
			else if (CoopRoomSocket.Instance.roomNear)
				near_game = "2";

			MainGameController.SendCoopRoomLog(owner, true, near_game, navPage.CoopBattle.BattleId, navPage.LobbyId); 

			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(navPage);
		}
		else
		{
			CoopRoomSocket.Leave();
			string desc = !owner ? Localization.Get("coop_join_fail") : Localization.Get("coop_create_fail");
			Utility.ShowAlertMessageBox(Localization.Get("coop_join_title"), desc, string.Empty, () => {
				tmReflash = 0;
				coJoin = null;
				// After a failed join, the list is refreshed and the rooms tab is shown. tmReflash
				// is reset to 0 so GetRooms is not throttled.
				if (!owner)
				{
					GetRooms();
					onTabbarClicked(0);
				}
			});
		}
		#endregion

		Utility.hideHalfLoadingIndicator();

		NavBar.shardedNavBar.DisableBlocker();

		coJoin = null;
	}

	public void GetRooms()
	{
		if (GlobalSocket.Instance.isRegistered)
		{
			// A room request is sent at most once every 5 s; tmReflash of 0 lets the first call
			// through.
			if ((Time.time - tmReflash).CompareTo(5f) > 0)
			{
				CoopLobbySocket.Instance.onGetRooms = OnGetRooms;
				CoopLobbySocket.GetRooms();
				tmReflash = Time.time;
			}
		}
	}
	
	public void OnGetRooms()
	{
		_scrollModule.ClearGrid();
		StartCoroutine(SetupRoomsList());
		
		// The handler only fires once; callers set it again before each request.
		CoopLobbySocket.Instance.onGetRooms = null;
	}
	
	
	private IEnumerator SetupRoomsList()
	{
		_scrollModule.ElementPrefab = joinRoomPrefab;
		_scrollModule._listGrid.itemSize = 200;
		yield return StartCoroutine(_scrollModule.initPool(6, MemberCellUpdate, 1, 2));
		SetDataList(CoopLobbySocket.Instance.roomList);
	}
	#endregion

	#region Search

	public void OnClick_Search()
	{
		if(withPass)
		{
			btnSearch.btnLabel.text = Localization.Get("lobby_search");
			withPass = false;
			OnGetRooms();
		}
		else
		{
			popup.gameObject.SetActive(true);
			popup.depth = popup.sortingOrder = 120;
			popPass.gameObject.SetActive(true);

			// If no password was entered or saved, the box is prefilled with "0000".
			if(string.IsNullOrEmpty(popPass.password) && !popPass.Load())
				popPass.Set("0000");
		}
	}

	public void CloseSearchPopup()
	{
		popup.gameObject.SetActive(false);
		popPass.gameObject.SetActive(false);
	}

	public void OnClick_SearchRoom()
	{
		popPass.gameObject.SetActive(false);
		popup.gameObject.SetActive(false);
		btnSearch.btnLabel.text = Localization.Get("lobby_search_cancel");
		withPass = true;
		PopupPassword.Save(popPass.password);
		StartCoroutine(RefreshAndSearch());
	}

	/// <summary>
	/// Fetches rooms with no throttle and waits for the reply, then rebuilds the list with withPass
	/// on so only matching rooms appear. The wait loop has no timeout.
	/// </summary>
	public IEnumerator RefreshAndSearch()
	{
		bool wait = true;
		Utility.showLoadingIndicator(false, 0.5f);

		CoopLobbySocket.Instance.onGetRooms = () => { wait = false; };
		CoopLobbySocket.GetRooms();

		while (wait)
			yield return null;
		
		Utility.hideHalfLoadingIndicator();
		CoopLobbySocket.Instance.onGetRooms = null;

		// Starts the throttle window, so GetRooms will not ask again within 5 s of this search.
		tmReflash = Time.time;
		OnGetRooms();
	}

	#endregion

	public void OnClick_SwapInfo()
	{
		CoopBattleRoomCell[] all = memberPage.GetComponentsInChildren<CoopBattleRoomCell>();
		for (int i = 0; i < all.Length; i++)
		{
			all[i].SwapInfo();
		}
	}
}
