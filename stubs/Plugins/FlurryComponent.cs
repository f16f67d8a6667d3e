// Stand-in for the Flurry analytics SDK (FlurryComponent): every event is written to the log, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class FlurryComponent
{
    public static void LogEvent(string eventName)
    {
        Debug.Log("Flurry event: " + eventName);
    }

    public static void LogEventWithParams(string eventName, Dictionary<string, string> parameters)
    {
        List<string> parts = new List<string>();
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> p in parameters)
            {
                parts.Add(p.Key + "=" + p.Value);
            }
        }
        Debug.Log("Flurry event: " + eventName + " {" + string.Join(", ", parts) + "}");
    }
}
