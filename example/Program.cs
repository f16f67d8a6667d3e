/*
 * Reads command-line options, then starts a background thread that feeds lines from a script file
 * or the console into a shared blocking queue, boots the scenes and runs the main loop. On each
 * pass the loop either runs one queued command or, when none is waiting, advances one real-time
 * frame. Each command drives Host's mouse, keyboard or text input and then calls Wait, which keeps
 * frames running so the game sees the input over time. When the input runs out, the thread queues
 * "quit", and the prefs are saved once the loop sees Host.QuitRequested.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part as host (scenes, frame loop in real time) and takes typed commands
/// that stand for a player's hand. Usage: Example [--prefs FILE] [--server URL] [--size WxH] [--script FILE]
/// </summary>
public static class Program
{
	/// <summary>
	/// Written by the reader thread and taken by the main loop. BlockingCollection lets both
	/// threads use it without a lock.
	/// </summary>
	static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Clock time in seconds of the previous frame. It starts at 0, so the first Frame sees all the
	/// time spent in Boot.
	/// </summary>
	static double last;

	public static int Main(string[] args)
	{
		string prefs = "player.prefs", server = "http://127.0.0.1:5050", script = null;
		int w = 1280, h = 720;
		// Options are read in pairs. A last option with no value after it, such as a trailing
		// "--size", is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--prefs": prefs = args[i + 1]; break;
				case "--server": server = args[i + 1]; break;
				case "--script": script = args[i + 1]; break;
				case "--size":
					// "--size 800x600" gives w = 800 and h = 600.
					string[] s = args[i + 1].Split('x');
					w = int.Parse(s[0]); h = int.Parse(s[1]);
					break;
				// Exit code 2 is returned before any thread or scene is started.
				default: Console.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		// A background thread, so a ReadLine still blocked on the console does not keep the
		// process alive after Main returns.
		new Thread(() =>
		{
			string line;
			while ((line = input.ReadLine()) != null) commands.Add(line);
			// End of input queues "quit", so a script run ends on its own.
			commands.Add("quit");
		}) { IsBackground = true }.Start();

		Scenes.Boot(prefs, server, w, h);
		while (!Host.QuitRequested)
		{
			string line;
			// A timeout of 0 never blocks. Queued commands go before free frames, but each command
			// runs its own frames through Wait.
			if (commands.TryTake(out line, 0)) Run(line.Trim());
			else Frame();
		}
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>One frame in real time, at about 60 per second.</summary>
	static void Frame()
	{
		double now = clock.Elapsed.TotalSeconds;
		// Sleeps what is left of 1/60 s. If 5 ms have passed, (16.67 - 5) ms = 11.67 ms is
		// truncated to an 11 ms sleep.
		if (now - last < 1.0 / 60) Thread.Sleep(Math.Max(0, (int)((1.0 / 60 - (now - last)) * 1000)));
		now = clock.Elapsed.TotalSeconds;
		// The step is capped at 0.1 s, so a long gap, such as the first frame after Boot, gives
		// the game one bounded step rather than a jump.
		Host.Step((float)Math.Min(0.1, now - last));
		last = now;
	}

	static void Wait(double seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		// The do-while runs at least one frame even for Wait(0).
		do Frame(); while (clock.Elapsed.TotalSeconds < end && !Host.QuitRequested);
	}

	static Vector2 At(string[] a, int i)
	{
		// Parses with the invariant culture so "12.5" reads the same in every locale. A missing
		// token throws IndexOutOfRangeException, which Run catches.
		return new Vector2(float.Parse(a[i], CultureInfo.InvariantCulture), float.Parse(a[i + 1], CultureInfo.InvariantCulture));
	}

	static void Run(string line)
	{
		// Blank lines and lines starting with # are skipped without being echoed.
		if (line.Length == 0 || line.StartsWith("#")) return;
		Console.WriteLine("> " + line);
		// Main has already trimmed the line, so a non-empty line always gives at least one token.
		// RemoveEmptyEntries allows repeated spaces between tokens.
		string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (a[0])
			{
				case "tap":
					// Tap: move, press, hold for 0.1 s, release, then 0.1 s more so the release is
					// seen before the next command.
					Host.MouseMove(At(a, 1)); Host.MouseButton(true); Wait(0.1);
					Host.MouseButton(false); Wait(0.1);
					break;
				case "press": Host.MouseMove(At(a, 1)); Host.MouseButton(true); Wait(0.05); break;
				case "move": Host.MouseMove(At(a, 1)); Wait(0.05); break;
				case "release":
					// "release x y" has three tokens and moves first. A plain "release" lets go
					// where the pointer already is.
					if (a.Length > 2) Host.MouseMove(At(a, 1));
					Host.MouseButton(false); Wait(0.05);
					break;
				case "drag":
					Vector2 from = At(a, 1), to = At(a, 3);
					float time = a.Length > 5 ? float.Parse(a[5], CultureInfo.InvariantCulture) : 0.4f;
					Host.MouseMove(from); Host.MouseButton(true); Wait(0.05);
					// Ten evenly spaced moves. "drag 0 0 100 0" with the default 0.4 s visits x =
					// 10, 20, … 100, waiting 0.04 s at each.
					for (int k = 1; k <= 10; k++)
					{
						Host.MouseMove(Vector2.Lerp(from, to, k / 10f)); Wait(time / 10);
					}
					Host.MouseButton(false); Wait(0.05);
					break;
				case "key":
					// Case-insensitive, so "key space" gives KeyCode.Space. An unknown name throws
					// ArgumentException, which the catch reports.
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
					Host.KeyDown(key); Wait(0.05); Host.KeyUp(key); Wait(0.05);
					break;
				case "scroll": Host.Scroll(float.Parse(a[1], CultureInfo.InvariantCulture)); Wait(0.05); break;
				// Takes the raw line from its sixth character on, so spaces inside the text
				// survive, unlike the split tokens.
				case "text": Host.TypeText(line.Length > 5 ? line.Substring(5) : ""); Wait(0.05); break;
				case "wait": Wait(double.Parse(a[1], CultureInfo.InvariantCulture)); break;
				case "screen": Console.Write(Screenshot.Describe()); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("unknown command: " + a[0]); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			// Only format, index and argument errors are reported here. Any other exception leaves
			// Run.
			Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
		}
	}
}
