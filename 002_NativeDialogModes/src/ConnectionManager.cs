/*
 * Connects the game to a server over HTTP through a single MonoBehaviour that survives scene
 * loads. Login posts credentials to the login path and stores the returned integer client token.
 * While that token is non-negative, Update keeps one long-poll request open to the listener path.
 * Each poll reply is JSON whose "com" field picks a handler registered in Awake, and those
 * handlers push battle, friend and notification data into game state. SendRequest posts commands
 * with "com" and "uid" appended. A token of -1 means disconnected: failure paths reset it and
 * report a reason through the delegates given to SetReceiver, and CheckReconnect retries login on
 * a timer when it is called every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using WinPlugin;

public class ConnectionManager : MonoBehaviour {
    /// <summary>
    /// Singleton set by the first Awake; the static accessors fall back to defaults and a log line
    /// when it is null.
    /// </summary>
    public static ConnectionManager instance;
    /// <summary>
    /// Maps a reply's "com" tag to its handler; Dictionary.Add throws on a duplicate tag, so each
    /// tag can be registered once.
    /// </summary>
    private Dictionary<string, PollReceiver> receivers = new Dictionary<string, PollReceiver>();
    public delegate void ConnectReceiver(bool isConnectedNewPlayer);
    public delegate void DisconnectReceiver(DisconnectReason reason);
    public delegate void PollReceiver(IDictionary data);
    public delegate void RequestReceiver(string message, bool success);

    public struct Parameter{
        public string name;
        public string value;
        public Parameter(string newName, string newValue){
            name = newName;
            value = newValue;
        }
        /// <summary>
        /// Uses only its argument, not this struct's fields, and fills the array in the
        /// dictionary's enumeration order, e.g. {"a":"1","b":"2"} gives two Parameters named a and
        /// b.
        /// </summary>
        public Parameter[] FromDict( Dictionary<string, string> _dict ){
            int param_cnt = _dict.Keys.Count;
            Parameter[] params_array = new Parameter[param_cnt];
            int i = 0;
            foreach (string pkey in _dict.Keys){
                params_array[i] = new Parameter(pkey, _dict[ pkey ]);
                i ++;
            }
            return params_array;    
        }
    }

    //just use client token at the moment;
    private int clientToken = -1;
    /// <summary>
    /// Returns 0, not -1, when no instance exists, although IsConnected counts 0 as a valid token.
    /// </summary>
    public static int ClientToken
    {
        get
        {
            if (instance == null)
            {
                Debug.Log("long poll component must be attached");
                return 0;
            }
            else return instance.clientToken;
        }
    }
    /// <summary>
    /// Connected means a token of 0 or more; every disconnect path writes -1.
    /// </summary>
    public static bool IsConnected
    {
        get
        {
            if (instance == null)
            {
                Debug.Log("long poll component must be attached");
                return false;
            }
            else return instance.clientToken >= 0;
        }
    }
    
	/// <summary>
	/// Paths are appended to Settings.SERVER_URL to form the listener, login and command endpoints.
	/// </summary>
	private const string SERVER_LISTENER_URL = "/listen/";
	private const string SERVER_LOGIN_URL = "/login/";
	private const string SERVER_COMMAND_URL = "/command/";
	
	/// <summary>
	/// A poll reply consisting of exactly this text tells the client to drop its token and log in
	/// again.
	/// </summary>
	private const string NEED_CONNECT_TAG = "need_login";

    private const string RECEIVE_MESSAGE = "mess";//деспатчинг сообщений для игры
	private const string RECEIVE_NOTIFICATION = "note";//деспатчинng оповещений от сервера 
    private const string RECEIVE_BATTLE_INVITE = "battle_invite";//деспатчиnг данных про приглашение друга в бой
    private const string RECEIVE_BATTLE_START = "battle_start";//диспатчинг информации о начале матча
    private const string RECEIVE_BATTLE_CANCEL = "battle_cancel";

    /// <summary>
    /// Reset to maxReconnectCount by every successful poll and reported in the poll-error analytics
    /// event.
    /// </summary>
    public int reconnectCount = 2;
    public int maxReconnectCount = 2;

    private ConnectReceiver onConnect;
    private DisconnectReceiver onDisconnect;

    public bool DEBUG
    {
        get { return useDebugEnviroment; }
        set { useDebugEnviroment = value; } 
    }

    /// <summary>
    /// Static, so the DEBUG property reads and writes one value shared by all instances.
    /// </summary>
    private static bool useDebugEnviroment;

    /// <summary>
    /// True while a poll coroutine is in flight; Update uses it to keep at most one poll running.
    /// </summary>
    private bool hasWaitingConnection;
    /// <summary>
    /// Seconds the current poll has waited; Update disconnects once it passes
    /// Settings.SERVER_RESPONSE_WAIT_TIME.
    /// </summary>
    private float pollConnectionTimer;

	/// <summary>
	/// Countdown in seconds used by CheckReconnect before the next login attempt.
	/// </summary>
	private static float tm_reconnect = 5.0f;
    public static bool isVersionMismatch;
    public static bool isSoftReset;
    public static bool isUntouchable;
	public static string last_responce = string.Empty;
	/// <summary>
	/// Login cooldown: Login sets it to 5, Update counts it down, and StandartLogin refuses to
	/// start while it is above zero.
	/// </summary>
	public static float last_login_tm = 0; //not null val will not let login for tay seconds

    /// <summary>
    /// Does nothing when no instance exists; a second handler for the same tag throws.
    /// </summary>
    public static void AddListener(string tag, PollReceiver receiver)
    {
        if (instance != null)
            instance.receivers.Add(tag,receiver);
    }

    /// <summary>
    /// A duplicate copy destroys itself and returns before registering handlers, so handlers exist
    /// only on the surviving instance.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            DestroyObject(gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        
        // "data" is split on '#'; the first piece names the message and the whole array is passed,
        // e.g. "move#3#4" calls ProcessMessage("move", ["move","3","4"]).
        AddListener(RECEIVE_MESSAGE, delegate(IDictionary data)
            {
                string message = (string)data["data"];
                string[] strs = message.Split('#');
                NetGame.ProcessMessage(strs[0], strs);
            });
        AddListener(RECEIVE_BATTLE_INVITE, delegate(IDictionary data)
        {

        // An invite that arrives while a game is still running is declined at once and leaves
        // GmMaster untouched.
        if (GmMaster.ins != null && !GmMaster.ins.is_finished) {
          ServerOperations.SendBattleInvitationConfirm(false);
          return; 
        }

        GmMaster.Reset ();
        if (data.Contains("type")) {
          GmMaster.groom = (GameRoom)Enum.Parse (typeof(GameRoom), (string)data ["type"]);
          Debug.Log ("Set GmMaster.groom: " + GmMaster.groom);
        }
        if (data.Contains ("bet")) {
          GmMaster.player_bid = Int32.Parse ((string)data ["bet"]);
          // The prize is twice the bet, e.g. bet "50" gives player_prize 100.
          GmMaster.player_prize = GmMaster.player_bid * 2;
          GmMaster.use_match = 1;
        }
        if (data.Contains ("map")) {
          GmMaster.current_map = Int32.Parse ((string)data ["map"]);
          // For a map room with AB_type 11 on map 0 the prize is replaced by 30.
          if (GmMaster.groom == GameRoom.map && (Settings.AB_type == 11 && GmMaster.current_map == 0)) {
            GmMaster.player_prize = 30;
          }
        }
        if (data.Contains ("oscheme"))
          GmMaster.opponent_scheme = (string)data ["oscheme"];
        if (data.Contains ("first"))
          GmMaster.current_first = Int32.Parse ((string)data ["first"]);
        if (data.Contains ("tourn_id"))
          GmMaster.tournament_id = Int32.Parse ((string)data ["tourn_id"]);
        Debug.Log ("Make battle bet: " + GmMaster.player_bid + " ; battle map: " + GmMaster.current_map + "   ; opponent scheme: " + GmMaster.opponent_scheme + "   ; is first: " + GmMaster.current_first + ";   tournament: " + GmMaster.tournament_id);

        GmMaster.opponent_texture = string.Empty;
        if (data.Contains("tface"))
          GmMaster.opponent_texture = (string)data ["tface"];			

        GmMaster.current_opponent = null;
        if (data.Contains ("opp")) {
          string op_uid = (string)data ["opp"];
          // When a specific opponent is awaited (set by the "waitop" server message), an invite
          // from anyone else is declined; the matching one clears the wait.
          if (GmMaster.waiting_op_uid.Length > 1) {
            if (GmMaster.waiting_op_uid.Equals (op_uid)) {
              GmMaster.waiting_op_uid = string.Empty;
                  } else {
                ServerOperations.SendBattleInvitationConfirm (false);
                return;
            }
          }			

          GmMaster.current_opponent = FriendEntry.findActiveByUid (op_uid);
          if (GmMaster.current_opponent != null && GmMaster.current_opponent.texture_addr != null) {
            GmMaster.opponent_texture = GmMaster.current_opponent.texture_addr;
          }
          Debug.Log ("battle opponent: " + op_uid + ": " + GmMaster.current_opponent);

          // Tournament duels keep the opponent uid in TournamentReflection.duel_data.
          if (GmMaster.tournament_id > -1) {
            TournamentReflection.duel_data = new Dictionary<string, string> ();
            TournamentReflection.duel_data.Add ("ouid", op_uid);//to be reflected in GmMaster.request_opponent_home_doc()
          }
        }				

        // Only non-tournament invites are confirmed here.
        if (GmMaster.tournament_id < 0) {
          ServerOperations.SendBattleInvitationConfirm (true);
        }
});
        AddListener(RECEIVE_BATTLE_START, delegate(IDictionary data)
        {
            int enemyId = 0;
            // The battle starts only when enemyId parses as an integer; otherwise the message is
            // ignored.
            if (int.TryParse(data["enemyId"].ToString(), out enemyId))
            {
				MatchRequest.RemoveRelatively(""+enemyId, false);
				GmMaster.duel_id = data["duel_id"].ToString();
				Debug.Log("Set duel_id: "+GmMaster.duel_id);
				// An empty duel id is stored as "-1".
				if(GmMaster.duel_id == null || GmMaster.duel_id.Length == 0)
				  GmMaster.duel_id = "-1";
			    GmMaster.CreateNetGame(enemyId); 				
                Debug.Log("Receive battle start, id: " + enemyId + ";  duel: " + GmMaster.duel_id);
            }
        });

        AddListener(RECEIVE_NOTIFICATION, delegate(IDictionary data)
        {
            string message = (string)data["data"];

            // The notification text is split on ';'; the first piece selects the kind and the rest
            // are its arguments.
            string[] notes = message.Split(';');
            if (notes.Length > 0)
            {
                // Creates a match request, re-sorts friends, and when the friends screen is open
                // scrolls it to the first friend matching the uid in the second piece.
                if (notes[0] == "BattleInviteNotifiction")
                {
                    MatchRequest mr = MatchRequest.MakeByNotification(message);
					string for_uid = ((notes.Length > 1)? notes[1] : string.Empty );
					FriendEntry.SortListByStatus(for_uid);
                    if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends)
                    {
                        InterfaceFriends ifLayer = Interface.currentInterface as InterfaceFriends;
                        
                        FriendEntry[] friends = FriendEntry.findByUid(for_uid);
                        if (friends.Length > 0)
                            for (int ind = 0; ind < FriendEntry.list.Count; ind++)
                                if (FriendEntry.list[ind] == friends[0])
                                {
                                    Debug.Log("z_ind: " + ind.ToString() + ";  f_cnt: "+FriendEntry.list.Count);
                                    ifLayer.ScrollToMap(ind);
                                    break;
                                }
                    }
                }
				
                // Removes the match request tied to the uid in the second piece.
                if (notes[0] == "reject_call")
                {
                    string uid = notes[1];
					MatchRequest.RemoveRelatively(uid, true);
                }
				
                if (notes[0] == "stat")
                {
                    string uid = notes[1];
                    
                    int status = 0;
                    // The status is looked up under key "stat" from index 2 on; a missing or
                    // non-numeric value leaves it 0.
                    int.TryParse( Logic.jval4key(notes,"stat",2,string.Empty), out status);
					FriendEntry.UpdateStatusesByUID(uid, status);
					FriendEntry.SortListByStatus();
                    FriendEntry[] friends = FriendEntry.findByUid(uid);
                    for (int fndi= 0; fndi < friends.Length; fndi++)
                        friends[fndi].UpdateGUIStatus(); 
					
					// Every friend entry with this uid gets the new status and a GUI refresh
					// before the sorted list is redrawn.
					InterfaceFriends.UpdateSorted(uid);		
                }				
				
                if (notes[0] == "progress")
                {
                    string u_id = notes[1];
                    
                	int plevel = 0;
                    int.TryParse( Logic.jval4key(notes,"plevel",2,string.Empty), out plevel);
                
                    int lives = 0;
                    int.TryParse( Logic.jval4key(notes,"lives",2,string.Empty), out lives);
                    
                    string ffb_id = Logic.jval4key(notes,"fb_id",2,string.Empty);                
					// A missing or shorter-than-6-character "_lld" becomes the current time in the
					// same hyphen-separated layout, so ParseExact below has a value in the
					// expected format.
					string lld =  Logic.jval4key(notes,"_lld",2,string.Empty); if(lld.Length < 6) lld =  System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
					DateTime ldo = System.DateTime.ParseExact(lld,"yyyy'-'MM'-'dd' 'HH'-'mm'-'ss",null);

					// Player level is clamped to at least 1, and lives are stored as checkers_cnt.
					FriendUID fu = FriendUID.assign(u_id); fu.plevel = plevel; if(fu.plevel < 1) fu.plevel = 1; fu.checkers_cnt = lives;  fu.lastLogin = ldo;
					FriendEntry fe = FriendEntry.findByFBid(ffb_id);
					// The progress is attached only when a friend with the given fb_id is found;
					// otherwise it is dropped.
					if(fe != null) {
					  fe.InsertUID(fu); 
					  FriendlineLayout.MigrateFriend4Layouts(fe.texture_addr, ffb_id, fu.plevel);
					}
                }				
                // Server sub-commands: "die" quits the app, "disconnect" logs out, "infotext"
                // shows the third piece in an alert, "waitop" records the opponent to wait for.
                if (notes[0] == "ServerMess" && notes.Length > 1)
                {
                    if (notes[1].Equals("die"))
                        Application.Quit();
                    if (notes[1].Equals("disconnect"))
                        Logout();
                    if (notes[1].Equals("infotext") && notes.Length > 2){
					BaseFunctions.ShowAlert("Server message", notes[2], Localization.GetString( "_OK" ), delegate(BaseFunctions.DialogResult result)
					{
						Debug.Log("ok");
					});
                    }
					if (notes[1].Equals("waitop") && notes.Length > 2){
					  GmMaster.waiting_op_uid = notes[2];
					  Debug.Log("wait invaition: "+GmMaster.waiting_op_uid);
					}
                }
				
				// Sets the soft-reset flag, which the next login reply clears.
				if(notes[0] == "SoftReset"){ //softreset the server 
					Debug.Log("SoftReset notification");
					isSoftReset = true;
					World.ShowSoftReset();
				}
				if(notes[0] == "UpdateCatalogs"){
					Debug.Log("Need Update Catalogs...");
					// Reloads catalogs with the second argument true and only logs the outcome.
					Catalogs.Load( delegate(bool is_success, string c_data) {
                      Debug.Log("catalogs reloaded: " + is_success);
					} ,true); 
				}
            }
            
        });
        // An empty handler, so "fb_update" replies are accepted and do nothing.
        AddListener("fb_update", delegate(IDictionary data)
        {
        });
		
		AddListener("tour_up", delegate(IDictionary data)
        {
            // Passes the raw "data" string to TournamentReflection.
            TournamentReflection.ReflectData((string)data["data"]);
        });
		

    }

    /// <summary>
    /// Runs one long-poll round. On a transport error it logs an analytics event, sets the token to
    /// -1 and reports ServerError. On the need-login reply it sets the token to -1 and reports
    /// NeedReconnect only if a token was held. Any other non-empty reply is decoded and sent to its
    /// handler. Clearing the flag at the end lets Update start the next round on a later frame.
    /// </summary>
    private IEnumerator StartWaitingConnection()
    {
        hasWaitingConnection = true;
        pollConnectionTimer = 0f;
        
		WWWForm form   = new WWWForm();
        // The current token travels as form field "uid", and the device identifier as an HTTP
        // header of the same name.
        form.AddField("uid", clientToken);
        
        byte[] postData = form.data;
        Hashtable headers = form.headers;
        headers.Add("uid", SystemInfo.deviceUniqueIdentifier);
        
		WWW request = new WWW((string)(Settings.SERVER_URL + SERVER_LISTENER_URL), postData, headers);
        
		yield return request;
        //если нет ошибки, начать ждать соединения снова и отправить это сообщение
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError("poll connection error:" + request.error);
            {
                string eventName = "StartWaitingConnection";
                Dictionary<string, string> eventData = new Dictionary<string, string>();
                eventData.Add("Reconnect", reconnectCount.ToString());
                eventData.Add("ErrorText", request.error);
                FlurryComponent.LogEventWithParams(eventName, eventData);
            }                
			clientToken = -1;
			if (onDisconnect != null) onDisconnect(DisconnectReason.ServerError);
        }
        else
        {
            // Any reply without a transport error restores the full reconnect count.
            reconnectCount = maxReconnectCount;
            if (request.text == NEED_CONNECT_TAG)
            {
                if (instance.onDisconnect != null)
                {
                    // The check comes before the reset so NeedReconnect fires once per lost
                    // connection, not on every following poll.
                    if (clientToken > -1) onDisconnect(DisconnectReason.NeedReconnect);
                }
                else
                {
                    Debug.LogError("Need to set disconnect delegate");
                }
				clientToken = -1;
            }
            else
                if (request.text != null && request.text != string.Empty)
                {
                    IDictionary response = (IDictionary)MiniJSON_dortador.jsonDecode(request.text);
                    // Replies whose "com" has no registered handler are ignored; a handler
                    // receives the whole decoded object.
                    if ( response["com"] != null && receivers.ContainsKey((string)response["com"]) )
                    {
                        PollReceiver receiver = receivers[(string)response["com"]];
                        receiver((IDictionary)response);
                    }
                }

        }
        hasWaitingConnection = false;
    }
	
	//handle the command parameters, like as server response
	public void LocalCall(string jrequest){        
		IDictionary response = (IDictionary)MiniJSON_dortador.jsonDecode(jrequest);
        if (  response["com"] != null && receivers.ContainsKey((string)response["com"]) )
        {
            PollReceiver receiver = receivers[(string)response["com"]];
            receiver((IDictionary)response);
        }
	}

    /// <summary>
    /// Posts the non-null parameters with the device-id header. The receiver gets the error text
    /// and false on failure, or the reply body and true on success. The error path also reports the
    /// first "com" or "api" parameter as the command type to analytics, or "Unknown" when there is
    /// none.
    /// </summary>
    private IEnumerator SendPostRequest(string RequestLink, Parameter[] parameter = null, RequestReceiver receiver = null)
    {
		WWWForm form = new WWWForm();
        if (parameter != null)
            for (int i = 0; i < parameter.Length; i++)
                if (parameter[i].value != null)
                    form.AddField(parameter[i].name, parameter[i].value);
        
        byte[] postData = form.data;
        Hashtable headers = form.headers;
        headers.Add("uid", SystemInfo.deviceUniqueIdentifier);
        
        WWW request = new WWW(RequestLink, postData, headers);
        yield return request;
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogWarning("request error:" + request.error + " :" + RequestLink);
            // When the error text hashes to this constant, the token is reset so the client counts
            // as disconnected.
            if (request.error.GetHashCode() == -1967305583)
            {
               clientToken = -1;
            }
            string commandType = "Unknown";
            for (int i = 0; i < parameter.Length; i++)
                if (parameter[i].name == "com" || parameter[i].name == "api")
                {
                    commandType = parameter[i].value;
                    break;
                }
            // отправляем событие ошибки отправки сообщения
            {
               string eventName = "SendPostRequest"; 
               Dictionary<string, string> eventData = new Dictionary<string, string>();
               eventData.Add("CommandType", commandType);
               eventData.Add("ErrorText", request.error);
               eventData.Add("Order", "1");    
               FlurryComponent.LogEventWithParams(eventName, eventData);
            }
            if (receiver != null)
                receiver(request.error, false);
        }
        else
        {
            // On error the receiver gets the error text with false; on success the reply text with true.
            if (receiver != null)
                receiver(request.text,true);
        }
    }
	
	/// <summary>
	/// Online and connected, the call runs at once with true. Online but not connected, it runs
	/// with true only after a successful login and not at all on failure. Offline, it runs with
	/// false only when is_use_chord is true.
	/// </summary>
	public static void CallOnLogin (ConnectReceiver the_call, bool is_use_chord=true) {
		if (World.useInternet) {
			if (IsConnected) {
			  the_call (true);	
			} else {
			  StandartLogin (delegate (bool result) {
			    Debug.Log ("login result: " + result);	
			    if (result)
			      the_call (true);	
			  });
			}			
		} else {
		  if (is_use_chord)
		    the_call (false);
		}
	}

    /// <summary>
    /// Copies the caller's parameters and appends "com" and "uid", so one parameter becomes three
    /// entries [p, com, uid], with uid taken from the token at call time. A "WrongConnection" reply
    /// resets the token, reports NeedReconnect if a token was held, and reaches the caller as
    /// "OperationFailed".
    /// </summary>
    public static void SendRequest(string command, Parameter[] parameters = null, RequestReceiver receiver = null)
    {
        if (instance != null)
        {
            Parameter[] newParameters;
            if (parameters == null)
            {
                newParameters = new Parameter[2];
                newParameters[0] = new Parameter("com", command);
                newParameters[1] = new Parameter("uid", instance.clientToken.ToString());
            }
            else
            {
                newParameters = new Parameter[parameters.Length + 2];
                for (int i = 0; i < parameters.Length; i++)
                    newParameters[i] = parameters[i];
                newParameters[parameters.Length] = new Parameter("com", command);
                newParameters[parameters.Length + 1] = new Parameter("uid", instance.clientToken.ToString());
            }
            instance.StartCoroutine(instance.SendPostRequest(Settings.SERVER_URL + SERVER_COMMAND_URL, newParameters,
                delegate(string message, bool success)
                {
                    if (message.Equals("WrongConnection"))
                    {
                        Debug.Log("WrongConnection");
                        if (instance.onDisconnect != null && instance.clientToken > -1)
                            instance.onDisconnect(DisconnectReason.NeedReconnect);
                        instance.clientToken = -1;
                        message = "OperationFailed";
                    }
                    if (receiver != null)
                        receiver(message, success);
            }));
        }
        else
            Debug.LogError("Need to attach ConnectionManager to GameObject");
    }

    public static string device_uid {
      get {
        return SystemInfo.deviceUniqueIdentifier;
      }
    }

    /// <summary>
    /// Returns silently during the login cooldown, after a version mismatch, or when the license
    /// check fails. Random.Range on ints excludes the upper bound, so the name suffix runs from 1
    /// to 99.
    /// </summary>
    public static void StandartLogin(ConnectReceiver endLogin = null)
    {
		if(last_login_tm > 0.0f) return; //recent login already conducted
		if (isVersionMismatch) return; //nochance!
		if (!World.CheckGameLicense()) return;
        if (instance != null)
            instance.StartCoroutine(instance.Login("token_seed"+UnityEngine.Random.Range(1,100).ToString(),
                                                    "pass",
												    Settings.GVER_N, endLogin));
        else
            Debug.LogError("Need to attach ConnectionManager to GameObject");
    }


    /// <summary>
    /// Sets the cooldown, posts the login form, then yields once per frame until the callback sets
    /// the flag. The reply is split on ':'. "Success:42:True" stores token 42 and passes true
    /// (third field equal to "True") to onConnect and endLogin. "Logout", "VersionMismatch" and
    /// "SoftReset" each report their own disconnect reason.
    /// </summary>
    private IEnumerator Login(string name, string password, string clientVersion, ConnectReceiver endLogin = null)
    {
        last_login_tm = 5.0f; //stop new login recent time
		
		int client_AB = -1;
		// client_AB stays -1 unless is_clergy_enabled is set, in which case the stored PlayerPrefs
		// value is sent.
		if (Settings.is_clergy_enabled) client_AB = PlayerPrefs.GetInt("client_AB", -1);
		
        ConnectionManager.Parameter[] parameters = new ConnectionManager.Parameter[]{
            new ConnectionManager.Parameter("name", name),
            new ConnectionManager.Parameter("pass", password),
			new ConnectionManager.Parameter("udid", device_uid),
			new ConnectionManager.Parameter("pid", PlatformSocialManager.PS_Id),//put form in ServerOperations.Registration ()
			new ConnectionManager.Parameter("store_type", ((int)PluginParameters.pluginParameters.usedStoreName).ToString()),
			new ConnectionManager.Parameter("client_version", clientVersion),
			new ConnectionManager.Parameter("client_AB", string.Empty+ client_AB )
        };

		Debug.Log ("try login to... "+ device_uid +" "+ PlatformSocialManager.PS_Id +";   v"+ clientVersion);
		// Written by the request callback; the while loop below polls it.
		int process_login2server = 0; //0-invoked, 1-ok, -1- connection error, 
		StartCoroutine(SendPostRequest(Settings.SERVER_URL + SERVER_LOGIN_URL, parameters, 	delegate(string response, bool success) {
			  Debug.Log ("...login fin "+ success +": "+ response);
			  last_responce = response;
				process_login2server = success? 1 : -1;
			}));
		
		while(process_login2server == 0) yield return false;
		// This exit skips the cooldown reset at the end, so the next StandartLogin has to wait
		// until Update counts last_login_tm down.
		if(process_login2server < 0){
			Debug.Log ("Login connection Error: "+ last_responce);
		    if (onDisconnect != null) onDisconnect(DisconnectReason.NetworkError);
			yield return true;
			yield break;
		}
		
		// Any reply that arrives clears the soft-reset flag, whatever its content.
		isSoftReset = false; //try reconnect from softreset
		string[] results = last_responce.Split(':');
        if (results.Length > 0)
        {
            if (results[0] == "Success")
            {
                // An existing token is kept and neither connect delegate is called.
                if (IsConnected)
                {
                    Debug.Log("Already logged in");
					yield return true;
                    yield break;
                }
                // The token comes from the second field and the new-player flag from the third.
                int.TryParse(results[1], out clientToken);
                if (clientToken >= 0)
                {
                    if (onConnect != null)
                        onConnect(results[2] == "True");
                    else
                        Debug.LogError("Need to set connect delegate");
					if(endLogin != null) endLogin(results[2] == "True");
                }
                else
                {
                    if (onDisconnect != null) onDisconnect(DisconnectReason.ServerError);
                    else Debug.LogError("Need to set disconnect delegate. " + DisconnectReason.ServerError.ToString());
                }
            }
            else
                if (results[0] == "Logout")
                {
                    clientToken = -1;
                    if (onDisconnect != null) onDisconnect(DisconnectReason.Logout);
                }
                else
                    if (results[0] == "VersionMismatch")
                    {
					   Debug.Log("Version Mismatch, need update");
                       // The flag is never cleared here, so StandartLogin refuses every later
                       // attempt.
                       isVersionMismatch = true;
                       if (onDisconnect != null) onDisconnect(DisconnectReason.VersionMismatch);
                    }
                    else
                        if (results[0] == "SoftReset")
                        {
						   Debug.Log("Soft Reset, wait");
                           isSoftReset = true;
                           if (onDisconnect != null) onDisconnect(DisconnectReason.SoftReset);
                        }
        }

        // The platform social name is used as the player name when the platform is logged in and
        // the other social login is not.
        if (PlatformSocialManager.is_PS_loggedin && !LoginSupervisor.is_fb_loggedin) {
           Settings.Name = PlatformSocialManager.PS_Name;
        }

        // set device info, if not yet
        if (clientToken >= 0)
        {
            ServerOperations.SendCharacterInfo(delegate(string mess) {
                // The marker is written only when the server answers "Completed", so device info
                // is sent again on later logins until one succeeds.
                if (!PlayerPrefs.GetString("devinfo_sended_ver", string.Empty).Equals("2.0.9"))
                {
                    ServerResponseDelegate sendinfo_rez = new ServerResponseDelegate(delegate(string message)
                    {
                        if (message.Equals("Completed"))
                        {
                            PlayerPrefs.SetString("devinfo_sended_ver", "2.0.9");
                            PlayerPrefs.Save();
                        }
                    });
                    ServerOperations.SendDeviceInfo("lisenced", sendinfo_rez);
                }
				World.StartProgressSending();
            });
        } //else ClientToken will be '-1'

		// Reached on every path except the network-error exit above.
		last_login_tm = 0; //reset recent time anytime
    }

    /// <summary>
    /// Clears the token before calling Login, so the password sent is the ClientToken read after
    /// the reset, -1. This bypasses StandartLogin's cooldown and license checks.
    /// </summary>
    public static void Logout()
    {
        if (instance != null && instance.clientToken > -1)
        {
            instance.clientToken = -1;
            instance.StartCoroutine(instance.Login("-1", ClientToken.ToString(), Settings.GVER_N));
        }
    }

    /// <summary>
    /// Starts a poll when connected and none is running, with the flag set before StartCoroutine so
    /// the next frame won't start a second one.
    /// </summary>
    void Update()
    {
        if (clientToken >= 0 && !hasWaitingConnection)
        {
            hasWaitingConnection = true;
            StartCoroutine(StartWaitingConnection());
        }
        // A lost token clears the flag, so a later login can start a fresh poll even if the old
        // request is still pending.
        if (hasWaitingConnection && clientToken < 0)
            hasWaitingConnection = false;

        if (hasWaitingConnection)
        {
            pollConnectionTimer += Time.deltaTime;
            if (pollConnectionTimer > Settings.SERVER_RESPONSE_WAIT_TIME)
            {
                clientToken = -1;
                hasWaitingConnection = false;
                pollConnectionTimer = 0f;
                onDisconnect(DisconnectReason.NetworkError);
            }
        }
		
		//for waiting resend login reqhets
		if(last_login_tm > 0.0f) last_login_tm -= Time.deltaTime;
    }
    
    /// <summary>
    /// Must be called every frame because it counts down with Time.deltaTime. While a platform
    /// login is in progress, or after each attempt, the timer is reset to the catalog value
    /// "ClientReloginTime", default 5. When disconnected and the timer has run out, it starts a
    /// platform login if a platform id exists without a platform session, and StandartLogin
    /// otherwise.
    /// </summary>
    public static void CheckReconnect()
    {
        if (PlatformSocialManager.is_PSLogin_in_process){
			tm_reconnect = Catalogs.Values.Val("ClientReloginTime", 5);
            return;
        } // reconnect only in the loop

		if (!World.useInternet) return;

        if (!IsConnected)
        {
            if (tm_reconnect <= 0f)
            {
                if (PlatformSocialManager.PS_Id != string.Empty && !PlatformSocialManager.is_PS_loggedin)
                    PlatformSocialManager.Login_Out(true);
                else{
					StandartLogin(delegate (bool result) {});
	            }

				tm_reconnect = Catalogs.Values.Val("ClientReloginTime", 5);
            }
			else tm_reconnect -= Time.deltaTime;
        }
    }
    
    /// <summary>
    /// Replaces both delegates together; has no effect before an instance exists.
    /// </summary>
    public static void SetReceiver(ConnectReceiver onConnect, DisconnectReceiver onDisconnect)
    {
        if (instance != null)
        {
            instance.onConnect = onConnect;
            instance.onDisconnect = onDisconnect;
        }
    }
}
