/*
 * Parses server JSON into mall item and mall package settings. A package also answers shop
 * questions by combining its own timeslots with the player's purchase records on
 * MainGameController.RunningGame: which period ends next, how much time remains, whether it has
 * been bought, whether it can be bought again, and whether its prerequisite package unlocks it.
 * Packages with timeslot type "4" take their time window from the purchase record's expiry instead
 * of from their timeslots.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Optional keys that are absent leave their defaults: empty strings for the product and tracking
/// codes, and zero for the numbers.
/// </summary>
public class MallItemSetting
{
	public int id;
	public float price;
	public int gems;
	public string productId = string.Empty;
	public string adjustToken = string.Empty;
	public double adjustPrice;
	public int currencyType;

	public MallItemSetting(SimpleJSON.JSONNode node)
	{
		id = node["id"].AsInt;
		price = node["price"].AsFloat;
		gems = node["gems"].AsInt;
		if (node["item_code"] != null) {
			productId = node["item_code"].Value;
		}
		if (node ["track_code"] != null) {
			adjustToken = node ["track_code"].Value;
		}
		if (node ["usd"] != null) {
			adjustPrice = node ["usd"].AsDouble;
		}
		// When both usd and currency_price are present, currency_price wins because it is read
		// second; the package constructor follows the same rule.
		if (node["currency_price"] != null) {
			adjustPrice = node ["currency_price"].AsDouble;
		}
		if (node["currency_type"] != null) {
			currencyType = node ["currency_type"].AsInt;
		}
	}
}

public class MallPackageSetting
{
	public enum PackageType
	{
		Normal = 0,
		Daily = 1,
		FristPurchase =2,
		Weekly=3,
		Monthly = 4,
	}
	public int id;
	public string name;
	public float price;
	public int levelRequirement;
	public int unlockedBy;
	public int oriCost;
	public int extraValue;
	public int progressionLevel;
	public double adjustPrice;
	public int currencyType;
	public string bannerPath;
	public string bgPath;
	public List<RewardData> rewards;
	public RewardType costType;
	public string assetId;
	public int assetValue;
	public SimpleJSON.JSONNode node;
	public PackageType packageType;

	public bool needTrigger ;
	public string productId = string.Empty;
	public string adjustToken = string.Empty;

	/// <summary>
	/// A value of 0 or less turns off the purchase-count check in CouldBuy.
	/// </summary>
	public int purchaseLimit = 1;

	public List<PlayerData.Timeslot> timeslot = new List<PlayerData.Timeslot> ();
	public List<PlayerData.Timeslot> displayTimeslot = new List<PlayerData.Timeslot> ();

	public MallPackageSetting(SimpleJSON.JSONNode node)
	{
		this.node = node;
		id = node["id"].AsInt;
		name = node ["name"].Value;
		price = node["price"].AsFloat;
		levelRequirement = node["level_requirement"].AsInt;
		unlockedBy = node["unlocked_by"].AsInt;
		oriCost = node["ori_cost"].AsInt;
		extraValue = node["extra_value"].AsInt;
		bannerPath = node["banner_path"].Value;
		bgPath = node["bg_path"].Value;
		if (node["item_code"] != null) {
			productId = node["item_code"].Value;
		}
		if (node["track_code"] != null) {
			adjustToken = node["track_code"].Value;
		}
		if (node["usd"] != null) {
			adjustPrice = node["usd"].AsDouble;
		}
		if (node["currency_price"] != null) {
			adjustPrice = node ["currency_price"].AsDouble;
		}
		if (node["currency_type"] != null) {
			currencyType = node ["currency_type"].AsInt;
		}


		

		rewards = new List<RewardData>();
		// Each reward_list entry becomes one RewardData, kept in server order.
		foreach(JSONNode reward in node["reward_list"].AsArray)
		{
			rewards.Add(new RewardData(reward));
		}
		progressionLevel = node["progression_requirement"].AsInt;
		costType = (RewardType)node["asset_type"].AsInt;
		assetId = node["asset_id"].Value;
		assetValue = node["value"].AsInt;

		if (node["package_type"]!= null) {
			packageType = (PackageType)node["package_type"].AsInt;
		}

		if (node["purchase_limit"]!= null) {
			purchaseLimit = node ["purchase_limit"].AsInt;
		}

		// A missing timeslot_type counts as "0"; only "4" sets needTrigger.
		JSONData timeslotType = null;
		if (node ["timeslot_type"] != null) {
			timeslotType = new JSONData (node ["timeslot_type"].Value);
		} else {
			timeslotType = new JSONData ("0");
		}

		needTrigger = timeslotType.Value.Equals ("4");
		if (node["timeslot_detail"] != null)
		{

			JSONArray timeslot_detail = node ["timeslot_detail"].AsArray;

			if (timeslot_detail != null && timeslot_detail.Count > 0) {
				
				foreach (JSONNode tsd in timeslot_detail) {
					// Writes the type into each detail entry of the stored node itself, so the
					// Timeslot built next sees it.
					tsd ["type"] = timeslotType;
				}

				// One Timeslot is built from the whole array, so the list holds at most one entry.
				timeslot.Add (new PlayerData.Timeslot (id.ToString (), node ["timeslot_detail"]));
			}
		}

		if (node["display_timeslot_detail"] != null)
		{    
			JSONArray display_timeslot_detail = node ["display_timeslot_detail"].AsArray;

			if (display_timeslot_detail != null && display_timeslot_detail.Count > 0) {

				displayTimeslot.Add (new PlayerData.Timeslot (id.ToString (), node ["display_timeslot_detail"]));
			}
		}
	}

	/// <summary>
	/// True if any timeslot reports an end, and false when there are no timeslots.
	/// </summary>
	public bool HasEnd ()
	{
		bool b = false;
		foreach (PlayerData.Timeslot ts in timeslot) {
			b |= ts.HasEnd ();
		}
		return b;
	}

	/// <summary>
	/// Returns the next period with the smallest remaining time across the chosen list, or null
	/// when no timeslot has a next period.
	/// </summary>
	public PlayerData.Timeslot.Period GetNext (bool forDisplayIcon = false)
	{
			PlayerData.Timeslot.Period minTp = null;
			TimeSpan minTs = TimeSpan.MaxValue;
			List<PlayerData.Timeslot> ts = forDisplayIcon ? displayTimeslot : timeslot;
			foreach (PlayerData.Timeslot t in ts) {
				PlayerData.Timeslot.Period tp = t.GetNext ();
				if (tp != null) {
					TimeSpan tmpTs = tp.GetRemain (forDisplayIcon);
					if (tmpTs.CompareTo (minTs) < 0) {
						minTs = tmpTs;
						minTp = tp;
					}
				}
			}
			return minTp;
	}

	/// <summary>
	/// For a trigger package (when not asked for the display icon), returns the time left until the
	/// purchase record expires, or MaxValue if there is no record. Otherwise it returns the time
	/// left in the nearest period, or MaxValue if there is none.
	/// </summary>
	public TimeSpan GetRemainTime(bool forDisplayIcon = false)
	{
		if (!forDisplayIcon && needTrigger)
		{
			PurchasedPackage pp = FindPurchaseRecord();
			if (pp != null)
			{
				return Utility.GetTimeRemain (Utility.UnixtimeToDateTime (pp.expiryTime, true));
			}
			else
			{
				return TimeSpan.MaxValue;
			}
		}
		else
		{
			PlayerData.Timeslot.Period p = GetNext (forDisplayIcon);
			if (p == null)
			{
				return TimeSpan.MaxValue;
			}
			return p.GetRemain (forDisplayIcon);
		}
	}

	/// <summary>
	/// Chooses the record dictionary by package type; Normal and FristPurchase both use
	/// packageNormal. The key is the id as a string.
	/// </summary>
	public PurchasedPackage FindPurchaseRecord()
	{
		Dictionary<string, PurchasedPackage> record =null;
		if(packageType == PackageType.Daily)
		{
			record =  MainGameController.RunningGame.packageDaily;
		}else if(packageType == PackageType.Weekly)
		{
			record =  MainGameController.RunningGame.packageWeekly;
		}else if(packageType == PackageType.Monthly)
		{
			record =  MainGameController.RunningGame.packageMonthly;
		}else
		{
			record =  MainGameController.RunningGame.packageNormal;
		}
		if (record != null && record.ContainsKey(id.ToString())) {
			return record[id.ToString()];	
		}
		return null;
	}
	
	/// <summary>
	/// Example: for a trigger package whose record expires before the current server time, the
	/// result is false; with purchaseLimit 1 and purchaseCount 1 it is also false. With no record,
	/// the count check is skipped.
	/// </summary>
	public bool CouldBuy()
	{
		bool b = true;
		PurchasedPackage pp = FindPurchaseRecord ();
		if (needTrigger) {
			if (pp == null || pp.expiryTime <= GameTime.ServerUnix) {
				b = false;
			} else {
				b = GameTime.ServerUnix < pp.expiryTime;
			}
		}
		if (purchaseLimit > 0 && pp != null) {
			b &= pp.purchaseCount < purchaseLimit;
		}
		return b;
	}

	public bool Bought()
	{
		PurchasedPackage p = FindPurchaseRecord();
		return p != null ? p.purchaseCount > 0 : false;
	}

	//判断是否解锁了
	public bool UnlockByPackage()
	{				
		// Unlocked when there is no prerequisite (0), when the prerequisite id is not among the
		// known package settings, or when that package has a record with at least one purchase.
		return ((unlockedBy == 0 || !ServerSettingManager.SharedManager.dict_MallPackageSetting.ContainsKey(unlockedBy) || ServerSettingManager.SharedManager.dict_MallPackageSetting[unlockedBy].Bought()));
	}
}
