using System;
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using WinPlugin;

#if UNITY_ANDROID
using Facebook;
#endif



public class LoginSupervisor : MonoBehaviour 
{
	public static LoginSupervisor _instance = null;

	private static LoginSupervisor instance { get {
			if(LoginSupervisor._instance == null)LoginSupervisor._instance = Utils.Create<LoginSupervisor>(null, Vector3.zero, "LoginSupervisor");
			return LoginSupervisor._instance;}}

	public static bool is_fb_loggedin = false;
	public static bool is_fb_get_friends = false;
	public static bool is_fb_use_friends = false;
	
	public static bool is_fb_loging_process = false;
	public static float tm_fb_loging_process_break = 0;
	
	public static void LoginFB(FacebookComponent.TransactionResultDelegate fblogin_delegate, bool use_friends = false)
	{
		Debug.Log ("... Login FB;  is fb_loggedin: "+is_fb_loggedin+"; is logining: "+is_fb_loging_process);
		FlurryComponent.LogEvent ("FBLoginPressed; is logged: "+is_fb_loggedin);
		
		if(is_fb_loggedin && ((!use_friends) || is_fb_use_friends))
		{
			FriendEntry.updateFriendlist(new FacebookComponent.TransactionResultDelegate((FacebookComponent.TransactionResult openingResult) => 
			{
				LoginFBFinish(openingResult);
				fblogin_delegate(openingResult);
			}));
		}
		else if(BaseFunctions.IsNetworkAvailable())
		{
			if(!fb_loging_delegates.Contains(fblogin_delegate))fb_loging_delegates.Add(fblogin_delegate);
			if(is_fb_loging_process)return;
			is_fb_loging_process = true;
			tm_fb_loging_process_break = 5f;
			
			if(use_friends)is_fb_get_friends = true;
			instance.StartCoroutine( instance.LoginFBEnumerator());
		}
		else
		{
			FlurryComponent.LogEvent ("NoInternetAlert");
			fblogin_delegate(FacebookComponent.TransactionResult.TransactionFailure);
		}
		
	}
	
	private System.Collections.IEnumerator LoginFBEnumerator()
	{
		int async_process = 1;
		FacebookComponent.TransactionResultDelegate fb_delegate = new FacebookComponent.TransactionResultDelegate
		(
			(FacebookComponent.TransactionResult fb_result) =>
			{
				Debug.Log ("FB operation result: "+fb_result);
				async_process = (fb_result == FacebookComponent.TransactionResult.TransactionSuccess) ? 1 : -1;
				if(async_process < 0)
				{
					is_fb_loging_process = false;
					FlurryComponent.LogEvent("FBSessionOpenFailure");
					LoginFBFinish(FacebookComponent.TransactionResult.TransactionFailure);
				}
			}
		);
		
		//!!!!! Open sestion with login
		async_process = 0;
		FacebookComponent.OpenSessionWithLogin(fb_delegate, null);
		while(async_process == 0)yield return false;
		if(async_process < 0)yield break;
		
		//!!!!! Get data then
		async_process = 0;
		FacebookComponent.GetUserDataAsync(fb_delegate);
		while(async_process == 0)yield return false;
		if(async_process < 0)yield break;
		
		//!!!!! Fix EN
		if(Application.isWebPlayer)
		{
			async_process = 0;
			FacebookComponent.GetUserLocaleAsync(new FacebookComponent.StringResultDelegate
			(
				(string lstr) =>
				{
					Debug.Log ("FB localization: "+lstr);
					if(Application.isEditor)lstr = "en";
					Localization.LoadStrings(lstr);
					async_process = 1;
				}
			));
			while(async_process == 0)yield return false;
		}
		
		//!!!!! is rights compare
		async_process = 0;
		FacebookComponent.CheckGrantedPermission("user_friends", (System.Action<bool>)((bool is_granted) =>
		{
			async_process = is_granted ? 1 : -1;
		}));
		while(async_process == 0)yield return false;
		is_fb_use_friends = async_process > 0;

		//!!!!! Get friends
		if(is_fb_get_friends || is_fb_use_friends)
		{
			async_process = 0;
			Settings.Name = FacebookData.userFacebookBaseInfo.userName;
			FacebookComponent.SortFriendsAlphabetically(true);
			FacebookComponent.GetFriendsDataAsync(fb_delegate);
			while(async_process == 0)yield return false;
			if(async_process < 0)yield break;
		}
		
		//!!!!! All complete, is_fb_loggedin up
		is_fb_loggedin = true;
		
		FlurryComponent.LogEvent("FBConnectSuccess");
		
		string eventName = "fb_mobile_complete_registration"; 
		Dictionary<string, string> eventParameters = new Dictionary<string, string>();
		eventParameters.Add("fb_registration_method", "Facebook"); 
		FacebookComponent.LogEvent(eventName, eventParameters);
		
		string new_FBid = FacebookData.userFacebookBaseInfo.socialId;
		Debug.Log ("Settings.FB_id: "+Settings.FB_id+";   new_FBid: "+new_FBid);
		if(new_FBid.CompareTo(Settings.FB_id) != 0)
		{
			Settings.FB_id = new_FBid;
			Settings.Save();
		}
		ServerOperations.SendCharacterInfo();
		
		if(Settings.is_loginFB_complete == 0)
		{
			Settings.is_loginFB_complete = 1;
			Settings.Lives += Catalogs.Values.Val ("FBLoginPrize", 1000);
		}
		
		//!!!!! Update friendlists
		FriendEntry.updateFriendlist(new FacebookComponent.TransactionResultDelegate((FacebookComponent.TransactionResult openingResult_a) => 
		{
			LoginFBFinish(openingResult_a);
		}));
	}
	
	public static List<FacebookComponent.TransactionResultDelegate> fb_loging_delegates = new List<FacebookComponent.TransactionResultDelegate>();
	
	public static void LoginFBFinish(FacebookComponent.TransactionResult result)
	{
		Debug.Log ("Login FB Finish to: "+fb_loging_delegates.Count);
		foreach(FacebookComponent.TransactionResultDelegate fbd in fb_loging_delegates)
		{
			fbd(result);
		}
		fb_loging_delegates.Clear();
	}
	
	public static void LogoutFB(FacebookComponent.TransactionResultDelegate fblout_delegate)
	{
		FlurryComponent.LogEvent ("FBLoginPressed");
		if(BaseFunctions.IsNetworkAvailable())
		{
			FacebookComponent.CloseSession();
			is_fb_loggedin = false;
			if(Settings.FB_id.Length>3)
			{
				Settings.FB_id = "0";
				Settings.Save();
				ServerOperations.SendCharacterInfo();
			}
			fblout_delegate(FacebookComponent.TransactionResult.TransactionSuccess);
		}
		else
		{
			fblout_delegate(FacebookComponent.TransactionResult.TransactionFailure);
		}
	}
	
	void Update()
	{
		if(tm_fb_loging_process_break > 0 && is_fb_loging_process)
		{
			tm_fb_loging_process_break -= Time.deltaTime;
			if(tm_fb_loging_process_break <=0 )is_fb_loging_process = false;
		}
	}
}
