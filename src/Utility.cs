using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using System.Collections;
using System;
using UnityEngine;

/// <summary>Helpers the screens share: time, log, alerts and the loading indicator.</summary>
public static partial class Utility
{
    public static DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>The alert on screen, null when none is.</summary>
    public static UIAlert lastAlert;

    static GameObject halfLoading;

    /// <summary>Now in Unix seconds (GameTime's clock: the server's when withServerOffset).</summary>
    public static long CurrentUnixTime(bool utc = false, bool withServerOffset = true)
    {
        return GameTime.UnixTime(utc, withServerOffset);
    }

    public static DateTime UnixtimeToDateTime(long unix, bool local = false)
    {
        DateTime t = date1970.AddSeconds(unix);
        return local ? t.ToLocalTime() : t;
    }

    /// <summary>Seconds as "hh:mm:ss" (days first when there are any: "2d 03:04:05").</summary>
    public static string TimeLeftString(long seconds)
    {
        if (seconds < 0) seconds = 0;
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        string hms = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
        return t.Days > 0 ? t.Days + "d " + hms : hms;
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static bool isIpadOrTablet()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return shortSide > 0 && longSide / shortSide < 1.5f;
    }

    /// <summary>Shows an alert with one button; onOK runs when it is tapped.</summary>
    public static UIAlert ShowAlertMessageBox(string title, string message, string buttonText = "", Action onOK = null)
    {
        UIAlert alert = UIAlert.Create(Resources.Load("Prefabs/UIAlert") as GameObject);
        alert.Setup(title, message, buttonText, onOK, false);
        return alert;
    }

    /// <summary>Shows the confirm popup: onConfirmed runs on its confirm button, its cancel button only closes it.</summary>
    public static UIAlert ShowDoubleConfirmPopup(GameObject prefab, string title, string message, Action onConfirmed)
    {
        UIAlert alert = UIAlert.Create(prefab);
        alert.Setup(title, message, string.Empty, onConfirmed, true);
        return alert;
    }

    /// <summary>Shows the small loading indicator over the screen (after delay seconds).</summary>
    public static FullScreenLoading showLoadingIndicator(bool full = false, float delay = 0f)
    {
        if (halfLoading == null)
        {
            halfLoading = new GameObject("LoadingIndicator");
            halfLoading.AddComponent<FullScreenLoading>();
            UnityEngine.Object.DontDestroyOnLoad(halfLoading);
        }
        halfLoading.SetActive(true);
        return halfLoading.GetComponent<FullScreenLoading>();
    }

    public static void hideHalfLoadingIndicator()
    {
        if (halfLoading != null) halfLoading.SetActive(false);
    }

	/// <summary>
	/// Shows an alert with one button, its message set as alignment says (NGUI's label stand-in
	/// draws no text, so the alignment is not kept), its panel raised depthOffset above the
	/// others.
	/// </summary>
	public static UIAlert ShowAlertMessageBox(string title, string message, string buttonText, Action onOK, NGUIText.Alignment alignment, int depthOffset = 0)
	{
		UIAlert alert = ShowAlertMessageBox(title, message, buttonText, onOK);
		if (alert.panel != null) alert.panel.depth += depthOffset;
		return alert;
	}

	/// <summary>Time from now (the server's count-down clock) until the given time; negative once it is past.</summary>
	public static TimeSpan GetTimeRemain(DateTime end)
	{
		DateTime now = UnixtimeToDateTime(GameTime.ServerUnixForCountDown, end.Kind == DateTimeKind.Local);
		return end - now;
	}

    /// <summary>Writes a debug trace of any value (a string, a JSON node...) to the log.</summary>
    public static void Trace(object message)
    {
        Debug.Log(message == null ? "null" : message.ToString());
    }

    /// <summary>Shows an alert with OK and cancel: onConfirmed runs on OK, onCancelled on cancel (either may be null).</summary>
    public static UIAlert ShowConfirmDialog(string title, string message, Action onConfirmed, Action onCancelled)
    {
        UIAlert alert = UIAlert.Create(Resources.Load("Prefabs/UIAlert") as GameObject);
        alert.Setup(title, message, string.Empty, onConfirmed, true);
        UIEventListener.Get(alert.cancelButton).onClick = (go) =>
        {
            alert.Close(false);
            if (onCancelled != null) onCancelled();
        };
        return alert;
    }

