// Stand-in for the game's login backend and game server: starts both (GameServer.Start) and the console entry point.
using System;
using System.Threading;

public static class GameServer
{
	static bool started;

	public static void Start(int httpPort, int lobbyPort)
	{
		lock (typeof(GameServer))
		{
			if (started) return;
			started = true;
		}
		new LoginBackend().Start(httpPort);
		new Lobby().Start(lobbyPort);
	}
}

class ServerProgram
{
	static void Main()
	{
		int http = Port("LUDO_HTTP_PORT", 8080), lobby = Port("LUDO_LOBBY_PORT", 4569);
		GameServer.Start(http, lobby);
		Console.WriteLine("Ludo server: backend http://127.0.0.1:" + http + "/ludo_supreme, lobby 127.0.0.1:" + lobby);
		Thread.Sleep(Timeout.Infinite);
	}

	static int Port(string name, int fallback)
	{
		int p;
		return int.TryParse(Environment.GetEnvironmentVariable(name), out p) ? p : fallback;
	}
}
