/*
 * Keeps a static list of pending match invitations, each holding the friend uid, bet, nickname,
 * whether the request was sent by us, and a tick timestamp. Make reuses an existing entry for the
 * same uid instead of adding a second one, attaches the request to every FriendEntry with that
 * uid, and refreshes the friends or main menu screen. Incoming notifications arrive through
 * MakeByNotification. Accept sends the acceptance to the server and drops the request at once, and
 * the server reply later updates the friends' status. Remove, RemoveRelatively and delete take
 * requests off both the list and the friend entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchRequest
{
    public string f_uid;
    public int f_bet;
    public string f_name;
    /// <summary>
    /// DateTime.Now.Ticks from the last time Make touched this request.
    /// </summary>
    public long timedate;
    public bool is_outsended = false;
    public bool is_finished = false;
    public MatchRequest() { }

    public static List<MatchRequest> list = new List<MatchRequest>();
    public static float wait_tm = 60;

    public float repeat_delay
    {
        get
        {
		    // Ticks are 100 ns, so dividing by 10,000,000 gives whole elapsed seconds. Example:
		    // after 75 s the value is 75, which is not below wait_tm of 60, so is_rep_delay is
		    // false.
		    return (DateTime.Now.Ticks - timedate) / 10000000;
        }
    }
    public bool is_rep_delay { get { return repeat_delay < wait_tm; } }

    public static MatchRequest MakeByNotification(string data)
    {
        // Fields are separated by ';' and index 1 holds the uid. Nick and bet are looked up by key
        // through Logic.jval4key from index 2. The result is recorded as incoming (not sent by us)
        // and shown in HotRequestView.
        string[] jsonParts = data.Split(new char[] { ';' });
        string data_uid = jsonParts[1];
        string data_name = Logic.jval4key(jsonParts, "nick", 2);
        int data_bet = 1;
        int.TryParse(Logic.jval4key(jsonParts, "bet", 2), out data_bet);
        Debug.Log("_nick: " + data_name + " uid:" + data_uid + "; _bet: " + data_bet);
        MatchRequest newMatchRequest = MatchRequest.Make(data_uid, data_bet, false);
        newMatchRequest.f_name = data_name;
        HotRequestView.Make(newMatchRequest);

        return newMatchRequest;
    }

    public static MatchRequest Make(string _fuid, int _sbet, bool _is_outsend)
    {
        MatchRequest result_request = null;
        foreach (MatchRequest req in MatchRequest.list)
        {
            // Uids are matched by exact string equality; a match refreshes the existing entry's
            // bet, direction and timestamp instead of creating a new one.
            if (req.f_uid.Equals(_fuid))
            {
                result_request = req;
                break;
            }
        }
        if (result_request == null)
        {
            result_request = new MatchRequest();
            result_request.f_uid = _fuid;
            result_request.is_outsended = false;
            MatchRequest.list.Add(result_request);
        }
        Debug.Log("Set request timedate");
        result_request.f_bet = _sbet;
        result_request.is_outsended = _is_outsend;
        result_request.timedate = DateTime.Now.Ticks;

        FriendEntry cur_entry = null;
        InterfaceFriends cur_face = null;
        if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends)
        {
            cur_face = Interface.currentInterface as InterfaceFriends;
            // The friend selected on the friends screen is remembered so its selected map can be
            // refreshed if it is one of the entries updated below.
            if (cur_face.cval > -1) cur_entry = FriendEntry.list[cur_face.cval];
        }
        FriendEntry[] feList = FriendEntry.findByUid(_fuid);
        Debug.Log("friends with uid " + _fuid + ": " + feList.Length);
        foreach (FriendEntry fe in feList)
        {
            Debug.Log("add m request to: " + fe.uid_online + "-" + fe.fb_id);
            fe.SetMatch(result_request);
            fe.UpdateGUIStatus();
            if (cur_entry != null && cur_face != null && cur_entry == fe) cur_face.UpdateSelectedMap();
        }
        if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMainMenu)
            (Interface.currentInterface as InterfaceMainMenu).setGameWithFriendsText();
        return result_request;
    }

    /// <summary>
    /// Scans every uid of a friend against every request. A candidate replaces the current pick
    /// when it is incoming and the pick was sent by us, or otherwise when it is newer. The result
    /// is null if nothing matches.
    /// </summary>
    public static MatchRequest LastForUIDs(List<FriendUID> uids)
    {
        MatchRequest res = null;
        foreach (FriendUID uidrec in uids)
            foreach (MatchRequest req in MatchRequest.list)
                if (uidrec.uid.CompareTo(req.f_uid) == 0)
                {
                    Debug.Log("Request found: " + req.f_uid + ", out:" + req.is_outsended);
                    if (res == null) { res = req; }
                    else if (!req.is_outsended && res.is_outsended) { res = req; }
                    else if (req.timedate > res.timedate) { res = req; }
                }
        return res;
    }

    /// <summary>
    /// Removes requests for all uids of every friend sharing _fuid. If anything was removed, a
    /// reject turns CallSended into CallRejected; otherwise CallComed or CallSended returns to
    /// None.
    /// </summary>
    public static void RemoveRelatively(string _fuid, bool is_reject=false)
    {
        FriendEntry[] feList = FriendEntry.findByUid(_fuid);
        foreach (FriendEntry fe in feList)
        {
            bool is_change = false;
            foreach (FriendUID fuid in fe.uids)
                if (Remove(fuid.uid)) is_change = true;
            if (is_change)
            {
                if(is_reject)
                {
                    if (fe.fmessage == FriendEntry.FriendMessage.CallSended)
                    {
                        fe.fmessage = FriendEntry.FriendMessage.CallRejected;
                        fe.UpdateGUIStatus();
                    }
                }
                else {
                    if (fe.fmessage == FriendEntry.FriendMessage.CallComed
                        || fe.fmessage == FriendEntry.FriendMessage.CallSended)
                    {
                        fe.fmessage = FriendEntry.FriendMessage.None;
                        fe.UpdateGUIStatus();
                    }
                }
            }
        }
    }

    public static bool Remove(string _fuid)
    {
        bool some_deleted = true;
        bool is_deleted = false;
        // delete removes the request from the list being enumerated, so the loop breaks after each
        // deletion and starts a fresh scan. This avoids modifying the list during foreach and also
        // clears duplicates.
        while (some_deleted)
        {
            some_deleted = false;
            foreach (MatchRequest req in list)
                if (req.f_uid == _fuid)
                {
                    is_deleted = true;
                    req.delete(); 
                    some_deleted = true;
                    break;
                }
        }
        return is_deleted;
    }

	public void Accept(ServerResponseDelegate dlgt = null)
    {
        Debug.Log("Accept match -> " + f_uid);
        // The reply sets the status of every friend with this uid: "OpponentBusy" gives
        // CallingUserBusy, "OpponentOut" or "AbsentUID" gives CallingUserOffline, and "OpenParty"
        // or any other text gives None. The caller's delegate receives the raw reply last.
        ServerOperations.AcceptMatchToFriend(f_uid, f_bet, true, delegate(string jsonString)
        {
            Debug.Log("Request server ansver: " + jsonString);
            FriendEntry.FriendMessage fmessage = FriendEntry.FriendMessage.None;
            if (jsonString == "OpenParty")
            {
            }
            else if (jsonString == "OpponentBusy")
            {
                fmessage = FriendEntry.FriendMessage.CallingUserBusy;
            }
            else if (jsonString == "OpponentOut" || jsonString == "AbsentUID")
            {
                fmessage = FriendEntry.FriendMessage.CallingUserOffline;
            }
            FriendEntry[] feList = FriendEntry.findByUid(this.f_uid);
            foreach (FriendEntry fe in feList)
            {
                fe.fmessage = fmessage;
                fe.UpdateGUIStatus();
            }
            if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends)
            {
                InterfaceFriends inFriends = Interface.currentInterface as InterfaceFriends;
                inFriends.UpdateSelectedMap();
            }
            if (dlgt != null) dlgt(jsonString);
        });
	    // delete is called after the server call is issued rather than inside its callback, so the
	    // request leaves the list whatever the reply.
	    delete();   
    }

    public void delete()
    {
        // Setting is_finished lets holders of this object see that it is no longer pending after
        // it leaves the list and the friend entries.
        this.is_finished = true;
        FriendEntry.RemoveMatchRequest(this);
        MatchRequest.list.Remove(this);
    }

    /// <summary>
    /// Counts distinct uids with incoming requests by keeping a string of ";"-terminated uids
    /// already seen. Example: incoming from a, b and a again, plus an outgoing one to c, gives 2.
    /// </summary>
    public static int countMatchRequests()
    {
        int cnt = 0;
        string used = string.Empty;
        foreach (MatchRequest req in list)
        {
            string uid = req.f_uid+";";
            if (!req.is_outsended)
            {
                if (!used.Contains(uid))
                {
                    used +=uid;
                    cnt++;
                }
            }
        }
        return cnt;
    }
}
