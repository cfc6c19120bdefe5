// The main scene's tests: each logs in (the seed's account) to the main scene as the example builds it.
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class MainTestBase : LoginTestBase
{
	protected MainTestBase(LoginHost host) : base(host)
	{
		MainSceneController.goRelogin = false;
		MainSceneController.goBattle = false;
		MainGameController.enterBattle = false;   // an earlier test may have ended in a battle
		Utility.lastAlert = null;
		LoginManager.AUTO_LOGIN = false;
		// the systems locked at the login are the player's of this test (not an earlier test's)
		MainGameController.RunningGame.dict_oriBlockSysGuide = null;
		// the server's clock as the game last synced it: now (else the main scene sees a new day)
		GameTime.Timezone = 0;
		GameTime.ServerUnix = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	protected static MainSceneController Msc { get { return MainSceneController.Instance; } }

	protected static PagesManager Pm { get { return MainGameController.RunningGame.pageManager; } }

	/// <summary>Whether a popup alert with the text shows.</summary>
	protected static bool Alerted(string text)
	{
		return Engine.Roots().Any(r => r.GetComponentsInChildren<PopupAlert>().Any(a => a.label.text == text));
	}

	/// <summary>Logs in (the seed's player1 unless told) to the main scene and waits for its main page.</summary>
	protected void EnterMain(string user = "player1", string password = "secret1")
	{
		FormToQuickLogin(user, password);
		EnterGame();
		Until(() => Msc != null && Pm != null && Pm._currentDisplayConetentLayer is MainPageController && !Pm.isChanging);
		// the mail poll's wait is the scene's own (it carries over from scene to scene): it starts afresh here
		Msc.ResetMailRefreshTime();
		Until(() => !APIRequester.Instance.isCalling);
	}
}
