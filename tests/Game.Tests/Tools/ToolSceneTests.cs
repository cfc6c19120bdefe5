// The development tools' scenes as the example loads them: the API load test counts the stand-in's answers,
// and load stops on its missing bundle with the error logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolSceneTests : LoginTestBase
{
	public ToolSceneTests(LoginHost host) : base(host)
	{
		ToolScenes.Register();
	}

	static Bob_ServerTestWork Bob { get { return GameObject.Find(ToolScenes.ServerTest).GetComponent<Bob_ServerTestWork>(); } }

	// Starts, runs the spam for that long, stops, and waits for every call's answer.
	static void Spam(float seconds)
	{
		Tap("startButton");
		Engine.Run(seconds);
		Tap("stopButton");
		Until(() => Bob.sucessCall + Bob.failCall == Bob.totalCall);
	}

	[Fact]
	public void ServerTestCountsTheAnswers()
	{
		Engine.LoadScene(ToolScenes.ServerTest);
		Tap("addButton");
		Spam(2f);
		// system properties: two calls a second, each answered
		Assert.InRange(Bob.totalCall, 3, 4);
		Assert.Equal(Bob.totalCall, Bob.sucessCall);
		Assert.Equal(Bob.totalCall.ToString(), Bob.sucessLabel.text);

		// the game's init without the user's token: each call answered with a failure
		Tap("apiComboBox");
		Assert.Equal(APIPath.InitGame, Bob_ServerTestWork.api);
		int before = Bob.totalCall;
		Spam(2f);
		Assert.True(Bob.totalCall > before);
		Assert.Equal(Bob.totalCall - before, Bob.failCall);
		Assert.Equal(Bob.failCall.ToString(), Bob.failLabel.text);
	}

	[Fact]
	public void LoadStopsOnMissingBundle()
	{
		List<string> errors = new List<string>(), logs = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => (type == LogType.Error ? errors : logs).Add(text);
		Application.logMessageReceived += onLog;
		try
		{
			Engine.LoadScene(ToolScenes.Load);
			Until(() => errors.Count > 0);
			Engine.Run(1f);
		}
		finally { Application.logMessageReceived -= onLog; }
		Assert.Equal(new[] { "Cannot connect to destination host" }, errors);
		Assert.DoesNotContain("Loaded", logs);
		Assert.Equal(new[] { "load" }, Engine.Roots().Select(r => r.name));
	}
}
