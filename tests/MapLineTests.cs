using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map line (main menu "Play online"): the catalog's maps and paywalls, stakes against the player's
/// checkers, Play → wait screen → the bot the client summons → a game against it on that map, the result.
/// </summary>
public class MapLineTests
{
	/// <summary>Boots the game against the harness's server, recording the commands the server gets.</summary>
	static GameHarness Start(List<string> serverLog, string name = null, int lives = -1)
	{
		var game = new GameHarness();
		game.Server.Log = line => { lock (serverLog) serverLog.Add(line); };
		// What the device has saved (read when the game scene wakes, on the first frame).
		if (name != null) PlayerPrefs.SetString("player_name", name);
		if (lives >= 0) PlayerPrefs.SetInt("lives", lives);
		return game;
	}

	/// <summary>From the start to the map line: main menu, login and catalogs, "Play online".</summary>
	static int Count(List<string> log, string command)
	{
		lock (log) return log.Count(l => l.StartsWith("/command/ " + command + " "));
	}

	static bool Shown(string text)
	{
		Label label = GameHarness.LabelOf(text);
		return label != null && label.renderer.enabled;
	}

	[Fact]
	public void PlayOnTheFirstMapStartsAGameAgainstTheBotThereWithTheStakeTaken()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			game.OpenMapLine();
			// The catalog's arrangement and paywalls: the first slot is map 3-01 at a stake of 25, the
			// first paywall (order 12, 300 checkers) takes slot 12.
			Assert.Equal(0, InterfaceMapLine.mredirect[0]);
			Assert.Equal("3-01", Generator.map(0).name);
			Assert.Equal(25, Generator.map(0).bet2play);
			Assert.Equal(2, Generator.pwalls.Length);
			Assert.Equal(-1, InterfaceMapLine.mredirect[12]);
			Assert.Equal(300, Generator.pwalls[0].bet);
			Assert.Equal(1, InterfaceMapLine.plevel);
			Assert.True(Shown("Play") && Shown("25"));

