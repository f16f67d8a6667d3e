/*
 * Bridges the native platform account with the game's server login and profile. Account state is
 * read from GoogleAccountComponent. LoginGameCenter authenticates through Unity's Social API on
 * iOS, while Login_Out and onNativeLoginSuccess drive the native account on other platforms. After
 * a native login the platform id is linked on the server, a dialog lets the player choose whether
 * to keep the server profile, and the standard server login is restarted when the account changes.
 * on_login_purchase holds a purchase to start after a Game Center login.
 */
using System;
using System.Text;

using UnityEngine;
using WinPlugin;
using Social = UnityEngine.Social;


public class PlatformSocialManager: MonoBehaviour
{
    public static Action<System.Action> InitLiveLogin;
    private static string name = string.Empty;
    private static string id = string.Empty;

    public static string on_login_purchase = string.Empty;

    private static bool is_logged_in = false;
    public static bool is_PS_loggedin
    {
        get { return GoogleAccountComponent.is_logged_in; }
        set { is_logged_in = value; }
    }

    private static bool login_in_process = false;
    public static string photo_url
    {
        // A Facebook photo takes priority over the platform account photo; with neither logged in,
        // the result is empty.
        get {
          if (LoginSupervisor.is_fb_loggedin)
             return FacebookData.userFacebookBaseInfo.photoLink;
          if (is_PS_loggedin)
             return GoogleAccountComponent.photo_url;
          return string.Empty;}
        set { _photo_url = value; }
    }
    private static string _photo_url = string.Empty;
    public static string PS_Id
    {
        get { return GoogleAccountComponent.userid; }
        set { id = value; }
    }
    public static string PS_Name
    {
        get { return GoogleAccountComponent.name; }
        set { name = value; }
    }
    public static bool is_PSLogin_in_process
    {
        get { return GoogleAccountComponent.is_login_in_process; }
        set { login_in_process = value; }
    }

    public static bool is_PS_can_logout { get { return true; } }

    /// <summary>
    /// Acts only on iOS. On any other platform it returns at once and _act is never invoked.
    /// </summary>
    public static void LoginGameCenter( System.Action<bool> _act = null )
	{   if (Application.platform == RuntimePlatform.IPhonePlayer)
		{ is_PSLogin_in_process = true;
		  Social.localUser.Authenticate (
		   ( bool 				success ) =>
		   {    is_PSLogin_in_process = false;
			    if (success)
			    { if (ConnectionManager.IsConnected) 
                   { ServerOperations.LinkPlatformId(PS_Id, (bool result, int lvl, int chips) =>
                    { });
                    }
                   // A Facebook name takes priority, so the platform name is applied only without
                   // a Facebook login. An open profile screen is refreshed right away.
                   if (!LoginSupervisor.is_fb_loggedin)
                   { Settings.Name = PS_Name;
                     if (Interface.currentInterface is InterfaceProfile)
		               { (Interface.currentInterface as InterfaceProfile).SetName(Settings.Name);
		                 (Interface.currentInterface as InterfaceProfile).setPhoto();
		               }
                   }
                   // A queued purchase id is tried only when it is longer than two characters. It
                   // is cleared after the callback whether or not the login succeeded.
                   if (on_login_purchase != null && on_login_purchase.Length > 2) World.TryToPurchase(on_login_purchase);
                   BaseFunctions.NSlog( "Authenticated: " + Social.localUser.id 
                                     + "; " + Social.localUser.authenticated 	
                                     + "; " + Social.localUser.userName			
                                     + "; " + Social.localUser.image			
                                     + "; " + Social.localUser.state			
                                     + "; " + Social.localUser.friends			);
                  }
              else BaseFunctions.NSlog( "Failed to authenticate" );
			  if (_act != null) _act(success);
              on_login_purchase = string.Empty; });
		}
	}
	
	public static void Login_Out (bool _in) 
	{ GoogleAccountComponent.onLoginSuccess = onNativeLoginSuccess;
	  // With false, the player is asked to confirm first, and the account name is inserted at
	  // #NAM.
	  if (_in) GoogleAccountComponent.Login(null);
	  else 
	    BaseFunctions.ShowDialog( "Dots Out", 
                                  Localization.GetString("_MS_LOGOUT_SENT").Replace("#NAM", GoogleAccountComponent.name), 
                                  Localization.GetString("_MS_PROCEED"),
                                  Localization.GetString("_MS_CANCEL"),
	       (BaseFunctions.DialogResult result) =>
           { if (result == BaseFunctions.DialogResult.DialogOk) //logout
             { GoogleAccountComponent.Logout ();
               // Logs out of both the native account and the server, clears the cached id and
               // name, and then starts a fresh standard server login.
               ConnectionManager.Logout();
               is_logged_in = false;
               PS_Id = String.Empty;
               PS_Name = String.Empty;
               ConnectionManager.StandartLogin(null);
             }
           });
	}
	
	
	/// <summary>
	/// When not connected, this only starts a standard login. When connected, the server's reply to
	/// the link decides whether a prompt appears. A failed native login shows an alert.
	/// </summary>
	public static void onNativeLoginSuccess (bool success)
	{ if (success)
      { if (ConnectionManager.IsConnected) 
        { ServerOperations.LinkPlatformId(PS_Id, 
	      (bool result, int lvl, int chips) =>
	      { if (result)
	          { StringBuilder theTextT = new StringBuilder(Localization.GetString("_MS_LOGIN_SENT"));
	          	// Fills the prompt with the name, level and chips the server reported. If the
	          	// server rejects the link, no prompt is shown.
	          	theTextT.Replace("#NAM", PS_Name);
				theTextT.Replace("#LVL", lvl.ToString());
				theTextT.Replace("#CHP", chips.ToString());
		        BaseFunctions.ShowDialog( "Dots Out", theTextT.ToString(),
		                                  Localization.GetString("_MS_PROCEED"), Localization.GetString("_MS_CANCEL"),
		       (BaseFunctions.DialogResult dialogResult) =>
	           { 
		         // Proceed keeps the native account: it sets the nickname unless Facebook supplies
		         // one, then reconnects with a fresh standard login. Cancel logs out of the native
		         // account instead.
		         if (dialogResult == BaseFunctions.DialogResult.DialogOk) //stay and play on server
				 { if (!LoginSupervisor.is_fb_loggedin) World.SetUserNickName(PS_Name);
			      ConnectionManager.Logout();
			      ConnectionManager.StandartLogin(null);}
			    else //return to my profile
	            { GoogleAccountComponent.Logout ();
	              id = String.Empty;
	              is_logged_in = false;
	            }
	           });
	         }
	       });
        }
        else ConnectionManager.StandartLogin(null);
      } else BaseFunctions.ShowAlert("Dots Out", Localization.GetString("_G+_LOGIN_ERROR"), Localization.GetString("_OK"), null);
	}

    public static bool is_using()
    {
        // && binds tighter than ||, so the plugin checks apply only to Android. Windows and
        // Windows Phone always qualify.
        return World.isWindows() || World.isWindowsPhone() ||
            Application.platform == RuntimePlatform.Android && GoogleAccountComponent.instance != null && GoogleAccountComponent.instance.isPluginInicialized;

	}
}
