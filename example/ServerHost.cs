// The host's start of the game's server stand-in: starts it on 127.0.0.1 and points the game's server
// setting (GAME_SERVER_URL) at it, as the device would reach the real server.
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
}
