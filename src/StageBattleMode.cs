using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using GameEngine_Battle;
using Debug = UnityEngine.Debug;
using SocketIO;

/// <summary>
/// Stage-mode panel shown over a stage list. isToggleing blocks new transitions while an animation
/// runs, and isShowing tells whether the panel is open, so Toggle only opens from a closed, idle
/// state and MoveOut only closes from an open, idle state.
/// </summary>
public class StageBattleMode : MonoBehaviour 
{
	public JSONNode SelectBattle;
	[Header("UI")]
	public UIWidget whole;
	public UIWidget modeSingle;
	public UIWidget modeCreate;
	public UIWidget modeQuick;
	public bool isToggleing;
	public bool isShowing;

	[Header("Stage bar")]
	public GameObject SelectBar;
	public UIWidget barPanel;
	public Transform barTable;
	public Vector3 barPosition;
	public Vector3 topPosition = new Vector3(0, 0.124405f, 0);
	public float moveTime = 0.2f;
	public AnimationCurve moveCurve;

	[Header("Coop")]
	public GameObject coopRoomPrefab;
	public CoopCreateRoomPopup createRoomPopup;
	public Coroutine coEntering;
	public bool fakeCoop;

	// Use for animation time
	[Header("In/Out")]
	public float fadeTime = 0.3f;
	// Use for move.y
	public float ya = -100;
	public float yb = -15;
	// Use for scale
	public float sa = 1f;
	public float sb = 0.85f;

	public void Reset()
	{
		isToggleing = false;
		isShowing = false;
		// Reset uses a different topPosition than the field's default, so the inspector value is
		// overwritten on every Toggle.
		topPosition = new Vector3(0, 0.1672539f, 0);
		ya = -100f;
		yb = -15f;

		barPanel.gameObject.SetActive(true);
		barTable.gameObject.SetActive(true);
		barPanel.alpha = 1;

		whole.gameObject.SetActive(false);
	}

	public IEnumerator MoveToTop(GameObject bar)
	{
		// Reparents the bar under this panel so it can move above the list. The bar is deactivated
		// and then reactivated to refresh its NGUI state under the new parent. The start position
		// is stored in barPosition so MoveToOrigin can return the bar to it.
		bar.transform.parent = transform;
		bar.gameObject.SetActive(false);
		bar.gameObject.SetActive(true);
		var originPos = barPosition = bar.transform.position;
		var destPos = topPosition;
		var eof = new WaitForEndOfFrame();

		var s = Time.time;
		var e = s + fadeTime;

		while (Time.time < e)
		{
			var t = Mathf.Clamp01(Mathf.InverseLerp(s, e, Time.time));
			// The list panel fades out while the bar moves. moveCurve only shapes the movement,
			// not the fade.
			barPanel.alpha = 1 - t;

			t = moveCurve.Evaluate(t);
			bar.transform.position = Vector3.Lerp(originPos, destPos, t);
			yield return eof;
		}
		bar.transform.position = destPos;
		barPanel.alpha = 0;
	}

	public IEnumerator MoveToOrigin(GameObject bar)
	{
		var originPos = topPosition;
		var destPos = barPosition;
		barPanel.alpha = 0;
		// Lets the widget pick up its new position before the list reappears.
		bar.GetComponent<UIWidget>().ParentHasChanged();
		barPanel.gameObject.SetActive(true);
		barTable.gameObject.SetActive(true);
		var eof = new WaitForEndOfFrame();

		var s = Time.time;
		var e = s + fadeTime;

			while (Time.time < e)
			{
				var t = Mathf.Clamp01(Mathf.InverseLerp(s, e, Time.time));
				bar.transform.position = Vector3.Lerp(originPos, destPos, t);

				yield return eof;
			}

			// Second phase: the bar is already back in place, and now the list fades in over
			// another fadeTime.
			s = Time.time;
			e = s + fadeTime;
		while (Time.time < e)
		{
			var t = Mathf.Clamp01(Mathf.InverseLerp(s, e, Time.time));
			barPanel.alpha = t;
			yield return eof;
		}
		// The bar is reparented to the table only after both phases finish, so its final world
		// position is set explicitly.
		bar.transform.parent = barTable;
		bar.transform.position = destPos;
		barPanel.alpha = 1;
	}


