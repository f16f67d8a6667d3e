using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The level layouts (Generations) as Generator.initiate turns them into maps, and a map loaded the
/// way Game.RestartGame loads it.
/// </summary>
public class MapsTests
{
	/// <summary>Every map name Generator.initiate adds, with its pieces a side.</summary>
	public static IEnumerable<object[]> Maps()
	{
		for (int n = 3; n <= 7; n++)
		{
			for (int i = 1; i <= 25; i++) yield return new object[] { n + "-" + i.ToString("00"), n };
		}
		for (int i = 1; i <= 35; i++) yield return new object[] { "8-" + i.ToString("00"), 8 };
		yield return new object[] { "1-1", 12 };
	}

	[Fact]
	public void MapTableHoldsEveryLayout()
	{
		if (Isolated.Enter(this)) return;
		Generator.initiate();
		HashSet<string> layouts = new HashSet<string>();
		foreach (object[] m in Maps())
		{
			Generator.MapStruct map = Generator.map((string)m[0]);
			Assert.Equal((string)m[0], map.name);
			Assert.Equal((int)m[1], map.p1_poses.Length);
			Assert.Equal((int)m[1], map.p2_poses.Length);
			Assert.True(layouts.Add(Key(map.p1_poses) + "|" + Key(map.p2_poses)), map.name + " repeats a layout");
		}
	}

	static string Key(Vector2[] poses)
	{
		string key = string.Empty;
		foreach (Vector2 p in poses) key += p.x + "," + p.y + ";";
		return key;
	}

	[Fact]
	public void LoadedMapsPlaceBothSides()
	{
		if (Isolated.Enter(this)) return;
		Host.Reset();
		Generator.initiate();
		GmMaster.ins = new GameObject("Game").AddComponent<GmMaster>();
		foreach (object[] m in Maps())
		{
			LoadMap((string)m[0], (int)m[1]);
		}
	}

	/// <summary>
	/// Loads the map as Game.RestartGame does (CheckManager.LoadDisposition with the map's index,
	/// under the session GmMaster.ins) and checks the pieces of each side.
	/// </summary>
	static void LoadMap(string name, int pieces)
	{
		// As in Game.RestartWithNetCyborg when the bot starts: the AI is passed as player A, and
		// Generator.LoadDisposition gives the human side A (the bottom) all the same.
		PlayerInfo human = new PlayerInfo(Color.red, "Player 1", PlayerType.player, -1);
		PlayerInfo bot = new PlayerInfo(Color.blue, "Bot", PlayerType.AI, -1);

		Generator.currentLevel = Generator.map(name).v_idx;
		CheckManager.LoadDisposition(bot, human, Generator.currentLevel);
		Checker[] checkers = CheckManager.checkers;

		List<Vector3> a = new List<Vector3>(), b = new List<Vector3>();
		foreach (Checker c in checkers)
		{
			Vector3 p = c.transform.localPosition;
			Assert.InRange(Mathf.Abs(p.x), 0f, Checker.border_size - 0.4f);
			Assert.InRange(Mathf.Abs(p.y), 0f, Checker.border_size - 0.4f);
			Assert.InRange(c.size, 1, 3);
			if (c.player == human) a.Add(p); else if (c.player == bot) b.Add(p);
		}
		Assert.Equal(pieces, a.Count);
		Assert.Equal(pieces, b.Count);
		float aTop = float.MinValue, bBottom = float.MaxValue;
		foreach (Vector3 p in a) aTop = Mathf.Max(aTop, p.y);
		foreach (Vector3 p in b) bBottom = Mathf.Min(bBottom, p.y);
		Assert.True(aTop < bBottom, name + ": side A reaches " + aTop + ", side B starts at " + bBottom);
		// No two pieces overlap (the largest checker is 0.7 across).
		for (int i = 0; i < checkers.Length; i++)
		{
			for (int j = i + 1; j < checkers.Length; j++)
			{
				Assert.True((checkers[i].transform.localPosition - checkers[j].transform.localPosition).magnitude >= 0.7f, name + " overlaps");
			}
		}
	}
}
