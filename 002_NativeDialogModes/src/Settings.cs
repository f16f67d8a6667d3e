/*
 * Holds the player's profile, options, stats and match countdown as static state that is filled
 * from PlayerPrefs by Load, written back by Save, and overwritten from server replies by
 * LoadFromServer. Most getters call Load on first access, and its is_loaded guard lets the body
 * run once. The Wins, Loses, Draws, Lives, Matches and NeedShowTraining setters call
 * World.StartProgressSending when the value changes, while LoadFromServer writes the backing
 * fields directly and triggers no sending. The Matches setter starts or cancels the restore
 * countdown, and UpdateRecoveryTime advances it from last_lifesMining and asks the server for
 * fresh values when it runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Settings
{
    public const string GVER = "2.0.9";
    /// <summary>
    /// Turns each dot-separated part of GVER into a two-digit number and joins them, so "2.0.9"
    /// gives "020009"; a part above 99 adds three digits and a non-numeric part makes int.Parse
    /// throw.
    /// </summary>
    public static string GVER_N
    {
        get
        {
            string[] is_arr = GVER.Split('.');
            string ver = string.Empty;
            foreach (string s in is_arr)
            {
                int temp_i = int.Parse(s);
                ver += temp_i.ToString("00");
            }
            return ver;
        }
    }
	public static bool is_use_debug = true;
    public const bool useColoredBack = true;
    /// <summary>
    /// True only when is_clergy_enabled (set in Load from the clergy_rank key) and
    /// ConnectionManager.isUntouchable (set from the server's _unt field) are both on.
    /// </summary>
    public static bool is_develop
    {
        get { return Settings.is_clergy_enabled && ConnectionManager.isUntouchable; }
    }

    public static readonly Color buttonColor = Color.white;
    public static readonly Color touchedButtonColor = new Color(0.8f, 0.8f, 0.8f);

    public static float SERVER_RESPONSE_WAIT_TIME = 30;
    /// <summary>
    /// LIFE_RESTORE_TIME is the delay in seconds of the push scheduled by MineLives, which adds
    /// LIFE_RESTORE_COUNT lives; the MATCHES pair drives UpdateRecoveryTime, which refills Matches
    /// to MATCHES_RESTORE_COUNT after MATCHES_RESTORE_TIME seconds.
    /// </summary>
    public static int LIFE_RESTORE_TIME = 3600;
    public static int LIFE_RESTORE_COUNT = 25;
    public static int MATCHES_RESTORE_TIME = 120;
    public static int MATCHES_RESTORE_COUNT = 2;

    public const float TM_CLOSED_BUMP = 0.7f;
    public const bool IS_USE_UNICODENAMES = true;
    public const bool IS_USE_MATCHES = false;
    public const bool IS_USE_BIDS = true;

    public static string SERVER_URL = "http://203.0.113.10:505";
    public static string SERVER_NAME = string.Empty;
    /// <summary>
    /// Flat list of pairs, with an address at each even index and its display label at the next
    /// index; Load walks it two at a time to derive SERVER_NAME, so entries must stay paired.
    /// </summary>
    public static string[] SERVER_LIST = new string[] { "http://203.0.113.10:505", "Game server"
            , "http://203.0.113.10:504", "External TEST server"
            , "http://192.168.2.105:8888", "Alice's local server"
            , "http://192.168.2.104:8888", "Bob's local server"
			, "http://203.0.113.20:8888", "Carol's debug server"
    };
    public static bool is_clergy_enabled = false;

    static bool is_loaded = false;
    static bool is_server_loaded = false;
    static bool needToShowTraining = true;
    static bool musicEnabled = true;
    static bool soundEnabled = true;
    static string orientation;
	
    static string name = string.Empty;

    static int games = 0;
    static int wins = 0;
    static int loses = 0;
    static int draws = 0;
    static int lives = 125;
    static int matches = 0;
	
	public static int match_subscribtion = 0;
	public static int match_subscr_days = 0;
	
	/// <summary>
	/// Seconds left before matches are restored; zero means no countdown is running.
	/// </summary>
	static int timeToRestore = 0;
	public static bool is_lifeMining_available = false;
    /// <summary>
    /// Start of the current countdown; UpdateRecoveryTime measures elapsed seconds from this
    /// moment.
    /// </summary>
    public static DateTime last_lifesMining;
	
	public static int AB_type = 0;
    static bool is_0livesPush_sended = false;

    public static int ask_loginFB = 0;

    public static int is_loginFB_complete = 1;

    /// <summary>
    /// Win count per level index, fixed at 200 slots, so indexes given to IncLSWin and GetLSWin
    /// must be below 200.
    /// </summary>
    static int[] lswins = new int[200];
    public static bool __is_lswins_modified = false;
    public static string str_lswins
    {
        // Trailing empty slots are dropped: wins [3, 0, 2, 0, ...] set last_i to 3 and give
        // "3;0;2", and all zeros give an empty string.
        get
        {
            int last_i = 0;
            string temp = string.Empty;
            for (int i = 0; i < 200; i++)
            {
                if (lswins[i] > 0)
                {
                    last_i = i + 1;
                }
            }
            for (int i = 0; i < last_i; i++)
            {
                if (i > 0)
                {
                    temp += ";";
                }
                temp += string.Empty + lswins[i];
            }
            return temp;
        }
        // Missing or empty entries become 0, so an empty string clears every slot; entries past
        // 200 are ignored, and a non-numeric entry makes int.Parse throw after earlier slots were
        // already replaced.
        set
        {
            string[] arr = value.Split(';');
            for (int i = 0; i < 200; i++)
            {
                if (arr.Length > i && arr[i].Length > 0)
                {
                    lswins[i] = int.Parse(arr[i]);
                }
                else
                {
                    lswins[i] = 0;
                }
            }
        }
    }

    public static int pw_limit_temporary;

    public static string FB_id = string.Empty;

    /// <summary>
    /// TryParse leaves result at 0 on failure, so an FB_id that is not a whole number in long range
    /// reads as 0.
    /// </summary>
    public static long FB_id_int
    {
        get
        {
            long result = 0;
            long.TryParse(FB_id, out result);
            return result;
        }
    }

    static string __fb_invited_list = string.Empty;
    public static bool __is_fb_invited_list_modified = false;
    /// <summary>
    /// Reading returns the whole list, but assigning appends one id; ids sit between semicolons,
    /// which is why Load seeds the list with ";": adding "42" to ";" gives ";42;", and adding "42"
    /// again changes nothing.
    /// </summary>
    public static string fb_invited_list
    {
        get { return __fb_invited_list; }
        set 
        {
            if (!__fb_invited_list.Contains(";" + value + ";"))
            {
                __fb_invited_list += string.Empty + value + ";";
                __is_fb_invited_list_modified = true;
                World.StartProgressSending();
            }
        }
    }
    static string preloaded_opened_scheme_list = string.Empty;

    public static bool SoundEnabled
    {
        get {
            if (!is_loaded)
            {
                Load();
            }
            return soundEnabled; }
        // Setters here do not call Load, so a value set before the first getter runs is replaced
        // by the stored one once Load runs.
        set 
        {
            if (soundEnabled != value)
            {
                soundEnabled = value;
            }
        }
    }
    public static bool MusicEnabled
    {
        get 
        {
            if (!is_loaded)
            {
                Load();
            }
            return musicEnabled;
        }
        set
        {
            if (musicEnabled != value)
            {
                musicEnabled = value;
            }
        }
    }
    public static string Orientation
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return orientation;
        }
        set
        {
            if (orientation != value)
            {
                orientation = value;
            }
        }
    }
    public static string Name
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return name;
        }
        set
        {
            if (name != value)
            {
                name = value;
            }
        }
    }
    /// <summary>
    /// Splits at the first space only; a first part of 10 or more characters is cut to 10 and gets
    /// "...", so exactly 10 letters also gain the ellipsis.
    /// </summary>
    public static string Name_1st
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            string[] name_arr = name.Split(new char[] { ' ' }, 2);
            string temp = name_arr[0];
            if (temp.Length >= 10)
            {
                temp = temp.Substring(0, 10) + "...";
            }
            return temp;
        }
    }
    /// <summary>
    /// Everything after the first space, shortened the same way; empty when the name has no space.
    /// </summary>
    public static string Name_2nd
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            string[] name_arr = name.Split(new char[] { ' ' }, 2);
            string temp = string.Empty;
            if (name_arr.Length > 1)
            {
                temp = name_arr[1];
                if (temp.Length >= 10)
                {
                    temp = temp.Substring(0, 10) + "...";
                }
            }
            return temp;
        }
    }
    public static int Games
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            // The count is derived from wins, loses and draws rather than the games field, which
            // only the setter and Save touch.
            return wins + loses + draws;
        }
        set
        {
            if (games != value)
            {
                games = value;
            }
        }
    }
    public static int Wins
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return wins;
        }
        set
        {
            if (wins != value)
            {
                wins = value;
                World.StartProgressSending();
            }
        }
    }
    public static int Loses
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return loses;
        }
        set
        {
            if (loses != value)
            {
                loses = value;
                World.StartProgressSending();
            }
        }
    }
    public static int Draws
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return draws;
        }
        set
        {
            if (draws != value)
            {
                draws = value;
                World.StartProgressSending();
            }
        }
    }
    public static int Lives
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return lives;
        }
        set
        {
            if (lives != value)
            {
                lives = value;
                World.StartProgressSending();
            }
        }
    }

    /// <summary>
    /// Counts how many levels in a row from index 0 have at least pass_wins of Generator.map(i)
    /// wins and adds one, stopping at the first short level: with pass_wins 1 and wins [2, 1, 0,
    /// ...] it returns 3. Generator.cnt_maps_walls bounds the loop and must not exceed 200.
    /// </summary>
    public static int PLevel
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            int i = 0;
            bool temp_b = true;
            while (temp_b && i < Generator.cnt_maps_walls)
            {
                if (lswins[i] >= Generator.map(i).pass_wins)
                {
                    i++;
                }
                else
                {
                    temp_b = false;
                }
            }
            return i + 1;
        }
    }

    static int PLevel__ = 0;

    /// <summary>
    /// Does not call Load; if settings are loaded later, Load's parse of the saved string replaces
    /// this count.
    /// </summary>
    public static void IncLSWin(int li)
    {
        lswins[li]++;
        // The analytics event fires only on a level's first win, with the level index as fb_level.
        if (lswins[li] == 1)
        {
            string eventName = "fb_mobile_level_achieved";
            System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
            dic.Add("fb_level", li.ToString());
            FacebookComponent.LogEvent(eventName, dic);            
        }

        // Caches the level reached after this win; this class only writes PLevel__.
        if (PLevel__ != PLevel)
        {
            PLevel__ = PLevel;
        }
        __is_lswins_modified = true;
        World.StartProgressSending();
    }

    public static int GetLSWin(int li)
    {
        if (!is_loaded)
        {
            Load();
        }
        return lswins[li];
    }
    public static int Matches
    {
        get
        {
            if (!is_loaded)
            {
                Load();
            }
            return matches;
        }
        set 
		{
			// Going to zero starts a countdown of MATCHES_RESTORE_TIME seconds, schedules a push
			// and saves; leaving zero, or any set to 3 or more, cancels the countdown and push and
			// moves last_lifesMining 33300 seconds back. The second test reads the old value, so 0
			// to 2 cancels while 5 to 0 only starts the countdown.
			if (matches != value)
			{
			    if (value == 0)
			    {
				    timeToRestore = Settings.MATCHES_RESTORE_TIME;
				    last_lifesMining = DateTime.Now;
				    World.MakeScheduledPush(Settings.MATCHES_RESTORE_TIME, Localization.GetString("_LIVES_RESTORED"));
				    Save();
			    }			   
			    if ((matches == 0) || (value >= 3))
			    {
				    timeToRestore = 0;
				    is_lifeMining_available = false;
				    last_lifesMining = DateTime.Now.AddSeconds(-33300);
				    World.RemoveScheduledPush();
			    }
			    matches = value;
			    World.StartProgressSending();
			}
		}
    }
	public static int TimeToRestore
	{
		get 
		{
			return timeToRestore;
		}
	}

    public static bool NeedShowTraining
    {
        get 
        {
            if (!is_loaded)
            {
                Load();
            }
            return needToShowTraining; 
        }
        set
        {
            if (needToShowTraining != value)
            {
                needToShowTraining = value;
                World.StartProgressSending();
            }
        }
    }
	/// <summary>
	/// Does nothing unless matches is zero and the game is online and connected. With
	/// MATCHES_RESTORE_TIME 120 and last_lifesMining 50 seconds ago, timeToRestore becomes 70; at 0
	/// the server is asked for the reveal time and its reply goes through LoadFromServer, which can
	/// set is_lifeMining_available.
	/// </summary>
	public static void UpdateRecoveryTime() {
		if ((matches == 0) && (World.useInternet) && (ConnectionManager.IsConnected)) {
			if (timeToRestore > 0) {
				DateTime moment = DateTime.Now;
				TimeSpan elapsed = moment.Subtract(last_lifesMining);
	            timeToRestore = Settings.MATCHES_RESTORE_TIME - (int)elapsed.TotalSeconds;
				if (timeToRestore <= 0) {
					timeToRestore = 0;
					ServerOperations.GetMatchesRevealTime(delegate(string jsonString) {
						LoadFromServer(jsonString);
					});
				}
			}
			else
			{
			    if (is_lifeMining_available) {
                    is_lifeMining_available = false;
				    // Goes through the setter, whose old value is 0 here, so the countdown and
				    // scheduled push are cancelled as well.
				    Matches = MATCHES_RESTORE_COUNT;
				}
			}
		}
	}
	
	/// <summary>
	/// Lives are added at once and the mining clock restarts; the push only announces the next
	/// batch after LIFE_RESTORE_TIME seconds.
	/// </summary>
	public static void MineLives() {
		last_lifesMining = DateTime.Now;
		is_lifeMining_available = false;
		lives += LIFE_RESTORE_COUNT;
		World.MakeScheduledPush(Settings.LIFE_RESTORE_TIME, "You can take +" + LIFE_RESTORE_COUNT + " checkers!");
        Save();
        World.StartProgressSending();
	}
	

    /// <summary>
    /// matches, AB_type and subscription values are not written here; available_schemes is written
    /// by openLoadedSchemes. Called before Load, this stores the in-memory defaults.
    /// </summary>
    public static void Save()
    {
        Debug.Log("Save to settings, lives: " + lives+"  fb: "+FB_id);
        PlayerPrefs.SetString("player_name", name);
        PlayerPrefs.SetInt("need_show_training", needToShowTraining ? 1 : 0);
        PlayerPrefs.SetString("orientation", orientation);
        PlayerPrefs.SetInt("music_enabled", musicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("sound_enabled", soundEnabled ? 1 : 0);
        PlayerPrefs.SetInt("stat_games", games);
        PlayerPrefs.SetInt("stat_wins", wins);
        PlayerPrefs.SetInt("stat_loses", loses);
        PlayerPrefs.SetInt("stat_draws", draws);
        PlayerPrefs.SetInt("lives", lives);
        PlayerPrefs.SetInt("timeToRestore", timeToRestore);
        PlayerPrefs.SetString("FB_id",FB_id);
        PlayerPrefs.SetString("str_lswins", str_lswins);
        PlayerPrefs.SetString("fb_invited_list", __fb_invited_list);
        PlayerPrefs.Save();
    }

    public static void Load()
    {
        if (is_loaded)
        {
            return;
        }
        Debug.Log("Load settings");
        // Only rank 1 enables the flag, and a stored address must be longer than 4 characters to
        // replace SERVER_URL.
        int temp_clergy_rank = PlayerPrefs.GetInt("clergy_rank", 0);
        if (temp_clergy_rank == 1)
        {
            Settings.is_clergy_enabled = true;
            string temp_str = PlayerPrefs.GetString("cler_server", string.Empty);
            if (temp_str.Length > 4)
            {
                SERVER_URL = temp_str;
            }
        }
        // Keeps the raw address as the name when SERVER_LIST has no matching entry.
        SERVER_NAME = SERVER_URL;
        for (int i = 0; i < SERVER_LIST.Length / 2; i++)
        {
            if (SERVER_LIST[i * 2] == SERVER_NAME)
            {
                SERVER_NAME = SERVER_LIST[i * 2 + 1];
                break;
            }
        }
        name = PlayerPrefs.GetString("player_name", string.Empty);
        needToShowTraining = PlayerPrefs.GetInt("need_show_training", 1) == 1;
        orientation = PlayerPrefs.GetString("orientation", "none");
        musicEnabled = PlayerPrefs.GetInt("music_enabled", 1) == 1;
        soundEnabled = PlayerPrefs.GetInt("sound_enabled", 1) == 1;
        games = PlayerPrefs.GetInt("stat_games", 0);
        wins = PlayerPrefs.GetInt("stat_wins", 0);
        loses = PlayerPrefs.GetInt("stat_loses", 0);
        draws = PlayerPrefs.GetInt("stat_draws", 0);
        lives = PlayerPrefs.GetInt("lives", 125);
		
		// Falls back to the current in-memory value when nothing is stored.
		timeToRestore = PlayerPrefs.GetInt("timeToRestore", timeToRestore);
        // Puts the countdown start a full MATCHES_RESTORE_TIME in the past, so a restored non-zero
        // timeToRestore turns 0 on the next UpdateRecoveryTime, which then queries the server.
        last_lifesMining = DateTime.Now.AddSeconds(-Settings.MATCHES_RESTORE_TIME);

        FB_id = PlayerPrefs.GetString("FB_id", "0");

        // Goes through the str_lswins setter, so an empty stored value clears every slot.
        str_lswins = PlayerPrefs.GetString("str_lswins", string.Empty);
        __fb_invited_list = PlayerPrefs.GetString("fb_invited_list", ";");
        // With the default "None", openLoadedSchemes only resets scheme availability and stores
        // nothing.
        openLoadedSchemes(PlayerPrefs.GetString("available_schemes", "None"));
        // Set after every read, so getters keep calling Load until all fields are filled.
        is_loaded = true;
    }
	
	/// <summary>
	/// An empty argument reuses a list deferred earlier, and with none deferred leaves the saved list
	/// alone; if the schemes manager is not built yet, the list is kept until it is.
	/// </summary>
	public static void openLoadedSchemes(string schemes = "") {
		// A deferred list of 2 or fewer characters is ignored.
		if (schemes == string.Empty && preloaded_opened_scheme_list.Length > 2)
		{
			schemes = preloaded_opened_scheme_list;
			preloaded_opened_scheme_list = string.Empty;
		}
	    if (SchemsManager.schemes == null)
	    {
	        preloaded_opened_scheme_list = schemes;
	    }
	    else
	    {
		    // Every scheme except "non" is closed first, so the list replaces what is open; this
		    // also runs for an empty or "None" list.
		    foreach (SchemsManager.Scheme scheme in SchemsManager.schemes) { if (scheme.name != "non") scheme.is_available = false; }
		    if (!schemes.Equals("None") && schemes.Length > 0) {
				// Only a real list is stored, so "None" or empty leaves the saved value as it was.
				PlayerPrefs.SetString("available_schemes", schemes);
	            string[] arr = schemes.Split(';');
	            for (int i = 0; i < arr.Length; i++)
	            {
	        	    SchemsManager.OpenScheme(arr[i], true);
	            }		
		    }
	    }
	}

    public static void LoadFromServer(string response)
    {
        string[] response_arr = response.Split(':');
        // Because the reply is split on ':', colons in the name arrive as \; and are restored
        // here.
        string temp = Logic.jval4key(response_arr, "_name", 3, string.Empty).Replace("\\;",":");
        if (temp.Length > 0)
        {
            name = temp;
        }
        // A Facebook login takes precedence over the server's name.
        if (LoginSupervisor.is_fb_loggedin)
        {
            name = FacebookData.userFacebookBaseInfo.userName;
        }
		temp = Logic.jval4key(response_arr, "_abt", 3, string.Empty);
		if (temp.Length > 0)
		{
		    AB_type = int.Parse(temp);
		}
		
		temp = Logic.jval4key(response_arr, "_ch_cn", 3, string.Empty);
        if (temp.Length > 0)
        {
            int temp_i = int.Parse(temp);
            if (lives != temp_i)
            {
                lives = temp_i;
                // rem_lives is updated only when the count actually changes, and is set one below
                // the new lives value.
                LifeCounter.rem_lives = lives - 1;
            }
        }

        temp = Logic.jval4key(response_arr, "_mt_cn", 3, string.Empty);
        if (temp.Length > 0)
        {
            matches = int.Parse(temp);
        }

        temp = Logic.jval4key(response_arr, "_mt_rt", 3, string.Empty);
        if (temp.Length > 0)
        {
		    Debug.Log("_mt_rt: " + temp);
            timeToRestore = int.Parse(temp);
            // Backdates the countdown start to match the server: with 30 seconds left and
            // MATCHES_RESTORE_TIME 120 the start is 90 seconds ago, so UpdateRecoveryTime again
            // computes 30.
            last_lifesMining = DateTime.Now.AddSeconds(timeToRestore - MATCHES_RESTORE_TIME);
            is_lifeMining_available = timeToRestore == 0;
        }
		
		temp = Logic.jval4key(response_arr, "_mt_subs", 3, string.Empty);
		
        if (temp.Length > 0)
        {
            match_subscribtion = int.Parse(temp);
			// _mt_subd must be present whenever _mt_subs is, since int.Parse of an empty string
			// throws.
			match_subscr_days = int.Parse(Logic.jval4key(response_arr, "_mt_subd", 3, string.Empty));
        }

        // Stats go straight to the backing fields, so no progress sending is started and nothing
        // is saved.
        temp = Logic.jval4key(response_arr, "_W_cn", 3, string.Empty);
        if (temp.Length > 0)
        {
            wins = int.Parse(temp);
        }

        temp = Logic.jval4key(response_arr, "_D_cn", 3, string.Empty);
        if (temp.Length > 0)
        {
            draws = int.Parse(temp);
        }

        temp = Logic.jval4key(response_arr, "_F_cn", 3, string.Empty);
        if (temp.Length > 0)
        {
            loses = int.Parse(temp);
        }

        temp = Logic.jval4key(response_arr, "_l_wn", 3, "None");
        // Parsed like the str_lswins setter, but a missing field keeps the current array.
        if (!temp.Equals("None"))
		{
			string[] arr = temp.Split(';');
			for (int i = 0; i < 200; i++)
			{
				if (arr.Length > i && arr[i].Length > 0)
				{
					lswins[i] = int.Parse(arr[i]);
				}else
				{
					lswins[i] = 0;
				}
			}
        }

        temp = Logic.jval4key(response_arr, "_schm", 3, "None");
        // A missing _schm field passes "None", which closes every scheme except "non" once the
        // schemes manager exists.
        openLoadedSchemes(temp);

        temp = Logic.jval4key(response_arr, "_invf", 3, "None");
        // The invited list is replaced only by a value longer than 4 characters.
        if (!temp.Equals("None") && temp.Length > 4)
        {
            __fb_invited_list = temp;
        }

        temp = Logic.jval4key(response_arr, "_pw_lim", 3, string.Empty);
        if (temp.Length > 0)
        {
            pw_limit_temporary = int.Parse(temp);
        }

        // The fields below are taken from the first reply only; later replies return here.
        if (is_server_loaded)
        {
            return;
        }
        temp = Logic.jval4key(response_arr, "_fbid", 3, string.Empty);
        // FB_id is left alone while a Facebook login is active or in progress.
        if (temp.Length > 0 && !LoginSupervisor.is_fb_loggedin && !LoginSupervisor.is_fb_loging_process)
        {
            FB_id = temp;
        }
        temp = Logic.jval4key(response_arr, "_fbreg", 3, string.Empty);
        if (temp.Length > 0)
        {
            is_loginFB_complete = int.Parse(temp);
        }
        temp = Logic.jval4key(response_arr, "_unt", 3, string.Empty);
        if (temp.Length > 0)
        {
            ConnectionManager.isUntouchable = (temp == "1");
            Debug.Log("Enlightened "+temp+", bleat");
        }
        is_server_loaded = true;
    }
}