	public IEnumerator FadeIn()
	{
		var originPos = new Vector3(0, ya, 0);
		var destPos = new Vector3(0, yb, 0);

		whole.alpha = 0;
		whole.transform.localPosition = originPos;
		whole.transform.localScale = Vector3.one;
		whole.gameObject.SetActive(true);

		var eof = new WaitForEndOfFrame();

		var s = Time.time;
		var e = s + fadeTime;

		while (Time.time < e)
		{
			var t = Mathf.Clamp01(Mathf.InverseLerp(s, e, Time.time));
			whole.alpha = t;
			whole.transform.localPosition = Vector3.Lerp(originPos, destPos, t);

			yield return eof;
		}
		whole.alpha = 1;
		whole.transform.localPosition = destPos;
	}

	public IEnumerator FadeOut()
	{
		var originScale = new Vector3(sa, sa, 1);
		var destScale = new Vector3(sb, sb, 1);

		whole.alpha = 1;
		whole.transform.localScale = originScale;

		var eof = new WaitForEndOfFrame();

		var s = Time.time;
		var e = s + fadeTime;

		while (Time.time < e)
		{
			var t = Mathf.Clamp01(Mathf.InverseLerp(s, e, Time.time));
			whole.alpha = 1 - t;
			whole.transform.localScale = Vector3.Lerp(originScale, destScale, t);

			yield return eof;
		}
		whole.alpha = 0;
		whole.transform.localScale = destScale;
		whole.gameObject.SetActive(false);
	}

	internal void Toggle(GameObject bar, JSONNode battleNode)
	{
		SelectBattle = battleNode;
		if (!isToggleing && !isShowing)
		{
			Reset();
			isToggleing = true;
			SelectBar = bar;
			// Clears any leftover animation before opening. Reset has just cleared the flags and
			// hidden the panel.
			StopAllCoroutines();
			if (!whole.gameObject.activeInHierarchy)
			{
				StartCoroutine(StartIn(bar));
			}
		}
	}

	internal void MoveOut()
	{
		if (SelectBar != null && !isToggleing && isShowing)
		{
			isToggleing = true;
			StopAllCoroutines();
			StartCoroutine(StartOut(SelectBar));
		}
	}

	IEnumerator StartIn(GameObject bar)
	{
		NavBar.shardedNavBar.EnableBlocker();
		yield return StartCoroutine(MoveToTop(bar));
		yield return StartCoroutine(FadeIn());
		// The list is hidden once the mode panel is fully shown. MoveToOrigin turns it back on.
		barPanel.gameObject.SetActive(false);
		barTable.gameObject.SetActive(false);
		isToggleing = false;

		fakeCoop = false;
		SetTutoral();

		isShowing = true;
		NavBar.shardedNavBar.DisableBlocker();
	}

	IEnumerator StartOut(GameObject bar)
	{
		NavBar.shardedNavBar.EnableBlocker();
		yield return StartCoroutine(FadeOut());
		yield return StartCoroutine(MoveToOrigin(bar));
		isToggleing = false;
		isShowing = false;
		NavBar.shardedNavBar.DisableBlocker();
	}

	void SetTutoral()
	{
		// In the Stage3EliteBattle tutorial step, fakeCoop is set and the player is pointed at the
		// create-room button.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage3EliteBattle)
		{
			NavBar.shardedNavBar.DisableBlocker();
			fakeCoop = true;
			MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(modeCreate);
		}
	}

	// Callback
	public void OnClick_Single()
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		StageSelectionLayer select = gameObject.GetComponentInParent<StageSelectionLayer>();
		BattleObject bObj = SelectBar.GetComponent<BattleSelectionCell>().BattleObj;

		int needAP = bObj.Meta.ApCost;

