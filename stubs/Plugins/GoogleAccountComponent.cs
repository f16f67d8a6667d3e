// Stand-in for the maker's platform sign-in (GoogleAccountComponent, Google Play Games account): nobody is
// ever signed in; Login calls back false at once (no platform sign-in service can be had on this machine).
using System;
using UnityEngine;

public class GoogleAccountComponent
{
    // No plugin object carries this component here, so there is no instance.
    public static GoogleAccountComponent instance = null;

    public static bool is_logged_in = false;
    public static bool is_login_in_process = false;
    public static string userid = string.Empty;
    public static string name = string.Empty;
    public static string photo_url = string.Empty;
    // Told the result of every Login, as the callback is.
    public static Action<bool> onLoginSuccess = null;

    public bool isPluginInicialized = false;

    public static void Login(Action<bool> callback)
    {
        Debug.Log("GoogleAccount stand-in: not signed in");
        is_logged_in = false;
        is_login_in_process = false;
        if (callback != null)
        {
            callback(false);
        }
        if (onLoginSuccess != null)
        {
            onLoginSuccess(false);
        }
    }

    public static void Logout()
    {
        is_logged_in = false;
        userid = string.Empty;
        name = string.Empty;
        photo_url = string.Empty;
    }
}
