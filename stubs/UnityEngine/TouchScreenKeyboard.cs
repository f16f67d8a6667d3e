// Part of the Unity engine stand-in: TouchScreenKeyboard, fed by Host.TypeText and the Return and Backspace keys.
namespace UnityEngine
{
    /// <summary>
    /// One open keyboard at a time. Host.TypeText appends to its text ("\b" deletes a character); it is done
    /// (and no longer active) when typed text holds a newline (what follows is dropped) or Return is pressed.
    /// </summary>
    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;

        public string text { get; set; }
        public bool done { get; private set; }
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            if (open != null) open.active = false;
            open = new TouchScreenKeyboard { text = text ?? string.Empty, active = true };
            return open;
        }

        internal static void Feed(string s)
        {
            if (open == null || !open.active) return;
            foreach (char c in s)
            {
                if (c == '\n' || c == '\r') { Finish(); return; }
                if (c == '\b') { if (open.text.Length > 0) open.text = open.text.Substring(0, open.text.Length - 1); }
                else open.text += c;
            }
        }

        internal static void Finish()
        {
            if (open == null || !open.active) return;
            open.done = true;
            open.active = false;
        }

        internal static void ResetState() => open = null;
    }
}
