/*
 * Fetches a set of named text catalogs from the server with get_catalogs, caches each one in
 * PlayerPrefs, and exposes parsed views of them through the nested classes. Load fills list and
 * increments load_datestamp. Each nested class keeps its own stamp and, on access, calls PrefsCat,
 * which reparses only when that stamp differs from the global one and falls back to the
 * PlayerPrefs copy when the catalog is absent. After a successful fetch, UpdateVariables pushes
 * values from the vals catalog into Settings, AdvertisementManager, MatchRequest and Generator.
 * CallOnLoad holds one callback until a load finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Catalogs
{
	public static bool is_loaded = false;
    public static bool is_load_in_progress = false;
    /// <summary>
    /// Incremented on each successful fetch. It starts at 1 while every nested class's own stamp
    /// starts at 0, so each class reads the PlayerPrefs cache on first access even before any
    /// fetch.
    /// </summary>
    public static int load_datestamp = 1;
    public delegate void Action();
    /// <summary>
    /// Holds the single callback registered by CallOnLoad; FinishLoad runs and clears it whether
    /// the load succeeded or not.
    /// </summary>
    public static Action load_action = null;
	
	public struct CatStruct
	{
		public string name;
		public string data;
	}
	
	public static List<CatStruct> list = new List<CatStruct>();
	
	public delegate void ActionRes(bool is_success, string data = "");
	
	public static void Load(ActionRes action_result, bool is_force_load = false)
	{
		// Already loaded and not forced: report success at once, which also runs any pending
		// load_action.
		if (is_loaded && !is_force_load)
		{
			FinishLoad(true, action_result);
			return;
		}
		
		// Finishing offline sets is_loaded to false, even if an earlier load had succeeded and
		// this call was forced.
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			FinishLoad(false, action_result);
			return;
		}
		
		is_loaded = false;
        is_load_in_progress = true;
		
		// Old entries are dropped before the request is sent, so Cat returns empty strings until
		// the reply arrives.
		list.Clear();
		
		ConnectionManager.SendRequest("get_catalogs",null,
			delegate(string message, bool success) {
			// Replies of 16 characters or fewer count as failure. Every top-level key becomes one
			// CatStruct, and values that are not strings end up as null data.
			if (success && message.Length > 16)
			{
				Debug.Log("catalogs: " + message);

				var D = (IDictionary)MiniJSON_dortador.jsonDecode(message);
				foreach (string k in D.Keys)
				{
					CatStruct cs = new CatStruct();
					cs.name = k;
					cs.data = D[k] as string;
					
					list.Add(cs);
				}
				
				// The stamp must change before UpdateVariables runs, so that Values reparses the
				// new vals catalog instead of keeping its earlier parse.
				load_datestamp++;
				
				UpdateVariables();
				
				FinishLoad(true, action_result);
			}
			else
			{
				FinishLoad(false, action_result);
			}
		});
	}
	
	public static void UpdateVariables()
	{
		Generator.is_maps_arranged = false;
		
		Settings.SERVER_RESPONSE_WAIT_TIME = Values.Val("ClientConnectWaitTime", 30);
		
		Settings.LIFE_RESTORE_COUNT = Values.Val("CheckersMineAmount", 25);
		int tm = Values.Val("CheckersMineTime",60)*60;
		// The server reveal time is requested only when the setting changes. For example, the
		// default 60 becomes 3600, and a repeat load with the same value sends no request.
		if (Settings.LIFE_RESTORE_TIME != tm)
		{
			Settings.LIFE_RESTORE_TIME = tm;
			ServerOperations.GetCheckersRevealTime(delegate(string jsonString) {
				if (jsonString != "OperationFailed")
				{
					Settings.LoadFromServer(jsonString);
				}
			});
		}
		
		
		
		Settings.MATCHES_RESTORE_COUNT = Values.Val("MatchesRestoreAmount", 3);
		tm = Values.Val("MatchesRestoreTime",30)*60;
		if (Settings.MATCHES_RESTORE_TIME != tm)
		{
			Settings.MATCHES_RESTORE_TIME = tm;
			ServerOperations.GetMatchesRevealTime(delegate(string jsonString) {
				if (jsonString != "OperationFailed")
				{
					Settings.LoadFromServer(jsonString);
				}
			});
		}
		
		AdvertisementManager.isAdvertisementEnabled = Values.isStoreInGroup("IsAdvertisementEnabled");
		AdvertisementManager.isKiipEnabled = Values.isStoreInGroup("IsKiipEnabled");
		AdvertisementManager.isUadsEnabled = Values.isStoreInGroup("IsUadsEnabled");
		
		MatchRequest.wait_tm = Values.Val("RequestLiveTime", 60);
		
		// Turns a comma list into zero-based indices: "5, 10" gives {4, 9}. Entries that do not
		// parse become -1, because TryParse writes 0 on failure. An empty setting yields one
		// entry, {-1}.
		var req = Values.Val("LevelsCheckpoint", string.Empty);
		string[] mxp = req.Replace(" ",string.Empty).Split(',');
		Generator.available_maps = new int[mxp.Length];
		for (var i=0; i<mxp.Length; i++)
		{
			var x = -1;
			int.TryParse(mxp[i], out x);
			Generator.available_maps[i] = x-1;
		}
	}
	
	static void FinishLoad(bool success, ActionRes action_result = null)
	{
        is_loaded = success;
        is_load_in_progress = false;
		// The callback is taken and cleared before it runs, so an action that calls CallOnLoad
		// again registers a fresh callback instead of having it wiped. On success is_loaded is
		// already set, so such a call runs at once.
		Action pending_action = load_action;
        load_action = null;
		if (pending_action != null) pending_action();
        if (action_result != null) action_result(success);
	}
	
	public static void CallOnLoad(Action action)
	{
		// Only one action waits at a time: a second call made before the load completes replaces
		// the first.
		if (is_loaded)
		{
			action();
		}
        else
        {
            load_action = action;
            
            if (!is_load_in_progress)
            {
                Load(delegate(bool is_success, string data) {
                }, false);
            }
        }
	}
	
	/// <summary>
	/// Linear search by exact name; a missing catalog gives an empty string.
	/// </summary>
	public static string Cat(string _cat)
	{
		foreach (CatStruct cs in list)
		{
			if (cs.name.Equals(_cat))
			{
				return cs.data;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Runs the delegate only when the caller's stamp is stale. A fetched catalog longer than one
	/// character replaces the PlayerPrefs copy; otherwise the stored copy is used. If neither has
	/// more than one character, the stamp is left unchanged, so the next access tries again.
	/// </summary>
	public static void PrefsCat(string _cat, ref int _load_date, ActionRes delegat)
	{
		if ( _load_date != load_datestamp)
		{
		    string prefs = PlayerPrefs.GetString(_cat, string.Empty);
		    string cata = Cat(_cat);
		    if (cata.Length > 1 && !prefs.Equals(cata))
		    {
		        prefs = cata;
		        PlayerPrefs.SetString(_cat, prefs);
		        PlayerPrefs.Save();
		    }
		      if (prefs.Length > 1)
		      {
		          _load_date = load_datestamp;
		          delegat(true, prefs);
		      }
	    }
	}
	
	public class Preferences
	{
		static int load_datestamp = 0;
		
		static void Load()
		{
			PrefsCat("preferences_cat", ref load_datestamp, delegate(bool is_success, string cat_data) {
                    IList L = World.jsonDecode(cat_data) as IList;
				});
		}
	}
	
	public class Purchases
	{
		static int load_datestamp = 0;
		
		static int __cnt;
		static string[] __name;
		static int[] __amount;
		static float[] __price;
		static int[] __pos;
		
		/// <summary>
		/// Each getter calls Load first. After the first parse this costs only a stamp comparison
		/// until a new fetch.
		/// </summary>
		public static int cnt { get { Load(); return __cnt; } }
		public static string[] name { get { Load(); return __name; } }
		public static int[] amount { get { Load(); return __amount; } }
		public static float[] price { get { Load(); return __price; } }
		
		public static int AmountByName(string _name)
		{
			// Falls back to 1000 when no entry has this name.
			int result = 1000;
			Load();
			for (int i=0;i<__cnt;i++)
			{
				if (__name[i].Equals(_name))
				{
					result = __amount[i];
					break;
				}
			}
			return result;
		}
		
		public static float PriceByName(string _name)
		{
			float result = 0.0f;
			Load();
			for (int i=0;i<__cnt;i++)
			{
				if (__name[i].Equals(_name))
				{
					result = __price[i];
					break;
				}
			}
			return result;
		}
		
		static void Load()
		{
			PrefsCat("purchases", ref load_datestamp, delegate(bool is_success, string cat_data) {
                    IList L = World.jsonDecode(cat_data) as IList;
					
					__cnt = L.Count;
					__name = new string[__cnt];
					__amount = new int[__cnt];
					__price = new float[__cnt];
					__pos = new int[__cnt];
					for (int i=0; i<__cnt; i++)
					{
						IDictionary row = L[i] as IDictionary;
						__name[i] = row.Contains("name") ? (string)row["name"] : string.Empty;
						__amount[i] = row.Contains("count") ? int.Parse(row["count"].ToString()) : 500;
						// Dots are replaced by commas and parsed with a comma decimal separator,
						// so "1.99" reads as 1.99 whatever the device culture.
						__price[i] = row.Contains("price") ? float.Parse(row["price"].ToString().Replace(".",","), System.Globalization.NumberStyles.Float, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = ","}) : 0.99f;
						__pos[i] = row.Contains("pos") ? int.Parse(row["pos"].ToString()) : 99;
					}
					
					// Sorts the parallel arrays by pos, highest first: pos {1,3,2} becomes
					// {3,2,1}. All four arrays are swapped together so their indices stay aligned.
					for (int i=0; i<(__cnt-1); i++)
					{
						for (int j = i; j <__cnt; j++)
						{
                            if (__pos[j] > __pos[i])
							{
								string tmp = __name[i]; __name[i] = __name[j]; __name[j] = tmp;
								int tmpc = __amount[i]; __amount[i] = __amount[j]; __amount[j] = tmpc;
								float tmpp = __price[i]; __price[i] = __price[j]; __price[j] = tmpp;
								int tmps = __pos[i]; __pos[i] = __pos[j]; __pos[j] = tmps;
							}
						}
					}
				});
		}
	}
	
	public class TournamLine
	{
		static int load_datestamp = 0;
		
		static int __cnt;
		static int[] __bet;
		static int[] __prize;

		public static int cnt { get { Load(); return __cnt; } }
		public static int[] bet { get { Load(); return __bet; } }
		public static int[] prize { get { Load(); return __prize; } }
		
		static void Load()
		{
			PrefsCat("tournaments", ref load_datestamp, delegate(bool is_success, string cat_data) {
                    IList L = World.jsonDecode(cat_data) as IList;
					
					__cnt = L.Count;
					__bet = new int[__cnt];
					__prize = new int[__cnt];
					for (int i=0; i<__cnt; i++)
					{
						IDictionary row = L[i] as IDictionary;
						// Rows missing a field fall back to a bet of 1000 and a prize of 6000.
						__bet[i] = row.Contains("bet") ? int.Parse(row["bet"].ToString()) : 1000;
						__prize[i] = row.Contains("prize") ? int.Parse(row["prize"].ToString()) : 6000;
					}
				});
		}
	}
	
	public class Values
	{
		static int load_datestamp = 0;
		
		static Dictionary<string, string> serv_vals = new Dictionary<string, string>();

        public static string Val(string vname, string _default = "")
		{
			string result = _default;
			
			Load();
			if (serv_vals.ContainsKey(vname))
			{
				result = serv_vals[vname];
			}
			return result;
		}

        /// <summary>
        /// Parses the string form. If the key exists but its value is not an integer, TryParse
        /// leaves result at 0, not at the default.
        /// </summary>
        public static int Val(string vname, int _default = 0)
		{
			int result = _default;
			
			int.TryParse(Val(vname, string.Empty + _default), out result);
			
			return result;
		}
		
		/// <summary>
		/// Compares the store enum's integer value against a comma list: the value "1, 3" matches
		/// when the store's number is 3.
		/// </summary>
		public static bool isStoreInGroup(string vname)
		{
			string plf = string.Empty + (int)PluginParameters.pluginParameters.usedStoreName;
			
			string[] plfgr = Values.Val(vname, string.Empty).Replace(" ",string.Empty).Split(',');
			bool res = false;
			foreach (string p in plfgr)
			{
				if (plf.Equals(p)) { res = true; break; }
			}
			
			return res;
		}
		
		static void Load()
		{
			// The dictionary is rebuilt from scratch for each new catalog, so keys removed on the
			// server disappear.
			PrefsCat("vals", ref load_datestamp, delegate(bool is_success, string cat_data) {
					serv_vals.Clear();
					
                    IDictionary L = World.jsonDecode(cat_data) as IDictionary;
					foreach (string k in L.Keys)
					{
						serv_vals.Add(k, L[k] as string);
					}
				});
		}
	}
	
}
