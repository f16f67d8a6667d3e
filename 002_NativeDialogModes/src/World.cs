/*
 * Boots the game as a MonoBehaviour that keeps static state other scripts read. Awake sets up
 * subsystems and, when a network is available, the store plugin. Start either registers server
 * login and logout handlers or switches to a local Chord session, then signs in and opens training
 * or the main menu. A purchase runs from TryToPurchase through the store plugin to
 * FinishPurchaseDelegate, which queues the generic product name in the semicolon-separated
 * "pur_list" preference; ApplyPurchases reports each queued entry to the server, grants the reward
 * when the server echoes a store ID, and removes that entry. The class also schedules local
 * notifications, turns pushes into match requests, uploads AI names and map layout, and uses a
 * countdown in Update to send character progress.
 */
using System;
using UnityEngine;
using Facebook.MiniJSON_dortador;
using System.Collections.Generic;
using WinPlugin;


public class World : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it is null until a World has awoken and then refers to the one that
	/// awoke last.
	/// </summary>
	public static World instance;
	
	/// <summary>
	/// Names A to D are in purr_pool and are granted lives in ApplyPurchases, but InitPurchases
	/// registers only the vA, matches and unlock names with the store.
	/// </summary>
	public const string PUR_CHECKERS_A = "pur_checkers_A";
    public const string PUR_CHECKERS_B = "pur_checkers_B";
    public const string PUR_CHECKERS_C = "pur_checkers_C";
    public const string PUR_CHECKERS_D = "pur_checkers_D";
    public const string RESTORE_LIFE_PURCHASE_ID = "000001004664";
    public const string PUR_RESTORE_MATCHES = "pur_restore_matches";

	/// <summary>
	/// Generic product names. PurchaseID turns them into store-specific IDs, and these plain names
	/// are what "pur_list" stores.
	/// </summary>
	public const string PUR_CHECKERS_vA_1 = "checkers_va_1";
	public const string PUR_CHECKERS_vA_2 = "checkers_va_2";
	public const string PUR_CHECKERS_vA_3 = "checkers_va_3";
	public const string PUR_CHECKERS_vA_4 = "checkers_va_4";
	public const string PUR_CHECKERS_vA_5 = "checkers_va_5";
	public const string PUR_CHECKERS_vA_6 = "checkers_va_6";

	public const string PUR_MATCHES_vA_1 = "matches_va_1";
	/// <summary>
	/// Names vA_2 to vA_4 become subscription types 1, 2 and 3 in ApplyPurchases; vA_1 only sets
	/// the match count.
	/// </summary>
	public const string PUR_MATCHES_vA_2 = "matches_subscr_va_2";
	public const string PUR_MATCHES_vA_3 = "matches_subscr_va_3";
	public const string PUR_MATCHES_vA_4 = "matches_subscr_va_4";

	public const string PUR_UNLOCK_TRESHOLD = "pur_unlock_treshold";

	/// <summary>
	/// Reverse-lookup table: FinishPurchaseDelegate and ApplyPurchases compare a store ID against
	/// PurchaseID of each entry in order and take the first match, so a new product must be added
	/// here to be recognised.
	/// </summary>
	private static string[] purr_pool = { PUR_CHECKERS_A,PUR_CHECKERS_B,PUR_CHECKERS_C,PUR_CHECKERS_D,
		PUR_CHECKERS_vA_1,PUR_CHECKERS_vA_2,PUR_CHECKERS_vA_3,PUR_CHECKERS_vA_4,PUR_CHECKERS_vA_5,PUR_CHECKERS_vA_6,
		PUR_MATCHES_vA_1, PUR_MATCHES_vA_2, PUR_MATCHES_vA_3, PUR_MATCHES_vA_4, PUR_UNLOCK_TRESHOLD};	

	public const int NAME_CHARACTER_LIMIT = 999;
	
	public const float GUIFNTSZ = 18.0f;

	/// <summary>
	/// A non-null value means a rate prompt is pending. TryRateIt sets it to rateIt, and rateIt
	/// resets it to null as soon as it runs.
	/// </summary>
	public static System.Action rateGameDelegate = null;
	
    /// <summary>
    /// Starts true. Start sets it false when the Chord system is enabled, and OnChordReinitial sets
    /// it false too. While false, the connection and server error dialogs return without showing
    /// anything.
    /// </summary>
    public static bool useInternet = true;

    /// <summary>
    /// Per-frame input buffers: Update clears the list and resets the mouse flag at the end of
    /// every frame, so entries never carry into the next frame.
    /// </summary>
    public static List<Touch> button_touches = new List<Touch>();
    public static bool is_mouse_touches = false;
    /// <summary>
    /// Set to true only in OnDestroy.
    /// </summary>
    public static bool is_stoping = false;
	
	/// <summary>
	/// Holds the prefixed push text only while PushNotificationReceiver processes it, and is
	/// emptied afterwards.
	/// </summary>
	public static string lastPushMessage = string.Empty;

    /// <summary>
    /// Countdown in seconds. A value above zero means a progress send is pending. Update decrements
    /// it and sends once when it drops below zero, then leaves it negative so StartProgressSending
    /// can arm it again.
    /// </summary>
    public static float tm_progress_sending = 0.0f;

	private void OnGUI()
	{
		// fontRatio works out to Screen.height / 1000. For a 1080-pixel screen, mh = 129.6 and
		// fontRatio = 1.08, so the label font is (int)16.2 = 16.
		float mh = (Screen.height * 1.2f/10);
		float fontRatio = mh/120.0f;
		
		GUI.skin.label.fontSize = (int)(fontRatio * 15.0f);
		// The overlay is drawn only when both flags are true. Otherwise the method returns with
		// the label size at 15 × fontRatio, and the GUIFNTSZ-based sizes below are not applied in
		// that call.
		if(!ConnectionManager.isUntouchable || !Settings.is_clergy_enabled) return;
		
		GUI.contentColor = Color.gray;
		// The label is placed 21 × fontRatio above the bottom edge with 20-pixel side margins, so
		// it scales with the same ratio as the font.
		GUI.Label(new Rect(20, Screen.height - 21.0f * fontRatio, Screen.width - 40, 20.0f * fontRatio), 
		          "Developer mode; v.2.0.9  SERVER: " + Settings.SERVER_NAME +"; AB: " + Settings.AB_type);
		
		// These sizes stay on GUI.skin for later GUI code until the next OnGUI call sets the label
		// back to 15 × fontRatio. For 1080 pixels they are (int)19.44 = 19.
		GUI.skin.label.fontSize = (int)(fontRatio * GUIFNTSZ);
		GUI.skin.button.fontSize = (int)(fontRatio * GUIFNTSZ);
	}

    private void Awake()
    {
        Application.targetFrameRate = 60;

        instance = this;

        Localization.Init();

        C2Collision.initiate();

        SchemsManager.initiate();

        Settings.Load();

        Generator.initiate();

        // When the network is down at startup, the purchase system stays uninitialised.
        // TryToPurchase then initialises it on the first attempt, and that first attempt does not
        // start a purchase.
        if (BaseFunctions.IsNetworkAvailable())
        {
            InitPurchases();
        }

        PreordainedMapline.Init();

        PreordainedFriends.Init();

        Utils.Create<SmileManager>(null, Vector3.zero, "SmileManager");

        Catalogs.UpdateVariables();
    }

    /// <summary>
    /// Only Google Play and Samsung builds check the licence; every other store returns true. Only
    /// a cached "Licensed" value short-circuits. Any other cached value starts a new asynchronous
    /// check, and false is returned before that check finishes.
    /// </summary>
    public static bool CheckGameLicense()
    {
        if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.GooglePlay ||
            PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.SamsungStore)
        {
            // Defaults to the NeedRetry string, so an unset key is never treated as licensed.
            string result = BaseFunctions.GetStringFromPreferences("pkchecklc_2.0.9", LicenseCheckComponent.LicenseStatus.NeedRetry.ToString());
            if (result == LicenseCheckComponent.LicenseStatus.Licensed.ToString())
            {
                return true;
            }

            Dictionary<string, string> ep = new Dictionary<string, string>();
            ep.Add("licensed", "start");
            FlurryComponent.LogEventWithParams("licenseCheck", ep);

            // Licensed is cached so later calls return true at once. NotLicensed is cached and
            // reported to the server. NeedRetry is reported but not cached. With a network
            // available, any status other than Licensed shows the update dialog, which quits the
            // application.
            LicenseCheckComponent.CheckLisence((LicenseCheckComponent.LicenseStatus status) => {
                if (status == LicenseCheckComponent.LicenseStatus.Licensed)
                {
                    BaseFunctions.SetStringToPreferences("pkchecklc_2.0.9", LicenseCheckComponent.LicenseStatus.Licensed.ToString());
                    Dictionary<string, string> epp = new Dictionary<string, string>();
                    epp.Add("licensed", "true");
                    FlurryComponent.LogEventWithParams("licenseCheck", epp);
                }
                else
                {
                    if (status == LicenseCheckComponent.LicenseStatus.NotLicensed)
                    {
                        Dictionary<string, string> epp = new Dictionary<string, string>();
                        epp.Add("licensed", "false");
                        FlurryComponent.LogEventWithParams("licenseCheck", epp);
                        BaseFunctions.SetStringToPreferences("pkchecklc_2.0.9", LicenseCheckComponent.LicenseStatus.NotLicensed.ToString());
                        ServerOperations.SendDeviceInfo("lisence_error");
                    }
                    
                    if (status == LicenseCheckComponent.LicenseStatus.NeedRetry)
                    {
                        ServerOperations.SendDeviceInfo("lisence_retry");
                        Dictionary<string, string> epp = new Dictionary<string, string>();
                        epp.Add("licensed", "retry");
                        FlurryComponent.LogEventWithParams("licenseCheck", epp);
                    }

                    if (BaseFunctions.IsNetworkAvailable())
                    {
                        ShowNeedUpdateMessage();
                    }
                }
            }
            );

            // Returns false while the check is pending, even if it later reports Licensed; only
            // later calls see the cached result.
            return false;
        }
        else
        {
            return true;
        }
    }
	
	private void Start ()
	{
        BaseFunctions.AcquireWakeLock();

        Music.Init(Utils.CreateGameObject(null, "Music").transform);
        Music.game.Play();

        Utils.Create<ColoredBackground>(transform, "colored_back");

        // A true result from EnableChordSystem means a local Chord session handles play, so no
        // server receiver is registered and the group-play alert is shown instead. The three
        // callbacks are passed so Chord can start a game, deliver messages and report a
        // reinitialisation.
        useInternet = !ChordComponent.EnableChordSystem(StartConnection, ProcessMessage, OnChordReinitial);
        if (useInternet)
        {
            // Runs after each successful login: it starts loading catalogs, applies settings from
            // the last server response, optionally logs in to Facebook, and then calls
            // ApplyPurchases, which needs a connection. Purchases queued while offline are
            // therefore delivered here.
            ConnectionManager.SetReceiver(result =>
            {
                Debug.Log("Login " + result + "; FB id: " + Settings.FB_id);
                Catalogs.Load((bool is_success, string data) =>
                {
                    Debug.Log("Catalogs Loaded: " + is_success);
                    if (AdvertisementManager.isAdvertisementEnabled)
                    {
                        Utils.Create<AdvertisementManager>(null, Vector3.zero, "AdvertisementManager");
                    }
                });
                Settings.LoadFromServer(ConnectionManager.last_responce);
                // A Facebook ID of three characters or fewer, including an empty one, skips the
                // Facebook login.
                if (Settings.FB_id.Length > 3)
                {
                    LoginSupervisor.LoginFB(openingResult =>
                    {
						
                    }, false);
                }
                ApplyPurchases();
            }, disconnectReason =>
            {
                Debug.Log("Logout " + disconnectReason.ToString());
                if (disconnectReason == DisconnectReason.VersionMismatch)
                {
                    ShowNeedUpdateMessage();
                }

                if (disconnectReason == DisconnectReason.SoftReset)
                {
                    ShowSoftReset();
                }

                if (disconnectReason == DisconnectReason.NeedReconnect)
                {
                    // Invoke looks the method up by its name string after 0.4 seconds, so renaming
                    // ShowConnectionErrorMessage or ShowServerErrorMessage silently stops these
                    // dialogs.
                    Invoke("ShowConnectionErrorMessage", 0.4f);
                }

                if (disconnectReason == DisconnectReason.ServerError)
                {
                    Invoke("ShowServerErrorMessage", 0.4f);
                }

                NetGame.AbortGameBySelf();
                FriendEntry.tryFinishUpdateFList(false);
                Generator.is_maps_arranged = false;
            }
            );
        }
        else
        {
            BaseFunctions.ShowAlert(string.Empty, Localization.GetString("_GROUPPLAY"), "OK", (BaseFunctions.DialogResult result) => { });
        }

        ReadPushes();
        setOrientation();
        // StartGame runs whether or not the Google login succeeds. On failure, a standard server
        // login is started first, but only when online.
        GoogleAccountComponent.Login((bool result) =>
        {
            if (result)
            {
                StartGame();
            }
            else
            {
                if (useInternet)
                {
                    ConnectionManager.StandartLogin();
                }
                StartGame();
            }
        });
    }
	
    private void StartGame()
    {
        // resultAction is assigned after training starts, and it opens the main menu when training
        // ends. Without training, the main menu opens immediately.
        if (Settings.NeedShowTraining)
        {
            GmMaster.StartTrainingGame();
            TrainingGame.resultAction = () =>
            {
                Interface.Create<InterfaceMainMenu>();
            };
        }
        else
        {
            Interface.Create<InterfaceMainMenu>();
        }
    }


    private void StartConnection()
    {
        // Resets the first-mover index and the opponent scheme before a new net game is created,
        // so nothing from a previous session leaks in.
        GmMaster.current_first = -1;
        GmMaster.opponent_scheme = string.Empty;
        GmMaster.CreateNetGame(0);
    }

    private void ProcessMessage(string message)
    {
        // A Chord message is '#'-separated. Field 0 is the command, and the whole array, including
        // field 0, is passed along. For example, "move#3#4" becomes ("move", ["move","3","4"]). An
        // empty message splits to [""], so index 0 always exists.
        string[] chordMessageStructure = message.Split(new char[] { '#' });
        NetGame.ProcessMessage(chordMessageStructure[0], chordMessageStructure);
    }

    private void OnChordReinitial()
    {
        // Replaces the server receivers with empty handlers so later login and logout events do
        // nothing. The game is then marked offline and any net game is aborted.
        ConnectionManager.SetReceiver(isConnectedNewPlayer =>
        {
			
        }, reason =>
        {
			
        });

        useInternet = false;
        NetGame.AbortNetGame();

        Debug.Log("OnChordReinitial");
    }

    public static void InitPurchases()
    {
		// Registers the store-specific IDs of eleven products. FinishPurchaseDelegate handles
		// completed purchases, and RestorePurchaseDelegate has an empty body.
		PurchaseManager.InicializePurchaseSystem(new string[] { 
				PurchaseID(PUR_CHECKERS_vA_1), PurchaseID(PUR_CHECKERS_vA_2), PurchaseID(PUR_CHECKERS_vA_3), 
				PurchaseID(PUR_CHECKERS_vA_4), PurchaseID(PUR_CHECKERS_vA_5), PurchaseID(PUR_CHECKERS_vA_6),
				PurchaseID(PUR_MATCHES_vA_1), PurchaseID(PUR_MATCHES_vA_2), PurchaseID(PUR_MATCHES_vA_3), PurchaseID(PUR_MATCHES_vA_4),
				PurchaseID(PUR_UNLOCK_TRESHOLD)
		}, 
		FinishPurchaseDelegate, RestorePurchaseDelegate, null);
    }

	public static void FinishPurchaseDelegate(string productId)
    {
		// The plugin reports a store ID, so the generic name is found by comparing it with
		// PurchaseID of each purr_pool entry. If nothing matches, p_id stays empty, no event is
		// logged, and only ";" is appended, which ApplyPurchases skips because it ignores entries
		// of one character or less.
		string p_id = string.Empty;
		foreach(string s in purr_pool){
			if(productId == PurchaseID(s)){p_id = s;break;}
		}
        // Logs a Facebook purchase event with a fixed USD amount chosen per generic name.
        switch (p_id)
        {
            case PUR_CHECKERS_A:                
                FacebookComponent.LogPurchaseEvent(1.0f, "USD");
                break;
            case PUR_CHECKERS_B:
                FacebookComponent.LogPurchaseEvent(3.0f, "USD");
                break;
            case PUR_CHECKERS_C:
                FacebookComponent.LogPurchaseEvent(5.0f, "USD");
                break;
            case PUR_CHECKERS_D:
                FacebookComponent.LogPurchaseEvent(30.0f, "USD");
                break;
            case RESTORE_LIFE_PURCHASE_ID:
                FacebookComponent.LogPurchaseEvent(1.0f, "USD");
                break;
            case PUR_RESTORE_MATCHES:
                break;
			case PUR_CHECKERS_vA_1:
				FacebookComponent.LogPurchaseEvent(31f, "USD");
				break;
			case PUR_CHECKERS_vA_2:
				FacebookComponent.LogPurchaseEvent(32f, "USD");
				break;
			case PUR_CHECKERS_vA_3:
				FacebookComponent.LogPurchaseEvent(33f, "USD");
				break;
			case PUR_CHECKERS_vA_4:
				FacebookComponent.LogPurchaseEvent(34f, "USD");
				break;
			case PUR_CHECKERS_vA_5:
				FacebookComponent.LogPurchaseEvent(35f, "USD");
				break;
			case PUR_CHECKERS_vA_6:
				FacebookComponent.LogPurchaseEvent(36f, "USD");
				break;
			case PUR_MATCHES_vA_1:
				FacebookComponent.LogPurchaseEvent(37f, "USD");
			break;
			case PUR_MATCHES_vA_2:
				FacebookComponent.LogPurchaseEvent(38f, "USD");
			break;
			case PUR_MATCHES_vA_3:
				FacebookComponent.LogPurchaseEvent(39f, "USD");
			break;
			case PUR_MATCHES_vA_4:
				FacebookComponent.LogPurchaseEvent(40f, "USD");
			break;
			case PUR_UNLOCK_TRESHOLD:
				FacebookComponent.LogPurchaseEvent(41f, "USD");
			break;
        }
        // The purchase is saved to preferences at once, before the server confirms it, so it
        // survives a restart and ApplyPurchases can deliver it later. For example, "" becomes
        // "checkers_va_1;" and then "checkers_va_1;matches_va_1;".
        string pur_list = PlayerPrefs.GetString("pur_list", string.Empty);
        pur_list += p_id + ";";
        PlayerPrefs.SetString("pur_list", pur_list);
        PlayerPrefs.Save();
        Debug.Log("pur_list: " + pur_list);
        // If the game is not connected, ApplyPurchases returns immediately and the entry waits for
        // the next login callback in Start.
        ApplyPurchases();
    }
    
    public static void RestorePurchaseDelegate(PluginConstants.PurchaseTransactionResult purchaseResult)
    {
    }

	public static string PurchaseID(string _p_name)
	{
		// Starts as the input name, so any name missing from a store's switch (such as
		// PUR_CHECKERS_A) comes back unchanged. The exception is FBPayments, which wraps every
		// name.
		string id_name = _p_name;
		// Google Play, Apple, Windows and Windows Phone share one ID scheme.
		if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.GooglePlay ||
			PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.AppleStore ||
			PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.WindowsStore ||
			PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.WindowsPhoneStore) {

						switch (_p_name) {
						case PUR_CHECKERS_vA_1:				id_name = "com.dortador.dotsout.buy.checkers_va_1";						break;
						case PUR_CHECKERS_vA_2:			    id_name = "com.dortador.dotsout.buy.checkers_va_2";						break;
						case PUR_CHECKERS_vA_3:			    id_name = "com.dortador.dotsout.buy.checkers_va_3";						break;
						case PUR_CHECKERS_vA_4:			    id_name = "com.dortador.dotsout.buy.checkers_va_4";						break;
						case PUR_CHECKERS_vA_5:				id_name = "com.dortador.dotsout.buy.checkers_va_5";						break;
						case PUR_CHECKERS_vA_6:				id_name = "com.dortador.dotsout.buy.checkers_va_6";						break;
						case PUR_MATCHES_vA_1:				id_name = "com.dortador.dotsout.buy.matches_va_1";						break;
						case PUR_MATCHES_vA_2:				id_name = "com.dortador.dotsout.buy.matches_subscr_va_2";				break;
						case PUR_MATCHES_vA_3:				id_name = "com.dortador.dotsout.buy.matches_subscr_va_3";				break;
						case PUR_MATCHES_vA_4:				id_name = "com.dortador.dotsout.buy.matches_subscr_va_4";				break;
						case PUR_UNLOCK_TRESHOLD:			id_name = "com.dortador.dotsout.buy.pur_unlock_treshold";				break;
		        }

		}


		// Samsung uses its own ID per product.
		if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.SamsungStore) {
						
						switch (_p_name) {
						case PUR_CHECKERS_vA_1:				id_name = "dotsout_samsung_checkers_va_1";								break;
						case PUR_CHECKERS_vA_2:			    id_name = "dotsout_samsung_checkers_va_2";								break;
						case PUR_CHECKERS_vA_3:			    id_name = "dotsout_samsung_checkers_va_3";								break;
						case PUR_CHECKERS_vA_4:			    id_name = "dotsout_samsung_checkers_va_4";								break;
						case PUR_CHECKERS_vA_5:				id_name = "dotsout_samsung_checkers_va_5";								break;
						case PUR_CHECKERS_vA_6:				id_name = "dotsout_samsung_checkers_va_6";								break;
						case PUR_MATCHES_vA_1:				id_name = "dotsout_samsung_matches_va_1";								break;
						case PUR_MATCHES_vA_2:				id_name = "dotsout_samsung_matches_subscr_va_2";						break;
						case PUR_MATCHES_vA_3:				id_name = "dotsout_samsung_matches_subscr_va_3";						break;
						case PUR_MATCHES_vA_4:				id_name = "dotsout_samsung_matches_subscr_va_4";						break;
						case PUR_UNLOCK_TRESHOLD:			id_name = "dotsout_samsung_pur_unlock_treshold";						break;
		        }
		}

        if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.FBPayments) {

				// For FBPayments the switch leaves each name as it is. Every name, listed or not,
				// is then embedded in a fixed payment page address template.
				switch (_p_name) {
                        case PUR_CHECKERS_vA_1: id_name = PUR_CHECKERS_vA_1; break;
                        case PUR_CHECKERS_vA_2: id_name = PUR_CHECKERS_vA_2; break;
                        case PUR_CHECKERS_vA_3: id_name = PUR_CHECKERS_vA_3; break;
                        case PUR_CHECKERS_vA_4: id_name = PUR_CHECKERS_vA_4; break;
                        case PUR_CHECKERS_vA_5: id_name = PUR_CHECKERS_vA_5; break;
                        case PUR_CHECKERS_vA_6: id_name = PUR_CHECKERS_vA_6; break;
                        case PUR_MATCHES_vA_1:  id_name = PUR_MATCHES_vA_1; break;
                        case PUR_MATCHES_vA_2:  id_name = PUR_MATCHES_vA_2; break;
                        case PUR_MATCHES_vA_3:  id_name = PUR_MATCHES_vA_3; break;
                        case PUR_MATCHES_vA_4:  id_name = PUR_MATCHES_vA_4; break;
                        case PUR_UNLOCK_TRESHOLD:	id_name = PUR_UNLOCK_TRESHOLD;	break;
		        }
                id_name = "https://payments.example/payments/dotsout_" + id_name + ".html";
		}

		return id_name;
	}

    public static void TryToPurchase(string _p_name)
    {
        // Logs a "started" analytics event before any checks, so an attempt is counted even when
        // it stops at login or at the network check.
        Debug.Log("Try To Purchase: " + _p_name);
        Dictionary<string, string> epStarted = new Dictionary<string, string>();
        epStarted.Add("state", "started");
        epStarted.Add("item", _p_name);
        FlurryComponent.LogEventWithParams("purchase", epStarted);

        // On iPhone without a platform social login, no purchase starts. If no login is in
        // progress, the product and the current interface's type name are stored and the login
        // screen is opened. Otherwise, the product is handed to the login in progress. Both paths
        // return.
        if (Application.platform == RuntimePlatform.IPhonePlayer && !PlatformSocialManager.is_PS_loggedin)
        {
            if (!PlatformSocialManager.is_PSLogin_in_process)
            {
                InterfaceNeedLoginGC.on_accept_purchase = _p_name;
                InterfaceNeedLoginGC.on_back_interface = Interface.currentInterface.GetType().Name;
                Interface.Create<InterfaceNeedLoginGC>();
            }
            else
            {
                PlatformSocialManager.on_login_purchase = _p_name;
            }

            return;
        }

        if (BaseFunctions.IsNetworkAvailable())
        {
            // An uninitialised system is only initialised here, so the user has to try again for
            // the purchase to start.
            if (!PurchaseManager.isSystemInicialized)
            {
                InitPurchases();
                Debug.Log("init purchase");
            }
            else
            {
                Debug.Log("Start Purchase: " + PurchaseID(_p_name));
                // The callback only logs analytics. Lives and matches are granted through
                // FinishPurchaseDelegate and ApplyPurchases, not here.
                PurchaseManager.StartPurchaseProductWithVerify(PurchaseID(_p_name), purchaseResult =>
                {
                    if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionSuccess)
                    {
                        Dictionary<string, string> epSuccess = new Dictionary<string, string>();
                        epSuccess.Add("state", "success");
                        epSuccess.Add("item", _p_name);
                        FlurryComponent.LogEventWithParams("purchase", epSuccess);

                        // The catalog price is converted to an integer string to serve as the
                        // event value.
                        AppsFlyerComponent.sendEvent(_p_name, Convert.ToInt32(Catalogs.Purchases.PriceByName(_p_name)).ToString());
                    }

                    if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionCanceled)
                    {
                        Dictionary<string, string> epCanceled = new Dictionary<string, string>();
                        epCanceled.Add("state", "cancel");
                        epCanceled.Add("item", _p_name);
                        FlurryComponent.LogEventWithParams("purchase", epCanceled);
                    }

                    if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionFailed)
                    {
                        Dictionary<string, string> epFailed = new Dictionary<string, string>();
                        epFailed.Add("state", "error");
                        epFailed.Add("item", _p_name);
                        FlurryComponent.LogEventWithParams("purchase", epFailed);
                    }
                }, true, ConnectionManager.ClientToken.ToString());

                Debug.Log("purchase started");
            }
        }
        else
        {
            BaseFunctions.ShowAlert(string.Empty, Localization.GetString("_NETWORK_ERROR"), Localization.GetString("_OK"), (BaseFunctions.DialogResult result) => { });
        }
    }

    public static void ApplyPurchases()
    {
        // Does nothing while disconnected and leaves "pur_list" untouched. The login callback in
        // Start calls this method again.
        if (!ConnectionManager.IsConnected)
        {
            return;
        }
        string pur_list = PlayerPrefs.GetString("pur_list", string.Empty);
        // The trailing ';' produces an empty last element. The length check below skips it, as
        // well as any one-character entry.
        string[] purr_ = pur_list.Split(new char[] { ';' });

        Debug.Log("Check pur_list: " + pur_list);

        if (purr_ != null)
        {
            if (purr_.Length > 0)
            {
                for (int i = 0; i < purr_.Length; i++)
                {
                    if (purr_[i] != null)
                    {
                        if (purr_[i].Length > 1)
                        {
                            string p_id = PurchaseID(purr_[i]);
                            // The server gets the store ID and a note such as "checkers_va_1; "
                            // followed by the catalog amount. Each entry gets its own request and
                            // its own callback.
                            string p_additional = purr_[i] + "; " + Catalogs.Purchases.AmountByName(purr_[i]);
                            Debug.Log("Try Apply Purchase: " + p_id);
                            ServerOperations.SendPurchaseInfo(p_id, p_additional, (res_purchase) =>
                            {
                                Debug.Log("Send Purchase Info result: " + res_purchase);
                                // A response of "OperationFailed", null or empty leaves the entry
                                // queued, to be retried on the next ApplyPurchases call.
                                if (res_purchase != "OperationFailed")
                                {
                                    if (res_purchase != null)
                                    {
                                        if (res_purchase.Length > 0)
                                        {
                                            string p_id2 = string.Empty;
                                            // The response is mapped back to a generic name.
                                            // Checkers names add their catalog amount to Lives.
                                            // matches_va_1 sets Matches to 10. The subscription
                                            // names also store their type and amount − 1 days; for
                                            // example, an amount of 7 stores 6 and sends 7 to the
                                            // server. If nothing matches, p_id2 stays empty and
                                            // nothing is granted.
                                            foreach (string s in purr_pool)
                                            {
                                                if (res_purchase == PurchaseID(s))
                                                {
                                                    p_id2 = s;
                                                    if (s == PUR_CHECKERS_A || s == PUR_CHECKERS_B || s == PUR_CHECKERS_C || s == PUR_CHECKERS_D ||
                                                        s == PUR_CHECKERS_vA_1 || s == PUR_CHECKERS_vA_2 || s == PUR_CHECKERS_vA_3 ||
                                                        s == PUR_CHECKERS_vA_4 || s == PUR_CHECKERS_vA_5 || s == PUR_CHECKERS_vA_6)
                                                    {
                                                        Settings.Lives += Catalogs.Purchases.AmountByName(s);
                                                        FlurryComponent.LogEvent("lives_purchased");
                                                    }
                                                    if (s == PUR_MATCHES_vA_1)
                                                    {
                                                        Settings.Matches = 10;
                                                    }
                                                    int type = -1;
                                                    if (s == PUR_MATCHES_vA_2) type = 1;
                                                    if (s == PUR_MATCHES_vA_3) type = 2;
                                                    if (s == PUR_MATCHES_vA_4) type = 3;
                                                    if (type > -1)
                                                    {
                                                        Settings.Matches = 10;
                                                        Settings.match_subscribtion = type;
                                                        Settings.match_subscr_days = Catalogs.Purchases.AmountByName(s) - 1;
                                                        ServerOperations.SendSetSubscription(Settings.match_subscribtion, Settings.match_subscr_days + 1);
                                                    }

                                                    if(s == PUR_UNLOCK_TRESHOLD)
                                                    {
                                                        Generator.UnlockTreshold();
                                                    }
                                                    break;
                                                }
                                            }
                                            // The list is read again from preferences instead of
                                            // using the captured copy, because other callbacks
                                            // from this loop or a new purchase may have rewritten
                                            // it since the requests were sent.
                                            pur_list = PlayerPrefs.GetString("pur_list", string.Empty);
                                            string[] purr_2 = pur_list.Split(new char[] { ';' });
                                            pur_list = string.Empty;
                                            // Only the first occurrence of p_id2 is dropped,
                                            // because it is emptied after one match. Each rebuild
                                            // also appends the empty trailing segment. For
                                            // example, "a;a;b;" minus "a" becomes "a;b;;". The
                                            // extra empty segments are skipped by the length
                                            // check.
                                            for (int i2 = 0; i2 < purr_2.Length; i2++)
                                            {
                                                if (p_id2.Length > 1)
                                                {
                                                    if (purr_2[i2] == p_id2)
                                                    {
                                                        p_id2 = string.Empty;
                                                        continue;
                                                    }
                                                }
                                                pur_list += purr_2[i2] + ";";
                                            }
                                            Debug.Log("New pur_list: " + pur_list);
                                            PlayerPrefs.SetString("pur_list", pur_list);
                                            PlayerPrefs.Save();
                                            // Arms the short countdown so Update sends character
                                            // progress after this change.
                                            StartProgressSending();
                                            if (Interface.currentInterface != null)
                                            {
                                                // If the buy-life screen is open, it is sent back to
                                                // the main menu with completion.
                                                if (Interface.currentInterface is InterfaceBuyLife)
                                                {
                                                    InterfaceBuyLife.ReturnToMainMenuWithComplete();
                                                }
                                            }
                                        }
                                    }
                                }
                            });
                        }
                    }
                }
            }
        }
    }

    private static void ShowNeedUpdateMessage()
    {
        // Whichever button is pressed, the store page for the current store is opened if one is
        // defined, and the application then quits.
        BaseFunctions.ShowAlert(Localization.GetString("_UPDATE_TITLE"), Localization.GetString("_NEED_UPDATE"), Localization.GetString("_UPDATE"), (BaseFunctions.DialogResult result) =>
        {
            if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.GooglePlay)
            {
                Application.OpenURL("market://details?id=" + BaseFunctions.GetBundleName());
            }
            if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.SamsungStore)
            {
                Application.OpenURL("samsungapps://ProductDetail/" + BaseFunctions.GetBundleName());
            }
            if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.AppleStore)
            {
                Application.OpenURL("https://itunes.apple.com/app/dots-out/idYOUR_APP_ID");
            }
            if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.WindowsPhoneStore || PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.WindowsStore)
            {
                WinPlugin.BaseFunctions.showAppInTheStore();
            }
            Application.Quit();
        });
    }

	public static void ShowSoftReset()
	{
		// A soft reset logs out only when the current screen is friends, map line or main menu,
		// and only while connected. On other screens it is ignored.
		if(Interface.currentInterface != null){
			if(Interface.currentInterface is InterfaceFriends || Interface.currentInterface is InterfaceMapLine || Interface.currentInterface is InterfaceMainMenu){
				if(ConnectionManager.IsConnected){
					ConnectionManager.Logout();
				}
			}
		}
	}

    private void ShowConnectionErrorMessage()
    {
        // Shows nothing when offline or on any store other than Samsung. After OK, a standard
        // login starts with an empty result handler.
        if (!useInternet)
        {
            return;
        }
        if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.SamsungStore)
        {
            BaseFunctions.ShowAlert(Localization.GetString("_DISCONNECT_TITLE"), Localization.GetString("_DISCONNECT"), Localization.GetString("_OK"),
                (BaseFunctions.DialogResult result) =>
                {
                    ConnectionManager.StandartLogin(res => { });
                });
        }
    }

    public void ShowServerErrorMessage()
    {
        // Same conditions as the connection message. Pressing OK aborts the current game as if the
        // opponent had left.
        if (!useInternet)
        {
            return;
        }
        if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.SamsungStore)
        {
            BaseFunctions.ShowAlert(Localization.GetString("_SERVER_ERROR_TITLE"), Localization.GetString("_SERVER_ERROR"), Localization.GetString("_OK"), 
                (BaseFunctions.DialogResult result) => { NetGame.AbortGameByEnemy(); });
        }
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
        BaseFunctions.NSlog("OnApplicationPause: " + pauseStatus);
        // Runs only on resume. A version mismatch shows the update dialog. Otherwise the push
        // receiver is registered again if none is set.
        if (!pauseStatus)
        {
            if (ConnectionManager.isVersionMismatch)
            {
                ShowNeedUpdateMessage();
            }
            else
            {
                ReadPushes();
            }
        }
	}

    /// <summary>
    /// Returns −1, 0 or 1 rather than the raw axis value, and 0 whenever the pointer is outside the
    /// screen. For example, an axis value of 0.1 gives 1 and −0.3 gives −1.
    /// </summary>
    public static float GetMouseWheel()
	{
		float a = 0.0f;
		Vector2 mousePos = Input.mousePosition;
		if (mousePos.x >= 0 && mousePos.x <= Screen.width && mousePos.y >= 0 && mousePos.y <= Screen.height)
		{
			float deltaScroll = Input.GetAxis("Mouse ScrollWheel");
			if (deltaScroll != 0.0f)
			{
				a = deltaScroll < 0.0f ? -1 : 1;
			}
		}
		return a;
	}

    public static UniversalKeyboard OpenKeyboard(string playerName)
    {
        UniversalKeyboard a = null;
        a = UniversalKeyboard.Open(playerName);
        return a;
    }
	
    public static bool isWindows() {
        // True for the three Metro player types: ARM, x64 and x86.
        return Application.platform == RuntimePlatform.MetroPlayerARM || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86;
    }

    public static bool isWindowsPhone() {
        return Application.platform == RuntimePlatform.WP8Player;
    }

    public static object jsonDecode(string stringToDecode)
    {
        object fromjson = MiniJSON_dortador.jsonDecode(stringToDecode);
        return fromjson;
    }

	public static void ReadPushes(){
        // Registers the receiver only when no push delegate is set, so repeated calls on resume do
        // not replace an existing receiver.
        if (PushComponent.onReceivePushDelegate == null)
        {
            PushComponent.SetPushReceiver(PushNotificationReceiver);
        }
	}

	public static void PushNotificationReceiver(PushComponent.PushPlatform platform, string pushMessage){
        // With this prefix, the first ';' field always equals the tag, so every push reaches
        // MatchRequest.MakeByNotification as the full prefixed string. For example, "abc;def"
        // becomes "BattleInviteNotifiction;abc;def".
        lastPushMessage = "BattleInviteNotifiction;" + pushMessage;

        BaseFunctions.NSlog("Push comed: " + lastPushMessage);
        Debug.Log("Push comed: " + lastPushMessage);

        if (lastPushMessage.Length > 0)
        {
            string[] a = lastPushMessage.Split(new char[] { ';' });
            if (a[0] == "BattleInviteNotifiction")
            {
                MatchRequest.MakeByNotification(lastPushMessage);
            }
			lastPushMessage = string.Empty;
		}
	}

    public static void MakeScheduledPush(float _rtime, string _ptext)
	{
		RuntimePlatform platform = Application.platform;
        DateTime _tm_now = DateTime.Now;

		// _rtime is a delay in seconds, and it is moved into the hours from 9:00 based on the
		// current time, not the time the notification fires. At 22:30, 11 × 3600 − 30 × 60 = 37800
		// seconds are added, which lands at 9:00 the next day. At 7:15, 2 × 3600 − 15 × 60 = 6300
		// seconds are added, which lands at 9:00.
		if (_tm_now.Hour > 20){
			_rtime += (9 + (24 - _tm_now.Hour)) * 60 * 60 - _tm_now.Minute * 60;
		}else if(_tm_now.Hour < 9){
			_rtime += (9 - _tm_now.Hour) * 60 * 60 - _tm_now.Minute * 60;
		}

		if (platform == RuntimePlatform.Android)
		{
			// Android takes the delay in milliseconds, while iOS below takes seconds. The title
			// and the id passed here must match the ones used by RemoveScheduledPush to cancel the
			// alarm.
			LocalPushComponent.CreateAlarm("DotsOut", _ptext, true, (int)_rtime * 1000, 202);
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			BaseFunctions.SetLocalNotification(_ptext, (int)(_rtime), 1, "Horn.wav");
		}
		else if (World.isWindowsPhone())
		{
            DateTime time = DateTime.Now + new TimeSpan(0, 0, (int)_rtime);
		}
		else if(World.isWindows()) {
            DateTime time2 = DateTime.Now + new TimeSpan(0, 0, (int)_rtime);
		}
	}

	public static void RemoveScheduledPush()
	{
		RuntimePlatform platform = Application.platform;
		// Android cancels the alarm with the same title and id that MakeScheduledPush uses. iOS
		// clears all local notifications.
		if (platform == RuntimePlatform.Android)
		{
			LocalPushComponent.CancelAlarm("DotsOut", string.Empty, false, 0, 202);
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			BaseFunctions.ClearLocalNotifications();
		}
		else if (World.isWindowsPhone())
		{
		}
		else if(World.isWindows())
		{
		}
	}

    public static void PushCyborgNamesToBD()
    {
        Debug.Log("Push Cyborg Names to BD...");
        // Each AI name gets a level drawn between two different entries of this pool.
        float[] levels_pool = { 1.0f, 10.0f, 15.0f, 30.0f, 45.0f, 60.0f, 80.0f, 100.0f };
        int tL = levels_pool.Length;
        int tM = AiNameList.maleNames.Length;
        int tF = AiNameList.femaleNames.Length;
        // Female names come first, then male names, so indexes in the uploaded "names" and
        // "levels" lists line up.
        string[] _malesAndFems = new string[tF + tM];
        for (int jm1 = 0; jm1 < tF; jm1++)
        {
            _malesAndFems[jm1] = AiNameList.femaleNames[jm1];
        }
        for (int jm2 = 0; jm2 < tM; jm2++)
        {
            _malesAndFems[tF + jm2] = AiNameList.maleNames[jm2];
        }
        string s_names = string.Empty;
        string s_levels = string.Empty;

        for (int jm3 = 0; jm3 < tM + tF; jm3++)
        {
            if (jm3 > 0)
            {
                s_names += ";";
                s_levels += ";";
            }
            s_names += _malesAndFems[jm3];
            // The second index is the first index shifted by 1 to tL − 1, modulo tL, so it always
            // differs from the first. For example, with i1 = 6 (80) and an offset of 4, i2 = 2
            // (15), and a random value of 0.5 gives Mathf.Round(47.5) = 48.
            int i_level_1 = (int)(UnityEngine.Random.value * tL);
            int i_level_2 = (int)(i_level_1 + 1 + (int)(UnityEngine.Random.value * (tL - 1))) % tL;
            s_levels += string.Empty + Mathf.Round(levels_pool[i_level_1] + (levels_pool[i_level_2] - levels_pool[i_level_1]) * UnityEngine.Random.value);
        }

        ConnectionManager.Parameter[] parameters = {
            new ConnectionManager.Parameter("names", s_names),
            new ConnectionManager.Parameter("levels", s_levels)
        };
        // The server's answer is only logged; nothing depends on it.
        ConnectionManager.SendRequest("throw_names", parameters, (message, success) =>
        {
            Debug.Log("Push Cyborg names (" + success + ") : " + message);
        });
    }

    public static void PushMapArrangementToBD()
    {
        Debug.Log("Push Map Arrangement to BD...");
        string s_names = string.Empty;
        string s_levels = string.Empty;
        string s_bets = string.Empty;

        // Builds three parallel ';'-joined lists (name, position index and bet) for maps 0 to
        // cnt_maps_walls − 1. With zero maps, all three are sent as empty strings.
        for (int jm1 = 0; jm1 < Generator.cnt_maps_walls; jm1++)
        {
            if (jm1 > 0)
            {
                s_names += ";";
                s_levels += ";";
                s_bets += ";";
            }
            Generator.MapStruct msm = Generator.map(jm1);
            s_names += string.Empty + msm.name;
            s_levels += string.Empty + msm.v_idx;
            s_bets += string.Empty + msm.bet2play;
        }

        ConnectionManager.Parameter[] parameters =
		{
            new ConnectionManager.Parameter("name", s_names),
			new ConnectionManager.Parameter("pos", s_levels),
            new ConnectionManager.Parameter("bet", s_bets)
		};
        ConnectionManager.SendRequest("throw_maps", parameters, (message, success) =>
        {
            Debug.Log("Push Map Arrangement (" + success + ") : " + message);
        });
    }

    public static void StartProgressSending()
    {
        // Does not restart a countdown that is already running, so several calls within 0.1
        // seconds result in one progress send.
        if (tm_progress_sending <= 0.0f)
        {
            tm_progress_sending = 0.1f;
        }
    }

    public static void TryRateIt()
	{
		Debug.Log("Wins: " + Settings.Wins);
		// Schedules the prompt only at exactly 3, 5 or 10 wins and only while "is_rated" is 0.
		if (PlayerPrefs.GetInt("is_rated",0) == 0 && (Settings.Wins==3 || Settings.Wins==5 || Settings.Wins==10))
		{
			rateGameDelegate = rateIt;
		}		
	}	

	private static void rateIt()
	{
		// Cleared first so the prompt runs once for each time it is scheduled.
		rateGameDelegate = null;
		string rateMessage = Localization.GetString("_RATEIT_MSG");	
		string rateOk = Localization.GetString("_RATEIT_OK");
		string rateCancel = Localization.GetString("_RATEIT_CANCEL");

		BaseFunctions.ShowDialog(string.Empty, rateMessage, rateOk,  rateCancel, (BaseFunctions.DialogResult clickResult) =>
		{
			// The first button marks the game as rated for good and opens a review page: a test
			// search in the editor, the App Store review page on Apple, and the plugin's rate
			// action elsewhere. Cancelling leaves "is_rated" at 0, so the next milestone prompts
			// again.
			if (clickResult == BaseFunctions.DialogResult.firstButton )
			{
				PlayerPrefs.SetInt("is_rated",1);

				Dictionary<string, string> epRateOk = new Dictionary<string, string>();
				epRateOk.Add("Result", "RateOk");
				epRateOk.Add("WinCount", Settings.Wins.ToString());
				FlurryComponent.LogEventWithParams("RateGame", epRateOk);

				if (Application.isEditor)
				{
					Application.OpenURL("ya.ru/yandsearch?text=otziv");
				}
				else if (PluginParameters.pluginParameters.usedStoreName == PluginConstants.StoreNames.AppleStore)
				{
					Application.OpenURL("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&mt=8&id=YOUR_APP_ID");
				}
				else
				{
					BaseFunctions.rateIt();
				}
			}
			else if (clickResult == BaseFunctions.DialogResult.secondButton)
			{
				Dictionary<string, string> epRateCancel = new Dictionary<string, string>();
				epRateCancel.Add("Result", "RateCancel");
				epRateCancel.Add("WinCount", Settings.Wins.ToString());
				FlurryComponent.LogEventWithParams("RateGame", epRateCancel);
			}
		});
	}

	public static bool BackButtonPressed(bool enabled)
	{
		if (!enabled)
		{
			return false;
		}

		// Reports the frame in which Escape is released; Unity also maps the Android back button
		// to Escape.
		return Input.GetKeyUp(KeyCode.Escape);
	}
		
    public static void SetUserNickName(string name)
    {
        // While offline, the name is neither stored nor sent.
        if (ConnectionManager.IsConnected)
        {
            Settings.Name = name;
            ServerOperations.SendCharacterInfo();
        }
    }
		
	public static void setOrientation()
	{
	    // "none" allows free rotation, "portreit" locks to portrait, and "landscape" locks to
	    // landscape. Any other value leaves the current orientation setting untouched.
	    if (Settings.Orientation.Equals("none"))
	    {
	        BaseFunctions.enableOrientationChange();
	    }
	    else if (Settings.Orientation.Equals("portreit"))
	    {
	        BaseFunctions.disableOrientationChange(false);
	    }
	    else if (Settings.Orientation.Equals("landscape"))
	    {
	        BaseFunctions.disableOrientationChange(true);
	    }
	}

    private void Update()
    {
        // Editor-only shortcut: holding Space aborts the current net game on every frame.
        if (Application.isEditor && Input.GetKey(KeyCode.Space))
        {
            NetGame.AbortGameByEnemy();
            NetGame.AbortNetGame();
        }

        if (tm_progress_sending > 0.0f)
        {
            tm_progress_sending -= Time.deltaTime;
            // Fires only on the frame the countdown passes below zero. With 0.1 seconds at 60 fps,
            // that takes about six or seven frames.
            if (tm_progress_sending < 0.0f)
            {
                ServerOperations.SendCharacterProgress();
            }
        }

        Settings.UpdateRecoveryTime();

        if (button_touches.Count > 0)
        {
            button_touches.Clear();
        }
        is_mouse_touches = false;
    }

    void OnDestroy()
    {
        Debug.Log("World was stopped, You can get off");
        is_stoping = true;
    }
}
