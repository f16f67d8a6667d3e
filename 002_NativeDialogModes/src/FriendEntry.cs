/*
 * Keeps a static list of friend entries built from the Facebook friend list, links each entry to
 * the game's player uids reported by the server, and orders the list for display. A refresh starts
 * at updateFriendlist, which calls UpdateFBUsers. That method prunes and adds entries and asks
 * ServerOperations.GetPlayersData for matching uids. On a usable reply it calls
 * updateFriendsStatuses, whose callback resets and reapplies online states and then calls
 * SortListByStatus. updatingPhase and the stored delegate are shared by these static methods, so a
 * refresh requested while one is running is queued and rerun by tryFinishUpdateFList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendEntry
{
	/// <summary>
	/// Shared by all static lookups; an entry's index here is separate from its display position
	/// v_idx.
	/// </summary>
	public static List<FriendEntry> list = new List<FriendEntry>();
	/// <summary>
	/// 0 means idle, 1 means a refresh is running, and 2 means a running refresh must be followed
	/// by another.
	/// </summary>
	public static int updatingPhase = 0;
	/// <summary>
	/// Invoked once with the result when a refresh ends in phase 1, then cleared.
	/// </summary>
	private static FacebookComponent.TransactionResultDelegate fblogin_delegate = null;
	
	public string name;
	public string texture_addr;
	public Texture2D texture_data;
	public bool is_online;
	public bool is_busy;
	public bool is_app_installed;
	public bool is_app_invited;
	public MatchRequest match_rq;

	public FriendEntry.FriendMessage fmessage;
	
	public List<FriendUID> uids = new List<FriendUID> ();
	public string uid_online = string.Empty;
	
	public string social = string.Empty;
	
	public FacebookData.UserData fb_data;
	public string fb_id = string.Empty;
	
	
	/// <summary>
	/// Display position, with -1 until set; SortListByStatus relies on the values being 0 to
	/// count-1 with no gaps or repeats.
	/// </summary>
	private int _v_idx = -1;
    public int v_idx {
    	get { return _v_idx; }
    	set { if (_v_idx != value) { _v_idx = value; } }
    }
    
    /// <summary>
    /// A call made while a refresh runs only raises the phase to 2 and replaces the delegate, so
    /// that a single rerun happens later with the newest delegate.
    /// </summary>
    public static void updateFriendlist (FacebookComponent.TransactionResultDelegate _fblogin_delegate=null) {
    	fblogin_delegate = _fblogin_delegate;
    	if (updatingPhase > 0) { updatingPhase = 2; } else { updatingPhase = 1; UpdateFBUsers(); }
    }
    
    /// <summary>
    /// Every exit path ends in tryFinishUpdateFList, including the server callback, so the phase is
    /// always reset.
    /// </summary>
    public static void UpdateFBUsers () {
    	if (Settings.FB_id.Length < 3) { tryFinishUpdateFList(false); return; }
    	// Like the line above, this stops the refresh without a connection once the finish call has
    	// reset the phase.
    	if (!ConnectionManager.IsConnected) { tryFinishUpdateFList(false); return; }
    	// An empty friend list ends the refresh as a success and leaves existing entries
    	// untouched.
    	int fcount = FacebookData.userFriendsFacebookBaseInfo.Count;
    	if (fcount == 0) { tryFinishUpdateFList(true); return; }
    	List<string> fbarr = new List<string> ();
    	// Removes Facebook-based entries whose id is no longer among the friends; j is stepped
    	// back after each removal so that the entry shifted into that slot is not skipped.
    	for (int j=0; j < list.Count; j++) {
    		FriendEntry fitem = list[j];
    		if (fitem.social.Equals("fbId")){
    			bool is_friend = false;
				for (int i = 0; i < fcount; i++) {
					FacebookData.UserData fuserdata = FacebookData.userFriendsFacebookBaseInfo[i];
					if (fuserdata.socialId.Equals(fitem.fb_id)) {
						is_friend = true;
						break;
					}
				}
				if (!is_friend) {
					// Every higher v_idx is lowered by one so display positions stay contiguous;
					// for example, removing v_idx 1 from 0, 1, 2 turns 2 into 1.
					int _item_ID = fitem.v_idx;
					foreach (FriendEntry para in FriendEntry.list) { if (para.v_idx > _item_ID) { para.v_idx--; } }
					list.Remove(fitem);
					j--;
				}
    		}
    	}
    	
    	// New friends are appended with v_idx equal to the current count, which is the next free
    	// position.
    	for (int i = 0; i < fcount; i++) {
    		FacebookData.UserData fuserdata = FacebookData.userFriendsFacebookBaseInfo[i];
    		string fbid = fuserdata.socialId;
    		double testDouble = 0;
    		FriendEntry fitem = FriendEntry.findByFBid(fbid);
    		if (fitem == null) { fitem = FriendEntry.create(fuserdata.userName, fuserdata.photoLink); fitem.v_idx = FriendEntry.list.Count; FriendEntry.list.Add (fitem); }
    		fitem.social = "fbId";
    		fitem.fb_id = fbid;
			fitem.fb_data = fuserdata;
			
			// The stored invited list is matched as ";name;", so a name is found only as a whole
			// delimited item.
			fitem.is_app_invited = Settings.fb_invited_list.Contains (";"+fitem.name+";");
			// Only ids that parse as numbers are sent to the server; others still keep their
			// entry.
			if (double.TryParse(fbid, out testDouble)) { fbarr.Add(fbid); } 
		}
		
		// The reply is read as ';'-separated records, each split on ':'. The first field is the
		// uid, and the other values are looked up by key.
		ServerOperations.GetPlayersData ("fbId", fbarr.ToArray(), delegate(string jsonString) {
			if (jsonString != "OperationFailed") {
				string[] list_raw = jsonString.Split(new char[] {';'});
				if ((jsonString.Length > 0) && (list_raw.Length > 0)) {
					for (int j=0; j < list_raw.Length; j++) {
						string[] list_itemprm = list_raw[j].Split(new char[] {':'});
						string uid = list_itemprm[0];
						string fbI = Logic.jval4key(list_itemprm, "_fbi", 1);
						string plevel = Logic.jval4key(list_itemprm, "_plv", 1);
						string ccn = Logic.jval4key(list_itemprm, "_ccn", 1);
						string _lld = Logic.jval4key(list_itemprm, "_lld", 1);
						// A last-login value shorter than six characters is replaced by a fixed
						// timestamp so ParseExact has input in the expected format.
						if (_lld.Length < 6) { _lld =  "2014-03-26 15-20-12"; }
						DateTime lastLogin = DateTime.ParseExact (_lld ,"yyyy'-'MM'-'dd' 'HH'-'mm'-'ss",null);
						FriendUID fiduid = FriendUID.assign(uid);
						// Player level is raised to at least 1.
						fiduid.plevel = int.Parse(plevel); if (fiduid.plevel < 1) { fiduid.plevel = 1; }
						fiduid.checkers_cnt = int.Parse (ccn); 
						fiduid.lastLogin = lastLogin;
						
						// A uid whose Facebook id matches no entry is still registered through
						// FriendUID.assign but attached to nothing.
						FriendEntry friendItem = FriendEntry.findByFBid(fbI);
						if (friendItem != null) { friendItem.InsertUID(fiduid); }
					}
					updateFriendsStatuses();
				}
			}
			// Runs even when the operation failed, so the refresh always finishes; in that case it
			// still reports success.
			tryFinishUpdateFList(true);
		});
    }
    /// <summary>
    /// In phase 1 it resets to idle and reports to the delegate. In phase 2 it resets and calls
    /// updateFriendlist again, which sets phase 1 and reruns the whole update.
    /// </summary>
    public static void tryFinishUpdateFList(bool _is_success) {
    	if (updatingPhase == 1) { 
    		updatingPhase = 0; 
    		if (fblogin_delegate != null) { fblogin_delegate((_is_success ? FacebookComponent.TransactionResult.Success : FacebookComponent.TransactionResult.Error)); fblogin_delegate = null; }
    	}
    	else if (updatingPhase == 2) { updatingPhase = 0; updateFriendlist (fblogin_delegate); }
    }
    /// <summary>
    /// Asks the server for the statuses of every uid across all entries.
    /// </summary>
    public static void updateFriendsStatuses () {
    	List<string> uidarr = new List<string>();
    	foreach (FriendEntry fitem in list) {
    		foreach (FriendUID fiduid in fitem.uids) { uidarr.Add(fiduid.uid); }
    	}
    	// With no uids there is no request, so neither the sort nor the GUI refresh happens.
    	if (uidarr.Count == 0) { return; }
    	// The reply is read as ';'-separated "uid:status" records.
    	ServerOperations.GetPlayersStatuses (uidarr.ToArray(), delegate(string jsonString) {
    		foreach (FriendEntry fitem in list) {
    			fitem.is_online = false; fitem.is_busy = false; fitem.uid_online = string.Empty;
    		}
    		// All entries and uids are first marked offline, so any uid missing from the reply, or
    		// a failed reply, leaves its entry offline.
    		foreach(FriendUID fiduid in FriendUID.list) { fiduid.status = 0; }
    		if (jsonString != "OperationFailed") {
				string[] list_raw = jsonString.Split(new char[] {';'});
				if ((jsonString.Length > 0) && (list_raw.Length > 0)) {
					for (int j=0; j < list_raw.Length; j++) {
						string[] list_itemprm = list_raw[j].Split(new char[] {':'});
						string uid = list_itemprm[0];
						int plv = int.Parse(list_itemprm[1]);
						UpdateStatusesByUID(uid, plv);
					}
				}
			}
			// Sorting and the GUI refresh run even after a failed request.
			SortListByStatus();
			foreach (FriendEntry fitem in FriendEntry.list) {
				fitem.UpdateGUIStatus();
			}
    	});
    }
    /// <summary>
    /// Stores the status on the uid, then recomputes every entry holding that uid.
    /// </summary>
    public static void UpdateStatusesByUID (string _uid, int _stat) {
    	FriendUID.ApplyStatus(_uid, _stat);
    	FriendEntry[] entries = FriendEntry.findByUid(_uid);
    	foreach (FriendEntry fitem in entries) { fitem.UpdateStatusByUIDs(); }
    }
    /// <summary>
    /// Clears the request from every entry holding this exact object.
    /// </summary>
    public static void RemoveMatchRequest (MatchRequest req){
    	foreach (FriendEntry fitem in list) { 
    		if (fitem.match_rq == req){
    			Debug.Log("Removed"); 
    			fitem.SetMatch(null);
				fitem.UpdateGUIStatus();
    		} 
    	}
    }
	/// <summary>
	/// Groups run from the lowest v_idx upward: not installed, then installed, then online. Online
	/// entries with an incoming request are then moved up, and InterfaceFriends is told to redraw.
	/// </summary>
	public static void SortListByStatus (string select_uid="") {
		int count = list.Count;
		// Seeds v_idx in reverse list order, so within a group later list entries get lower
		// positions. Example: list A online, B installed, C neither gives seeds 2, 1, 0, and the
		// final positions are C 0, B 1, A 2.
		for (int i = 0; i < count; i++) { list[i].v_idx = count-1-i; }
		
		int onlcnt = 0;
		int usecnt = 0;
		int invcnt = 0;
		
		// is_online takes priority over is_app_installed, so each entry falls into exactly one
		// group.
		for (int i = 0; i < count; i++) {
			FriendEntry entry = list[i];
			if (entry.is_online) { onlcnt++; } else if (entry.is_app_installed) { usecnt++; } else { invcnt++; }
		}
		
		int pon = 0;
		int pus = 0;
		int pin = 0;
		// order is indexed by list index and holds the new v_idx, offset by the sizes of the lower
		// groups.
		int[] order = new int[count];
		// Walks the seeded positions from 0 upward, so each group's counters assign consecutive
		// slots in seed order.
		for (int i = 0; i < count; i++) {
			int every_i = 0; 
			for (int j = 0; j < count; j++) { if (list[j].v_idx == i) { every_i = j; break; } }
			FriendEntry item = list[every_i];
			if (item.is_online) { order[every_i] = invcnt+usecnt+pon; pon++; }
			else if (item.is_app_installed) { order[every_i] = invcnt+pus; pus++; }
			else { order[every_i] = pin; pin++; }
		}
		
		for (int j = 0; j < count; j++) { 
			list[j].v_idx = order[j]; 
		}
		
		// Compares every pair of positions i < j, looking up the entries that currently hold them
		// because earlier swaps move them.
		for (int i = 0; i < count-1; i++) {
			for (int j = (i+1); j < count; j++) {
				FriendEntry fj = null; foreach(FriendEntry para in list) { if (para.v_idx == j) { fj = para; break; } }
				FriendEntry fi = null; foreach(FriendEntry para in list) { if (para.v_idx == i) { fi = para; break; } }
				bool doSwap = false;
				// A swap happens only when both are online and the lower one has an incoming
				// request, and the higher one has no request, an outgoing one, or an older
				// timedate.
				if (fj.is_online && fi.is_online && fi.match_rq != null && !fi.match_rq.is_outsended) { 
					doSwap = (fj.match_rq == null) || (fj.match_rq.is_outsended) || (fj.match_rq.timedate < fi.match_rq.timedate);
				}
				
				// Only v_idx values are exchanged; list order stays as it was.
				if (doSwap) { int tmpIndex = fj.v_idx; fj.v_idx = fi.v_idx; fi.v_idx = tmpIndex; }
			}
		}
		InterfaceFriends.UpdateSorted(select_uid);
		
	}
	/// <summary>
	/// Returns the list index of the entry at that display position, or -1.
	/// </summary>
	public static int iByVIdx (int _vidx) {
		int fitem_i = -1; 
		for (int i = 0; i < list.Count; i++) { FriendEntry ite = list[i]; if (ite.v_idx == _vidx) { fitem_i = i; break; } }
		return fitem_i;
	}
	public static FriendEntry findByVIdx (int _vidx) {
		FriendEntry fitem = null; 
		foreach(FriendEntry para in list) { if (para.v_idx == _vidx) { fitem = para; break; } }
		return fitem;
	}
	
	public static FriendEntry findByFBid (string _fb_id) {
		FriendEntry fitem = null; foreach(FriendEntry para in list) { if (para.fb_id == _fb_id) { fitem = para; break; } }
		return fitem;
	}
	
	/// <summary>
	/// Each entry appears at most once, even if it holds the uid more than once.
	/// </summary>
	public static FriendEntry[] findByUid (string _u_id) {
		List<FriendEntry> rc = new List<FriendEntry>();
		foreach(FriendEntry fitem in list) { foreach(FriendUID para in fitem.uids) { if (_u_id.Equals(para.uid)) { rc.Add(fitem); break; } } }
		return rc.ToArray();
	}
	
	/// <summary>
	/// Among entries holding the uid, returns the first that is online, or null.
	/// </summary>
	public static FriendEntry findActiveByUid (string _u_id) {
		List<FriendEntry> rc = new List<FriendEntry>();
		FriendEntry ret = null;
		foreach(FriendEntry fitem in list) { foreach(FriendUID para in fitem.uids) { if (string.Compare(_u_id, para.uid) == 0) { rc.Add(fitem); break; } } }
		if (rc.Count > 0) { foreach (FriendEntry fitem in rc) { if (fitem.is_online) { ret = fitem; break; }  } }
		return ret;
	}
	
	/// <summary>
	/// Entries linked to at least one player uid.
	/// </summary>
	public static FriendEntry[] listInvolvedFriends () {
		List<FriendEntry> rc = new List<FriendEntry>();
		foreach(FriendEntry fitem in list) { if (fitem.uids.Count > 0) { rc.Add(fitem); } }
		return rc.ToArray();
	}

	public static FriendEntry create (string _name, string _avatar_addr) {
		return new FriendEntry { name = _name, texture_addr = _avatar_addr };
	}
	
	/// <summary>
	/// Picks the uid with the highest status, keeping the first on ties. Status above 0 means
	/// online and above 1 means busy; for example, statuses 1 and 2 give online, busy, and the
	/// second uid. No uids means offline.
	/// </summary>
	public void UpdateStatusByUIDs () {
		string new_online_uid = string.Empty;
		int max_status = -1;
		foreach (FriendUID fiduid in uids) {
			if (fiduid.status > max_status) { new_online_uid = fiduid.uid; max_status = fiduid.status; }
		}
		if (max_status > 0) {
			is_online = true;
			uid_online = new_online_uid; 
			is_busy = (max_status > 1);
		} else {
			is_online = false;
			is_busy = false;
			uid_online = string.Empty;
		}
	}
	
	/// <summary>
	/// A uid object already present is ignored; otherwise the entry counts as installed, and its
	/// match and uid order are refreshed.
	/// </summary>
	public void InsertUID (FriendUID _uid) {
		if (uids.Contains(_uid)) { return; }
		uids.Add(_uid);
		is_app_installed = true;
		// Picks the request MatchRequest.LastForUIDs chooses for all uids of this entry, now
		// including the new one.
		SetMatch(MatchRequest.LastForUIDs(uids));
		// Keeps the most recent lastLogin first.
		SortUIDs();
	}
	
	/// <summary>
	/// Setting the same request again does nothing, including the GUI refresh.
	/// </summary>
	public void SetMatch (MatchRequest match) {
		if (match_rq == match) { return; }
		// Outgoing requests show CallSended and incoming ones show CallComed.
		if (match != null) { if (match.is_outsended) { fmessage = FriendEntry.FriendMessage.CallSended; } else { fmessage = FriendEntry.FriendMessage.CallComed; } }
		else if ((match_rq == null) && (match != null)) { fmessage = FriendEntry.FriendMessage.None; }
		match_rq = match;
		UpdateGUIStatus();
	}
	
	public bool isUIDinEntry (string _uid) {
		foreach (FriendUID fuid in uids) {
			if (fuid.uid.Equals(_uid)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Exchange sort in descending lastLogin order.
	/// </summary>
	public void SortUIDs () {
		for (int i = 0; i < uids.Count-1; i++) {
			for (int j = (i+1); j < uids.Count; j++) {
				if (uids[i].lastLogin.CompareTo(uids[j].lastLogin) < 0) { 
					FriendUID tmpItem = uids[i]; uids[i] = uids[j]; uids[j] = tmpItem; 
				}
			}
		}
	}
	
	public enum FriendMessage {
		None,
		CallSended,
		CallRejected,
		CallComed,
		CallingUserOffline,
		CallingUserBusy,
		RequestSended,
		InviteSended
	}
	
	/// <summary>
	/// Needs an fb_id longer than one character. All effects run only in the callback after a
	/// successful request.
	/// </summary>
	public void SendInvitation () {
		if (fb_id.Length > 1) {
			string frTitle = "Join me in DotsOut";
			string frend = fb_id;
			Dictionary<string, string> dataDict = new Dictionary<string, string>();
			dataDict.Add ("info", "data");
			FacebookComponent.SendRequestToFriend(frTitle, frend, dataDict, delegate (FacebookComponent.TransactionResult openingResult) {
				if (openingResult == FacebookComponent.TransactionResult.Success) {
		       		// Lives are granted only when the friend neither had the app nor was invited
		       		// before.
		       		if ((this != null) && !is_app_installed && !is_app_invited) { Settings.Lives += Catalogs.Values.Val ("FBFriendPrize", 100); }
		       		// For a friend without the app, an outgoing placeholder request is attached so
		       		// the entry shows InviteSended.
		       		if ((this != null) && !is_app_installed) {
		       			MatchRequest post_request = MatchRequest.Make(string.Empty, 0, true);
						SetMatch (post_request);
						fmessage = FriendEntry.FriendMessage.InviteSended;
						UpdateGUIStatus();
		       		}
		       		// Invites are recorded and saved once; the map selection is refreshed if the
		       		// friends screen is open.
		       		if ((this != null) && !is_app_invited) {
		       			is_app_invited = true;
		       			// The setter appends the name, so the stored list reads ";name;" as the
		       			// check during refresh expects.
		       			Settings.fb_invited_list = name;
		       			Settings.Save ();
				    	if (Interface.currentInterface != null) { 
			    			if (Interface.currentInterface is InterfaceFriends) { 
			    				(Interface.currentInterface as InterfaceFriends).UpdateSelectedMap(-1);
			    			} 
				    	}
				    	Debug.Log("FB Request to "+fb_id+" sended; invited list - "+Settings.fb_invited_list);
    	       		}
    	       	}
	   		});
		}
	}
	
	/// <summary>
	/// Refreshes this entry's blob by passing PreordainedFriends a callback that calls
	/// StatusUpdate.
	/// </summary>
	public void UpdateGUIStatus () { 
		PreordainedFriends.blobOnExist (this, delegate(PreordainedFriends.FBlob blob) {
			blob.StatusUpdate();
		});
	}
}
