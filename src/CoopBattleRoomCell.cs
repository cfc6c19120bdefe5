using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using NGUIHelper;


/// <summary>
/// One row in the co-op lobby list; it shows a battle in create mode and an open room in join mode,
/// and PageMode must be set before ImportBattleNode runs.
/// </summary>
public class CoopBattleRoomCell : MonoBehaviour 
{
	public delegate void OnPlayDelegate(CoopBattleRoomCell sender);
	public OnPlayDelegate OnPlay;

	public string roomPass = string.Empty;

	public JSONNode BattleNode = null;
	public GameEngine_Battle.BattleObject BattleObject = null;

	public UILabel lb_Chapter;
	public UILabel NameLabel;
	public UILabel RewardLabel;
	public UILabel roomOwner;
	public UILabel roomMessage;
	public UILabel CostLabel;
	public UILabel EndTimeLabel;
	public UILabel JoinLimitLabel;
	public UILabel JoinBtnLabel;
	public UIGrid DifficultGrid;
	public UI2DSprite iconSprite;

	public UIButton btnJoin;
	public UIButton btnFull;

	public UIWidget reward;
	public UIGrid rewardGrid;
	public UIWidget roomInfo;
	public CoopLobbyPageMode PageMode = CoopLobbyPageMode.CreateRoom;
	[SerializeField]
	protected List<UISprite> memberSprite_list;

	public List<RewardIconController> rewardObjects = new List<RewardIconController>();

	private bool showInfo = false;
	
	private int memberLimit = 4;
	private int numOfMember = 0;

	[SerializeField]
	private UISprite _starSprite;

	private List<GameObject> starClones = new List<GameObject>();


