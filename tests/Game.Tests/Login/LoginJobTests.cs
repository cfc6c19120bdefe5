// The login scene's jobs, each through LoginManager as the example joins it, against the server stand-in.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LoginJobTests : LoginTestBase
{
	public LoginJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void VersionCheckAndSystemProperties()
	{
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("Lang_en"));
		// The system-property path is built from the server's base URL.
		Assert.Equal(Server.BaseUrl + "/sys/", APIPath.API_SYS_PROPERTY);
		var servers = ServerSettingManager.SharedManager.dict_AllAPIServer;
		// The two API servers come from the server list in order, and server 2's domain is the
		// base URL followed by its prefix.
		Assert.Equal(new[] { "SVA", "SVB" }, servers.Values.Select(s => s.prefix));
		Assert.Equal(Server.BaseUrl + "/SVB/", servers[2].apiDomain);
		Assert.Equal("English", Config.Languages["en"]);
		// Both language buttons showing means the version check passed and the first-start
		// language choice is on screen.
		Assert.True(Shown("Lang_zh"));
	}

	[Fact]
	public void TheFirstSceneSchedulesTheDailyReminders()
	{
		// Enabling notifications and clearing the schedule first leaves only the reminders that
		// this scene load schedules.
		UTNotifications.Manager notes = NotificationManager.UINM;
		notes.SetNotificationsEnabled(true);
		notes.Scheduled.Clear();
		Engine.LoadScene(LoginScenes.Login);
		// One Step runs the scene's start, which schedules the reminders. The check below picks
		// out ids 5, 12 and 22 and sorts them, so any other scheduled ids do not affect it.
		Engine.Step();
		// tomorrow's login (noon) and boss reminders, and the free draw's
		Assert.Equal(new[] { 5, 12, 22 }, notes.Scheduled.Select(n => n.id).Where(id => id == 5 || id == 12 || id == 22).OrderBy(id => id));
	}

	[Fact]
	public void ForcedUpdateBlocksUntilTapped()
	{
		// Raising min_build to 200 makes the scene stop at an ok button instead of going on to the
		// language choice.
		lock (Server.Lock) Server.State["min_build"] = 200;
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("okButton"));
		Assert.False(Shown("Lang_en"));
		Tap("okButton");
		// Tapping ok records a URL opened through Application and a quit request.
		Assert.Equal("market://details?id=com.example.game", Application.openedURLs.Last());
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void LanguageChoiceOnFirstStartOnly()
	{
		// Choosing "zh" stores it both in Config and in PlayerPrefs "Language", and loads the
		// matching localization, so server_1 is read in that language.
		StartAndChooseLanguage("zh");
		Until(() => Shown("TaptoStartObj"));
		Assert.Equal("zh", Config.Language);
		Assert.Equal("zh", PlayerPrefs.GetString("Language"));
		Assert.Equal("伺服器一", Localization.Get("server_1"));

		// the next start of the scene does not ask again
		Engine.Reset();
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("TaptoStartObj"));
		Assert.False(Shown("Lang_en"));
	}

	[Fact]
	public void AssetDownloadWithProgress()
	{
		StartAndChooseLanguage();
		Until(() => Shown("TaptoStartObj"));
		// The downloaded assets are unpacked under Assets in the data directory, nested folders
		// included, and no zip is left behind.
		string assets = Path.Combine(DataDir, "Assets");
		Assert.True(File.Exists(Path.Combine(assets, "Localization.csv")));
		Assert.True(File.Exists(Path.Combine(assets, "common", "readme.txt")));
		Assert.Empty(Directory.GetFiles(assets, "*.zip"));
		// The asset version is recorded as 2, and progress is logged to the server only at 0 and
		// 100 percent.
		Assert.Equal(2, Config.CurrentSetting[ConfigKey.kAssetVersion].AsInt);
		Assert.Equal(new[] { "0", "100" }, Logs("log/client", "dl_assets").Select(l => (string)l["percent"]));
		Assert.False(Lm.displayOnLogin.gameObject.activeSelf);

		// a second start finds nothing new to fetch
		Engine.Reset();
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("TaptoStartObj"));
		// The log count stays at two, so the second start fetched nothing.
		Assert.Equal(2, Logs("log/client", "dl_assets").Count);
	}

	[Fact]
	public void GuestSignIn()
	{
		// The account count is read first, so the test can show that the early tap added no
		// account and the later tap added exactly one.
		int accounts = Count("accounts");
		// the sign-in buttons take no touch while they are at zero scale, before the tap to start
		StartAndChooseLanguage();
		// Do reports a tap that hits nothing as text instead of failing, which lets the test
		// assert that the tap went nowhere.
		Assert.StartsWith("nothing to touch", Do("tap guestLoginButton"));
		Assert.Equal(accounts, Count("accounts"));
		Until(() => Shown("TaptoStartObj"));
		Tap("TaptoStartObj");
		Tap("guestLoginButton");
		Until(() => Shown("QuickLoginObj"));
		Assert.Equal(accounts + 1, Count("accounts"));
		// The guest's username is QuasaRiaDK's r2Name, and its account type is "0", while the form
		// sign-in further down gets "999".
		Assert.Equal(QuasaRiaDK.instance.r2Name, Config.CurrentUserData[ConfigKey.kUsername].Value);
		Assert.Equal("0", Config.CurrentUserData[ConfigKey.kAccountType].Value);
		Assert.Equal("Server 1", Lm.serverNameLabel.text);
	}

	[Fact]
	public void AccountFormWithEmptyFieldAndWrongPassword()
	{
		StartAndChooseLanguage();
		Until(() => Shown("TaptoStartObj"));
		Tap("TaptoStartObj");
		Assert.StartsWith("no such object", Do("tap serverNameLabel"));   // no server is known before the sign-in
		// Call runs the handler by name, which opens the account form without a tap.
		Call("LoginManager.AccLoginDidTap");
		Type("AccInput", "player1");
		// With the password still empty, the tap neither marks a click nor starts a login.
		Tap("LoginButton");
		Assert.False(Lm.clickedLogin);
		Assert.False(Lm.inloginProgress);

		Type("PwInput", "wrong");
		Tap("LoginButton");
		// A wrong password comes back as an alert. The form stays open, and clickedLogin is false
		// again, so a later tap can retry.
		Until(() => Shown("PopupAlert"));
		Assert.Equal("Wrong password", GameObject.Find("PopupAlert").GetComponent<UILabel>().text);
		Assert.True(Shown("AccLoginObj"));
		Assert.False(Lm.clickedLogin);
		Tap("okButton");

		Type("PwInput", "secret1");
		Tap("LoginButton");
		Until(() => Shown("QuickLoginObj"));
		Assert.False(Shown("AccLoginObj"));
		// The right password signs in account 1, with account type 999.
		Assert.Equal("1", Lm.accid);
		Assert.Equal("999", Config.CurrentUserData[ConfigKey.kAccountType].Value);
	}

	[Fact]
	public void ServerChoice()
	{
		FormToQuickLogin();
		Tap("serverNameLabel");
		Until(() => Shown("Server_2"));
		// Choosing server 2 closes the popup, stores ServerId 2 and moves the requester to SVB's
		// domain. The choice is logged once.
		Tap("Server_2");
		Assert.False(Shown("ServerListPopup"));
		Assert.Equal("Server 2", Lm.serverNameLabel.text);
		Assert.Equal(2, PlayerPrefs.GetInt("ServerId"));
		Assert.Equal(Server.BaseUrl + "/SVB/", APIRequester.Instance.apiDomain);
		Assert.Single(Logs("log/client", "serverlist_select"));
	}

	[Fact]
	public void EnterGameCreatesCharacterThenLogsIn()
	{
		GuestToQuickLogin();
		// The user count is read before the first entry, which creates a character on SVA.
		int users = Count("users");
		EnterGame();
		Assert.Equal(users + 1, Count("users"));
		PlayerData player = MainGameController.RunningGame.playerInfo;
		Assert.Equal("SVA", player.ServerPrefix);
		string firstToken = player.UserToken;

		// the second start signs in again with the kept guest and logs the character in
		Engine.Reset();
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("QuickLoginObj"));
		EnterGame();
		Assert.Equal(users + 1, Count("users"));
		// The second entry adds no user, because the character already exists, and it gets a
		// different token, so a fresh login took place.
		Assert.NotEqual(firstToken, MainGameController.RunningGame.playerInfo.UserToken);
	}

	[Fact]
	public void ProfileLoadThenMainScene()
	{
		FormToQuickLogin();
		EnterGame();
		MainGameController game = MainGameController.RunningGame;
		// The ID, name, finished guide and last season rank 42 all come from the profile that the
		// form account loads.
		Assert.Equal("1001", game.playerInfo.UserID);
		Assert.Equal("Seeker", game.playerInfo.PlayerName);
		Assert.True(game.playerInfo.IsUserGuideFinished());
		Assert.Equal(42, game.pvpLastSeasonRank);
		Assert.False(MainGameController.apiIsFail);
		// the main scene tells the server the login is complete
		Until(() => (int?)Server.State["users"][0]["login_complete_count"] == 1);
		Assert.True(GA.started);
		// The user ID is written into the stored user data.
		Assert.Equal("1001", Config.CurrentUserData["user_id"].Value);
	}

	[Fact]
	public void ResetAccount()
	{
		GuestToQuickLogin();
		Tap("ResetObj");
		Until(() => Shown("cancelButton"));
		// The confirmation dialog has no rewardIcon, and only its ok goes on to remove the
		// account.
		Assert.StartsWith("no such object", Do("tap rewardIcon"));
		Tap("okButton");
		Until(() => Shown("guestLoginButton"));
		Assert.False(Shown("QuickLoginObj"));
		// After the reset, the stored username is gone and r2uid is empty, so the guest button
		// shows instead of quick login.
		Assert.True(Config.CurrentUserData[ConfigKey.kUsername] == null);
		Assert.Equal("", QuasaRiaDK.instance.r2uid);
	}

	[Fact]
	public void AnnouncementsAreShownAndReadTheNewsMarkStaysOffAtTheNextStart()
	{
		GuestToQuickLogin();
		// The news mark shows before the announcements are read, and it goes off once their
		// content has loaded.
		Assert.True(Lm.announcementNews.activeSelf);
		Tap("announcementBtn");
		Until(() => GameObject.Find("contentLabel").GetComponent<UILabel>().text.Contains("Summon festival"));
		Assert.False(Lm.announcementNews.activeSelf);
		Tap("closeButton");
		Until(() => !Shown("AnnouncementPage"));

		Engine.Reset();
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("QuickLoginObj"));
		// After a reset and a reload the mark stays off, so the read state outlasts the restart.
		Assert.False(Lm.announcementNews.activeSelf);
	}
}
