// Part of the Unity engine stand-in: Host, the API a host program or test uses to run the engine (frames, input, scenes, folders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static string resourcesRoot = "Resources";
        static string prefsPath;

        /// <summary>Folder that Resources.Load reads.</summary>
        public static string ResourcesRoot
        {
            get => resourcesRoot;
            set { resourcesRoot = value; Resources.ClearCache(); }
        }

        /// <summary>PlayerPrefs file (plain text); read when set, written on PlayerPrefs.Save and Application.Quit. Null keeps prefs in memory.</summary>
        public static string PrefsPath
        {
            get => prefsPath;
            set { prefsPath = value; PlayerPrefs.Reload(); }
        }

        /// <summary>Time the engine has run (Time.time).</summary>
        public static float Time => Engine.time;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Receives every Debug.Log, LogWarning and LogError line.</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Resources paths asked for and not found (Unity returns null silently).</summary>
        public static readonly HashSet<string> MissingResources = new HashSet<string>();

        public static void SetScreenSize(int width, int height) { Screen.w = width; Screen.h = height; }

        /// <summary>Scenes get build indices in registration order; Application.LoadLevel runs build.</summary>
        public static void RegisterScene(string name, Action build) => Engine.scenes.Add((name, build));

        /// <summary>Runs one frame: time and input, Start, physics (0.02 s steps), Update, Invoke, coroutines,
        /// animations, end-of-frame coroutines, destroys, a level load asked for during the frame.</summary>
        public static void Step(float dt) => Engine.Step(dt);

        // Input feed, consumed by the next Step. One mouse button change, one change per key and one
        // TypeText go into a frame; what follows waits for the next Step.
        public static void MouseMove(Vector2 pixel) => Input.Enqueue(new Input.Event { kind = 0, pos = pixel });
        public static void MouseButton(bool down) => Input.Enqueue(new Input.Event { kind = 1, down = down });
        public static void KeyDown(KeyCode key) => Input.Enqueue(new Input.Event { kind = 2, key = key, down = true });
        public static void KeyUp(KeyCode key) => Input.Enqueue(new Input.Event { kind = 2, key = key, down = false });
        /// <summary>Input.inputString for one frame and the open TouchScreenKeyboard's text ("\b" deletes,
        /// "\n" finishes the keyboard).</summary>
        public static void TypeText(string s) => Input.Enqueue(new Input.Event { kind = 3, text = s });
        public static void Scroll(float delta) => Input.Enqueue(new Input.Event { kind = 4, scroll = delta });

        /// <summary>The state an Animator is in (null without states), for a host that shows what is on screen.</summary>
        public static string AnimatorState(Animator animator) => animator.current;

        /// <summary>Destroys every object and clears time, input, invokes, coroutines, scenes, caches and
        /// physics, so a test can start a fresh game in the same process. PrefsPath is kept and re-read.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Input.ResetState();
            Resources.ClearCache();
            MissingResources.Clear();
            PlayerPrefs.Reload();
            PhysicsWorld.Reset();
            TouchScreenKeyboard.ResetState();
            WWW.CancelAll();
            QuitRequested = false;
        }
    }
}
