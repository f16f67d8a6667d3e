using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

/// <summary>
/// Starts the game the way the example does (Scenes.Boot), in this process, with a fresh engine and fresh
/// game statics, optionally against the server stand-in on a free loopback port, and plays it with a
/// player's input: taps on what is shown, flicks of checkers.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public const float Dt = 1f / 30f;
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public GameServer Server;
	public readonly List<string> Log = new List<string>();

	public string PrefsPath { get { return Path.Combine(Dir, "player.prefs"); } }

	/// <summary>seenTutorial saves NeedShowTraining false first, as a player who has played the tutorial has it.
	/// dir: start on the files already in this folder (PlayerPrefs written before start, or a restart).</summary>
	public GameHarness(bool withServer = true, bool seenTutorial = true, GameServer server = null, string dir = null)
	{
		if (dir != null) Dir = dir;
		Directory.CreateDirectory(Dir);
		Server = server;
		if (Server == null && withServer)
		{
			Server = new GameServer { PollHoldSeconds = 0.5 };
			Server.Start();
		}
		Boot(seenTutorial);
	}

	/// <summary>Starts the program on its files (in a test run through Isolated, a fresh copy of it).</summary>
	void Boot(bool seenTutorial)
	{
		Host.Reset();
		Host.Log = line => { lock (Log) Log.Add(line); };
		Host.PrefsPath = PrefsPath;
		if (seenTutorial && !PlayerPrefs.HasKey("need_show_training"))
		{
			PlayerPrefs.SetInt("need_show_training", 0);
			PlayerPrefs.Save();
		}
		Scenes.Boot(PrefsPath, Server != null ? Server.Url : "http://127.0.0.1:9", 1280, 720);
	}

	/// <summary>Runs frames of Dt game time, at most about five times faster than real time so HTTP keeps up.</summary>
	public void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += Dt)
		{
			Host.Step(Dt);
			Thread.Sleep(6);
		}
	}

	/// <summary>Runs frames until the condition holds; false if maxSeconds of game time pass first.</summary>
	public bool Until(Func<bool> condition, float maxSeconds = 30f)
	{
		for (float t = 0; t < maxSeconds; t += Dt)
		{
			if (condition()) return true;
			Host.Step(Dt);
			Thread.Sleep(6);
		}
		return condition();
	}

	public bool LogHas(string text)
	{
		lock (Log) return Log.Any(l => l.Contains(text));
	}

	public static Label LabelOf(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<Label>().FirstOrDefault(l => l.gameObject.activeInHierarchy && l.labelMesh != null && l.labelMesh.text == text);
	}

	/// <summary>Taps where the label with this text is shown; false if no such label is on screen.</summary>
	public bool Tap(string labelText)
	{
		Label label = LabelOf(labelText);
		if (label == null) return false;
		TapAt(label.transform.position, label.gameObject.layer == InterfaceCamera.INTERFACE_LAYER);
		return true;
	}

	/// <summary>Taps the object (a button holder) with this name.</summary>
	public bool TapObject(string name)
	{
		ButtonCollider b = UnityEngine.Object.FindObjectsOfType<ButtonCollider>().FirstOrDefault(x => x.name == name && x.gameObject.activeInHierarchy);
		if (b == null) return false;
		TapAt(b.transform.position, true);
		return true;
	}

	public void TapAt(Vector3 world, bool onInterface)
	{
		Camera cam = onInterface ? InterfaceCamera.instance.camera : MainCamera.mainCamera;
		Vector2 p = cam.WorldToScreenPoint(world);
		Host.MouseMove(p);
		Host.MouseButton(true);
		Frames(0.1f);
		Host.MouseButton(false);
		Frames(0.2f);
	}

	/// <summary>Presses and releases a key (Escape is the phone's Back).</summary>
	public void Key(KeyCode key)
	{
		Host.KeyDown(key);
		Frames(0.1f);
		Host.KeyUp(key);
		Frames(0.3f);
	}

	/// <summary>From the main menu once logged in and the catalogs are loaded, "Play online" opens the map line.</summary>
	public void OpenMapLine()
	{
		Xunit.Assert.True(Until(() => Current is InterfaceMainMenu && ConnectionManager.IsConnected && Catalogs.is_loaded, 15));
		Frames(1f);
		Xunit.Assert.True(Tap("Play online"));
		Xunit.Assert.True(Until(() => Current is InterfaceMapLine, 5));
		Frames(3f);
	}

	/// <summary>Presses on the checker, holds, pulls back by pull (world units) and releases: a flick away from pull.</summary>
	public void Flick(Checker checker, Vector2 pull)
	{
		Camera cam = MainCamera.mainCamera;
		Vector3 from = checker.transform.position;
		Host.MouseMove(cam.WorldToScreenPoint(from));
		Host.MouseButton(true);
		Frames(0.1f);
		for (int k = 1; k <= 6; k++)
		{
			Host.MouseMove(cam.WorldToScreenPoint(from + (Vector3)(pull * (k / 6f))));
			Frames(Dt * 2);
		}
		Host.MouseButton(false);
		Frames(Dt * 2);
	}

	public static Interface Current { get { return Interface.currentInterface; } }

	public void Dispose()
	{
		Host.Reset();
		Host.Log = Console.WriteLine;
		if (Server != null) Server.Stop();
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}
}
