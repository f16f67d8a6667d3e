// Stand-in for the maker's local notification plugin (LocalPushComponent): alarms are written to the log,
// none is ever shown. The bool's meaning is not known from the callers (World passes true to create, false
// to cancel).
using UnityEngine;

public class LocalPushComponent
{
    public static void CreateAlarm(string name, string text, bool flag, int delayMs, int id)
    {
        Debug.Log("LocalPush stand-in: alarm " + name + " #" + id + " in " + delayMs + " ms: " + text);
    }

    public static void CancelAlarm(string name, string text, bool flag, int delayMs, int id)
    {
        Debug.Log("LocalPush stand-in: alarm " + name + " #" + id + " cancelled");
    }
}
