using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;

/// <summary>Game analytics: the session starts once the player reaches the menu (events go to the log).</summary>
public static partial class GA
{
    public static bool started;

    public static void Start()
    {
        started = true;
        Debug.Log("GA: session started");
    }

	/// <summary>A real-money purchase was asked of the store (written to the log).</summary>
	public static void PayRequest(string tradeId, string itemName, float price, string currency, float revenue, string channel)
	{
		Debug.Log(string.Format("GA: pay request {0} \"{1}\" {2} {3} (revenue {4}) via {5}", tradeId, itemName, price, currency, revenue, channel));
	}

	/// <summary>The store reported the purchase paid (written to the log).</summary>
	public static void PaySuccess(string tradeId)
	{
		Debug.Log("GA: pay success " + tradeId);
	}

	/// <summary>The player's name for the analytics (written to the log).</summary>
	public static void SetName(string name)
	{
		Debug.Log("GA: name " + name);
	}

	/// <summary>A summon was drawn: its gem and ticket cost and the pets it gave (written to the log).</summary>
	public static void Summon(int gemCost, int ticketCost, string[] petIds)
	{
		Debug.Log(string.Format("GA: summon gems {0} tickets {1} pets {2}", gemCost, ticketCost, string.Join(",", petIds)));
	}

	public static void ClockBattle(BattleObject battle) { Battle("clock", battle); }
	public static void GuildBossBattle(BattleObject battle) { Battle("guild_boss", battle); }
	public static void PVPBattle(BattleObject battle) { Battle("pvp", battle); }
	public static void PVPTowerBattle(BattleObject battle) { Battle("pvp_tower", battle); }

	static void Battle(string kind, BattleObject battle)
	{
		Debug.Log("GA: battle " + kind + " " + (battle != null ? battle.BattleId : ""));
	}

	/// <summary>A screen was shown (written to the log).</summary>
	public static void View(string screen)
	{
		Debug.Log("GA: view " + screen);
	}

	/// <summary>A screen was shown, with what it showed (written to the log).</summary>
	public static void View(string screen, Dictionary<string, object> data)
	{
		List<string> pairs = new List<string>();
		if (data != null) foreach (KeyValuePair<string, object> p in data) pairs.Add(p.Key + "=" + p.Value);
		Debug.Log("GA: view " + screen + " " + string.Join(",", pairs.ToArray()));
	}

	/// <summary>A tab of the ranked-battle page was opened (written to the log).</summary>
	public static void PVPTab(int tab)
	{
		Debug.Log("GA: pvp tab " + tab);
	}

	/// <summary>The player bought a refill of the arena's challenges (written to the log).</summary>
	public static void RefillPVP(int gems)
	{
		Debug.Log("GA: pvp refill " + gems);
	}

    /// <summary>The player entered a co-op room, as its owner or not (written to the log).</summary>
    public static void CoopEnterRoom(bool owner, GameEngine_Battle.BattleObject battle)
    {
        Debug.Log(string.Format("GA: coop enter room {0} ({1})", battle == null ? "" : battle.BattleId, owner ? "owner" : "member"));
    }
}
