// Stand-in for the Facebook SDK (FacebookComponent): a local sign-in that never goes to the network. It signs in
// one user of its users file and gives the file's other users as that user's friends, so two local clients
// with two users are each other's friends. Events are written to the log.
//
// Users file: FacebookComponent.usersFile, by default $FB_USERS_FILE, else facebook_users.txt beside the program
// (shipped in stubs/Plugins). One user a line, "id|name|photo link"; '#' lines and blank lines are skipped.
// The signed-in user: FacebookComponent.user, by default $FB_USER, matched with a line's id, then its name
// (ignoring case); when empty, the file's first user. Both are read again at every OpenSessionWithLogin.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FacebookComponent
{
    // Both spellings are used by the game: Success/Error (FriendEntry, InterfaceFriends, InterfaceProfile) and
    // TransactionSuccess/TransactionFailure (LoginSupervisor); each pair is one value.
    public enum TransactionResult
    {
        TransactionSuccess = 0,
        TransactionFailure = 1,
        Success = TransactionSuccess,
        Error = TransactionFailure
    }

    public delegate void TransactionResultDelegate(TransactionResult result);
    public delegate void StringResultDelegate(string result);

    public static string usersFile = Environment.GetEnvironmentVariable("FB_USERS_FILE") ??
        Path.Combine(AppContext.BaseDirectory, "facebook_users.txt");
    public static string user = Environment.GetEnvironmentVariable("FB_USER") ?? string.Empty;

    private static FacebookData.UserData sessionUser = null;
    private static List<FacebookData.UserData> sessionFriends = new List<FacebookData.UserData>();
    private static bool sortFriends = false;

    public static void OpenSessionWithLogin(TransactionResultDelegate callback, string[] permissions)
    {
        // A new session starts with no data: the data of an earlier one is dropped.
        CloseSession();
        List<FacebookData.UserData> users = ReadUsers();
        if (users.Count > 0)
        {
            string key = user ?? string.Empty;
            FacebookData.UserData found = null;
            if (key.Length == 0)
            {
                found = users[0];
            }
            else
            {
                found = users.Find(u => u.socialId == key) ??
                    users.Find(u => string.Equals(u.userName, key, StringComparison.OrdinalIgnoreCase));
            }
            if (found == null)
            {
                Debug.Log("Facebook stand-in: no user \"" + key + "\" in " + usersFile);
            }
            else
            {
                sessionUser = found;
                foreach (FacebookData.UserData u in users)
                {
                    if (u != found)
                    {
                        sessionFriends.Add(u);
                    }
                }
            }
        }
        Debug.Log("Facebook stand-in: session " + (sessionUser != null ? "opened for " + sessionUser : "not opened"));
        Answer(callback, sessionUser != null);
    }

    public static void CloseSession()
    {
        if (sessionUser != null)
        {
            Debug.Log("Facebook stand-in: session of " + sessionUser + " closed");
        }
        sessionUser = null;
        sessionFriends = new List<FacebookData.UserData>();
        FacebookData.userFacebookBaseInfo = null;
        FacebookData.userFriendsFacebookBaseInfo = new List<FacebookData.UserData>();
    }

    public static void GetUserDataAsync(TransactionResultDelegate callback)
    {
        if (sessionUser != null)
        {
            FacebookData.userFacebookBaseInfo = Copy(sessionUser);
        }
        Answer(callback, sessionUser != null);
    }

    public static void GetFriendsDataAsync(TransactionResultDelegate callback)
    {
        if (sessionUser != null)
        {
            List<FacebookData.UserData> friends = new List<FacebookData.UserData>();
            foreach (FacebookData.UserData u in sessionFriends)
            {
                friends.Add(Copy(u));
            }
            if (sortFriends)
            {
                friends.Sort((a, b) => string.Compare(a.userName, b.userName, StringComparison.OrdinalIgnoreCase));
            }
            FacebookData.userFriendsFacebookBaseInfo = friends;
            Debug.Log("Facebook stand-in: " + friends.Count + " friends");
        }
        Answer(callback, sessionUser != null);
    }

    public static void SortFriendsAlphabetically(bool sort)
    {
        sortFriends = sort;
    }

    // The user of an open session has granted every permission.
    public static void CheckGrantedPermission(string permission, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(sessionUser != null);
        }
    }

    public static void GetUserLocaleAsync(StringResultDelegate callback)
    {
        if (callback != null)
        {
            callback("en");
        }
    }

    // An app request to one friend: succeeds when the id is a friend of the signed-in user. Nothing is sent.
    public static void SendRequestToFriend(string title, string friendId, Dictionary<string, string> data, TransactionResultDelegate callback)
    {
        bool ok = sessionUser != null && sessionFriends.Exists(u => u.socialId == friendId);
        Debug.Log("Facebook stand-in: request \"" + title + "\" to " + friendId + (ok ? " sent" : " not sent (not a friend)"));
        Answer(callback, ok);
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("Facebook event: " + eventName + Describe(parameters));
    }

    public static void LogPurchaseEvent(float amount, string currency)
    {
        Debug.Log("Facebook purchase event: " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency);
    }

    private static void Answer(TransactionResultDelegate callback, bool ok)
    {
        if (callback != null)
        {
            callback(ok ? TransactionResult.TransactionSuccess : TransactionResult.TransactionFailure);
        }
    }

    private static FacebookData.UserData Copy(FacebookData.UserData u)
    {
        return new FacebookData.UserData { socialId = u.socialId, userName = u.userName, photoLink = u.photoLink };
    }

    private static List<FacebookData.UserData> ReadUsers()
    {
        List<FacebookData.UserData> users = new List<FacebookData.UserData>();
        if (string.IsNullOrEmpty(usersFile) || !File.Exists(usersFile))
        {
            Debug.Log("Facebook stand-in: no users file at " + usersFile);
            return users;
        }
        foreach (string raw in File.ReadAllLines(usersFile))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] f = line.Split('|');
            FacebookData.UserData u = new FacebookData.UserData();
            u.socialId = f[0].Trim();
            u.userName = f.Length > 1 ? f[1].Trim() : string.Empty;
            u.photoLink = f.Length > 2 ? f[2].Trim() : string.Empty;
            if (u.socialId.Length > 0)
            {
                users.Add(u);
            }
        }
        return users;
    }

    private static string Describe(Dictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count == 0)
        {
            return string.Empty;
        }
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, string> p in parameters)
        {
            parts.Add(p.Key + "=" + p.Value);
        }
        return " {" + string.Join(", ", parts) + "}";
    }
}
