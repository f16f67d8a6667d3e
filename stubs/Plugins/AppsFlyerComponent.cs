// Stand-in for the AppsFlyer install-tracking SDK (AppsFlyerComponent): no device id or referrer (empty
// strings); events are written to the log, nothing is sent.
using UnityEngine;

public class AppsFlyerComponent
{
    public static string UID = string.Empty;
    public static string INSTALL_REFERRER = string.Empty;

    public static void sendEvent(string eventName, string eventValue)
    {
        Debug.Log("AppsFlyer event: " + eventName + " = " + eventValue);
    }
}
