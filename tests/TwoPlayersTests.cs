using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hot-seat match (main menu "2 players"): both players flick on one device, player B from the
/// upside-down half; turns of 20 s, two rounds, then the result screen.
/// </summary>
public class TwoPlayersTests
{
	/// <summary>Taps "2 players" on the main menu and waits for the first turn.</summary>
	static Game StartMatch(GameHarness game)
	{
		Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 10));
		game.Frames(1.5f);
		Assert.True(game.Tap("2 players"));
		Assert.True(game.Until(() => Game.instance != null && GmMaster.State == GameState.readyToMove && CheckManager.checkers != null, 5));
		return Game.instance;
	}

	static bool Ready(Checker c, PlayerInfo player)
	{
		return c != null && c.player == player && !c.finishAnimation && c.animation != null && c.animation["createAnimation"].time == 0;
	}

	static bool Alive(Checker c)
	{
		return c != null && !c.finishAnimation;
	}

	/// <summary>
	/// The current player flicks the own piece nearest to an enemy piece with nothing between them
	/// straight at it, as the board shows them; then the pieces roll until the next turn or screen.
	/// </summary>
	static void Shoot(GameHarness game)
	{
		PlayerInfo player = GmMaster.CurrentPlayer;
		Assert.True(game.Until(() => CheckManager.checkers != null && CheckManager.checkers.Any(c => Ready(c, player)), 5));
		Checker[] field = CheckManager.checkers;
		Checker from = null;
		Vector2 aim = Vector2.zero;
		float best = float.MaxValue;
		foreach (Checker c in field.Where(c => Ready(c, player)))
		{
			foreach (Checker e in field.Where(e => Alive(e) && e.player == player.enemy))
			{
				Vector2 a = c.transform.position, b = e.transform.position;
				bool clear = field.Where(o => Alive(o) && o != c && o != e).All(o => Distance(o.transform.position, a, b) > 0.5f);
				float d = (b - a).magnitude + (clear ? 0 : 100);
				if (d < best)
				{
					best = d;
					from = c;
					aim = (b - a).normalized;
				}
			}
		}
		int turn = GmMaster.ins.turn;
		game.Flick(from, -aim * TouchController.max_spring_power);
		Assert.True(GmMaster.State == GameState.waitTurnEnding || GmMaster.ins.turn != turn);
		Assert.True(game.Until(() => GmMaster.ins == null || GmMaster.ins.turn != turn || GameHarness.Current is InterfaceWin, 15));
		game.Until(() => GameHarness.Current is InterfaceWin || (GmMaster.State == GameState.readyToMove && CheckManager.checkers != null), 10);
	}

	static float Distance(Vector2 p, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float t = Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / ab.sqrMagnitude);
		return (p - (a + ab * t)).magnitude;
	}

	static string LabelText(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Label>().Single(l => l.name == name && l.gameObject.activeInHierarchy).labelMesh.text;
	}

	[Fact]
	public void FlickKnocksAPieceOfBOffAndAScores()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Game match = StartMatch(game);
			PlayerInfo a = match.playerA, b = match.playerB;
			Assert.Same(a, GmMaster.CurrentPlayer);
			Assert.True(b.is_updown);
			Checker[] field = CheckManager.checkers.ToArray();
			Assert.All(field, c => Assert.True(c.player == a ? c.transform.position.y < 0 : c.transform.position.y > 0));

			Func<Checker[]> lostOfB = () => field.Where(c => c.player == b && !Alive(c)).ToArray();
			for (int shot = 0; shot < 12 && lostOfB().Length == 0; shot++)
			{
				Shoot(game);
			}
			Checker[] lost = lostOfB();
			Assert.NotEmpty(lost);
			Assert.All(lost, c => Assert.True(Mathf.Max(Mathf.Abs(c.transform.localPosition.x), Mathf.Abs(c.transform.localPosition.y)) > Checker.border_size));
			Assert.Equal(lost.Sum(c => c.size), a.Points);
			Assert.Equal(a.Points.ToString(), LabelText("playerAPoints"));
			Assert.Equal(b.Points.ToString(), LabelText("playerBPoints"));
		}
	}

	[Fact]
	public void TurnPassesToTheOtherPlayerWhenTheTimerRunsOut()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Game match = StartMatch(game);
			PlayerInfo a = match.playerA, b = match.playerB;
			game.Frames(18f);
			Assert.Same(a, GmMaster.CurrentPlayer);
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == b, 4));
			Assert.Equal(GameState.readyToMove, GmMaster.State);

			// A's pieces no longer answer (one out of B's reach of 1.2); B's flick plays the turn and
			// gives it back to A.
			Checker mine = CheckManager.checkers.First(c => Ready(c, a) && CheckManager.checkers.All(o => o.player == a || (o.transform.position - c.transform.position).magnitude > 1.2f));
			Vector3 at = mine.transform.position;
			game.Flick(mine, new Vector2(0, -1f));
			game.Frames(0.5f);
			Assert.Equal(at, mine.transform.position);
			Assert.Equal(GameState.readyToMove, GmMaster.State);
			game.Flick(CheckManager.checkers.First(c => Ready(c, b)), new Vector2(0, 1f));
			Assert.Equal(GameState.waitTurnEnding, GmMaster.State);
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == a && GmMaster.State == GameState.readyToMove, 10));
		}
	}

	[Fact]
	public void TwoRoundsThenResultScreenWithNextAndMenu()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Game match = StartMatch(game);
			PlayerInfo a = match.playerA, b = match.playerB;
			int pieces = CheckManager.checkers.Length;
			for (int shot = 0; shot < 40 && match.round == 1; shot++) Shoot(game);

			// Round 2: the same board set up again, B opens it, the round's points start at 0.
			Assert.Equal(2, match.round);
			Assert.Same(b, GmMaster.CurrentPlayer);
			Assert.Equal(pieces, CheckManager.checkers.Count(Alive));
			Assert.Equal(0, a.Points);
			Assert.Equal(0, b.Points);
			Assert.True(a.points[0] > 0 || b.points[0] > 0);
			for (int shot = 0; shot < 40 && GameHarness.Current is InterfaceGame; shot++) Shoot(game);

			Assert.True(GameHarness.Current is InterfaceWin);
			game.Frames(5f);
			int res = a.AllPoints - b.AllPoints;
			Assert.NotNull(GameHarness.LabelOf(Localization.GetString(res > 0 ? "_WIN_PLAYER1" : res < 0 ? "_WIN_PLAYER2" : "_DRAWN_GAME")));
			Assert.Equal(a.points[0].ToString("00"), LabelText("RLabe", "Round 1"));
			Assert.Equal(b.points[0].ToString("00"), LabelText("LLabe", "Round 1"));
			Assert.Equal(a.points[1].ToString("00"), LabelText("RLabe", "Round 2"));
			Assert.Equal(b.points[1].ToString("00"), LabelText("LLabe", "Round 2"));
			Assert.Equal(a.AllPoints.ToString("00"), LabelText("RLabe", "Total"));
			Assert.Equal(b.AllPoints.ToString("00"), LabelText("LLabe", "Total"));

			// Next: a new match on the same device, from round 1 and no points.
			Assert.True(game.Tap("Next"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceGame && GmMaster.State == GameState.readyToMove, 5));
			Assert.Equal(1, match.round);
			Assert.NotSame(a, match.playerA);
			Assert.Same(match.playerA, GmMaster.CurrentPlayer);
			Assert.Equal(0, match.playerA.AllPoints + match.playerB.AllPoints);
			Assert.Equal("0", LabelText("playerAPoints"));

			for (int shot = 0; shot < 80 && GameHarness.Current is InterfaceGame; shot++) Shoot(game);
			Assert.True(GameHarness.Current is InterfaceWin);
			game.Frames(2f);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && GmMaster.ins == null, 5));
		}
	}

	/// <summary>The score next to the row label with this text on the result screen.</summary>
	static string LabelText(string name, string row)
	{
		return GameHarness.LabelOf(row).GetComponentsInChildren<Label>().Single(l => l.name == name).labelMesh.text;
	}

	[Fact]
	public void PauseAndResumeKeepTheMatch()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Game match = StartMatch(game);
			PlayerInfo a = match.playerA, b = match.playerB;
			Shoot(game);
			Assert.Same(b, GmMaster.CurrentPlayer);
			float started = Time.time;
			game.Frames(3f);
			Checker[] field = CheckManager.checkers;
			Vector3[] at = field.Select(c => Alive(c) ? c.transform.position : Vector3.zero).ToArray();
			int[] points = { a.Points, b.Points };
			string shownB = LabelText("playerBPoints");

			Assert.True(game.Tap("Menu"));
			Assert.True(GameHarness.Current is InterfacePauseMenu);
			game.Frames(10f);
			Assert.Same(b, GmMaster.CurrentPlayer);
			Assert.True(game.Tap("Back"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceGame && Interface.comingInterface == null, 3));
			float paused = Time.time - started - 3f;

			Assert.Same(field, CheckManager.checkers);
			Assert.Equal(at, field.Select(c => Alive(c) ? c.transform.position : Vector3.zero).ToArray());
			Assert.Equal(points, new[] { a.Points, b.Points });
			Assert.Equal(shownB, LabelText("playerBPoints"));
			// B's score still faces player B, across the board.
			Assert.Equal(180f, UnityEngine.Object.FindObjectsOfType<Label>().Single(l => l.name == "playerBPoints").transform.localEulerAngles.z, 1);

			// B's timer went on from where it stood: the turn passes 20 s after it began, plus the pause.
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == a, 20));
			Assert.InRange(Time.time - started, 20f + paused - 1f, 20f + paused + 1.5f);
		}
	}
}
