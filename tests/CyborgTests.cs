using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The computer opponent: set going as Game.RestartWithNetCyborg does, it plays its turn through
/// TouchController as a hand would; in a two-player game on one device there is no bot.
/// </summary>
public class CyborgTests
{
	[Fact]
	public void BotTakesItsTurnByItself()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			// An 8-a-side map, so that one shot cannot end the round.
			GmMaster.current_map = Generator.map("8-01").v_idx;
			// As InterfaceWaitEnemy does with the server's summon_cyborg answer: InterfaceGame, then
			// Game.Create and Game.RestartWithNetCyborg.
			Cyborg.perfocard = "Rudolf:45:200,40,40:non";
			Cyborg.is_use_perfocard = true;
			GmMaster.StartNetBotGame();
			Assert.True(game.Until(() => Game.instance != null && GmMaster.State == GameState.readyToMove, 5));

			Assert.True(Cyborg.Alive());
			Assert.True(Cyborg.is_net_affection);
			PlayerInfo bot = Cyborg.Player;
			Assert.Equal(PlayerType.AI, bot.type);
			Assert.Equal("Rudolf", bot.Name);
			Assert.Equal(45, Cyborg.Skill);
			Assert.InRange(bot.pl_color.r, 199.5f / 255, 200.5f / 255);
			Assert.InRange(bot.pl_color.g, 39.5f / 255, 40.5f / 255);
			Assert.Equal("non", bot.scheme.name);
			PlayerInfo human = bot.enemy;
			Assert.Equal(PlayerType.player, human.type);

			if (GmMaster.CurrentPlayer == human)
			{
				// The player has the first turn: a flick up the board, then the turn goes to the bot.
				Predicate<Checker> ready = c => c != null && c.player == human && c.checkerCollider != null
					&& c.animation["createAnimation"].time == 0;
				Assert.True(game.Until(() => Array.Exists(CheckManager.checkers, ready), 5));
				game.Flick(Array.Find(CheckManager.checkers, ready), new Vector2(0, -1f));
			}
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == bot && GmMaster.State == GameState.readyToMove, 25));
			Checker[] field = CheckManager.checkers;
			Vector3[] before = new Vector3[field.Length];
			for (int i = 0; i < field.Length; i++) before[i] = field[i] != null ? field[i].transform.position : Vector3.zero;

			// The bot presses, pulls and releases by itself, well within its 20 s turn.
			Assert.True(game.Until(() => GmMaster.State == GameState.waitTurnEnding, 10));
			Checker flicked = null;
			int moving = 0;
			for (int i = 0; i < field.Length; i++)
			{
				if (field[i] != null && field[i].rigidbody.velocity.sqrMagnitude > 0f)
				{
					moving++;
					flicked = field[i];
				}
			}
			Assert.Equal(1, moving);
			Assert.Same(bot, flicked.player);
			int index = Array.IndexOf(field, flicked);

			// The pieces roll and stop, and the turn passes back to the player.
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == human && GmMaster.State == GameState.readyToMove, 15));
			Assert.True(flicked == null || flicked.finishAnimation || (flicked.transform.position - before[index]).magnitude > 0.5f);
			Assert.True(Cyborg.Alive());

			GmMaster.Stop();
			game.Frames(0.1f);
			Assert.False(Cyborg.Alive());
		}
	}

	[Fact]
	public void TwoPlayerGameHasNoBot()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 10));
			GmMaster.StartTwoPlayersGame();
			Assert.True(game.Until(() => Game.instance != null && GmMaster.State == GameState.readyToMove, 5));

			Assert.Equal(PlayerType.player, Game.instance.playerA.type);
			Assert.Equal(PlayerType.player, Game.instance.playerB.type);
			Assert.False(Cyborg.Alive());
			Assert.False(Cyborg.is_net_affection);
			Assert.Null(Cyborg.Player);
			Assert.False(Cyborg.NoSlice());
			Assert.True(GmMaster.isGameLocal);

			// The turn passes on the timer; no bot answers the round, the turn or a smile.
			CyborgEmotions.HappenSmileCome(SmileManager.SmileNames.love);
			Assert.True(game.Until(() => GmMaster.CurrentPlayer == Game.instance.playerB, 25));
			Assert.False(Cyborg.Alive());
			Assert.Equal(-1, SmileManager.ins.show_smile_index);
		}
	}

	[Fact]
	public void ShotPredictionMeetsTheTargetWhereTheDiscsTouch()
	{
		Host.Reset();
		C2Collision.initiate();
		// Head-on (normal angle 0) is the table's first sample: the target is driven straight on.
		PWComposit headOn = C2Collision.GetCompositByNormal(0f, 0, 0);
		Assert.Equal(0f, headOn.tnorm);
		Assert.Equal(0f, headOn.t_Dan);

		// A shot 0.1 rad off the line of centres: the shell stops where the two discs touch.
		C2Collision shot = new C2Collision {
			ck_shell = Utils.Create<Checker>(null, "shell"), ck_targ = Utils.Create<Checker>(null, "target"),
			s_pos = Vector2.zero, t_pos = new Vector2(2f, 0f), s_rad = C2Collision.rads[0], t_rad = C2Collision.rads[0] };
		shot.sym_angles_for_direction(0.1f, 5f);
		Assert.Equal(shot.s_rad + shot.t_rad, (shot.t_pos - shot.sym_collpos).magnitude, 4);
	}
}
