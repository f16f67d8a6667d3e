using UnityEngine;
using WinPlugin;
using Xunit;

/// <summary>
/// The checkers counter and the shop it opens (InterfaceBuyLife), buying through the game's call
/// (World.TryToPurchase) from WinPlugin's store, which answers unpaid unless the test itself calls
/// PurchaseManager.OnLicenseChanged.
/// </summary>
public class ShopTests
{
	static GameHarness MainMenu()
	{
		GameHarness game = new GameHarness();
		Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && Catalogs.is_loaded, 10));
		game.Frames(1f);
		return game;
	}

	/// <summary>Waits until the shop has settled on the pack whose price (the catalog's: the store gives none) is shown.</summary>
	static void ShopShows(GameHarness game, string price)
	{
		Assert.True(game.Until(() => GameHarness.Current is InterfaceBuyLife && GameHarness.LabelOf(price) != null, 10));
		game.Frames(1.5f);
	}

	[Fact]
	public void PurchaseThroughTheShopIsReportedUnpaidAndCreditsNothing()
	{
		if (Isolated.Enter(this)) return;
		using (GameHarness game = MainMenu())
		{
			int lives = Settings.Lives;
			Vector2 counter = InterfaceCamera.instance.camera.WorldToScreenPoint(GameHarness.LabelOf(lives.ToString()).transform.position);
			Assert.InRange(counter.y, 0, Screen.height);

			// The store as a start without network leaves it: the first tap initialises it.
			PurchaseManager.isSystemInicialized = false;
			Assert.True(game.TapObject("button_buylife_a"));
			ShopShows(game, "$0.99");
			Assert.True(game.Tap("Buy"));
			Assert.True(game.LogHas("init purchase"));
			Assert.False(game.LogHas("Start Purchase"));

			Assert.True(game.Tap("Buy"));
			game.Frames(2f);
			Assert.True(game.LogHas("Start Purchase: " + World.PurchaseID("checkers_va_1")));
			Assert.True(game.LogHas("purchase {state=error, item=checkers_va_1}"));
			Assert.False(game.LogHas("state=success"));
			Assert.False(game.LogHas("Try Apply Purchase"));
			Assert.Equal(string.Empty, PlayerPrefs.GetString("pur_list", string.Empty));
			Assert.Equal(lives, Settings.Lives);
			Assert.True(GameHarness.Current is InterfaceBuyLife);
		}
	}

	[Fact]
	public void PaidPurchaseCreditsItsCheckersOnceAfterTheServerConfirms()
	{
		if (Isolated.Enter(this)) return;
		using (GameHarness game = MainMenu())
		{
			Assert.True(game.Tap("Profile"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceProfile, 5));
			game.Frames(1f);
			Assert.True(game.TapObject("button_buylife_a"));
			ShopShows(game, "$0.99");
			game.TapAt(GameHarness.LabelOf("1200").transform.parent.position, true);
			ShopShows(game, "$2.99");

			int lives = Settings.Lives;
			string id = World.PurchaseID("checkers_va_2");
			PurchaseManager.OnLicenseChanged();
			Assert.True(game.Tap("Buy"));
			Assert.True(game.LogHas("pur_list: checkers_va_2;"));
			Assert.True(game.Until(() => Settings.Lives != lives, 10));
			Assert.True(game.LogHas("Send Purchase Info: True, " + id));
			Assert.Equal(lives + 1200, Settings.Lives);

			Assert.True(game.Until(() => GameHarness.Current is InterfaceProfile, 10));
			game.Frames(1f);
			Assert.NotNull(GameHarness.LabelOf((lives + 1200).ToString()));

			// Applied once: the queue no longer holds it, so the next login's ApplyPurchases sends nothing.
			Assert.DoesNotContain("checkers_va_2", PlayerPrefs.GetString("pur_list", string.Empty));
			lock (game.Log) game.Log.Clear();
			World.ApplyPurchases();
			game.Frames(2f);
			Assert.False(game.LogHas("Try Apply Purchase"));
			Assert.Equal(lives + 1200, Settings.Lives);
		}
	}
}
