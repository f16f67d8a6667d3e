// Game server stand-in: a duel between two players, from the battle_invite until both finish it.
namespace GameServerStandIn
{
    class Duel
    {
        public int Id;
        public string Type;      // GameRoom name sent in battle_invite: "map" (random) or "friend"
        public Player A;         // sent first = "1"
        public Player B;         // sent first = "0"
        public bool ConfirmA;
        public bool ConfirmB;
        public bool Started;

        public Player Other(Player p)
        {
            return p == A ? B : A;
        }
    }
}
