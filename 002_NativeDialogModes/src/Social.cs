/*
 * Drives a multi-step login to one social network through its SocialInterface component and caches
 * the resulting state. Create picks the network's singleton component and attaches a SocialEntity
 * to a new child of SocialManager. Login queues callers and starts LoginEnumerator, which opens a
 * session, then reads permissions, user data, optional localization and friends in order, waiting
 * on each callback. OnLoginFinish then reports one result to every queued caller. SocialData holds
 * one user's profile and routes requests through the entity for its network.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SocialEntity : MonoBehaviour
{
	public SocialNet net;

	public SocialInterface component;
	public bool is_login_progress = false;
	public bool is_session_opened = false;
	public bool is_permissions_readed = false;
	public bool is_user_readed = false;
	public bool is_friends_readed = false;
	public bool is_loggedin = false;
	public List<Action<SocialNet, string>> loginActs = new List<Action<SocialNet, string>>();
	public string login_result = string.Empty;
	public string localization = string.Empty;
	
	private SocialPermission[] permissions = new SocialPermission[0];

	/// <summary>
	/// Returns null, after a warning, when the network has no component instance, so callers must
	/// check the result.
	/// </summary>
	public static SocialEntity Create(SocialNet _net)
	{
		SocialInterface comp = null;
		SocialEntity res = null;
		switch (_net)
		{
			case SocialNet.Facebook: comp = FacebookComponent.instance; break;
			case SocialNet.Odnoklassniki: comp = OKComponent.instance; break;
			case SocialNet.VKontakte: comp = VKComponent.instance; break;
			case SocialNet.Moymir: comp = MoymirComponent.instance; break;
		}
		if (comp != null)
		{
			res = new GameObject("net_" + _net.ToString()) { transform = { parent = SocialManager.instance.transform } }.AddComponent<SocialEntity>();
			res.component = comp;
			res.net = _net;
		}
		else
		{
			Debug.LogWarning("Couldn't find component for soc-net \"" + _net + "\"");
		}
		return res;
	}

	public void Login(Action<SocialNet, string> loginAct)
	{
		// After a successful run the cached result is replayed at once and no new login starts.
		if (is_loggedin)
		{
			loginAct(net, login_result);
			return;
		}
		// Delegate equality means the same method on the same target queued twice is ignored.
		if (loginActs.Contains(loginAct))
		{
			return;
		}
		loginActs.Add(loginAct);
		// A caller that arrives while a login is already running stays queued and is called by
		// OnLoginFinish.
		if (!is_login_progress && BaseFunctions.IsNetworkAvailable())
		{
			is_login_progress = true;
			StartCoroutine(LoginEnumerator());
		}
		else if (!is_login_progress)
		{
			loginActs.Remove(loginAct);
			loginAct(net, "FAIL");
		}
	}

	IEnumerator LoginEnumerator()
	{
		Debug.Log("LoginEnumerator...");
		// Shared with each callback: 0 waits, 1 goes on, -1 failed. Each step resets it to 0
		// before its request, and the while loops poll it once per frame.
		int async_process = 1;
		
		// A false result calls OnLoginFinish("FAIL") from inside the callback. The checks after
		// the session and user-data waits then end the coroutine, so SUCCESS is not reported as
		// well.
		Action<bool> iteraction_act = (result) =>
	    {
			Debug.Log("iteraction_act result: " + result);
			async_process = result ? 1 : -1;
			if (async_process < 0)
			{
				OnLoginFinish("FAIL");
			}
		};

        async_process = 0;
        Debug.Log("Open Session...");
        component.OpenSession(iteraction_act);
		while (async_process == 0)
		{
			yield return false;
		}

        if (async_process < 0)
        {
			yield break;
        }
		is_session_opened = true;

		async_process = 0;
		Debug.Log("read permissions...");
		// A failed permission read does not stop the login; a null array keeps the previous
		// permissions and the flag stays false.
		component.CheckPermissions((SocialPermission[] new_permissions) =>
	    {
			if (new_permissions != null)
			{
				permissions = new_permissions;
				is_permissions_readed = true;
			}
			async_process = 1;
		});
		while (async_process == 0)
		{
			yield return false;
		}

		async_process = 0;
		Debug.Log("Get User Data Async...");
		component.ReadUserData(iteraction_act);
		while (async_process == 0)
		{
			yield return false;
		}
		if (async_process < 0)
		{
			yield break;
		}
		is_user_readed = true;
		SocialData user = GetUserData();
		Debug.Log("User Data: " + user);

		// Localization is read only in the web player build.
		if (Application.isWebPlayer)
		{
			async_process = 0;
			component.ReadLocalization((string result) =>
			{
				Debug.Log("Social localization: " + result);
				localization = result;
				async_process = 1;				
			});
			while (async_process == 0)
			{
				yield return false;
			}
		}

		// async_process is reset before the request, so this wait loop holds for the callback.
		if (!IsGranted(SocialPermission.Friends))
		{
			async_process = 0;
			Debug.Log("Get Friends Permissions...");
			component.GetPermissions(new SocialPermission[] { SocialPermission.Friends }, (SocialPermission[] new_permissions) =>
			{
				permissions = new_permissions;
				async_process = 1;
			});
			while (async_process == 0)
			{
				yield return false;
			}
		}

		// Checked again because the request above may have been refused. A failed friends read is
		// skipped silently and the login still finishes with SUCCESS.
		if (IsGranted(SocialPermission.Friends))
		{
			async_process = 0;
			Debug.Log("Get Friends Data...");
			component.ReadFriends((bool result) => { async_process = result ? 1 : -1; });
			while (async_process == 0)
			{
				yield return false;
			}
			if (async_process > 0)
			{
				SocialData[] friends = GetFriendsData();
				Debug.Log("friends readed: " + friends);
				// is_friends_readed needs at least one friend, not just a successful read.
				if (friends != null && friends.Length > 0)
				{
					is_friends_readed = true;
				}
				
				SocialManager.UpdateFriends(net);
			}
		}

		is_loggedin = true;
		OnLoginFinish("SUCCESS");
	}
	
	/// <summary>
	/// Clears the in-progress flag and empties the queue before calling the queued actions, so
	/// each is called once.
	/// </summary>
	public void OnLoginFinish(string result)
	{
		is_login_progress = false;
		login_result = result;
		List<Action<SocialNet, string>> acts = new List<Action<SocialNet, string>>(loginActs);
		loginActs.Clear();
		foreach (Action<SocialNet, string> act in acts)
		{
			act(net, result);
		}
	}

	public void SetConnectionTimeout(float _tm, Action<bool> on_timeout) { }

	#region GRANT

	/// <summary>
	/// Linear scan over the last permission array received; no match, including an empty array,
	/// gives false.
	/// </summary>
	public bool IsGranted(SocialPermission _permission)
	{
		bool result = false;
		for (int i = 0; i < permissions.Length; i++)
		{
			if (permissions[i] == _permission)
			{
				result = true;
			}
		}
		return result;
	}
	#endregion

	#region DATA

	public SocialData GetUserData()
	{
		return component.GetUserData();		
	}
	#endregion

	#region FRIENDS

	public SocialData[] GetFriendsData()
	{
		return component.GetFriends();
	}

	#endregion
}

public class SocialData
{
	public SocialNet net;
	public bool isAppInstalled = false;
	public string userName = string.Empty;
	public string socialId = string.Empty;
	public string photoLink = string.Empty;
	public string smallPhotoLink = string.Empty;
	public bool isMale = true;

	/// <summary>
	/// Without an entity for this user's network, finish_act gets "FAIL" right away and nothing is
	/// sent.
	/// </summary>
	public void SendRequest(string message, string imageLink, Action<string> finish_act)
	{
        SocialEntity entity = SocialManager.GetEntityByNet(net);
		if (entity != null)
		{
			entity.component.SendRequest(socialId, message, imageLink, finish_act);
		}
		else
		{
			finish_act("FAIL");
		}
    }

}
