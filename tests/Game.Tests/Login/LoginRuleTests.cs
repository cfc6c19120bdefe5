// The rules the login rests on: the login sign, the server choice, the leader-pet parsing and the settings
// reset after a broken file, the download cover's turn through the downloaded pets.
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LoginRuleTests : LoginTestBase
{
	public LoginRuleTests(LoginHost host) : base(host) { }

	[Fact]
	public void LoginSignIsDoubleMd5OfPasswordTimeAndSalt()
	{
		// The sign is the MD5 of password, timestamp and salt, with the salt appended again before
		// a second MD5. The result is a 32-character hex digest.
		const string salt = "LOGIN_SIGN_SALT_PLACEHOLDER";
		string sign = GameServer.Md5(System.Text.Encoding.UTF8.GetBytes(
			GameServer.Md5(System.Text.Encoding.UTF8.GetBytes("secret1" + "1700000000" + salt)) + salt));
		Assert.Equal(32, sign.Length);

		// the game's own sign passes (the form login), a sign the SDK holds is sent as it is
		FormToQuickLogin();
		// inloginProgress is cleared so the direct call starts a new login, and Until waits for it
		// to clear again when the login ends.
		Lm.inloginProgress = false;
		// This sign was built for timestamp 1700000000, so it passes. Changing only the timestamp
		// to 1700000001 keeps the old sign, which the server refuses.
		QuasaRiaDK.instance.sign = sign;
		QuasaRiaDK.instance.timestamp = "1700000000";
		Lm.loginWithUsernamePW("player1", "secret1");
		Until(() => !Lm.inloginProgress);
		Assert.False(Shown("PopupAlert"));
		QuasaRiaDK.instance.timestamp = "1700000001";
		Lm.loginWithUsernamePW("player1", "secret1");
		Until(() => Shown("PopupAlert"));
		Assert.Equal("Invalid sign", GameObject.Find("PopupAlert").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ServerChoiceFallsBackToRecommendedThenLast()
	{
		FormToQuickLogin();
		var servers = ServerSettingManager.SharedManager.dict_AllAPIServer;
		// With -1, UpdateAPIDomain takes the recommended SVA. With the unknown 7 and nothing
		// recommended, it takes the last server, SVB. Neither call stores ServerId.
		Lm.UpdateAPIDomain(-1, false);
		Assert.Equal("SVA", Lm.serverData.prefix);
		servers[1].isRecommend = false;
		Lm.UpdateAPIDomain(7, false);
		Assert.Equal("SVB", Lm.serverData.prefix);
		Assert.False(PlayerPrefs.HasKey("ServerId"));

		// with no stored choice, the server of the first leader pet is taken
		servers[1].isRecommend = true;
		Lm.accountAllLeaderPets.Clear();
		// Only SVB holds a leader pet, so ShowButtons picks SVB. A stored ServerId 1 then wins
		// over that and brings back SVA.
		Lm.accountAllLeaderPets["SVB"] = new int[6];
		Lm.ShowButtons();
		Assert.Equal("SVB", Lm.serverData.prefix);
		PlayerPrefs.SetInt("ServerId", 1);
		Lm.ShowButtons();
		Assert.Equal("SVA", Lm.serverData.prefix);
	}

	[Fact]
	public void LeaderPetsAreReadByServerGroupInOrder()
	{
		lock (Server.Lock)
		{
			// A third server SVC in group 3 gets a copy of user 0 with ID 1009 and leader pet 3,
			// so group 2 is left with no character.
			JArray servers = (JArray)Server.State["servers"];
			servers.Add(new JObject { ["id"] = 3, ["name"] = "server_3", ["prefix"] = "SVC", ["group"] = 3, ["recommend"] = false });
			JObject user = (JObject)Server.State["users"][0].DeepClone();
			user["server_prefix"] = "SVC";
			user["user_id"] = "1009";
			user["leader_pet"] = 3;
			((JArray)Server.State["users"]).Add(user);
		}
		FormToQuickLogin();
		// group_2 has no character ("null") and is passed over; group_3 is still read
		Assert.Equal(new[] { 1001, 15, 3, 2, 1, 4 }, Lm.accountAllLeaderPets["SVA"]);
		Assert.Equal(new[] { 1012, 4, 1, 1, 3, 2 }, Lm.accountAllLeaderPets["SVC"]);
		// SVA stays the chosen server, even though SVC now also holds a character.
		Assert.Equal("SVA", Lm.serverData.prefix);
	}

	[Fact]
	public void BrokenSettingsFilesAreResetToDefaults()
	{
		// Both files are overwritten with unparseable JSON before the scene loads.
		File.WriteAllText(Config.PersistentConfigPath, "{ broken");
		File.WriteAllText(Config.PersistentUserDataPath, "[1,2");
		Engine.LoadScene(LoginScenes.Login);
		// The settings fall back to a BGM volume of 0.8, which is also applied to bgm, and the
		// broken user-data file is deleted.
		Assert.Equal(0.8f, Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat);
		Assert.Equal(0.8f, Lm.bgm.volume);
		Assert.False(File.Exists(Config.PersistentUserDataPath));
		Until(() => Shown("Lang_en"));
	}

	[Fact]
	public void TheDownloadCoverShowsTheDownloadedPetsInTurn()
	{
		foreach (string id in new[] { "1001", "1012" })
		{
			// Pets 1001 and 1012 each get a big image, while Pet1020's folder stays empty, so only
			// two pets count.
			string dir = Path.Combine(Application.persistentDataPath, "Assets", "pets", "Pet" + id);
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "Pet" + id + "_Big.png"), new byte[] { 137, 80, 78, 71 });
		}
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Assets", "pets", "Pet1020"));

		DownloadCover cover = Engine.CreateObject("DownloadCover", typeof(DownloadCover)).GetComponent<DownloadCover>();
		// There is one dot per pet that has an image. The starting index is read rather than
		// assumed, and its dot is lit.
		Assert.Equal(2, cover.dots.Count);
		Assert.NotNull(cover.petImage.tex);
		int first = cover.showIdx;
		Assert.Equal("Dot_On", cover.dots[first].spriteName);
		// Two steps right over two pets wrap back to the start. One step left lands on the other
		// pet, turns the first dot off and loads that pet's image path.
		cover.OnClick_Right();
		cover.OnClick_Right();
		Assert.Equal(first, cover.showIdx);
		cover.OnClick_Left();
		Assert.Equal(1 - first, cover.showIdx);
		Assert.Equal("Dot_Off", cover.dots[first].spriteName);
		Assert.EndsWith("Pet" + (cover.showIdx == 0 ? "1001" : "1012") + "_Big.png", cover.petImage.filePath);
	}
}
