// Real-money purchases through PayKit against the server stand-in and the billing stand-in: an unpaid
// answer cancels the order and grants nothing; a paid one (only when the test sets it) is collected and
// granted; an order left pending is collected by Restore at the next login, once the store's paid notice
// for it has come. The player is signed in by giving the seed's user a token (the login path itself is the
// login tests' part).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests share the data-folder variable, the engine and the billing paid flag, so they run
/// one at a time.
/// </summary>
[CollectionDefinition("PayKit", DisableParallelization = true)]
public class PayKitCollection { }

[Collection("PayKit")]
public class PayKitTests : IDisposable
{
	readonly GameServer server;
	readonly string dataDir;

	/// <summary>
	/// Each test gets a fresh server and data folder, and the engine is reset once the folder is
	/// set.
	/// </summary>
	public PayKitTests()
	{
		server = ServerHost.Start();
		dataDir = Path.Combine(Path.GetTempPath(), "paykit-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Engine.Reset();
		server.Reset();
		// The seed user gets the token the client sends and no gems, so any grant shows as a
		// change from 0.
		lock (server.Lock) { User["token"] = "tok"; User["gems"] = 0; }
		PlayerData me = MainGameController.RunningGame.playerInfo;
		me.ServerPrefix = "SVA";
		me.UserID = "1001";
		me.UserToken = "tok";
		APIRequester.Instance.ChangeTargetApiServer(server.BaseUrl + "/SVA/");
		// These client mall rows are the gem item 1 and package 11 that the tests buy.
		ServerSettingManager.SharedManager.dict_MallItemSetting[1] = new MallItemSetting(JSON.Parse("{\"id\":1,\"price\":0.99,\"gems\":60,\"item_code\":\"gem_60\",\"usd\":0.99}"));
		ServerSettingManager.SharedManager.dict_MallPackageSetting[11] = new MallPackageSetting(JSON.Parse("{\"id\":11,\"name\":\"starter_pack\",\"price\":4.99,\"item_code\":\"pack_starter\",\"reward_list\":[]}"));
	}

	public void Dispose()
	{
		// Billing goes back to answering unpaid for the next test.
		QuasaRiaDK.TestAnswerPaid = false;
		Engine.Reset();
		// A folder that can't be removed is left behind rather than failing the test.
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}

	/// <summary>
	/// This getter takes no lock itself; callers hold server.Lock while they read it.
	/// </summary>
	JObject User { get { return (JObject)server.State["users"].First(u => (string)u["user_id"] == "1001"); } }

	int Gems { get { lock (server.Lock) return (int?)User["gems"] ?? 0; } }

	/// <summary>
	/// Single: each test expects exactly one order on the server.
	/// </summary>
	JObject Order { get { lock (server.Lock) return (JObject)((JArray)server.State["orders"]).Single(); } }

	/// <summary>
	/// Steps frames until the condition holds or the simulated seconds run out, counting FrameTime
	/// per step. The final assert fails the test on a timeout.
	/// </summary>
	static void Until(Func<bool> condition, float seconds = 20f)
	{
		for (float t = 0f; t < seconds && !condition(); t += Engine.FrameTime) Engine.Step();
		Assert.True(condition(), "condition not met in " + seconds + " s");
	}

	static PayPack Pack()
	{
		MallPackageSetting s = ServerSettingManager.SharedManager.dict_MallPackageSetting[11];
		// isPayCash marks a real-money purchase, so the buy goes to billing.
		return new PayPack { id = s.id, name = s.name, price = s.price, productId = s.productId, isPayCash = true };
	}

	[Fact]
	public void UnpaidAnswer_CancelsTheOrder_AndGrantsNothing()
	{
		bool failed = false, granted = false;
		PayKit.PayForIt(Pack(), (node) => granted = true, () => failed = true, false);
		Until(() => failed);

		Assert.False(granted);
		Assert.Equal("cancelled", (string)Order["status"]);
		Assert.Equal("cancelled", (string)Order["reason"]);
		Assert.Equal(0, Gems);
		// The saved transaction id is cleared after the cancel, though not necessarily on the same
		// frame.
		Until(() => !PlayerPrefs.HasKey("transaction_id"));
		lock (server.Lock) Assert.Null(User["sections"]["package/record"]);
	}

	[Fact]
	public void PaidAnswer_CollectsTheOrder_GrantsThePackage_AndCountsTheTopUp()
	{
		// The top-up score is 10 before the buy, and the 4.99 price should raise it to 14.99.
		MainGameController.RunningGame.currentTopupEvent.record = JSON.Parse("{\"current_score\":\"10\"}");
		QuasaRiaDK.TestAnswerPaid = true;
		JSONNode answer = null;
		bool failed = false;
		PayKit.PayForIt(Pack(), (node) => answer = node, () => failed = true, false);
		Until(() => answer != null || failed);

		Assert.False(failed);
		Assert.Equal("collected", (string)Order["status"]);
		// The gems and item 7 come from the server's grant, since the client's reward list is
		// empty. The answer repeats the server's total.
		Assert.Equal(300, Gems);
		Assert.Equal(300, answer["gems"].AsInt);
		lock (server.Lock)
		{
			Assert.Equal(4, (int)User["items"].First(i => (int)i["item_id"] == 7)["count"]);
			Assert.Equal(1, (int)User["sections"]["package/record"]["normal"]["11"]["purchase_count"]);
		}
		Assert.Equal(14.99f, MainGameController.RunningGame.currentTopupEvent.record["current_score"].AsFloat, 3);
		Until(() => !PlayerPrefs.HasKey("transaction_id"));
	}

	[Fact]
	public void PendingOrder_IsCollectedByRestore_OnlyOnceTheStoreSaidItWasPaid()
	{
		string transaction = null;
		// Opens an order for gem item 1 straight through the API. Its id and product are then
		// saved in the prefs, so the order is left pending.
		APIRequest.APICall(APIPath.PurchaseGem, NetworkHandler.HTTP_METHOD_POST, new System.Collections.Hashtable { { "id", 1 } },
			(node) => transaction = node["transaction_id"].Value);
		Until(() => transaction != null);
		PlayerPrefs.SetString("transaction_id", transaction);
		PlayerPrefs.SetInt("product_type", 1);
		PlayerPrefs.SetInt("product_setting_id", 1);

		bool restored = false;
		PayKit.Instance.Restore(() => restored = true);
		Engine.Run(10f);	// no paid notice from the store: each collect is answered retry, nothing is granted
		Assert.False(restored);
		Assert.Equal("open", (string)Order["status"]);
		Assert.Equal(0, Gems);

		QuasaRiaDK.TestAnswerPaid = true;
		// The store's paid notice marks the order paid before the call returns.
		QuasaRiaDK.instance.IabPayExternalTrack("gem_60", "SVA", "1001", transaction, "trk_gem", 0.99);
		Assert.Equal("paid", (string)Order["status"]);
		PayKit.Instance.Restore(() => restored = true);
		Until(() => restored);
		Assert.Equal("collected", (string)Order["status"]);
		// The player gets 60 gems, gem item 1's amount, and the pending id is gone from the prefs.
		Assert.Equal(60, Gems);
		Assert.False(PlayerPrefs.HasKey("transaction_id"));
	}
}
