// Stand-in for the Facebook SDK's data holder (FacebookData): the signed-in user and friends that the
// Facebook stand-in (FacebookComponent) reads from its users file. Not the SDK's code; written from the callers.
using System.Collections.Generic;

public class FacebookData
{
    public class UserData
    {
        public string socialId = string.Empty;
        public string userName = string.Empty;
        public string photoLink = string.Empty;

        public override string ToString()
        {
            return socialId + " " + userName;
        }
    }

    // Null until GetUserDataAsync, and again after CloseSession.
    public static UserData userFacebookBaseInfo = null;
    // Never null: empty until GetFriendsDataAsync, and again after CloseSession.
    public static List<UserData> userFriendsFacebookBaseInfo = new List<UserData>();
}
