using System.IO;
using UnityEngine;

/// <summary>
/// The host's part of the start: what Unity's two scenes would hold, built in code when
/// Application.LoadLevel asks for them, and the settings a device would give.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Sets the engine up as the example runs it and loads scene 0. serverUrl points the client at a
	/// local server through the code's own override (PlayerPrefs clergy_rank and cler_server).
	/// </summary>
	public static void Boot(string prefsPath, string serverUrl, int width = 1280, int height = 720)
	{
		Host.ResourcesRoot = FindResources();
		Host.PrefsPath = prefsPath;
		WinPlugin.BaseFunctions.PreferencesFile = Path.ChangeExtension(prefsPath, ".plugin");
		Host.SetScreenSize(width, height);
		if (serverUrl != null)
		{
			PlayerPrefs.SetInt("clergy_rank", 1);
			PlayerPrefs.SetString("cler_server", serverUrl);
			PlayerPrefs.Save();
		}
		Host.RegisterScene("preloader", BuildPreloader);
		Host.RegisterScene("gamescene", BuildGameScene);
		Application.LoadLevel(0);
	}

	static void BuildPreloader()
	{
		Preloader preloader = new GameObject("Preloader").AddComponent<Preloader>();
		preloader.lbar_back = Blank("lbar_back");
		preloader.lbar_progress = Blank("lbar_progress");
		preloader.lbar_progr_end = Blank("lbar_progr_end");
		preloader.lbar_wpoints = new Transform[] { Blank("lbar_wpoint_0"), Blank("lbar_wpoint_1"), Blank("lbar_wpoint_2") };
	}

	static Transform Blank(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		return go.transform;
	}

	// MainCamera wakes before World (SchemsManager.initiate needs MainCamera.instance): Unity's script
	// execution order, given here by the order of creation.
	static void BuildGameScene()
	{
		GameObject main = new GameObject("MainCamera");
		main.AddComponent<Camera>().orthographic = true;
		main.AddComponent<MainCamera>();
		new GameObject("InterfaceCamera").AddComponent<InterfaceCamera>();
		new GameObject("Control").AddComponent<Control>();
		new GameObject("SoundEffects", typeof(AudioSource)).AddComponent<SoundEffects>();
		new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		new GameObject("MaxNickPluginSystem").AddComponent<BaseComponentClass>();
		new GameObject("World").AddComponent<World>();
	}

	static string FindResources()
	{
		string dir = System.AppContext.BaseDirectory;
		while (dir != null && !Directory.Exists(Path.Combine(dir, "002_NativeDialogModes", "Resources")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir == null ? "Resources" : Path.Combine(dir, "002_NativeDialogModes", "Resources");
	}
}
