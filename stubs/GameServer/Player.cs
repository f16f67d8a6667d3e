// Game server stand-in: one player record, kept in memory (keyed by device id; the id doubles as the login token and uid).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    class Player
    {
        public int Id;
        public string Name = "";
        public string Scheme = "non";
        public string Face = "";
        public string FbId = "";
        public int PLevel = 1;

        /// <summary>Values sent back at login, under the keys Settings.LoadFromServer reads.</summary>
        public readonly Dictionary<string, string> Saved = new Dictionary<string, string>();
        public double MatchesDtime;
        public DateTime ProgressAt = DateTime.Now;
        public int SubscrId;
        public int SubscrDays;
        public DateTime SubscrAt;

        public bool LoggedIn;
        public DateTime LastLogin = DateTime.Now;
        public DateTime LastPoll = DateTime.MinValue;
        public readonly Queue<string> Outbox = new Queue<string>();
        public TaskCompletionSource<bool> Poll;

        public bool Ready;
        public string ReadyMap = "-1";
        public string ReadyBet = "0";
        public Duel Duel;
        /// <summary>Facebook ids this player asked about (get_players_datas): one linked later makes its player known.</summary>
        public readonly HashSet<string> AskedFbIds = new HashSet<string>();
        /// <summary>The players this player asked about, with the status it was last told of each.</summary>
        public readonly Dictionary<Player, int> Told = new Dictionary<Player, int>();
        /// <summary>Friend invitations this player sent: target id → (map, bet).</summary>
        public readonly Dictionary<int, (string map, string bet)> Invites = new Dictionary<int, (string, string)>();

        /// <summary>Logged in and polling now or within the last 40 s.</summary>
        public bool Online
        {
            get { return LoggedIn && (Poll != null || (DateTime.Now - LastPoll).TotalSeconds < 40); }
        }

        /// <summary>0 offline, 1 online, 2 busy (in a duel), as get_players_statuses reports.</summary>
        public int Status
        {
            get { return !Online ? 0 : (Duel != null ? 2 : 1); }
        }

        /// <summary>The checkers of his last progress (125, a new player's, before any).</summary>
        public int Checkers
        {
            get { return SavedInt("_ch_cn", 125); }
        }

        public int SavedInt(string key, int def)
        {
            string v;
            int r;
            return Saved.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : def;
        }
    }
}
