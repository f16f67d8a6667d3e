using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// An online duel (NetGame) through the server stand-in: the game, as the example joins it, plays Alice; Bob is
/// another client that the test drives through the server protocol (login, change_ready_status, invite_confirm,
/// the duel messages relayed by send_message and fetched by /listen/). Both choose the first map on the map line.
/// </summary>
public class DuelTests
{
	/// <summary>Bob's start position: his three pieces (indices 0-2) at the bottom of his board, Alice's at the top.</summary>
	const string BobsStartPosition = "checker-1.5,-2.5;checker1.5,-2.5;checker0.5,-1.5;checker-0.5,1.5;checker-1.5,2.5;checker1.5,2.5;";

	/// <summary>The opponent's client as the server sees it. Board positions are kept as Bob sees them (his
	/// pieces at the bottom), the mirror of Alice's.</summary>
	sealed class Opponent : ProtocolClient
	{
		readonly List<string> inbox = new List<string>();
		int counter;
		public Vector2[] Board;

		public Opponent(GameServer server, string name) : base(server, name, name) { }

		/// <summary>A duel message as NetGame.SendToEnemy writes it: tag#payload#0@counter.</summary>
		public void Send(string tag, string payload)
		{
			counter++;
			if (tag == NetGame.HERE_MY_TAG || tag == NetGame.START_GAME || tag == NetGame.START_POSITION) counter = 0;
			Assert.Equal("MessageSended#" + tag, Command("send_message", "target_contact_id", ConnectionManager.ClientToken.ToString(),
				"message", tag + "#" + payload + "#0@" + counter));
		}

		/// <summary>Polls while the game runs until a poll message (a duel message: its data) starts with text.</summary>
		public string Await(GameHarness game, string text, int polls = 60)
		{
			for (int i = 0; i < polls; i++)
			{
				string found = inbox.FirstOrDefault(m => m.StartsWith(text));
				if (found != null)
				{
					inbox.Remove(found);
					return found;
				}
				game.Frames(0.2f);
				string reply = Listen();
				if (reply.Length == 0) continue;
				var message = JsonSerializer.Deserialize<Dictionary<string, string>>(reply);
				inbox.Add(message["com"] == "mess" ? message["data"] : reply);
			}
			return null;
		}

		/// <summary>Takes the board from a trace: each checker's last point (mirrored when the other side sent it).</summary>
		public void SeeBoard(string trace, bool mirrored = true)
		{
			Board = Points(trace).Select(points => mirrored ? -points.Last() : points.Last()).ToArray();
		}

		/// <summary>A turn: the moving checkers follow their paths (one point a frame), the others stay.</summary>
		public string Turn(Dictionary<int, Vector2[]> paths)
		{
			string trace = "";
			for (int i = 0; i < Board.Length; i++)
			{
				Vector2[] path;
				if (!paths.TryGetValue(i, out path)) path = new[] { Board[i] };
				trace += "checker" + string.Concat(path.Select(p => F(p.x) + "," + F(p.y) + ";"));
				Board[i] = path.Last();
			}
			return trace;
		}

