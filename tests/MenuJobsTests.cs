using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// First start, tutorial and the menu screens, played from the start with a player's input.
/// </summary>
public class MenuJobsTests
{
	[Fact]
	public void TutorialEndsInTheMainMenuWithTrainingSavedAsSeen()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness(seenTutorial: false))
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceDemo && TrainingGame.instance != null, 10));
			float demoStart = Host.Time;
			// The finger demo plays; its StartTrainingGame event sets the pieces out for the player.
			Predicate<Checker> mine = c => c != null && c.player == GmMaster.CurrentPlayer && c.checkerCollider != null
				&& c.animation["createAnimation"].time == 0;
			Assert.True(game.Until(() => GmMaster.State == GameState.readyToMove && CheckManager.checkers != null && Array.Exists(CheckManager.checkers, mine), 15));
			Assert.True(Host.Time - demoStart > 6f);

			// The player's piece is below the opponent's: pulled down, it flies up and knocks it off.
			game.Flick(Array.Find(CheckManager.checkers, mine), new Vector2(0, -1.4f));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 15));
			Assert.False(Settings.NeedShowTraining);
			Assert.Contains("i\tneed_show_training\t0", File.ReadAllText(game.PrefsPath));
		}
	}

	[Fact]
	public void SettingsSwitchIsKeptInPlayerPrefs()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 10));
			game.Frames(1f);
			Assert.True(game.TapObject("button_Settings"));
			Assert.True(game.Until(() => GameHarness.Current != null && GameHarness.Current.GetType().Name == "InterfaceSettings" && GameHarness.Current.is_started, 5));
			game.Frames(1f);
			Assert.True(Settings.SoundEnabled);
			Assert.True(game.Tap("Sound"));
			Assert.False(Settings.SoundEnabled);
			Assert.Contains("i\tsound_enabled\t0", File.ReadAllText(game.PrefsPath));

			// Back returns to the main menu.
			game.Key(KeyCode.Escape);
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 5));
		}
	}

	[Fact]
	public void NameTypedOnTheKeyboardBecomesTheName()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			game.Frames(1f);
			Assert.True(game.Tap("Profile"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceProfile && GameHarness.Current.is_started, 5));
			game.Frames(1f);
			Assert.Equal(string.Empty, Settings.Name);

			// The keyboard opens on the "Set Name" prompt: the player deletes it and types a name.
			Assert.True(game.Tap("Set Name"));
			for (int i = 0; i < "Set Name".Length; i++) game.Key(KeyCode.Backspace);
			Host.TypeText("Alice");
			game.Frames(0.1f);
			Assert.NotNull(GameHarness.LabelOf("Alice "));
			var sent = new System.Collections.Concurrent.ConcurrentQueue<string>();
			game.Server.Log = sent.Enqueue;
			game.Key(KeyCode.Return);

			Assert.Equal("Alice", Settings.Name);
			Assert.Contains("s\tplayer_name\tAlice", File.ReadAllText(game.PrefsPath));
			Assert.True(game.Until(() => Array.Exists(sent.ToArray(), l => l.Contains("set_start_data")), 5));
		}
	}
}
