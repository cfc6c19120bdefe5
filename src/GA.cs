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
}
