// Stand-in for the maker's remote push plugin (PushComponent): no push channel, so the token is empty and
// no push ever arrives; the receiver is only kept.
using UnityEngine;

public class PushComponent
{
    public enum PushPlatform
    {
        Android,
        IOS,
        Windows
    }

    public delegate void PushReceiverDelegate(PushPlatform platform, string message);

    public static PushReceiverDelegate onReceivePushDelegate = null;

    public static string GetToken()
    {
        return string.Empty;
    }

    public static void SetPushReceiver(PushReceiverDelegate receiver)
    {
        onReceivePushDelegate = receiver;
    }
}
