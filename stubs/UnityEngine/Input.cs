// Part of the Unity engine stand-in: Input (mouse, keys, typed text, scroll wheel; no touches on this platform), KeyCode, Touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input reads no device in this stub. The host queues mouse, key, text and scroll events, and
    /// each frame's BeginFrame applies them only up to the second change of the same kind. So a
    /// press and a release queued together show as Down in one frame and Up in the next.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        internal struct Event { public int kind; public Vector2 pos; public bool down; public KeyCode key; public string text; public float scroll; }

        static readonly Queue<Event> queue = new Queue<Event>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static Vector3 mouse;
        static bool mouseHeld, mouseDown, mouseUp;
        static string typed = string.Empty;
        static float scroll;

        internal static void Enqueue(Event e) => queue.Enqueue(e);

        internal static void ResetState()
        {
            queue.Clear(); held.Clear(); pressed.Clear(); released.Clear();
            mouse = Vector3.zero; mouseHeld = mouseDown = mouseUp = false; typed = string.Empty; scroll = 0;
        }

        /// <summary>Applies queued host input for this frame, up to the second change of the same kind.</summary>
        internal static void BeginFrame()
        {
            pressed.Clear(); released.Clear();
            mouseDown = mouseUp = false; typed = string.Empty; scroll = 0;
            bool mouseEdge = false, text = false;
            var keyEdges = new HashSet<KeyCode>();
            while (queue.Count > 0)
            {
                Event e = queue.Peek();
                switch (e.kind)
                {
                    case 0:
                        if (mouseEdge) return;
                        mouse = new Vector3(e.pos.x, e.pos.y, 0);
                        break;
                    case 1:
                        if (mouseEdge) return;
                        if (e.down != mouseHeld)
                        {
                            mouseHeld = e.down;
                            if (e.down) mouseDown = true; else mouseUp = true;
                            mouseEdge = true;
                        }
                        break;
                    case 2:
                        if (keyEdges.Contains(e.key)) return;
                        keyEdges.Add(e.key);
                        if (e.down && held.Add(e.key))
                        {
                            pressed.Add(e.key);
                            if (e.key == KeyCode.Return || e.key == KeyCode.KeypadEnter) { typed += "\n"; TouchScreenKeyboard.Finish(); }
                            if (e.key == KeyCode.Backspace) { typed += "\b"; TouchScreenKeyboard.Feed("\b"); }
                        }
                        else if (!e.down && held.Remove(e.key)) released.Add(e.key);
                        break;
                    case 3:
                        if (text) return;
                        text = true;
                        typed += e.text;
                        TouchScreenKeyboard.Feed(e.text);
                        break;
                    case 4:
                        scroll += e.scroll;
                        break;
                }
                queue.Dequeue();
            }
        }

        /// <summary>Mouse position in pixels, origin at the bottom left.</summary>
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only the left button, 0, is tracked. Buttons 1 and 2 always read false in this stub,
        /// while Unity reports them.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => released.Contains(key);
        public static bool GetKey(string name) => held.Contains(KeyFromName(name));
        public static bool GetKeyDown(string name) => pressed.Contains(KeyFromName(name));
        public static bool GetKeyUp(string name) => released.Contains(KeyFromName(name));

        /// <summary>Text typed this frame ("\n" for Return, "\b" for Backspace).</summary>
        public static string inputString => typed;

        /// <summary>"Mouse ScrollWheel" gives this frame's scroll; other axes are 0.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;

        /// <summary>No touch screen on this platform.</summary>
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;

        static KeyCode KeyFromName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            // Only these names, single letters and single digits are known. Other names that Unity
            // accepts, such as "f1" or "home", throw here.
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
