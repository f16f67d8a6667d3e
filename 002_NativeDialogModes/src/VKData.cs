/*
 * Turns VK API JSON replies into SocialData objects held in static fields. SetUserData fills
 * userInfo from the first entry of a "response" array, and SetFriendsData refills friendsInfo from
 * the items of a "response" object. Both pass each user entry through ParseUserData and return
 * false when the reply lacks the expected shape.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VKData
{
	public class UserData : SocialData
	{
		public string userFirstName;
		public string userSecondName;
		
		public UserData()
		{
			userFirstName = string.Empty;
			userSecondName = string.Empty;
		}
	}
	
	public static UserData userInfo;
	public static List<UserData> friendsInfo = new List<UserData>();
	
    public static bool SetUserData(string jsonString)
    {
        // A null decode result reaches N.Contains inside the try, so it ends in the catch and
        // returns false.
        IDictionary N = (IDictionary)MiniJSON_dortador.jsonDecode(jsonString);

        try
        {
            if (N.Contains("response"))
            {
                IList D = (IList)N["response"];

                if (D.Count > 0)
                {
                    IDictionary M = (IDictionary)D[0];
                    if (M != null)
                    {
                        userInfo = ParseUserData(M);
                        if (userInfo != null)
                            return true;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Wrong format string " + e.ToString());
            return false;
        }
        Debug.Log("Wrong data for parse");
        return false;
    }
	
    public static bool SetFriendsData(string jsonString)
    {
        // Cleared first, so a failed call leaves the list empty or holding only the entries parsed
        // before the failure.
        friendsInfo.Clear();

        IDictionary N = MiniJSON_dortador.jsonDecode(jsonString) as IDictionary;

        if (N != null && N.Contains("response"))
        {
            IDictionary D = N["response"] as IDictionary;
            if (D == null)
                return false;

            // JSON numbers arrive as double, hence the cast through double. A count of 0 returns
            // true with an empty list.
            if (D.Contains("count") && D.Contains("items") && (int)((double)D["count"]) > 0)
            {
                IList M = (IList)D["items"];
                for (int i = 0; i < M.Count; i++)
                {
                    UserData info = ParseUserData((IDictionary)M[i]);
                    if (info == null)
                        return false;
                    friendsInfo.Add(info);
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }	

    private static UserData ParseUserData(IDictionary user)
    {
        try
        {
            UserData vk_user = new UserData();

            vk_user.net = SocialNet.VKontakte;
            if (user.Contains("first_name"))
            {
                vk_user.userFirstName = (string)user["first_name"];
            }
            if (user.Contains("last_name"))
            {
                vk_user.userSecondName = (string)user["last_name"];
            }
            // Always joined with a space, so missing names give a leading, trailing or lone space.
            vk_user.userName = vk_user.userFirstName + " " + vk_user.userSecondName;
            // Picture priority: photo_200, then photo_200_orig, then photo.
            if (user.Contains("photo_200"))
            {
                vk_user.photoLink = (string)user["photo_200"];
            }
            else if (user.Contains("photo_200_orig"))
            {
                vk_user.photoLink = (string)user["photo_200_orig"];
            }
            else if (user.Contains("photo"))
            {
                vk_user.photoLink = (string)user["photo"];
            }
            if (user.Contains("photo_100"))
            {
                vk_user.smallPhotoLink = (string)user["photo_100"];
            }
            if (user.Contains("id"))
            {
                long id = (long)(double)user["id"];
                vk_user.socialId = id.ToString();
            }
            if (user.Contains("sex"))
            {
                // A sex value of 1 gives false and any other value gives true; a missing key keeps
                // the default true.
                vk_user.isMale = (int)(double)user["sex"] != 1;
            }

            return vk_user;
        }
        catch (System.Exception e)
        {
            Debug.Log("Wrong format string "+e.ToString());
            return null;
        }
    }
}