		static string F(float v)
		{
			return v.ToString("#0.###", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The points of each checker in a trace (checker x,y[,spin];x,y;...checker ...).</summary>
	static Vector2[][] Points(string trace)
	{
		return trace.Split(new[] { "checker" }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(p => p.Split(',')).Select(w => new Vector2(float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture))).ToArray()).ToArray();
	}

	static bool OnBoard(Vector2 p)
	{
		return Mathf.Abs(p.x) <= Checker.border_size && Mathf.Abs(p.y) <= Checker.border_size;
	}

	/// <summary>From b to e in n steps.</summary>
	static Vector2[] Line(Vector2 b, Vector2 e, int n)
	{
		return Enumerable.Range(0, n + 1).Select(k => Vector2.Lerp(b, e, k / (float)n)).ToArray();
	}

	static int Count(List<string> log, string command, string uid)
	{
		lock (log) return log.Count(l => l.StartsWith("/command/ " + command + " uid=" + uid + " "));
	}

	static NetGame Duel { get { return NetGame.instance; } }

	static Checker[] Pieces(PlayerInfo owner)
	{
		return CheckManager.checkers.Where(c => c != null && c.player == owner && !c.finishAnimation).ToArray();
	}

	/// <summary>Alice from the start to the map line (main menu, login and catalogs, "Play online"); Bob logged in.</summary>
	static Opponent OnTheMapLine(GameHarness game)
	{
		game.OpenMapLine();
		return new Opponent(game.Server, "Bob");
	}

	/// <summary>Alice (the game) taps Play on the first map; Bob gets ready on the same map and bet; both are paired
	/// and NetGame starts: tags exchanged, Bob sends his start position and Alice, paired first, has the first turn.</summary>
	static void PlayAgainst(GameHarness game, Opponent bob, List<string> serverLog)
	{
		string alice = ConnectionManager.ClientToken.ToString();
		int confirms = Count(serverLog, "invite_confirm", alice);
		Assert.True(game.Tap("Play"));
		Assert.True(game.Until(() => GameHarness.Current is InterfaceWaitEnemy && Count(serverLog, "change_ready_status", alice) > 0, 5));
		Assert.Equal("OK", bob.Command("change_ready_status", "new_status", "1", "map", "0", "bet", "25"));

		// The server pairs them: the longer waiter (Alice) goes first.
		string invite = bob.Await(game, "{\"com\":\"battle_invite\"");
		Assert.Contains("\"type\":\"map\",\"bet\":\"25\",\"map\":\"0\"", invite);
		Assert.Contains("\"first\":\"0\"", invite);
		Assert.Contains("\"opp\":\"" + alice + "\"", invite);
		bob.Command("invite_confirm", "confirm_invite", "1");
		Assert.NotNull(bob.Await(game, "{\"com\":\"battle_start\""));
		Assert.True(game.Until(() => GmMaster.ins is NetGame && GameHarness.Current is InterfaceGame, 10));
		Assert.Equal(confirms + 1, Count(serverLog, "invite_confirm", alice));

		string[] tag = bob.Await(game, NetGame.HERE_MY_TAG + "#").Split('#');
		Assert.Equal("Alice", tag[2]);
		bob.Send(NetGame.HERE_MY_TAG, "4242#Bob#(0.1,0.2,0.9)#(0.9,0.6,0.1)#non#non");
		string[] start = bob.Await(game, NetGame.START_GAME + "#").Split('#');
		Assert.Equal(new[] { tag[1], "Alice", "non" }, start.Skip(1).Take(3));
		bob.Send(NetGame.START_POSITION, BobsStartPosition);
		bob.SeeBoard(BobsStartPosition, false);
		Assert.True(game.Until(() => GmMaster.State == GameState.readyToMove, 10));
		game.Frames(2f); // the pieces' create animation
	}

	/// <summary>Bob's turn in which he throws each of his pieces still on the board off its bottom edge.</summary>
	static string ThrowOwnPiecesOff(Opponent bob)
	{
		var paths = new Dictionary<int, Vector2[]>();
		for (int i = 0; i < bob.Board.Length; i++)
			if (OnBoard(bob.Board[i]) && bob.Board[i].y < 0) paths[i] = Line(bob.Board[i], new Vector2(bob.Board[i].x, -5f), 10);
		return bob.Turn(paths);
	}

	static string Shown(string labelName)
	{
		Label label = UnityEngine.Object.FindObjectsOfType<Label>().First(l => l.name == labelName);
		return label.labelMesh.text;
	}

	static GameHarness Start(List<string> serverLog)
	{
		var game = new GameHarness();
		game.Server.Log = line => { lock (serverLog) serverLog.Add(line); };
		PlayerPrefs.SetString("player_name", "Alice");
		return game;
	}

	[Fact]
	public void PairedPlayersSeeEachOtherAndAFlickOnEachSideMovesTheCheckersOnTheOther()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			Opponent bob = OnTheMapLine(game);
			int lives = Settings.Lives;
			PlayAgainst(game, bob, server);
			PlayerInfo alice = Duel.playerA, enemy = Duel.playerB;

			// Each sees the other's name and colour: Alice, first, takes the colours Bob's tag gives (his own, then hers).
			Assert.Equal("Bob", enemy.Name);
			Assert.Equal(4242, enemy.Tag);
			Assert.Equal(1, GmMaster.current_first);
			Assert.Equal(new Color(0.1f, 0.2f, 0.9f), enemy.pl_color);
			Assert.Equal(new Color(0.9f, 0.6f, 0.1f), alice.pl_color);
			Assert.All(Pieces(enemy), c => Assert.Equal(enemy.pl_color, c.color));
			Assert.Equal(lives - 25, Settings.Lives);

			// Bob's start position, mirrored: his pieces at the top, Alice's at the bottom; Alice moves first.
			Assert.Same(alice, GmMaster.CurrentPlayer);
			Checker[] board = CheckManager.checkers;
			Assert.Equal(new[] { 3, 3, 1, 3, 3, 1 }, board.Select(c => c.size));
			for (int i = 0; i < 6; i++)
			{
				Assert.Same(i < 3 ? enemy : alice, board[i].player);
				Assert.Equal(-bob.Board[i], (Vector2)board[i].transform.localPosition);
			}

			// Alice flicks her left piece up the board: the move goes to Bob as your_turn with its trace.
			game.Flick(board[5], new Vector2(0, -1.2f));
			string[] turn = bob.Await(game, NetGame.YOUR_TURN + "#").Split('#');
			Vector2[][] trace = Points(turn[1]);
			Assert.Equal(6, trace.Length);
			Assert.True(trace[5][0].y < -1.5f && trace[5].Max(p => p.y) > 0f);
			for (int i = 0; i < 6; i++)
				if (board[i] != null && !board[i].finishAnimation) Assert.True((trace[i].Last() - (Vector2)board[i].transform.localPosition).magnitude < 0.001f);
			Assert.Equal(GameState.waitEnemyTurn, GmMaster.State);
			Assert.Same(enemy, GmMaster.CurrentPlayer);

			// The scores agree with the trace: a piece that left the board scores its size for the other side.
			bob.SeeBoard(turn[1]);
			Func<int, int> size = i => new[] { 3, 3, 1 }[i % 3];
			Assert.Equal(Enumerable.Range(0, 3).Where(i => !OnBoard(bob.Board[i])).Sum(size), alice.Points);
			Assert.Equal(Enumerable.Range(3, 3).Where(i => !OnBoard(bob.Board[i])).Sum(size), enemy.Points);
			int alicePoints = alice.Points, bobPoints = enemy.Points;

			// Bob's turn: his piece runs up to one of Alice's and knocks it off the top of his board.
			int mine = Enumerable.Range(0, 3).First(i => OnBoard(bob.Board[i]));
			int hers = Enumerable.Range(3, 3).First(i => OnBoard(bob.Board[i]));
			Vector2 from = bob.Board[mine], target = bob.Board[hers], way = (target - from).normalized;
			Vector2 stop = target - way * 0.6f;
			Checker moved = board[mine], hit = board[hers];
			Assert.NotNull(moved);
			Assert.NotNull(hit);
			string bobsTurn = bob.Turn(new Dictionary<int, Vector2[]> {
				{ mine, Line(from, stop, 15) },
				{ hers, Enumerable.Repeat(target, 15).Concat(Line(target, target + way * 6f, 15)).ToArray() } });
			bob.Send(NetGame.YOUR_TURN, bobsTurn + "#3.5");

			// It is replayed on Alice's board: Bob's piece moves there, hers leaves the board and Bob scores its size;
			// then it is Alice's turn again.
			Assert.True(game.Until(() => GmMaster.State == GameState.readyToMove, 10));
			Assert.Same(alice, GmMaster.CurrentPlayer);
			Assert.True(((Vector2)moved.transform.localPosition + stop).magnitude < 0.01f);
			Assert.True(hit == null || hit.finishAnimation);
			Assert.Equal(bobPoints + size(hers), enemy.Points);
			Assert.Equal(alicePoints, alice.Points);
			Assert.Equal(3.5f, enemy.tm_turns);
		}
	}