	/// <summary>Now on the server's clock (GameTime), in UTC or local time.</summary>
	public static DateTime GetServerNow(bool utc)
	{
		DateTime now = GameTime.ServerDateTimeForCountDown;
		return utc ? now.ToUniversalTime() : now;
	}

	/// <summary>A short error message over the screen (red, for two seconds).</summary>
	public static void ShwoErrorHUD(string message)
	{
		PopupAlert.ShowAlertMessage(message, 2f, "ff0000", 10002, true);
	}

	/// <summary>The "where to get it" popup of the asset (nothing when the redirect settings have none for it).</summary>
	public static void ShowAssetRedirect(RewardType type, string assetId)
	{
		RedirectData data = RedirectSetting.SharedSetting.getRedirectDataBy(type, assetId);
		if (data == null) return;
		GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup") as GameObject, false);
		RedirectPopup popup = go.GetComponent<RedirectPopup>();
		if (popup == null) return;
		Hashtable info = new Hashtable();
		info.Add("page_id", RestorePageId.None);
		popup.setupPopup(data, info);
	}

	/// <summary>A loading indicator or the loading screen is up.</summary>
	public static bool IsLoading
	{
		get { return (halfLoading != null && halfLoading.activeSelf) || SceneLoading.isShowLoading; }
	}

	/// <summary>Takes away the indicator that showLoadingIndicator(true) put up.</summary>
	public static void hideFullLoadingIndicator()
	{
		hideHalfLoadingIndicator();
	}

	/// <summary>Closes the alert on screen (as its cancel would); nothing when none is up.</summary>
	public static void CloseLastAlert()
	{
		if (lastAlert != null) lastAlert.Close(false);
		lastAlert = null;
	}

	/// <summary>A coroutine that waits the seconds, then runs the action.</summary>
	public static IEnumerator Delay(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		if (action != null) action();
	}

	/// <summary>Gives the Spine skeletons under the object the named shader again (a bundle's materials lose theirs).</summary>
	public static void ResetSpineShader(GameObject go, string shaderName)
	{
		if (go == null) return;
		foreach (SkeletonRenderer skeleton in go.GetComponentsInChildren<SkeletonRenderer>(true))
		{
			Renderer r = skeleton.GetComponent<Renderer>();
			if (r != null) r.material.shader = Shader.Find(shaderName);
		}
	}

	/// <summary>Finds again, by name, the shaders of the particle systems under the object.</summary>
	public static void ResetPariticlesShader(GameObject go)
	{
		if (go == null) return;
		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
		{
			Renderer r = ps.GetComponent<Renderer>();
			if (r != null && r.material.shader != null) r.material.shader = Shader.Find(r.material.shader.name);
		}
	}