	/// <summary>
	/// Fills every label from the node, and the star, reward and member displays are rebuilt on
	/// each call.
	/// </summary>
	public void ImportBattleNode(JSONNode battleNode)
	{
		BattleNode = battleNode;
		BattleObject = new GameEngine_Battle.BattleObject(battleNode);
		// A constructor result is never null, so this return never fires.
		if(BattleObject == null) return;

		// Starts at 1, so a difficulty of N adds N-1 clones to the stars already in the grid; for
		// example, difficulty 3 adds two.
		foreach(GameObject oldStar in starClones)
		{
			if(oldStar != null) UnityEngine.Object.Destroy(oldStar);
		}
		starClones.Clear();
		for(int i=1 ; i<BattleObject.Meta.Difficulty ; i++)
		{
			GameObject g = UnityEngine.Object.Instantiate(_starSprite.gameObject) as GameObject;
			starClones.Add(g);
			g.transform.parent = DifficultGrid.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localScale = Vector3.one;
		}

		int battleId = 0;
		if(int.TryParse(BattleObject.ChapterId, out battleId))
		{
			// Chapter ids above 900 mark event battles, which show a localized event type in place
			// of "chapter-battle"; the filter in CoopLobbyNavPage uses the same threshold.
			bool	eventMode = battleId > 900;
			if (eventMode)
			{
				lb_Chapter.text = Localization.Get(BattleObject.SType.ToString().ToLower());
			}
			else
			{
				lb_Chapter.text = string.Format("{0}-{1}", BattleObject.ChapterId, BattleObject.BattleNumber);
			}
		}
		else
		{
			// A chapter id that is not numeric still shows as "chapter-battle".
			lb_Chapter.text = string.Format("{0}-{1}", BattleObject.ChapterId, BattleObject.BattleNumber);
		}

		// The server-side name table wins over the battle's own name when it has an entry for this
		// battle id.
		var localizedNamesByBattleIds = ServerSettingManager.SharedManager.battleName;
		if(localizedNamesByBattleIds.ContainsKey(BattleObject.BattleId))
		{
			NameLabel.text = Localization.Get(localizedNamesByBattleIds[BattleObject.BattleId]);
		}
		else
		{
			NameLabel.text = BattleObject.BattleName;
		}
		
		int count = 0;
		GameObject rewardSmallItem = (GameObject)Resources.Load("Prefabs/Common/RewardIconPrefab");
		rewardObjects.Clear();

		rewardGrid.RemoveAllChild();

		// Only the first four rewards get icons, but count keeps running, so icon names follow the
		// pool index.
		foreach(KeyValuePair<string, RewardData> pair in BattleObject.Meta.RewardsPool)
		{
			if(rewardObjects.Count < 4)
			{
				GameObject inst = UnityEngine.Object.Instantiate(rewardSmallItem) as GameObject;
				RewardIconController ricRewardItem = inst.GetComponent<RewardIconController>();
				ricRewardItem.SetupRewardData(pair.Value);
				ricRewardItem.transform.parent = rewardGrid.transform;
				ricRewardItem.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				ricRewardItem.name = "RewardIcon_"+count;
				ricRewardItem.setDepth(5);
				rewardObjects.Add(ricRewardItem);
			}
			count++;
		}
		rewardGrid.Reposition();

		if (PageMode == CoopLobbyPageMode.JoinRoom)
		{
			roomOwner.text = string.Format("{0}：{1}", Localization.Get("roomOwner"), battleNode["owner"].Value);
			roomMessage.text = battleNode["message"].Value;	
		}
		else
		{
			TimeSpan	restTime = Utility.GetTimeRemain(BattleObject.EndTime);
			// An end time a year or more away hides the countdown, and the label is never switched
			// back off here.
			if (restTime.TotalDays.CompareTo(365) < 0)
			{
				EndTimeLabel.gameObject.SetActive(true);
				EndTimeLabel.text = Localization.Get("endTime") + ": " + Utility.TimeLeftStringByDateTime(BattleObject.EndTime);
			}
		}

		CostLabel.text = BattleObject.Meta.ApCost.ToString();

		if (PageMode == CoopLobbyPageMode.JoinRoom)
		{
			// A missing "amount" counts as an empty room.
			numOfMember = battleNode["amount"] == null ? 0 : battleNode["amount"].AsInt;
			for (int i = 0; i < memberSprite_list.Count; i++)
			{
				UISprite sprite = memberSprite_list[i];
				// Slots beyond memberLimit are hidden, and filled slots are drawn white while
				// empty ones are dimmed black.
				if (i < memberLimit)
				{
					sprite.gameObject.SetActive(true);
					if (i < numOfMember)
					{
						sprite.color = Color.white;
						sprite.alpha = 1;
					}
					else
					{
						sprite.color = Color.black;
						sprite.alpha = 0.75f;
					}
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
			}

			// A full room swaps Join for a button that only shows a notice.
			bool	roomFull = numOfMember >= memberLimit;
			btnJoin.gameObject.SetActive(!roomFull);
			btnFull.gameObject.SetActive(roomFull);
		}
	}

	public void OnPlayButtonClicked()
	{
		if(OnPlay == null)
		{
			return;
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		OnPlay(this);
	}

	public void OnClick_RoomisFull()
	{
		Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("coop_full_notice"), string.Empty, null, NGUIText.Alignment.Center);
	}

	/// <summary>
	/// Toggles between the reward panel and the room info panel in join mode. The incoming panel
	/// fades in 0.15 s after the outgoing one starts fading out.
	/// </summary>
	public void SwapInfo()
	{
		if (PageMode != CoopLobbyPageMode.JoinRoom)
			return;

		if (showInfo)
		{
			TweenAlpha.Begin(roomInfo.gameObject, 0.3f, 0);
			TweenAlpha.Begin(reward.gameObject, 0.3f, 1).delay = 0.15f;
		}
		else
		{
			TweenAlpha.Begin(reward.gameObject, 0.3f, 0);
			TweenAlpha.Begin(roomInfo.gameObject, 0.3f, 1).delay = 0.15f;
		}
		showInfo = !showInfo;
	}
}
