// The host's scenes of the game's development tools, each a scene of its own named after its class: the API load
// test (Bob_ServerTestWork), the asset-bundle loader (load) and the loading test (testLoading). Scene files are not
// rebuilt: each tool is created as the host creates components (its missing references become placeholders named
// after its fields), with the stop button hidden and the buttons, inputs and lists wired to the tool's handlers
// (a tap on a list moves to its next item).
using UnityEngine;

public static class ToolScenes
{
	public const string ServerTest = "Bob_ServerTestWork";
	public const string Load = "load";
	public const string TestLoading = "testLoading";

	public static void Register()
	{
		Engine.RegisterScene(ServerTest, BuildServerTest);
		Engine.RegisterScene(Load, () => Engine.CreateObject("load", typeof(load)));
		Engine.RegisterScene(TestLoading, () => Engine.CreateObject("testLoading", typeof(testLoading)));
	}

	static void BuildServerTest()
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		Bob_ServerTestWork bob = Engine.Create<Bob_ServerTestWork>();
		bob.stopButton.gameObject.SetActive(false);

		Button(bob.startButton.gameObject, g => bob.StartCallApi());
		Button(bob.stopButton.gameObject, g => bob.StopApiCall());
		Button(bob.resetButtonButton.gameObject, g => bob.ResetAllData());
		Button(bob.addButton.gameObject, g => bob.AddCall());
		Button(bob.reduceButton.gameObject, g => bob.ReduceCall());
		foreach (UIButton b in new[] { bob.addButton, bob.reduceButton })
		{
			UIButton held = b;
			UIEventListener.Get(b.gameObject).onPress = (g, down) =>
			{
				if (down) bob.onPressedButton(held);
				else bob.onReleaseButton(held);
			};
		}

		EventDelegate.Add(bob.serverInput.onChange, bob.ChangeServer);
		EventDelegate.Add(bob.userIDInput.onChange, bob.ChangeUser);
		EventDelegate.Add(bob.userIDInput.onSubmit, bob.UserIDAutoFormat);
		EventDelegate.Add(bob.domainComboBox.onChange, bob.ChangeDomain);
		EventDelegate.Add(bob.apiComboBox.onChange, bob.ChagenApi);
	}

	static void Button(GameObject go, UIEventListener.VoidDelegate onClick)
	{
		UIEventListener.Get(go).onClick = onClick;
	}
}
