// Stand-in for the Unity Ads SDK (UnityAdsComponent): no video is ever ready; a video asked for anyway is
// reported as not shown (skipped).
using System;
using UnityEngine;

public class UnityAdsComponent
{
    public static bool isVideoReady()
    {
        return false;
    }

    // callback(reward key, skipped)
    public static void showVideo(string rewardKey, Action<string, bool> callback)
    {
        Debug.Log("UnityAds stand-in: no video for " + rewardKey);
        if (callback != null)
        {
            callback(rewardKey, true);
        }
    }
}
