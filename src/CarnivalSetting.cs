using System.Collections.Generic;
using SimpleJSON;

/// <summary>The carnival's setting: the id of its currency (a GameCurrencySetting) and its shop's product settings.</summary>
public class CarnivalSetting
{
	public string currencyId;
	public List<JSONNode> products = new List<JSONNode>();

	public CarnivalSetting(JSONNode node)
	{
		currencyId = node["currency_id"].Value;
		foreach (JSONNode p in node["products"].Childs) products.Add(p);
	}
}