			// No name yet: Play opens the select-name screen, and the typed name brings the map line back.
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceSelectName, 3));
			game.Frames(1f);
			Assert.True(game.Tap("Your name"));
			Host.TypeText("Tester");
			game.Frames(0.1f);
			game.Key(KeyCode.Return);
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMapLine, 3));
			Assert.Equal("Tester", Settings.Name);
			game.Frames(3f);

			int lives = Settings.Lives, matches = Settings.Matches;
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWaitEnemy, 3));
			Assert.Equal(1, Count(server, "change_ready_status"));

			// Nobody else is ready: after the wait (CyborgSummonDelay 8 s ± 4 s) the client summons the bot.
			Assert.True(game.Until(() => Game.instance != null && GameHarness.Current is InterfaceGame && GmMaster.State == GameState.readyToMove, 20));
			Assert.Equal(1, Count(server, "summon_cyborg"));
			Assert.True(Cyborg.Alive() && Cyborg.is_net_affection);
			Assert.StartsWith(Cyborg.Player.Name + ":", Cyborg.perfocard);
			Assert.Equal(GameRoom.map, GmMaster.groom);
			Assert.Equal(0, GmMaster.current_map);
			Assert.Equal(0, Generator.currentLevel);
			Assert.Equal(50, GmMaster.player_prize);
			Assert.Equal(lives - 25, Settings.Lives);
			Assert.Equal(matches - 1, Settings.Matches);

			// The board holds map 3-01: three pieces a side, the player's at the bottom.
			Checker[] board = CheckManager.checkers;
			Assert.Equal(3, board.Count(c => c != null && c.player == Cyborg.Player));
			Assert.Equal(3, board.Count(c => c != null && c.player == Cyborg.Player.enemy && c.player.Name == "Tester"));
			Assert.All(board.Where(c => c != null && c.player == Cyborg.Player), c => Assert.True(c.transform.localPosition.y > 0));
		}
	}

	[Fact]
	public void WonGamePaysThePrizeAndTheThirdWinAsksForARating()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server, "Tester"))
		{
			PlayerPrefs.SetInt("stat_wins", 2); // two wins before this one
			game.OpenMapLine();
			int lives = Settings.Lives, matches = Settings.Matches;
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => Game.instance != null && GmMaster.State == GameState.readyToMove, 20));
			PlayerInfo bot = Cyborg.Player, human = bot.enemy;

			// On each of the player's turns every bot piece leaves the board (what the game's own
			// developer "win" button does), until the result screen comes after the second round.
			Assert.True(game.Until(() =>
			{
				if (GameHarness.Current is InterfaceWin) return true;
				Checker[] pieces = (CheckManager.checkers ?? new Checker[0]).Where(c => c != null && c.player == bot).ToArray();
				if (GmMaster.CurrentPlayer == human && GmMaster.State == GameState.readyToMove && pieces.All(c => c.rigidbody != null))
				{
					foreach (Checker ch in pieces) ch.Push(-ch.transform.localPosition.normalized * 2f);
					GmMaster.WaitTurnEnding();
				}
				return false;
			}, 90));

			InterfaceWin win = (InterfaceWin)GameHarness.Current;
			Assert.Equal(InterfaceWin.WinState.winGame, win.winState);
			Assert.Equal(50, win.prize_size);
			Assert.Equal(lives - 25 + 50, Settings.Lives);
			Assert.Equal(matches, Settings.Matches);
			Assert.Equal(3, Settings.Wins);
			Assert.True(game.Until(() => Count(server, "finish_battle") == 1, 3));
			// The win counts for its map; the first map's one pass win raises the player's level.
			Assert.Equal(1, Settings.GetLSWin(0));
			Assert.Equal(2, Settings.PLevel);
			// No ad is ever ready, so none is offered.
			Assert.Null(AdvertisementManager.instance);
			Assert.Null(GameObject.Find("play_video"));

			// The third win: Next asks for a rating (the native dialog answers its first button, "rate").
			Assert.NotNull(World.rateGameDelegate);
			Assert.True(game.Until(() => Shown("+ Prize: 50"), 10));
			game.Frames(2f);
			Assert.True(game.Tap("Next"));
			Assert.Equal(1, PlayerPrefs.GetInt("is_rated", 0));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMapLine, 3));
			Assert.False(Cyborg.Alive());
			// The next map is playable now: the line moves to it, and tapping it starts the search.
			game.Frames(3f);
			Assert.Equal(2, InterfaceMapLine.plevel);
			Assert.True(game.Tap("2"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWaitEnemy, 3));
		}
	}

	[Fact]
	public void LockedMapAndAStakeAboveTheCheckersDoNotStartAGame()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server, "Tester", 10))
		{
			game.OpenMapLine();
			Assert.Equal(10, Settings.Lives);

			// Map 2 is above the player's level: it says so and Play stays on the map line.
			Assert.True(game.Tap("2"));
			game.Frames(1.5f);
			Assert.True(Shown("Closed"));
			Assert.True(game.Tap("Closed"));
			Assert.True(game.Until(() => Shown("Win the levels before it first"), 3));
			game.Frames(3f);
			Assert.True(GameHarness.Current is InterfaceMapLine);

			// Map 1 is open but its stake (25) is above the player's 10 checkers: a message, then the shop.
			Assert.True(game.Tap("1"));
			game.Frames(1.5f);
			Assert.True(Shown("Play"));
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => Shown("Get more in the shop"), 1.9f));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceBuyLife, 3));
			game.Frames(1.5f);
			// Buying goes through the store, which answers unpaid: nothing is credited.
			Assert.True(game.Tap("Buy"));
			game.Frames(1f);
			Assert.True(game.LogHas("state=error"));
			Assert.Equal(10, Settings.Lives);
			Assert.Equal(0, Count(server, "write_purchase"));
			Assert.True(game.Tap("Back"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMapLine, 3));
			Assert.Equal(0, Count(server, "change_ready_status"));
		}
	}

	[Fact]
	public void BackOnTheWaitScreenCancelsTheSearch()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server, "Tester"))
		{
			game.OpenMapLine();
			int lives = Settings.Lives;
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWaitEnemy, 3));
			game.Frames(1f);
			Assert.True(game.Tap("Back"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMapLine, 3));
			// The client tells the server it is no longer ready (change_ready_status 0).
			Assert.True(game.Until(() => Count(server, "change_ready_status") == 2, 3));
			// No bot comes and no stake is taken.
			game.Frames(16f);
			Assert.Equal(0, Count(server, "summon_cyborg"));
			Assert.Null(GmMaster.ins);
			Assert.Equal(lives, Settings.Lives);
		}
	}

	[Fact]
	public void WaitScreenLoaderDotsGrowAndShrinkWithinTheirSize()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server, "Tester"))
		{
			game.OpenMapLine();
			// Each frame on the wait screen and, after Back, of the loader's shrink: no dot is drawn mirrored
			// (scale below 0) or above its size.
			bool within = true;
			Func<bool> watch = () => {
				if (Rotator.instance != null)
					foreach (Transform dot in Rotator.instance.transform) within &= dot.localScale.x >= 0f && dot.localScale.x <= 1f;
				return false;
			};
			Assert.True(game.Tap("Play"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWaitEnemy, 3));
			game.Until(watch, 1f);
			Assert.True(game.Tap("Back"));
			game.Until(watch, 1f);
			Assert.True(within);
		}
	}

	[Fact]
	public void PaywallOpensWithCheckersAndItsPurchaseGoesToTheStore()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server, "Tester"))
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected && Catalogs.is_loaded, 15));
			// A returning player: the first twelve maps won, the paywall bound kept at 12 (the login
			// reply's _l_wn and _pw_lim) and 310 checkers.
			Settings.str_lswins = "1;1;1;1;1;1;1;1;1;1;1;1";
			Settings.pw_limit_temporary = 12;
			Settings.Lives = 310;
			game.OpenMapLine();
			Assert.Equal(13, InterfaceMapLine.plevel);
			Assert.Equal(12, Generator.__paywall_bound);
			// The line opens on level 13, past the paywall: closed.
			Assert.True(Shown("Closed") && Shown("13"));

			// The paywall's tile, between maps 12 and 13, offers the unlock for 300 checkers or $0.99.
			game.TapAt((GameHarness.LabelOf("12").transform.position + GameHarness.LabelOf("13").transform.position) * 0.5f, true);
			game.Frames(1.5f);
			Assert.True(Shown("Unlock") && Shown("300") && Shown("or") && Shown("$0.99"));

			// The purchase goes through the store, which answers unpaid: the wall stays closed.
			Assert.True(game.Tap("$0.99"));
			game.Frames(1f);
			Assert.True(game.LogHas("purchase {state=error, item=pur_unlock_treshold}"));
			Assert.False(Generator.pwalls[0].is_opened);
			Assert.Equal(310, Settings.Lives);

			// With checkers: 300 are taken and the wall opens; map 13 can be played.
			Assert.True(game.Tap("300"));
			game.Frames(3f);
			Assert.True(Generator.pwalls[0].is_opened);
			Assert.Equal(24, Generator.__paywall_bound);
			Assert.Equal(10, Settings.Lives);
			Assert.True(game.Tap("13"));
			game.Frames(1.5f);
			Assert.True(Shown("Play"));
			Assert.Equal(0, Count(server, "write_purchase"));
		}
	}
}