	[Fact]
	public void SecondRoundFollowsTheFirstAndTheWinnerGetsThePrize()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			Opponent bob = OnTheMapLine(game);
			int lives = Settings.Lives, matches = Settings.Matches, wins = Settings.Wins;
			PlayAgainst(game, bob, server);
			string alice = ConnectionManager.ClientToken.ToString();

			// Alice lets her turn time run out: the board goes to Bob as it stands.
			Assert.True(game.Until(() => GmMaster.State == GameState.waitEnemyTurn, 25));
			bob.SeeBoard(bob.Await(game, NetGame.YOUR_TURN + "#").Split('#')[1]);

			// Bob throws his pieces off the board: the first round is Alice's, 7 : 0, and she is ready for the next.
			bob.Send(NetGame.YOUR_TURN, ThrowOwnPiecesOff(bob) + "#2");
			Assert.NotNull(bob.Await(game, NetGame.NEXT_ROUND + "#"));
			Assert.Equal(7, Duel.playerA.points[0]);
			Assert.Equal(0, Duel.playerB.points[0]);

			// When Bob is ready too, Alice sets the start position again and Bob has the first turn of round 2;
			// both score badges start again at 0.
			bob.Send(NetGame.NEXT_ROUND, "0");
			bob.SeeBoard(bob.Await(game, NetGame.START_POSITION + "#").Split('#')[1]);
			Assert.True(game.Until(() => Duel.round == 2 && GmMaster.State == GameState.waitEnemyTurn, 5));
			Assert.Equal(6, Pieces(Duel.playerA).Length + Pieces(Duel.playerB).Length);
			Assert.Equal("0", Shown("playerAPoints"));
			Assert.Equal("0", Shown("playerBPoints"));

