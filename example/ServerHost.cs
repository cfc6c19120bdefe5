// The host's start of the game's server stand-in: starts it on 127.0.0.1 and points the game's server
// setting (GAME_SERVER_URL) at it, as the device would reach the real server. A copy of the game started with
// that setting already made (a first copy's address) starts none and plays on that server as another player.
using System;

public static class ServerHost
{
	public static GameServer Server;

	public static GameServer Start()
	{
		if (Server == null)
		{
			Server = GameServer.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
			Console.WriteLine("game server at " + Server.BaseUrl);
		}
		return Server;
	}

	/// <summary>The server GAME_SERVER_URL names (none is started), else one started here.</summary>
	public static void Use()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) Start();
		else Console.WriteLine("game server at " + url);
	}
}
