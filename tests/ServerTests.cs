using GameServerStandIn;
using Xunit;

/// <summary>
/// The game server stand-in, started in the test on a free loopback port, with a game client set going as
/// the example does (the code's own override, PlayerPrefs clergy_rank and cler_server, points it there).
/// </summary>
public class ServerTests
{
	[Fact]
	public void ClientLogsInToTheStandInAndLoadsTheCatalogs()
	{
		if (Isolated.Enter(this)) return;
		var server = new GameServer { PollHoldSeconds = 0.5 };
		int port = server.Start();
		Assert.NotEqual(0, port);
		using (var game = new GameHarness(server: server))
		{
			Assert.True(game.Until(() => ConnectionManager.IsConnected && Catalogs.is_loaded, 15));
			Assert.Equal("http://127.0.0.1:" + port, Settings.SERVER_URL);
			Assert.True(ConnectionManager.ClientToken > 0);

			// The catalogs from stubs/GameServer/catalogs.json, as the game reads them.
			Assert.Equal(8, Catalogs.Values.Val("CyborgSummonDelay", 0));
			Assert.Equal(10, Catalogs.Purchases.cnt);
			Assert.Equal(500, Catalogs.Purchases.AmountByName("checkers_va_1"));
			Assert.Equal(3, Catalogs.TournamLine.cnt);
			Assert.StartsWith("3-01,25;4-01,25;", Catalogs.Cat("maps_arrangement"));
			Assert.Equal("pw1,12,300;pw2,24,600", Catalogs.Cat("map_paywalls"));

			// The poll stays open: the client is still connected after several held polls.
			game.Frames(5f);
			Assert.True(ConnectionManager.IsConnected);
		}
	}

	[Fact]
	public void LoginWithNoServerReportsTheNetworkError()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness(withServer: false))
		{
			// The failed login request is answered, so the game hears that the network is lost.
			Assert.True(game.Until(() => game.LogHas("Logout NetworkError"), 15));
			Assert.False(ConnectionManager.IsConnected);
		}
	}
}
