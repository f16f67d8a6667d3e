using System;
using System.IO;
using System.Reflection;
using System.Threading;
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
		Booted.ToMainMenu();
		// An 8-a-side map, so that one shot cannot end the round.
		GmMaster.current_map = Generator.map("8-01").v_idx;
		Cyborg.perfocard = "Rudolf:45:200,40,40:non";
		Cyborg.is_use_perfocard = true;
		// As InterfaceWaitEnemy does with the summon_cyborg answer: InterfaceGame, then Game.Create and
		// Game.RestartWithNetCyborg.
		GmMaster.StartNetBotGame();
		Assert.True(Booted.StepUntil(() => Game.instance != null && GmMaster.State == GameState.readyToMove, 5));

		Assert.True(Cyborg.Alive());
		Assert.True(Cyborg.is_net_affection);
		PlayerInfo bot = Cyborg.Player;
		Assert.Equal(PlayerType.AI, bot.type);
		Assert.Equal("Rudolf", bot.Name);
		Assert.Equal(45, Cyborg.Skill);
		Assert.InRange(bot.pl_color.r, 199.5f / 255, 200.5f / 255);
		Assert.InRange(bot.pl_color.g, 39.5f / 255, 40.5f / 255);
		Assert.InRange(bot.pl_color.b, 39.5f / 255, 40.5f / 255);
		Assert.Equal("non", bot.scheme.name);
		PlayerInfo human = bot.enemy;
		Assert.Equal(PlayerType.player, human.type);

		// When the player has the first turn, its 20 s timer passes the turn to the bot.
		Assert.True(Booted.StepUntil(() => GmMaster.CurrentPlayer == bot && GmMaster.State == GameState.readyToMove, 25));
		Checker[] field = CheckManager.checkers;
		Vector3[] before = new Vector3[field.Length];
		for (int i = 0; i < field.Length; i++) before[i] = field[i].transform.position;

		// The bot presses, pulls and releases by itself, well within its own 20 s.
		Assert.True(Booted.StepUntil(() => GmMaster.State == GameState.waitTurnEnding, 10));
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

		// The pieces roll, stop, and the turn passes back to the player.
		Assert.True(Booted.StepUntil(() => GmMaster.CurrentPlayer == human && GmMaster.State == GameState.readyToMove, 15));
		Assert.True(flicked == null || flicked.finishAnimation || (flicked.transform.position - before[index]).magnitude > 0.5f);
		Assert.True(Cyborg.Alive());

		GmMaster.Stop();
		Booted.Frames(2);
		Assert.False(Cyborg.Alive());
		GmMaster.Reset();
	}

	[Fact]
	public void TwoPlayerGameHasNoBot()
	{
		Booted.ToMainMenu();
		GmMaster.StartTwoPlayersGame();
		Assert.True(Booted.StepUntil(() => Game.instance != null && GmMaster.State == GameState.readyToMove, 5));

		Assert.Equal(PlayerType.player, Game.instance.playerA.type);
		Assert.Equal(PlayerType.player, Game.instance.playerB.type);
		Assert.False(Cyborg.Alive());
		Assert.False(Cyborg.is_net_affection);
		Assert.Null(Cyborg.Player);
		Assert.False(Cyborg.NoSlice());
		Assert.True(GmMaster.isGameLocal);

		// The turn passes on the timer; no bot answers the round, the turn or a smile.
		CyborgEmotions.HappenSmileCome(SmileManager.SmileNames.love);
		Assert.True(Booted.StepUntil(() => GmMaster.CurrentPlayer == Game.instance.playerB, 25));
		Assert.False(Cyborg.Alive());
		Assert.Equal(-1, SmileManager.ins.show_smile_index);

		GmMaster.Stop();
		Booted.Frames(2);
	}

	/// <summary>
	/// The game booted once for these tests, the way the example boots it, against the server
	/// stand-in on a free loopback port.
	/// </summary>
	static class Booted
	{
		static GameServerStandIn.GameServer server;

		static void Boot()
		{
			Host.Reset();
			// World.Awake runs Generator.initiate, which appends to the map table: start it empty in
			// case MapsTests built it already.
			typeof(Generator).GetField("__cnt_maps", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			server = new GameServerStandIn.GameServer();
			// The client counts its 30 s poll limit in game time, which runs faster than real time here.
			server.PollHoldSeconds = 0.1;
			server.Start();

			string dir = Path.Combine(Path.GetTempPath(), "cyborg_tests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.ResourcesRoot = FindResources();
			Host.PrefsPath = Path.Combine(dir, "player.prefs");
			WinPlugin.BaseFunctions.PreferencesFile = Path.Combine(dir, "player.plugin");
			Host.SetScreenSize(1280, 720);
			PlayerPrefs.SetInt("clergy_rank", 1);
			PlayerPrefs.SetString("cler_server", server.Url);
			PlayerPrefs.SetInt("need_show_training", 0);
			PlayerPrefs.Save();

			Host.RegisterScene("preloader", delegate { });
			Host.RegisterScene("gamescene", delegate {
				GameObject main = new GameObject("MainCamera");
				main.AddComponent<Camera>().orthographic = true;
				main.AddComponent<MainCamera>();
				new GameObject("InterfaceCamera").AddComponent<InterfaceCamera>();
				new GameObject("Control").AddComponent<Control>();
				new GameObject("SoundEffects", typeof(AudioSource)).AddComponent<SoundEffects>();
				new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
				new GameObject("MaxNickPluginSystem").AddComponent<BaseComponentClass>();
				new GameObject("World").AddComponent<World>();
			});
			Application.LoadLevel("gamescene");
		}

		/// <summary>Boots once, ends any game and waits for the main menu and the login.</summary>
		public static void ToMainMenu()
		{
			if (World.instance == null) Boot();
			if (GmMaster.ins != null)
			{
				GmMaster.Stop();
				Frames(2);
			}
			if (!(Interface.currentInterface is InterfaceMainMenu) && Interface.comingInterface == null)
			{
				Interface.Create<InterfaceMainMenu>(true);
			}
			Assert.True(StepUntil(() => Interface.currentInterface is InterfaceMainMenu && Interface.comingInterface == null
				&& ConnectionManager.IsConnected, 15));
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Step();
		}

		/// <summary>Runs 50 frames a game second until the condition holds; false after the time.</summary>
		public static bool StepUntil(Func<bool> done, float seconds)
		{
			for (float t = 0; t < seconds; t += 0.02f)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		static void Step()
		{
			Host.Step(0.02f);
			// Lets the loopback requests keep pace with game time.
			Thread.Sleep(1);
		}

		static string FindResources()
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !Directory.Exists(Path.Combine(dir, "002_NativeDialogModes", "Resources")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return Path.Combine(dir ?? ".", "002_NativeDialogModes", "Resources");
		}
	}
}