	/// <summary>Draws the object's renderers and panels at the sorting order (with its children's when includeChildren).</summary>
	public static void ResetRenderOrder(GameObject go, int order, bool includeChildren = false)
	{
		if (go == null) return;
		if (includeChildren)
		{
			foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) r.sortingOrder = order;
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.sortingOrder = order;
		}
		else
		{
			Renderer r = go.GetComponent<Renderer>();
			if (r != null) r.sortingOrder = order;
			UIPanel p = go.GetComponent<UIPanel>();
			if (p != null) p.sortingOrder = order;
		}
	}

	/// <summary>
	/// Whether the item can be used now: it must be held, and an AP item must not fill the action
	/// points past their cap (an alert says why not).
	/// </summary>
	public static bool CheckUseItemAvailable(ItemData item)
	{
		if (item == null || item.ItemQTY <= 0) return false;
		PlayerData me = MainGameController.RunningGame.playerInfo;
		if (item.Item_Type == ItemData.ItemType.consumable && item.Consumable_Item == ItemData.ConsumableItem.Ap_item
			&& me.APMaxLimit > 0 && me.APAmount >= me.APMaxLimit)
		{
			ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("ap_full"));
			return false;
		}
		return true;
	}

	/// <summary>Destroys every child of the transform.</summary>
	public static void DestroyChildren(Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; i--) UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
	}

	/// <summary>Raises the depth of every panel under go (go's own too) by offset.</summary>
	public static void AddRenderOrder(GameObject go, int offset, bool includeInactive = false)
	{
		foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(includeInactive)) p.depth += offset;
	}

	/// <summary>The sprite of a clan (icons "clan_1"..), and its rounded form.</summary>
	public static string getClanSpriteName(int clanId) { return "clan_" + clanId; }
	public static string getClanSpriteRoundedName(int clanId) { return "clan_round_" + clanId; }

	/// <summary>The sprite of an element (a colour block type).</summary>
	public static string getPropertySpriteName(BlockType property) { return "property_" + (int)property; }

	/// <summary>Tells the player how much AP is missing (the AP purchase dialog); onDone runs when it closes.</summary>
	public static UIAlert showAPPurchaseDialog(int lackAP, Action onDone, Action onCancel)
	{
		return ShowConfirmDialog(Localization.Get("notice"), Localization.Format("ap_not_enough", lackAP), onDone, onCancel);
	}

	/// <summary>Asks whether to spend the cost (a key, a sweep ticket) to unlock: onConfirmed runs on OK when the player holds enough, else a notice says what is missing.</summary>
	public static UIAlert ShowConfirmUnlockDialog(string message, string buttonText, RewardData cost, Action onConfirmed)
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		int held = 0;
		if (cost.RewardType == RewardType.Item && me.itemDict.ContainsKey(cost.AssetId)) held = me.itemDict[cost.AssetId].ItemQTY;
		else if (cost.RewardType == RewardType.Gem) held = me.GemsAmount;
		if (held < cost.Value)
			return ShowAlertMessageBox(Localization.Get("notice"), Localization.Format("asset_not_enough", cost.Value - held));
		return ShowConfirmDialog(buttonText, message + " (" + held + "/" + cost.Value + ")", onConfirmed, null);
	}

	/// <summary>
	/// Reads rewards given by run, {"1":[{asset_type, asset_id, value}, ...], "2":[...]}, into a
	/// table by run; the same asset twice in one run is added up.
	/// </summary>
	public static Dictionary<int, Dictionary<string, RewardData>> ConvertJsonToRewardData(JSONNode node)
	{
		Dictionary<int, Dictionary<string, RewardData>> byRun = new Dictionary<int, Dictionary<string, RewardData>>();
		if (node == null) return byRun;
		foreach (KeyValuePair<string, JSONNode> run in node.JSONDict)
		{
			int index;
			if (!int.TryParse(run.Key, out index)) continue;
			Dictionary<string, RewardData> rewards = new Dictionary<string, RewardData>();
			foreach (JSONNode r in run.Value.AsArray)
			{
				RewardData reward = new RewardData(r);
				string key = (int)reward.RewardType + "_" + reward.AssetId;
				RewardData had;
				if (rewards.TryGetValue(key, out had)) had.Value += reward.Value;
				else rewards[key] = reward;
			}
			byRun[index] = rewards;
		}
		return byRun;
	}

	/// <summary>Set while a tap is being handled (a cell's delayed click); taps on other cells wait for it.</summary>
	public static bool IS_CLICKED;

	/// <summary>The player's amount of a currency the shops take.</summary>
	public static int PlayerCurrency(RewardType type)
	{
		switch (type)
		{
			case RewardType.Gem: return MainGameController.RunningGame.playerInfo.GemsAmount;
			case RewardType.GameCurrency: return CarnivalManager.instance.currency;
			default: return int.MaxValue;
		}
	}

	/// <summary>
	/// Asks to confirm a purchase: the message with the cost. onConfirmed runs on OK, onCancelled on
	/// cancel. With checkAsset, a player holding less than the cost is told so and OK only closes.
	/// </summary>
	public static UIAlert ShowConfirmPurchaseDialog(string title, string message, RewardType costType, int cost, string assetId, Action onConfirmed, Action onCancelled = null, bool checkAsset = false)
	{
		bool enough = !checkAsset || PlayerCurrency(costType) >= cost;
		string text = message + "\n" + Localization.Get(costType == RewardType.Gem ? "gem" : costType.ToString()) + " x" + cost;
		if (!enough) text += "\n" + Localization.Get("popup_no_gem");
		return ShowConfirmDialog(title, text, enough ? onConfirmed : null, onCancelled);
	}

	/// <summary>
	/// Opens the amount dialog of a purchase of up to maxAmount of the reward at price each.
	/// onConfirm gets the amount chosen; onClose runs when it closes. defaultAmount is the amount
	/// shown first (0: 1), limitPerPurchase the most one purchase takes (0: maxAmount).
	/// </summary>
	public static MultiPurchasePopup ShowMultiPurchaseDialog(RewardType costType, int price, RewardData reward, int maxAmount, Action<int> onConfirm, int defaultAmount = 0, int limitPerPurchase = 0, Action onClose = null)
	{
		GameObject go = CommonMethod.ShowPopUpPage(Resources.Load<GameObject>("Prefabs/Common/MultiPurchasePopup"));
		MultiPurchasePopup popup = go.GetComponent<MultiPurchasePopup>();
		int max = limitPerPurchase > 0 ? Math.Min(limitPerPurchase, maxAmount) : maxAmount;
		popup.Setup(costType, price, reward, max, defaultAmount > 0 ? defaultAmount : 1, onConfirm, onClose);
		return popup;
	}

	/// <summary>The time from now until end (Unix seconds) as TimeLeftString writes it; without withSeconds only hours and minutes.</summary>
	public static string TimeString(long end, long now, bool withSeconds = false)
	{
		string s = TimeLeftString(end - now);
		return withSeconds ? s : s.Substring(0, s.Length - 3);
	}

	/// <summary>
	/// True when the rotating store has changed its goods since the player last opened it (the
	/// store page keeps that time in the player prefs "StoreLastTime"): a slot started after it.
	/// </summary>
	public static bool CheckStoreRefreshed()
	{
		if (!PlayerPrefs.HasKey("StoreLastTime")) return true;
		long last = PlayerPrefs.GetInt("StoreLastTime");
		DateTime now = GameTime.ServerDateTimeForCountDown;
		long nowUnix = GameTime.ServerUnixForCountDown;
		foreach (StoreSetting s in ServerSettingManager.SharedManager.dict_StoreSetting.Values)
		{
			if (s.triggered) continue;
			// the slot's latest start at or before now (today's, or yesterday's for a slot past midnight)
			DateTime start = now.Date.AddHours(s.startHour);
			if (start > now) start = start.AddDays(-1);
			if (start.AddMinutes(s.duration) > now && nowUnix - (long)(now - start).TotalSeconds > last) return true;
		}
		return false;
	}

	/// <summary>The rewards the last reward popup showed.</summary>
	public static RewardData[] lastRewardList = new RewardData[0];

	/// <summary>Runs step with t going from 0 to 1 over the duration (a frame at a time; the last call has t = 1).</summary>
	public static IEnumerator Timer(float duration, Action<float> step, bool unscaled = false)
	{
		float start = unscaled ? Time.realtimeSinceStartup : Time.time;
		while (true)
		{
			float now = unscaled ? Time.realtimeSinceStartup : Time.time;
			float t = duration <= 0f ? 1f : Mathf.Clamp01((now - start) / duration);
			step(t);
			if (t >= 1f) yield break;
			yield return null;
		}
	}

	/// <summary>A time slot's bound as "MM/dd HH:mm".</summary>
	public static string TimeSlotString(DateTime time)
	{
		return time.ToString("MM/dd HH:mm");
	}


	/// <summary>Shows the rewards received (one line each) in an alert; kept in lastRewardList.</summary>
	public static UIAlert ShowRewardListPopup(RewardData[] rewards, bool showTitle = true, RewardType extraType = RewardType.NONE, int extraValue = 0, string extraId = "")
	{
		lastRewardList = rewards ?? new RewardData[0];
		string text = string.Join("\n", lastRewardList.Select(r => r.RewardType + " " + r.AssetId + " x" + r.Value).ToArray());
		if (extraType != RewardType.NONE) text += "\n" + extraType + " " + extraId + " x" + extraValue;
		return ShowAlertMessageBox(showTitle ? Localization.Get("popup_collect_success") : string.Empty, text);
	}

	/// <summary>Opens the screen of a game system (the "go to" of a quest).</summary>
	public static void Redirect(GameSystem system)
	{
		MainSceneController scene = MainSceneController.Instance;
		MainPageController main = MainPageController.instance;
		switch (system)
		{
			case GameSystem.Mall:
			case GameSystem.VIP:
				scene.OnClick_PageShop();
				break;
			case GameSystem.Summon:
				scene.OnClick_PageSummon();
				break;
			case GameSystem.GUILD:
				scene.OnClick_PageGuild(false);
				break;
			case GameSystem.Friend:
				scene.OnClick_PageFriend();
				break;
			case GameSystem.BATTLE:
			case GameSystem.Stage:
			case GameSystem.Story:
				main.OnChapterClicked(null);
				break;
			case GameSystem.PvP:
				main.OnPVPClicked(null);
				break;
			case GameSystem.Coop:
				main.coopBattleClicked(null);
				break;
			case GameSystem.Explore:
				main.onMaterialStageClicked(null);
				break;
			case GameSystem.WheelOfFortune:
				main.OpenWheelPage(string.Empty);
				break;
		}
	}

	/// <summary>
	/// Asks to confirm paying cost of the asset: the message with the price under it, OK runs
	/// onConfirmed (only when the player holds enough: else the gem shortage dialog shows), cancel closes.
	/// </summary>
	public static UIAlert ShowConfirmPurchaseDialog(string title, string message, RewardType type, int cost, string assetId, Action onConfirmed)
	{
		string price = cost <= 0 ? Localization.Get("free") : Converter.GetAssetName(type, assetId) + " x" + cost;
		return ShowConfirmDialog(title, message + "\n" + price, () =>
		{
			if (cost > 0 && !MainGameController.RunningGame.playerInfo.HasEnoughAsset(type, assetId, cost))
			{
				if (type == RewardType.Gem) ShowGemNotEnoughDialog();
				else PopupAlert.ShowAlertMessage(Localization.Get("notEnough"), 2f, "ff0000");
				return;
			}
			if (onConfirmed != null) onConfirmed();
		}, null);
	}

	/// <summary>Tells the player the gems are not enough.</summary>
	public static UIAlert ShowGemNotEnoughDialog()
	{
		return ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("gemNotEnough"));
	}

	/// <summary>An alert with OK (runs onOK) and cancel (runs onCancel).</summary>
	public static UIAlert ShowAlertWithCancel(string title, string message, Action onOK, Action onCancel = null)
	{
		return ShowConfirmDialog(title, message, onOK, onCancel);
	}

	/// <summary>An alert for a long text (rules, descriptions).</summary>
	public static UIAlert ShowScrollAlertMessageBox(string title, string message, string buttonText, Action onOK, NGUIText.Alignment alignment = NGUIText.Alignment.Center, bool withCancel = false)
	{
		return ShowAlertMessageBox(title, message, buttonText, onOK, alignment);
	}

	/// <summary>Runs the action with the loading indicator up, and takes it down after.</summary>
	public static void ShowHalfLoadingBeforeFinish(Action action)
	{
		showLoadingIndicator(false, 0f);
		try { action(); }
		finally { hideHalfLoadingIndicator(); }
	}

	public static void ForceHideHalfLoadingIndicator()
	{
		hideHalfLoadingIndicator();
	}

	/// <summary>Now on the server's clock (local time).</summary>
	public static DateTime GetServerNow()
	{
		return GameTime.ServerDateTimeForCountDown;
	}

	/// <summary>Shows the death match title of the player (the final-32 place it reached) on the sprite; hides it when it has none.</summary>
	public static void GetDeathMatchTitle(string userId, UISprite sprite)
	{
		if (sprite == null) return;
		DeathMatchPlayer finalist;
		if (userId != null && DeathMatchManager.instance.final32PlayerInfos.TryGetValue(userId, out finalist) && finalist.status > 0)
		{
			sprite.spriteName = "deathmatch_title_" + finalist.status;
			sprite.gameObject.SetActive(true);
		}
		else
		{
			sprite.gameObject.SetActive(false);
		}
	}

    /// <summary>The time left until then on the server's count-down clock, as TimeLeftString writes it.</summary>
    public static string TimeLeftStringByDateTime(DateTime end)
    {
        return TimeLeftString((long)GetTimeRemain(end).TotalSeconds);
    }
}
