// Game server stand-in: the /command/ handlers (profile, catalogs, random and friend matches, duel relay).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        static readonly string[] BotNames = { "Rudolf", "Greta", "Oskar", "Mila", "Boris", "Lena", "Viktor", "Nadia" };
        static readonly string[] BotColours = { "200,40,40", "40,110,220", "40,160,70", "230,150,20", "150,60,190" };

        /// <summary>set_player_progress field → key sent back at login (the keys Settings.LoadFromServer reads).</summary>
        static readonly string[,] ProgressKeys = {
            { "lives", "_ch_cn" }, { "matches", "_mt_cn" }, { "wins", "_W_cn" }, { "draws", "_D_cn" }, { "defeats", "_F_cn" },
            { "warray", "_l_wn" }, { "sarray", "_schm" }, { "invfriends", "_invf" }, { "pw_lim", "_pw_lim" } };

        string Command(string com, string token, Dictionary<string, string> f)
        {
            lock (gate)
            {
                Player p;
                if (!TryPlayer(token, out p) || !p.LoggedIn) return "WrongConnection";
                switch (com)
                {
                    case "set_start_data":
                        if (Field(f, "nickName").Length > 0) p.Name = Field(f, "nickName");
                        if (Field(f, "schemeName").Length > 0) p.Scheme = Field(f, "schemeName");
                        p.Face = Field(f, "face_link");
                        if (Field(f, "fb_id").Length > 1) p.FbId = Field(f, "fb_id"); // "0" = no Facebook
                        return "OK";
                    case "update_device_info":
                        return "Completed";
                    case "set_player_progress":
                        int level = p.PLevel, lives = p.Checkers;
                        SaveProgress(p, f);
                        if (p.PLevel != level || p.Checkers != lives)
                            foreach (Player w in Watchers(p).Where(w => w.Told.ContainsKey(p))) SendProgress(w, p);
                        return "OK";
                    case "set_player_subscription":
                        int.TryParse(Field(f, "subscr_id"), out p.SubscrId);
                        int.TryParse(Field(f, "subscr_days"), out p.SubscrDays);
                        p.SubscrAt = DateTime.Now;
                        return "OK";
                    case "link_platform_id":
                        return "linked";
                    case "statistics_event":
                        return "OK";
                    case "send_push_notification":
                        RecordPushInvites(p, f);
                        return "OK";
                    case "get_catalogs":
                        return CatalogReply();
                    case "get_mining_time":
                    case "get_matches_restore_time":
                        return "Success:" + p.Id + ":True" + SavedPairs(p, false);
                    case "write_purchase":
                        return Field(f, "pur"); // the client credits the product whose id is echoed
                    case "change_ready_status":
                        ChangeReady(p, Field(f, "new_status") == "1", Field(f, "map"), Field(f, "bet"));
                        return "OK";
                    case "invite_confirm":
                        Confirm(p, Field(f, "confirm_invite") == "1");
                        return "OK";
                    case "summon_cyborg":
                        Drop(p);
                        return BotNames[random.Next(BotNames.Length)] + ":" + random.Next(20, 71) + ":"
                            + BotColours[random.Next(BotColours.Length)] + ":non";
                    case "finish_battle":
                        if (p.Duel != null && p.Duel.Started) p.Duel = null;
                        return "OK";
                    case "send_message":
                        return Relay(p, Field(f, "target_contact_id"), Field(f, "message"));
                    case "get_players_datas":
                        return PlayersDatas(p, Field(f, "ids_list"));
                    case "get_players_statuses":
                        List<Player> asked = Ids(Field(f, "ids_list")).ToList();
                        foreach (Player q in asked) p.Told[q] = q.Status;
                        return string.Join(";", asked.Select(q => q.Id + ":" + q.Status));
                    case "invite_friend":
                        foreach (Player q in Ids(Field(f, "f_uid")).Where(q => q != p))
                        {
                            q.Invites.Remove(p.Id);
                            p.Invites[q.Id] = (Field(f, "map"), Field(f, "bet"));
                            Send(q, "com", "note", "data", "BattleInviteNotifiction;" + p.Id + ";nick;" + p.Name.Replace(";", ",")
                                + ";bet;" + Field(f, "bet"));
                        }
                        return "OK";
                    case "accept_match":
                        return AcceptMatch(p, Field(f, "f_uid"), Field(f, "bet"), Field(f, "accept") != "0");
                    case "reject_invition":
                        foreach (Player q in Ids(Field(f, "f_uid")))
                        {
                            q.Invites.Remove(p.Id);
                            Send(q, "com", "note", "data", "reject_call;" + p.Id);
                        }
                        return "OK";
                    default:
                        return "UnknownCommand";
                }
            }
        }

        void SaveProgress(Player p, Dictionary<string, string> f)
        {
            for (int i = 0; i < ProgressKeys.GetLength(0); i++)
            {
                string v = Field(f, ProgressKeys[i, 0]);
                // pw_lim 999 is the client's "not arranged yet" bound; keeping it would open every paywall at next login.
                if (v.Length > 0 && !(ProgressKeys[i, 0] == "pw_lim" && v == "999")) p.Saved[ProgressKeys[i, 1]] = v;
            }
            int.TryParse(Field(f, "plevel"), out p.PLevel);
            double.TryParse(Field(f, "matches_dtime"), out p.MatchesDtime);
            p.ProgressAt = DateTime.Now;
        }

        /// <summary>send_push_notification data is "&lt;token&gt;;bet;n;map;m;nick;name": kept as an invitation to each user id,
        /// so a later accept_match plays that map.</summary>
        void RecordPushInvites(Player p, Dictionary<string, string> f)
        {
            string[] d = Field(f, "data").Split(';');
            int bi = Array.IndexOf(d, "bet"), mi = Array.IndexOf(d, "map");
            foreach (Player q in Ids(Field(f, "user_ids")).Where(q => q != p))
                p.Invites[q.Id] = (mi > 0 && mi + 1 < d.Length ? d[mi + 1] : "-1", bi > 0 && bi + 1 < d.Length ? d[bi + 1] : "0");
        }

        string CatalogReply()
        {
            var sb = new StringBuilder("{");
            foreach (var kv in catalogs)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append(JsonString(kv.Key)).Append(':').Append(JsonString(kv.Value));
            }
            return sb.Append('}').ToString();
        }

        /// <summary>Players named in a comma list of ids ("1,2" or "a,b,"); unknown ids are left out.</summary>
        IEnumerable<Player> Ids(string list)
        {
            foreach (string s in list.Split(','))
            {
                Player q;
                if (TryPlayer(s.Trim(), out q)) yield return q;
            }
        }

        /// <summary>Players who linked one of the Facebook ids ('a','b') through set_start_data fb_id; the asker is told
        /// of their changes from now on.</summary>
        string PlayersDatas(Player asker, string idsList)
        {
            var fbIds = new HashSet<string>(idsList.Split(',').Select(s => s.Trim().Trim('\'', '"')).Where(s => s.Length > 0));
            asker.AskedFbIds.UnionWith(fbIds);
            List<Player> found = byId.Values.Where(q => fbIds.Contains(q.FbId)).ToList();
            foreach (Player q in found) asker.Told[q] = q.Status;
            return string.Join(";", found.Select(q =>
                q.Id + ":_fbi:" + q.FbId + ":_plv:" + Math.Max(1, q.PLevel) + ":_ccn:" + q.Checkers
                + ":_lld:" + q.LastLogin.ToString("yyyy-MM-dd HH-mm-ss")));
        }

        /// <summary>The logged-in players who asked for p, by uid or by a Facebook id he has linked.</summary>
        IEnumerable<Player> Watchers(Player p)
        {
            return byId.Values.Where(w => w != p && w.LoggedIn && (w.Told.ContainsKey(p) || (p.FbId.Length > 1 && w.AskedFbIds.Contains(p.FbId))));
        }

        /// <summary>Sends a "stat" note to each watcher of a player whose status (as get_players_statuses reports it)
        /// changed since that watcher was last told; one who learns of the player only now, by a Facebook id linked
        /// later, gets his "progress" note first.</summary>
        void NoteStatuses()
        {
            foreach (Player p in byId.Values)
                foreach (Player w in Watchers(p).ToList())
                {
                    int told;
                    if (!w.Told.TryGetValue(p, out told)) SendProgress(w, p);
                    else if (told == p.Status) continue;
                    w.Told[p] = p.Status;
                    Send(w, "com", "note", "data", "stat;" + p.Id + ";stat;" + p.Status);
                }
        }

        void SendProgress(Player w, Player p)
        {
            Send(w, "com", "note", "data", "progress;" + p.Id + ";plevel;" + Math.Max(1, p.PLevel) + ";lives;" + p.Checkers
                + ";fb_id;" + p.FbId + ";_lld;" + p.LastLogin.ToString("yyyy-MM-dd HH-mm-ss"));
        }

        string Relay(Player p, string target, string message)
        {
            Player q;
            if (!TryPlayer(target, out q) || q == p) return "AbsentUID";
            Send(q, "com", "mess", "data", message);
            return "MessageSended#" + message.Split('#')[0]; // NetGame.ProcessMessage reads the confirmation of its tag
        }

        // ---- matches ----

        void ChangeReady(Player p, bool ready, string map, string bet)
        {
            if (!ready)
            {
                Drop(p);
                return;
            }
            if (p.Duel != null && !p.Duel.Started) return; // already paired, waiting for invite_confirm
            p.Duel = null;
            p.Ready = true;
            p.ReadyMap = map;
            p.ReadyBet = bet;
            if (!readyQueue.Contains(p)) readyQueue.Add(p);
            TryPair(p);
        }

        void TryPair(Player p)
        {
            Player q = readyQueue.FirstOrDefault(o => o != p && o.Ready && o.Online && o.Duel == null
                && o.ReadyMap == p.ReadyMap && o.ReadyBet == p.ReadyBet);
            if (q != null) StartDuel("map", q, p, p.ReadyMap, p.ReadyBet); // the longer waiter goes first
        }

        void StartDuel(string type, Player a, Player b, string map, string bet)
        {
            int n;
            map = int.TryParse(map, out n) ? map : "-1"; // the client's Int32.Parse of a bad value would stop its polling
            bet = int.TryParse(bet, out n) ? bet : "0";
            var d = new Duel { Id = nextDuelId++, Type = type, A = a, B = b };
            foreach (Player x in new[] { a, b })
            {
                x.Ready = false;
                readyQueue.Remove(x);
                x.Duel = d;
                // An invite not yet fetched belongs to a duel that is gone: only the new one is kept.
                var keep = x.Outbox.Where(m => !m.StartsWith("{\"com\":\"battle_invite\"")).ToList();
                x.Outbox.Clear();
                keep.ForEach(x.Outbox.Enqueue);
                Player o = d.Other(x);
                Send(x, "com", "battle_invite", "type", type, "bet", bet, "map", map, "oscheme", o.Scheme,
                    "first", x == a ? "1" : "0", "tourn_id", "-1", "tface", o.Face, "opp", o.Id.ToString());
            }
        }

        void Confirm(Player p, bool yes)
        {
            Duel d = p.Duel;
            if (d == null || d.Started) return;
            if (!yes)
            {
                CancelDuel(d, p);
                return;
            }
            if (p == d.A) d.ConfirmA = true; else d.ConfirmB = true;
            if (!d.ConfirmA || !d.ConfirmB) return;
            d.Started = true;
            Send(d.A, "com", "battle_start", "enemyId", d.B.Id.ToString(), "duel_id", d.Id.ToString());
            Send(d.B, "com", "battle_start", "enemyId", d.A.Id.ToString(), "duel_id", d.Id.ToString());
        }

        /// <summary>Ends a duel that has not started. In a random match the other side waits again for a new
        /// opponent; in a friend match it is told the call was rejected.</summary>
        void CancelDuel(Duel d, Player by)
        {
            Player other = d.Other(by);
            if (by.Duel == d) by.Duel = null;
            if (other.Duel != d) return;
            other.Duel = null;
            if (d.Type == "friend")
                Send(other, "com", "note", "data", "reject_call;" + by.Id);
            else if (other.Online)
                ChangeReady(other, true, other.ReadyMap, other.ReadyBet);
        }

        /// <summary>The player leaves the ready queue and any duel (ready 0, bot summoned, login, logout).</summary>
        void Drop(Player p)
        {
            p.Ready = false;
            readyQueue.Remove(p);
            if (p.Duel != null && !p.Duel.Started) CancelDuel(p.Duel, p);
            p.Duel = null;
        }

        string AcceptMatch(Player p, string inviterId, string bet, bool accept)
        {
            Player q;
            if (!TryPlayer(inviterId, out q) || q == p) return "AbsentUID";
            (string map, string bet) inv;
            bool invited = q.Invites.TryGetValue(p.Id, out inv);
            q.Invites.Remove(p.Id);
            if (!accept)
            {
                Send(q, "com", "note", "data", "reject_call;" + p.Id);
                return "OK";
            }
            if (!q.Online) return "OpponentOut";
            if (q.Duel != null) return "OpponentBusy";
            Drop(p);
            Drop(q);
            StartDuel("friend", q, p, invited ? inv.map : "-1", invited && inv.bet.Length > 0 ? inv.bet : bet);
            return "OpenParty";
        }
    }
}
