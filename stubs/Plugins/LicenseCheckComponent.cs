// Stand-in for the maker's licence check (LicenseCheckComponent, the store's licence server): it always
// refuses, as the licence check stays in force. No key, setting or start passes it.
using System;
using UnityEngine;

public class LicenseCheckComponent
{
    public enum LicenseStatus
    {
        Licensed,
        NotLicensed,
        NeedRetry
    }

    public static void CheckLisence(Action<LicenseStatus> callback)
    {
        Debug.Log("LicenseCheck stand-in: not licensed");
        if (callback != null)
        {
            callback(LicenseStatus.NotLicensed);
        }
    }
}
