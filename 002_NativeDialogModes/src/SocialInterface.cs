/*
 * A common contract for social-network backends, alongside enums that name the networks and the
 * permission kinds. Most calls are asynchronous and report through a callback. User data and
 * friends each come as a pair: a Read call with a bool callback, and a Get call that returns
 * SocialData directly.
 */
using UnityEngine;

public enum SocialNet
{
	Unknown = 0,
	Facebook = 1,
	Odnoklassniki = 2,
	VKontakte = 3,
	Moymir = 4,
	GameCenter = 5
}

public enum SocialPermission
{
	Friends = 0,
	Request = 1,
	Publish = 2,
	EMail = 3
}

public interface SocialInterface
{
	void OpenSession(System.Action<bool> finish_act);
	void CloseSession(System.Action<bool> finish_act);
	void CheckPermissions(System.Action<SocialPermission[]> finish_act);
	void GetPermissions(SocialPermission[] permissions, System.Action<SocialPermission[]> finish_act);
	void ReadUserData(System.Action<bool> finish_act);
	SocialData GetUserData();
	void ReadFriends(System.Action<bool> finish_act);
	SocialData[] GetFriends();
	void ReadLocalization(System.Action<string> finish_act);
	void SendRequest(string friendSocialId, string message, string imageLink, System.Action<string> finish_act);
}
