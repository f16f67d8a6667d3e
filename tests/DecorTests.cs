/*
 * Drives the whole game through GameHarness to check themes. It covers buying a theme with
 * Settings.Lives, keeping the choice in PlayerPrefs across a restart, and refusing a purchase the
 * player cannot afford. It also checks that the theme's background object
 * (SchemsManager.ins.bg_object) is built for and bound to each screen, that its creatures answer
 * taps, and that games use its checker skins and board. PlayerWith must run before a harness is
 * created, since it writes the prefs file the harness is pointed at. Navigation goes through
 * TapWhenShown, OpenThemes and Preview, which press on screen like a player. Screen checks go
 * through AssertBackgroundOn, which also gets past the sign-in reminder on the way to the main
 * menu.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Themes (main menu, Themes: InterfaceDecorLine, SchemsManager): buying and selecting a theme with checkers, its
/// animated background on the screens it serves, its creatures, and its checkers and board in games.
/// </summary>
public class DecorTests
{
	/// <summary>
	/// The index here is the theme's index everywhere in these tests: the btag on the Themes line,
	/// SchemsManager.schemes and the arrays below. Entry 0 ("non") has no background type, so theme
	/// 0 is never passed to AssertBackgroundOn, where a null type could never match an object.
	/// </summary>
	static readonly string[] Names = { "non", "cat", "sea", "meadow" };
	static readonly Type[] Backgrounds = { null, typeof(AnimBGCats), typeof(AnimBGSea), typeof(AnimBGMeadow) };

	/// <summary>A folder for the harness with PlayerPrefs written before the start, as a device that has them.</summary>
	static string PlayerWith(int lives, string owned = null, string selected = null)
	{
		// A new GUID per call gives every test its own folder, so no prefs carry over between
		// tests.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// Set before any PlayerPrefs call below, so the writes and Save go to this folder's file;
		// the same dir is then given to GameHarness.
		Host.PrefsPath = Path.Combine(dir, "player.prefs");
		PlayerPrefs.SetInt("lives", lives);
		// A null argument leaves the key unwritten, so the game falls back to its own default.
		// available_schemes is a ';'-separated list of names, and decor_scheme holds one name.
		if (owned != null) PlayerPrefs.SetString("available_schemes", owned);
		if (selected != null) PlayerPrefs.SetString("decor_scheme", selected);
		PlayerPrefs.Save();
		return dir;
	}

	/// <summary>
	/// Null until SchemsManager has an instance, so the predicates that poll it just keep failing
	/// until then, instead of throwing.
	/// </summary>
	static AnimatedBG Background { get { return SchemsManager.ins != null ? SchemsManager.ins.bg_object : null; } }

	static void TapWhenShown(GameHarness game, string label)
	{
		// The failure message names the screen that was current, which is the useful clue when a
		// label never appears.
		Assert.True(game.Until(() => GameHarness.LabelOf(label) != null, 5), label + " not shown on " + GameHarness.Current);
		game.Tap(label);
	}

	static bool Under(Transform t, Transform ancestor)
	{
		// Includes t itself, so a transform counts as under itself.
		for (; t != null; t = t.parent) if (t == ancestor) return true;
		return false;
	}

	/// <summary>Taps the theme's checker on the Themes line where it shows (stepping along the line while it is
	/// off screen) and lets the line settle: its background is previewed and the labels show its price or state.</summary>
	static void Preview(GameHarness game, int index)
	{
		Camera cam = InterfaceCamera.instance.camera;
		// Each tap moves the line toward the nearest visible theme, so Names.Length tries are
		// enough to walk from one end to the other.
		for (int step = 0; step < Names.Length; step++)
		{
			// Takes the line's active "sprite" buttons under the current screen with their screen
			// position and radius in pixels: half the collider's world height times pixels per
			// world unit, Screen.height / (2 * orthographicSize). Example: size.y 2, scale 1,
			// orthographicSize 5, 800 px high gives r = 2 * 1 * 0.5 * 800 / 10 = 80 px.
			var maps = UnityEngine.Object.FindObjectsOfType<ButtonCollider>()
				.Where(b => b.name == "sprite" && b.gameObject.activeInHierarchy && Under(b.transform, GameHarness.Current.transform))
				.Select(b => new { b.btag, at = (Vector2)cam.WorldToScreenPoint(b.transform.position), r = b.size.y * b.transform.lossyScale.y * 0.5f * Screen.height / (2 * cam.orthographicSize) })
				.Where(m => m.at.y + m.r > 2 && m.at.y - m.r < Screen.height - 2).ToList();
			// The closest btag wins, and on a tie OrderBy keeps the earlier one. Tapping a
			// neighbour while the target is off screen steps the line toward it.
			var map = maps.OrderBy(m => Math.Abs(m.btag - index)).First();
			// Clamping y taps a half-visible sprite at the screen's edge pixel rather than off
			// screen.
			Host.MouseMove(new Vector2(map.at.x, Mathf.Clamp(map.at.y, 1, Screen.height - 1)));
			Host.MouseButton(true);
			game.Frames(0.1f);
			Host.MouseButton(false);
			// The line needs this time to slide and settle before positions are read again or
			// labels are checked.
			game.Frames(2.5f);
			// Returns only after the tapped sprite was the target itself; otherwise the loop
			// measures again from the new line position.
			if (map.btag == index) return;
		}
		throw new InvalidOperationException("theme " + index + " not reached on the line");
	}

	static void OpenThemes(GameHarness game)
	{
		TapWhenShown(game, "Themes");
		// The Selected label shows once the line shows a theme, which marks the screen as ready;
		// the extra frames let it finish coming in.
		Assert.True(game.Until(() => GameHarness.Current is InterfaceDecorLine && GameHarness.LabelOf("Selected") != null, 5), "Themes: " + GameHarness.Current);
		game.Frames(2f);
	}

	/// <summary>The screen comes, and the theme's background is built for it and shown.</summary>
	static void AssertBackgroundOn(GameHarness game, int theme, string screen)
	{
		// Only the way to the main menu can be interrupted by the reminder screen.
		if (screen == "InterfaceMainMenu") PastTheSignInReminder(game);
		// Compared by type name because callers pass the screen as a string.
		Assert.True(game.Until(() => GameHarness.Current != null && GameHarness.Current.GetType().Name == screen, 10), screen + " not reached from " + GameHarness.Current);
		// The background must be the theme's type, bound to the current screen through
		// anim_interface, and active in the hierarchy. A leftover background from the screen
		// before fails the check.
		Assert.True(game.Until(() => Background != null && Background.GetType() == Backgrounds[theme] && Background.anim_interface == GameHarness.Current
			&& Background.gameObject.activeInHierarchy, 8), Names[theme] + " background on " + screen);
	}

	/// <summary>On a way back to the main menu while not signed in to Facebook the game shows its sign-in reminder
	/// (InterfaceRegFB) every third time instead: the player taps its Back and the main menu comes.</summary>
	static void PastTheSignInReminder(GameHarness game)
	{
		// The result is ignored: if neither screen comes, the caller's own wait reports the
		// failure with its message.
		game.Until(() => GameHarness.Current is InterfaceMainMenu || GameHarness.Current is InterfaceRegFB, 10);
		if (!(GameHarness.Current is InterfaceRegFB)) return;
		// Waits a moment so the reminder is in place before its Back is looked for.
		game.Frames(1f);
		TapWhenShown(game, "Back");
	}

	/// <summary>Does what leads to the screen; the screen comes with the theme's background.</summary>
	static void Visit(GameHarness game, int theme, string screen, Action act)
	{
		act();
		AssertBackgroundOn(game, theme, screen);
		// A short pause so the next act starts on a settled screen.
		game.Frames(0.3f);
	}

	static void AssertNoErrorIn(GameHarness game)
	{
		lock (game.Log)
			Assert.DoesNotContain(game.Log, l => l.StartsWith("Error") || l.Contains("Exception") || l.Contains("could not be found"));
		lock (Host.MissingResources)
			Assert.DoesNotContain(Host.MissingResources, p => p.StartsWith("Themes/"));
	}

	[Fact]
	public void CatBoughtWithEnoughCheckersStaysOwnedAndSelectedAfterARestart()
	{
		if (Isolated.Enter(this)) return;
		// 5000 is enough for cat, whose price takes Settings.Lives from 5000 to 3000 below.
		string dir = PlayerWith(5000);
		using (var game = new GameHarness(dir: dir))
		{
			var requests = new System.Collections.Generic.List<string>();
			// Collects the server's request lines under a lock; the count taken before Buy lets
			// the check after it look only at requests the purchase caused.
			game.Server.Log = line => { lock (requests) requests.Add(line); };
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			game.Frames(1f);
			OpenThemes(game);
			Preview(game, 1);
			Assert.NotNull(GameHarness.LabelOf("Buy"));
			// The cat's price label, the 2000 that the drop to 3000 below confirms.
			Assert.NotNull(GameHarness.LabelOf("\\    2 000"));
			int sent = requests.Count;

			TapWhenShown(game, "Buy");
			game.Frames(1f);
			Assert.Equal(3000, Settings.Lives);
			Assert.Contains("cat", PlayerPrefs.GetString("available_schemes").Split(';'));
			Assert.Equal("cat", PlayerPrefs.GetString("decor_scheme"));
			Assert.NotNull(GameHarness.LabelOf("Selected"));
			// Buying must also send set_start_data to the server.
			lock (requests) Assert.Contains(requests.Skip(sent), l => l.StartsWith("/command/ set_start_data"));
			AssertBackgroundOn(game, 1, "InterfaceDecorLine");

			// An owned theme is selected at once, for nothing.
			Preview(game, 0);
			TapWhenShown(game, "Select");
			game.Frames(1f);
			Assert.Equal("non", PlayerPrefs.GetString("decor_scheme"));
			Preview(game, 1);
			Assert.Null(GameHarness.LabelOf("Buy"));
			TapWhenShown(game, "Select");
			game.Frames(1f);
			Assert.Equal("cat", PlayerPrefs.GetString("decor_scheme"));
			Assert.Equal(3000, Settings.Lives);
			Application.Quit();

			// The restarted method takes no arguments, so the folder travels through AppContext
			// under this key and is read back in CatAfterTheRestart.
			AppContext.SetData("DecorTests.dir", dir);
			Isolated.Restart(this, nameof(CatAfterTheRestart));
		}
	}

	/// <summary>The program started again on the same files, with no server this time: only what it saved.</summary>
	void CatAfterTheRestart()
	{
		// No server, so everything checked here must come from the saved prefs in the same folder.
		using (var game = new GameHarness(withServer: false, dir: (string)AppContext.GetData("DecorTests.dir")))
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 15));
			Assert.Equal("cat", SchemsManager.user_scheme_name);
			Assert.True(SchemsManager.schemes[1].is_available);
			AssertBackgroundOn(game, 1, "InterfaceMainMenu");
			OpenThemes(game);
			// Sea was never bought, so it still offers Buy, while cat, restored from the prefs,
			// shows Selected.
			Preview(game, 2);
			Assert.NotNull(GameHarness.LabelOf("Buy"));
			Preview(game, 1);
			Assert.NotNull(GameHarness.LabelOf("Selected"));
		}
	}

	[Fact]
	public void TooFewCheckersForAThemeOpenTheShopAndTakeNothing()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			game.Frames(1f);
			int lives = Settings.Lives;
			// A fresh player's lives must be below meadow's 3000 for this test to mean anything.
			Assert.True(lives < 3000);
			OpenThemes(game);
			Preview(game, 3);
			Assert.NotNull(GameHarness.LabelOf("\\    3 000"));
			TapWhenShown(game, "Buy");
			// Without enough lives, Buy opens InterfaceBuyLife. Nothing is paid, meadow stays
			// unowned and the selection stays non.
			Assert.True(game.Until(() => GameHarness.Current is InterfaceBuyLife, 5));
			Assert.Equal(lives, Settings.Lives);
			Assert.False(SchemsManager.schemes[3].is_available);
			Assert.Equal("non", SchemsManager.user_scheme_name);
			// The "None" default makes a missing key read as a string, which cannot contain
			// meadow.
			Assert.DoesNotContain("meadow", PlayerPrefs.GetString("available_schemes", "None"));

			game.Key(KeyCode.Escape);
			Assert.True(game.Until(() => GameHarness.Current is InterfaceDecorLine, 5));
		}
	}

	/// <summary>Flicks the current player's checkers off the board, away from its centre, until the game ends.</summary>
	static void PlayToTheEnd(GameHarness game)
	{
		// At most 300 rounds of 0.2 frames each; the loop stops as soon as InterfaceWin shows.
		for (int i = 0; i < 300 && !(GameHarness.Current is InterfaceWin); i++)
		{
			var all = UnityEngine.Object.FindObjectsOfType<Checker>().Where(c => c.player != null && c.gameObject.activeInHierarchy && !c.finishAnimation).ToList();
			Checker mine = all.FirstOrDefault(c => c.player == GmMaster.CurrentPlayer);
			// Flicks only on the current player's turn, with the game ready and no checker moving,
			// so a flick is never given mid-roll.
			if (GameHarness.Current is InterfaceGame && mine != null && GmMaster.State == GameState.readyToMove && all.All(c => !c.isMoved))
			{
				// From the board's centre (the parent) to the checker; the flick gets the reverse,
				// length 2. Example: a checker 1 unit right of centre is flicked with (-2, 0).
				Vector2 away = mine.transform.position - mine.transform.parent.position;
				game.Flick(mine, -away.normalized * 2f);
			}
			game.Frames(0.2f);
		}
	}

	[Fact]
	public void EachThemesBackgroundFollowsThePlayerThroughItsScreensWithoutAnError()
	{
		if (Isolated.Enter(this)) return;
		// With the Facebook sign-in's prize, enough for the three themes and not for a map game's 25 checkers afterwards.
		using (var game = new GameHarness(dir: PlayerWith(9010)))
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			game.Frames(1f);
			// The friends screen signs in to Facebook first; the first sign-in pays its prize.
			TapWhenShown(game, "Play with friends");
			Assert.True(game.Until(() => GameHarness.Current is InterfaceFriends, 10), "Friends: " + GameHarness.Current);
			// The first Facebook sign-in adds 1000: 9010 becomes 10010.
			Assert.Equal(10010, Settings.Lives);
			game.Key(KeyCode.Escape);
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 10), "Main menu: " + GameHarness.Current);
			game.Frames(1f);
			OpenThemes(game);
			for (int theme = 1; theme < Names.Length; theme++)
			{
				Preview(game, theme);
				TapWhenShown(game, "Buy");
				game.Frames(1f);
			}
			// The three purchases take 10000 (10010 down to 10); cat is 2000 and meadow 3000, so
			// sea is 5000.
			Assert.Equal(10, Settings.Lives);

			for (int theme = 1; theme < Names.Length; theme++)
			{
				Preview(game, theme);
				// A theme that is already selected, like the last one bought, shows no Select
				// label.
				if (GameHarness.LabelOf("Select") != null) game.Tap("Select");
				Assert.Equal(Names[theme], SchemsManager.user_scheme_name);
				Visit(game, theme, "InterfaceDecorLine", () => { });
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceSettings", () => Assert.True(game.TapObject("button_Settings")));
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceProfile", () => TapWhenShown(game, "Profile"));
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceFriends", () => TapWhenShown(game, "Play with friends"));
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceMapLine", () => TapWhenShown(game, "Play online"));
				// With 10 lives, below a map game's 25, Play on the map line leads to
				// InterfaceBuyLife.
				Visit(game, theme, "InterfaceBuyLife", () => { game.Frames(2f); TapWhenShown(game, "Play"); });
				Visit(game, theme, "InterfaceMapLine", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				// The screen round trip: a two-player game, Escape to pause, Back into the game,
				// play to InterfaceWin, then Escape to the main menu.
				Visit(game, theme, "InterfaceGame", () => TapWhenShown(game, "2 players"));
				Visit(game, theme, "InterfacePauseMenu", () => game.Key(KeyCode.Escape));
				Visit(game, theme, "InterfaceGame", () => TapWhenShown(game, "Back"));
				Visit(game, theme, "InterfaceWin", () => PlayToTheEnd(game));
				Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				// The next theme's Preview needs the Themes line open again.
				OpenThemes(game);
			}
			// Checked once, after every theme's round trip, so an error anywhere in it fails the
			// test.
			AssertNoErrorIn(game);
		}
	}

	static Transform Piece(string name)
	{
		if (Background == null) return null;
		// Looks only at the background's direct children. Instantiated pieces carry Unity's
		// "(Clone)" suffix, and an inactive piece counts as absent.
		foreach (Transform piece in Background.transform)
			if (piece.name == name + "(Clone)" && piece.gameObject.activeInHierarchy) return piece;
		return null;
	}

	static bool PieceIn(string name, string state)
	{
		Transform piece = Piece(name);
		// Reads the state of animator layer 0 only.
		return piece != null && piece.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	/// <summary>Taps the piece within reach (world units of the main camera) of its middle, where no button of the
	/// screen is: a button there would take the tap as well.</summary>
	static void TapClearOfButtons(GameHarness game, Transform piece, float reach)
	{
		Camera cam = MainCamera.mainCamera;
		// Screen rectangles of all enabled, active buttons, each through its own camera (vcam).
		// Min and Max order the two corners, so a flipped scale still gives a proper rectangle.
		var buttons = UnityEngine.Object.FindObjectsOfType<ButtonCollider>().Where(b => b.enabled && b.gameObject.activeInHierarchy && b.vcam != null)
			.Select(b => new { a = (Vector2)b.vcam.WorldToScreenPoint(b.transform.TransformPoint(-b.size * 0.5f)), c = (Vector2)b.vcam.WorldToScreenPoint(b.transform.TransformPoint(b.size * 0.5f)) })
			.Select(r => new { min = Vector2.Min(r.a, r.c), max = Vector2.Max(r.a, r.c) }).ToList();
		// Tries the middle first, then 0.5 and 0.8 of reach in four directions. With reach 1.2
		// that is 0, 0.6 and 0.96 world units from the middle.
		foreach (float d in new[] { 0f, 0.5f, 0.8f })
			foreach (Vector3 dir in new[] { new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0) })
			{
				Vector3 at = piece.position + dir * d * reach;
				Vector2 p = cam.WorldToScreenPoint(at);
				// The point must lie inside the screen and outside every button rectangle.
				if (p.x > 0 && p.y > 0 && p.x < Screen.width && p.y < Screen.height
					&& !buttons.Any(r => p.x >= r.min.x && p.x <= r.max.x && p.y >= r.min.y && p.y <= r.max.y))
				{
					game.TapAt(at, false);
					return;
				}
			}
		// Every tried point was off screen or on a button.
		throw new InvalidOperationException(piece.name + " is under buttons");
	}

	[Fact]
	public void SeaCreaturesReactToATapWhereTheCodeSays()
	{
		if (Isolated.Enter(this)) return;
		// 125 lives, owning non and sea with sea selected, and no server.
		using (var game = new GameHarness(withServer: false, dir: PlayerWith(125, "non;sea", "sea")))
		{
			AssertBackgroundOn(game, 2, "InterfaceMainMenu");
			// Main menu: the crab, once settled on the bottom edge, runs off when tapped.
			Assert.True(game.Until(() => Piece("Crab") != null && !PieceIn("Crab", "crab_walk"), 15));
			Camera cam = MainCamera.mainCamera;
			// Its screen x before the tap. After 1 frame the crab must be gone or more than 100 px
			// further left.
			float x0 = cam.WorldToScreenPoint(Piece("Crab").position).x;
			game.TapAt(Piece("Crab").position, false);
			Assert.True(PieceIn("Crab", "crab_walk"));
			game.Frames(1f);
			Assert.True(Piece("Crab") == null || cam.WorldToScreenPoint(Piece("Crab").position).x < x0 - 100);

			// Settings: the shell is the music switch (a tap within 1.2 of it; its middle is on the Tutorial's button).
			Assert.True(game.TapObject("button_Settings"));
			AssertBackgroundOn(game, 2, "InterfaceSettings");
			game.Frames(1.5f);
			// Music starts on, so the shell tap must turn it off.
			Assert.True(Settings.MusicEnabled);
			TapClearOfButtons(game, Piece("Shell_sound"), 1.2f);
			Assert.False(Settings.MusicEnabled);
			Assert.True(game.Until(() => PieceIn("Shell_sound", "body_off_life"), 3));
			Assert.NotNull(GameHarness.LabelOf("Off"));

			// Themes: the shrimp shrinks.
			game.Key(KeyCode.Escape);
			AssertBackgroundOn(game, 2, "InterfaceMainMenu");
			game.Frames(1f);
			OpenThemes(game);
			AssertBackgroundOn(game, 2, "InterfaceDecorLine");
			// The shrimp must be idle in its "Shrimp" state first. The tap switches it to "shrink"
			// at once, with no wait.
			Assert.True(game.Until(() => PieceIn("Shrimp", "Shrimp"), 3));
			game.TapAt(Piece("Shrimp").position, false);
			Assert.True(PieceIn("Shrimp", "shrink"));
		}
	}

	[Fact]
	public void TheSeaFishSchoolComesOnEveryVisitToTheMapLine()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness(dir: PlayerWith(125, null, "sea")))
		{
			AssertBackgroundOn(game, 2, "InterfaceMainMenu");
			// Three visits check that the fish come back each time, not only the first.
			for (int visit = 0; visit < 3; visit++)
			{
				game.Frames(1f);
				TapWhenShown(game, "Play online");
				AssertBackgroundOn(game, 2, "InterfaceMapLine");
				// More than 10 active fish count as the school being there.
				Assert.True(game.Until(() => UnityEngine.Object.FindObjectsOfType<SeaFishCrowd.FishElemental>().Count(f => f.is_active) > 10, 15), "fish on visit " + visit);
				game.Key(KeyCode.Escape);
				AssertBackgroundOn(game, 2, "InterfaceMainMenu");
			}
		}
	}

	[Fact]
	public void GamesUseTheThemesCheckersAndBoardAndACheckerOutNearACornerSetsOffItsReaction()
	{
		if (Isolated.Enter(this)) return;
		// Skin names by theme index: hi for the player whose checkers start lowest on screen, low
		// for the other; index 0 is unused.
		string[] hi = { null, "check_cat", "check_fish", "check_ladybug" };
		string[] low = { null, "check_bird", "check_crab", "check_flower" };
		// One predicate per theme for the background's reaction to a checker going out near a
		// corner.
		Func<bool>[] reacted = {
			null,
			() => PieceIn("cat_1_2", "cat_1_shake"),
			() => PieceIn("SH_life", "shrink") || PieceIn("Shrimp", "shrink"),
			() => Piece("caterpillar_apple") != null,
		};
		// Owns every theme with cat selected, so theme 1 needs no selecting and later themes are
		// picked on the line.
		using (var game = new GameHarness(withServer: false, dir: PlayerWith(125, "non;cat;sea;meadow", "cat")))
		{
			AssertBackgroundOn(game, 1, "InterfaceMainMenu");
			for (int theme = 1; theme < Names.Length; theme++)
			{
				if (theme > 1)
				{
					OpenThemes(game);
					Preview(game, theme);
					TapWhenShown(game, "Select");
					Visit(game, theme, "InterfaceMainMenu", () => game.Key(KeyCode.Escape));
				}
				Visit(game, theme, "InterfaceGame", () => TapWhenShown(game, "2 players"));
				game.Frames(1f);
				var checkers = UnityEngine.Object.FindObjectsOfType<Checker>().Where(c => c.player != null).ToList();
				// The bottom player is the owner of the lowest checker.
				PlayerInfo bottom = checkers.OrderBy(c => c.transform.position.y).First().player;
				foreach (Checker c in checkers)
				{
					// Each checker must carry its theme's skin as a cloned child somewhere below
					// it.
					string skin = (c.player == bottom ? hi : low)[theme] + "(Clone)";
					Assert.Contains(c.GetComponentsInChildren<Transform>(), t => t.name == skin);
				}
				Assert.True(SchemsManager.ins.back_top.visible);
				// Resources.Load gives back the same object, so Same proves the board uses this
				// theme's back texture.
				Assert.Same(Resources.Load("Textures/_makeups/" + Names[theme] + "/back"), SchemsManager.ins.back_top.spTexture);

				// The reaction must not already be showing before any flick.
				Assert.False(reacted[theme]());
				bool seen = false;
				for (int turn = 0; turn < 8 && !seen; turn++)
				{
					var all = UnityEngine.Object.FindObjectsOfType<Checker>().Where(c => c.player != null && c.gameObject.activeInHierarchy && !c.finishAnimation).ToList();
					// Smallest y - x picks the lowest, rightmost checker. Example: (2, -3) gives
					// -5 and beats (-2, -3) with -1.
					Checker mine = all.Where(c => c.player == GmMaster.CurrentPlayer).OrderBy(c => c.transform.position.y - c.transform.position.x).First();
					// The bottom player's checker goes off at the bottom right corner, the other's straight up.
					game.Flick(mine, mine.player == bottom ? new Vector2(-1.2f, 1.2f) : new Vector2(0, -1.5f));
					// Each turn waits up to 3 for the reaction, then up to 5 for all checkers to
					// stop, so the next flick starts on a still board.
					seen = game.Until(reacted[theme], 3);
					game.Until(() => UnityEngine.Object.FindObjectsOfType<Checker>().All(c => !c.isMoved), 5);
					game.Frames(1f);
				}
				Assert.True(seen, Names[theme] + " reaction");

				Visit(game, theme, "InterfacePauseMenu", () => game.Key(KeyCode.Escape));
				// Yes on the pause menu leaves the game to the main menu, which must again show
				// the theme's background.
				TapWhenShown(game, "Yes");
				AssertBackgroundOn(game, theme, "InterfaceMainMenu");
			}
		}
	}
}