			// Bob throws his pieces off again: Alice wins the duel, 14 : 0, and gets the prize (twice the stake).
			bob.Send(NetGame.YOUR_TURN, ThrowOwnPiecesOff(bob) + "#2");
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWin, 10));
			InterfaceWin win = (InterfaceWin)GameHarness.Current;
			Assert.Equal(InterfaceWin.WinState.winGame, win.winState);
			Assert.Equal(14, win.playerA_total);
			Assert.Equal(0, win.playerB_total);
			Assert.Equal(50, win.prize_size);
			Assert.Equal(lives - 25 + 50, Settings.Lives);
			Assert.Equal(matches, Settings.Matches);
			Assert.Equal(wins + 1, Settings.Wins);
			Assert.True(game.Until(() => Count(server, "finish_battle", alice) == 1, 3));
		}
	}

	[Fact]
	public void SmileFromTheTrayShowsOnTheOtherSide()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			Opponent bob = OnTheMapLine(game);
			PlayAgainst(game, bob, server);

			// Alice opens the tray and sends a laughing smile.
			Assert.True(game.TapObject("smile(Clone)"));
			game.Frames(1f);
			Assert.True(game.TapObject("laughter(Clone)"));
			Assert.NotNull(bob.Await(game, "make_smile#laughter#"));

			// Bob's smile comes up on Alice's screen.
			Transform love = SmileManager.ins.ShowingSmiles[(int)SmileManager.SmileNames.love];
			Assert.False(love.gameObject.activeSelf);
			Assert.Equal("MessageSended#make_smile", bob.Command("send_message", "target_contact_id", ConnectionManager.ClientToken.ToString(),
				"message", "make_smile#love#0"));
			Assert.True(game.Until(() => love.gameObject.activeSelf, 5));
		}
	}

	[Fact]
	public void LeavingTheDuelLosesItAndTheOtherSideWins()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			Opponent bob = OnTheMapLine(game);
			int lives = Settings.Lives, wins = Settings.Wins;
			PlayAgainst(game, bob, server);
			string alice = ConnectionManager.ClientToken.ToString();

			// Bob leaves: Alice wins and gets the prize.
			bob.Send(NetGame.OPPONENT_LEAVE, "4242");
			Assert.True(game.Until(() => GameHarness.Current is InterfaceWin, 10));
			InterfaceWin win = (InterfaceWin)GameHarness.Current;
			Assert.Equal(InterfaceWin.WinState.winGame, win.winState);
			Assert.Equal(50, win.prize_size);
			Assert.Equal(lives - 25 + 50, Settings.Lives);
			Assert.Equal(wins + 1, Settings.Wins);
			Assert.True(game.Until(() => Count(server, "finish_battle", alice) == 1, 3));
			bob.Command("finish_battle", "duel_id", GmMaster.duel_id, "battle_result", "3");

			// Next goes back to the map line, where they are paired again; this time Alice leaves from the pause
			// screen: Bob is told, and she keeps nothing of her stake.
			Assert.True(game.Until(() => GameHarness.LabelOf("+ Prize: 50") != null, 10));
			game.Frames(2f);
			Assert.True(game.Tap("Next"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMapLine, 5));
			game.Frames(3f);
			// The win opened the second map and the line moved to it; Bob waits on the first.
			Assert.True(game.Tap("1"));
			game.Frames(1.5f);
			lives = Settings.Lives;
			int matches = Settings.Matches;
			PlayAgainst(game, bob, server);
			int tag = Duel.playerA.Tag;
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Until(() => GameHarness.Current is InterfacePauseMenu, 5));
			game.Frames(1f);
			Assert.True(game.Tap("Yes"));
			Assert.NotNull(bob.Await(game, NetGame.OPPONENT_LEAVE + "#" + tag + "#"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 5));
			Assert.Null(GmMaster.ins);
			Assert.Equal(lives - 25, Settings.Lives);
			Assert.Equal(matches - 1, Settings.Matches);
			Assert.Equal(2, Count(server, "finish_battle", alice));
		}
	}

	[Fact]
	public void ServerGoneDuringTheDuelShowsTheLostConnectionInTheMenu()
	{
		if (Isolated.Enter(this)) return;
		var server = new List<string>();
		using (var game = Start(server))
		{
			Opponent bob = OnTheMapLine(game);
			int lives = Settings.Lives, loses = Settings.Loses;
			PlayAgainst(game, bob, server);
			game.Server.Stop();
			// The game goes back to the main menu, which shows that it is connecting again.
			string connecting = Localization.GetString("_CONNECTING_SERVER") + "    \\ ";
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && GameHarness.LabelOf(connecting) != null
				&& GameHarness.LabelOf(connecting).renderer.enabled, 40));
			Assert.Null(GmMaster.ins);
			Assert.False(ConnectionManager.IsConnected);
			// The broken duel counts as lost: the stake stays taken.
			Assert.Equal(lives - 25, Settings.Lives);
			Assert.Equal(loses + 1, Settings.Loses);
		}
	}
}
