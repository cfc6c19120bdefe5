// The host's scenes of the game's start: what the login scene ("RegisterScene", the name the game loads it by)
// holds (with the reminders' manager, "Notification"), and the main scene (example/MainScenes.cs). Scene files are
// not rebuilt: the login scene is LoginManager created as the host creates components (its missing references
// become placeholders named after its fields), then set as the scene would have it: prefabs as assets, the
// panels that start hidden, the widgets under their groups, and the buttons wired to their handlers.
using UnityEngine;

public static class LoginScenes
{
	public const string Login = "RegisterScene";
	public const string Main = "MainGameScene";

	public static void Register()
	{
		Engine.RegisterScene(Login, BuildLogin);
		MainScenes.Register();
	}

	static void BuildLogin()
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		// the reminders' manager (its start schedules the daily ones, and keeps it across scenes): one, the first time
		if (GameObject.Find("Notification") == null) Engine.CreateObject("Notification", typeof(NotificationManager));
		GameObject go = Engine.CreateObject("LoginManager", typeof(LoginManager));
		LoginManager lm = go.GetComponent<LoginManager>();

		// prefabs are assets, not objects of the scene (the placeholders made for them are left out of sight)
		lm.serverListPrefab = Scenes.Prefab(lm.serverListPrefab, "Prefabs/ServerListPopup");
		lm.announcementPagePrefab = Scenes.Prefab(lm.announcementPagePrefab, "Prefabs/AnnouncementPage");
		lm.announcementPagePrefab.GetComponent<AnnouncementPage>();
		lm.guestRegisterNoticePopupPrefab = Scenes.Prefab(lm.guestRegisterNoticePopupPrefab, "Prefabs/GuestRegisterNoticePopup");
		lm.r2dSDKPrefab = Scenes.Prefab(lm.r2dSDKPrefab, "Prefabs/QuasaRiaDK");
		lm.doubleConfirmPopup = Scenes.Prefab(lm.doubleConfirmPopup, "Prefabs/DoubleConfirmPopup");

		// the account form holds its inputs and buttons
		lm.loginAccount.gameObject.SetActive(false);
		lm.loginAccount = lm.AccLoginObj.AddComponent<LoginAccount>();
		Under(lm.AccLoginObj, lm.AccInput.gameObject, lm.PwInput.gameObject);
		Button(Child(lm.AccLoginObj, "LoginButton"), g => lm.OnTryToLoginAcc());
		Button(Child(lm.AccLoginObj, "CancelButton"), g => lm.OnAccLoginCancelled());

		Under(lm.LoginButtons, lm.guestLoginButton, lm.facebookLoginButton, lm.twitterLoginButton, lm.googleLoginButton,
			lm.gameCenterLoginButton, lm.oldAcLoginButton, lm.newAcLoginButton);
		Under(lm.uiGroup, lm.TaptoStartObj, lm.QuickLoginObj, lm.ResetObj, lm.LoginButtons, lm.AccLoginObj,
			lm.announcementBtn, lm.customerServiceBtn, lm.userCenterBtn);
		// the server's name shows with the quick login, once a server is known
		Under(lm.QuickLoginObj, lm.serverNameLabel.gameObject);
		Under(lm.announcementBtn, lm.announcementNews);

		foreach (GameObject hidden in new[] { lm.AccLoginObj, lm.languageSelect.gameObject, lm.dlCover, lm.downloadBar,
			lm.TaptoStartObj, lm.QuickLoginObj, lm.ResetObj, lm.announcementBtn, lm.customerServiceBtn, lm.userCenterBtn })
			hidden.SetActive(false);
		foreach (DownloadDisplay display in new[] { lm.displayOnLogin, lm.displayOnCover })
		{
			display.enabled = false;
			display.gameObject.SetActive(false);
		}

		Button(lm.TaptoStartObj, g => lm.ShowLoginButtons());
		Button(lm.guestLoginButton, lm.GuestLoginDidTap);
		Button(lm.facebookLoginButton, lm.FacebookLoginDidTap);
		Button(lm.googleLoginButton, lm.GoogleLoginDidTap);
		Button(lm.twitterLoginButton, lm.TwitterLoginDidTap);
		Button(lm.gameCenterLoginButton, lm.GameCenterLoginDidTap);
		Button(lm.oldAcLoginButton, lm.OldLoginDidTap);
		Button(lm.newAcLoginButton, lm.AccLoginDidTap);
		Button(lm.QuickLoginObj, g => lm.OnQuickLoginTapped());
		Button(lm.ResetObj, lm.resetDidTap);
		Button(lm.serverNameLabel.gameObject, g => lm.ShowServerList());
		Button(lm.announcementBtn, lm.OnAnnouncementClick);
		Button(lm.customerServiceBtn, g => lm.onCSClicked());
		Button(lm.userCenterBtn, g => lm.onUserCenterClicked());
	}

	static void Under(GameObject parent, params GameObject[] children)
	{
		foreach (GameObject c in children) c.transform.SetParent(parent.transform, false);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Button(GameObject go, UIEventListener.VoidDelegate onClick)
	{
		UIEventListener.Get(go).onClick = onClick;
	}
}
