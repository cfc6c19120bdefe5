/*
 * Builds one subscription offer from a server JSON node. Required fields are read directly, while
 * optional keys are read only when present, so a missing key leaves the field default: an empty
 * string, zero or a null list. Each reward array is turned entry by entry into a list of
 * RewardData.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class MallSubscribeSetting{

	public int id;

	public string productId = string.Empty;
	public string adjustToken = string.Empty;
	public float price;
	public string name;
	public string description;
	public double adjustPrice;
	public int currencyType; 			//货币类型
	public List<RewardData> bonusReward;
	public List<RewardData> dailyReward;
	public int durationDay;
	public MallSubscribeSetting(JSONNode node){
		id = node["id"].AsInt;
		price = node["price"].AsFloat;
		name = node["name"].Value;
		description = node["description"].Value;

		if (node["item_code"] != null){
    		productId = node["item_code"].Value;
        }

		if (node["track_code"] != null) {
			adjustToken = node["track_code"].Value;
        }

    	if (node["usd"] != null){
			adjustPrice = node["usd"].AsDouble;
    	}
		// When both "usd" and "currency_price" are present, this later read overwrites
		// adjustPrice, so currency_price wins.
		if (node["currency_price"] != null){
			adjustPrice = node["currency_price"].AsDouble;
		}    

    	if (node["currency_type"] != null) {
    		currencyType = node["currency_type"].AsInt;
    	}

		// Without "bonus_assets" the list stays null rather than empty, and the same holds for
		// dailyReward, so readers of either list must check for null.
		if (node["bonus_assets"] != null){

			bonusReward = new List<RewardData>();
			foreach (JSONNode _node in node["bonus_assets"].AsArray)
			{
				// Array entries equal to "0" are skipped and never become a RewardData.
				if (_node == "0") continue;
				RewardData reward = new RewardData(_node);
				bonusReward.Add(reward);
			}
		}

		if (node["daily_assets"] != null){

			dailyReward = new List<RewardData>();
			foreach (JSONNode _node in node["daily_assets"].AsArray)
			{
				if (_node == "0") continue;
				RewardData reward = new RewardData(_node);
				dailyReward.Add(reward);
			}
		}

		if (node["duration_days"] != null){
			durationDay = node["duration_days"].AsInt;
		}
	}
}