		CheckAPBeforeBattle check = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
		check.CheckAP(needAP, () =>
		{
			// APAmount is checked again after CheckAP, so the callback does nothing if AP is still
			// short.
			if (me.APAmount >= needAP)
			{
				// Expedition players only get a status check here, except on chapters 997 and 998.
				// A FINISHED expedition does nothing, and any other status opens the status popup.
				// In neither case is the battle entered.
				if(MainGameController.RunningGame.playerInfo.IsExpedition && bObj.ChapterId!="997" && bObj.ChapterId!="998")
				{
					APIRequest request = new APIRequest(APIPath.GetExpeditionRecord, NetworkHandler.HTTP_METHOD_GET);
					Utility.showLoadingIndicator(false, 0.5f);
					APIRequester.Instance.SendAPIRequestWithResponse(request, (JSONNode responseJSONNode) =>
					{
						Utility.hideHalfLoadingIndicator();

						if(responseJSONNode["expedition_record"]!=null)
						{
							JSONNode expedition = responseJSONNode["expedition_record"];
							ExpeditionData expeditionData = new ExpeditionData(expedition);
							if(expeditionData.status == ExpeditionStatus.FINISHED)
							{
								return;
							}
							else
							{
								GameObject ExpeditionStatusPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionStatusPopupPage") as GameObject, false);
								if(ExpeditionStatusPopup.GetComponent<ExpeditionStatusPopupPage>() != null)
								{
									var expeditionStatusPopupScript = ExpeditionStatusPopup.GetComponent<ExpeditionStatusPopupPage>();
									expeditionStatusPopupScript.SetupExpedition(expeditionData);
								}
							}
						}
					}, (WWW www, APIError apiError) =>
					{
						Utility.hideHalfLoadingIndicator();
					});
				}
				else
				{
					bObj.IsCoopBattle = false;
					bObj.coopSinglePlay = true;
					select.enterBattle(bObj);
				}
			}
		});
	}

	public void OnClick_CreateRoom()
	{
		BattleObject battle = SelectBar.GetComponent<BattleSelectionCell>().BattleObj;
		PlayerData me = MainGameController.RunningGame.playerInfo;

		int needAP = battle.Meta.ApCost;

		CheckAPBeforeBattle check = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);

		check.CheckAP(needAP, () =>
		{
			if (me.APAmount >= needAP)
			{
				// In the tutorial, the blocker is held while the create-room popup is open.
				if (fakeCoop)
				{
					NavBar.shardedNavBar.EnableBlocker();
				}

				if (createRoomPopup == null)
				{
					GameObject createRoomPopupObj = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/StageSelection/CoopCreateRoomPopup") as GameObject, false);
					createRoomPopup = createRoomPopupObj.GetComponent<CoopCreateRoomPopup>();
				}

				createRoomPopup.Setup(() => {
					string pass = string.Empty;
					bool nearPlayer = false;
					if (createRoomPopup.shouldRankNear)
					{
						nearPlayer = true;
					}
					else if (createRoomPopup.withPassword)
					{
						pass = createRoomPopup.password;
					}

					// Strips lobbyId and message left on the shared SelectBattle node, so a new
					// room is not created with stale values. Near-rank matching takes precedence
					// over a password, so a password is ignored when shouldRankNear is set.
					if(SelectBattle["lobbyId"]!=null)
					{
						SelectBattle.Remove("lobbyId");
					}
					if(SelectBattle["message"]!=null)
					{
						SelectBattle.Remove("message");
					}

					EnterRoom(SelectBattle, true, pass, nearPlayer);
				});
			}
		});
	}

	public void OnClick_QuickJoin()
	{
		BattleObject battle = SelectBar.GetComponent<BattleSelectionCell>().BattleObj;
		PlayerData me = MainGameController.RunningGame.playerInfo;

		int needAP = battle.Meta.ApCost;

		CheckAPBeforeBattle check = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
		check.CheckAP(needAP, () =>
		{
			if (me.APAmount >= needAP)
			{
				Utility.showLoadingIndicator(false, 0f);
				StartCoroutine(QuickJoin());
			}
		});
	}

	public IEnumerator QuickJoin()
	{
		var eof = new WaitForEndOfFrame();
		bool wait = false;

		#region Connect Socket

			var gs = GlobalSocket.Instance;
			var socket = gs.socket;

			// Turns on auto-connect and waits half a second before registering. It then waits for
			// the registration (at most 10 s); without it quick join fails with its alert.
			if (!gs.isRegistered)
			{
				socket.autoConnect = true;
				yield return new WaitForSeconds(.5f);
				yield return StartCoroutine(GlobalSocket.WaitSocket());

				if (!GlobalSocket.Instance.isRegistered)
				{
					Utility.hideHalfLoadingIndicator();
					Utility.ShowAlertMessageBox(string.Empty, Localization.Get("quickjoin_fail"));
					yield break;
				}
			}
		#endregion


		#region Get rooms from socket server

		var target = new BattleObject(SelectBattle);

		List<JSONNode> candidate = new List<JSONNode>();

		CoopLobbySocket.Instance.onGetRooms = () =>
		{
			foreach (var room in CoopLobbySocket.Instance.roomList)
			{
				if (room != null)
				{
					// Rooms that carry a version_number must match this build exactly. Rooms
					// without one are accepted.
					if (room["version_number"] != null)
					{
						if(!Config.BuildVersion.Equals(room["version_number"].Value))
						{
							continue;
						}
					}

					var battle = new BattleObject(room);

					string pass = null;
					if (room["room_id"] != null)
					{
						pass = room["room_id"].Value;
					}

					var roomRank = room["lv"].AsInt;
					var myRank = MainGameController.RunningGame.playerInfo.Level;

					// Only rooms for the same battle and without a room_id are joined here. A room
					// that carries a room_id is skipped.
					if (battle != null
						&& battle.BattleId == target.BattleId
						&& pass == null
						)
					{
						// A room lv of -1 accepts anyone. A positive lv accepts a player whose
						// level is at least lv minus coopRoomRankNear. A room lv of 0 never
						// matches, and neither does a missing lv, since it reads as 0.
						if(roomRank==-1 || roomRank>0 && roomRank-Config.coopRoomRankNear<=myRank)
						{
							candidate.Add(room);
						}
					}
				}
			}
			wait = false;
		};

		wait = true;

		CoopLobbySocket.GetRooms();

		// Polls until onGetRooms clears the flag. If the callback never fires, this coroutine
		// waits forever with the loading indicator still shown.
		while (wait)
		{
			yield return eof;
		}

		JSONNode pickRoom = null;

		if(candidate.Count > 0)
		{
			// Picks only from the first half of the candidates plus one, so earlier rooms in the
			// server's list are favoured. With 5 candidates, total is 5/2+1 = 3 and Range(0, 3)
			// picks index 0, 1 or 2. With 1 candidate, total is 1 and index 0 is always picked.
			var total = (candidate.Count/2)+1;
			var randomNum = UnityEngine.Random.Range(0, total);
			pickRoom = candidate[randomNum];
		}

		// Detaches the callback so a later room-list update cannot append to this run's candidate
		// list.
		CoopLobbySocket.Instance.onGetRooms = null;
		#endregion
		Utility.hideHalfLoadingIndicator();

		if (pickRoom != null)
		{
			EnterRoom(pickRoom, false);
		}
		else
		{
			// If no room found, create room
				if(Config.coopFailJoinAndCreate)
				{
					EnterRoom(SelectBattle, true);
				}
				else
				{
					Utility.ShowAlertMessageBox(string.Empty, Localization.Get("quickjoin_fail"));
				}
		}
	}

	public void EnterRoom(JSONNode room, bool owner, string pass = "", bool nearPlayer = false)
	{
		// coEntering guards against starting a second room entry while one is still in progress.
		// It is cleared at the end of SocketAndEnter.
		if (coEntering == null)
		{
			Utility.showLoadingIndicator(false, 0.5f);
			coEntering = StartCoroutine(SocketAndEnter(room, owner, pass, nearPlayer));
		}
	}

	public IEnumerator SocketAndEnter(JSONNode room, bool owner, string pass, bool nearPlayer)
	{
		NavBar.shardedNavBar.EnableBlocker();
		yield return StartCoroutine(CoopLobbySocket.Instance.EnterRoom(room, owner, pass, nearPlayer, fakeCoop));
		Utility.hideHalfLoadingIndicator();

		if (CoopLobbySocket.Instance.isInRoom)
		{
			GameObject root = Instantiate(coopRoomPrefab);
			var script = root.GetComponent<CoopRoomWaitingNavPage>();
			script.battleNode = GlobalSocket.Room.RoomDetailNode;
			script.CoopBattle = new BattleObject(room);
			
			script._isRoomOwner = owner;
			script.LobbyId = GlobalSocket.Room.lobbyId;

			script.InputField.value = Config.MessageRule(GlobalSocket.Room.roomMessage);	

			script.InitRoom();
			script.roomConnected = true;
			script.SocketID = GlobalSocket.Socket.sid;
			
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(script, null, true);
		}
		else
		{
			// On failure, the tutorial finger is restored after the alert is dismissed, and the
			// blocker is released right away.
			Utility.ShowAlertMessageBox(string.Empty, Localization.Get(owner ? "coop_create_fail" : "coop_join_fail"), string.Empty, () =>
			{
				SetTutoral();
			});
			NavBar.shardedNavBar.DisableBlocker();
		}
		coEntering = null;
	}
}
