/*
 * Starts the game from scratch and waits until the main menu is current, then plays 1.5 s more
 * frames. It checks that the active buttons include two_players, button_Settings and decor.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartReachesTheMainMenuWithItsButtons()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 10));
			game.Frames(1.5f);
			// Only buttons active in the hierarchy are counted, so hidden ones do not pass.
			var buttons = Object.FindObjectsOfType<ButtonCollider>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name).ToList();
			Assert.Contains("two_players", buttons);
			Assert.Contains("button_Settings", buttons);
			Assert.Contains("decor", buttons);
		}
	}
}
