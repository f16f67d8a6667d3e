// Part of the Unity engine stand-in: Application, Screen, Time, SystemInfo and Debug (runs as the Windows Store x64 build).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, FlashPlayer = 15,
        MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22, TizenPlayer = 23
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.MetroPlayerX64;
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        /// <summary>
        /// Always English, unlike Unity, which reports the language of the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Saves PlayerPrefs and sets Host.QuitRequested; the host ends its loop.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
        /// <summary>
        /// Only logs the address. Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// <summary>At the end of the frame (now, outside a frame): destroys the objects not kept with
        /// DontDestroyOnLoad, then runs the scene builder the host registered.</summary>
        public static void LoadLevel(string name) => Engine.LoadLevel(Engine.scenes.FindIndex(s => s.name == name));
        public static void LoadLevel(int index) => Engine.LoadLevel(index);
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static float GetStreamProgressForLevel(string levelName) => 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720 and never changes. Unity reports the real window
        /// size.
        /// </summary>
        internal static int w = 1280, h = 720;
        public static int width => w;
        public static int height => h;
    }

    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float timeSinceLevelLoad => Engine.time - Engine.levelLoadTime;
        public static int frameCount => Engine.frame;
    }

    public static class SystemInfo
    {
        /// <summary>A SHA-1 of the PlayerPrefs path, so clients with different prefs files differ.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string seed = Host.PrefsPath == null ? "no-prefs" : Path.GetFullPath(Host.PrefsPath);
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
        public static string deviceModel => "Stand-in PC";
        public static string operatingSystem => "Windows 8.1 (stand-in on " + Environment.OSVersion.Platform + ")";
        public static string graphicsDeviceName => "Stand-in graphics (no renderer)";
        public static bool supportsShadows => false;
        public static int systemMemorySize => 4096;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        static string Text(object m) => m == null ? "Null" : m.ToString();
        static void Write(object m) => Host.Log?.Invoke(Text(m));
    }
}
