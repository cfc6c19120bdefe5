// The host's part (what Unity and the device do): sets the data folder, starts the server stand-in (unless
// GAME_SERVER_URL names one: ServerHost.Use), fills the scene registry, loads the first scene (or the scene named
// as the first argument), runs the player loop and reads typed commands from standard input, one a line, for the
// device (example/Device.cs):
//   tap NAME | call Type.Method [args] | type NAME TEXT | drag A B C.. | back | wait SECONDS | screen | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), "example-data"));
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		ServerHost.Use();
		Scenes.Register();
		// the first scene, or the one named on the command line
		Engine.LoadScene(args.Length > 0 ? args[0] : Scenes.First);

		string line;
		while (!Application.quitRequested && !Device.Quit && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Device.Run(line); }
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Application.Quit();
		return 0;
	}
}
