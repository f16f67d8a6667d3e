/*
 * Holds the setup of the next or current match (room, bid, prize, map, tournament, opponent) in
 * static fields, and the one live game object in the static ins, which Create replaces and Stop
 * destroys. Each Start… entry point stores a follow-up in Interface.actionOnSwitch and opens an
 * interface; that follow-up builds the game, sets restartAction and, for the two-player and
 * net-bot games, deducts the stake through MakeStartBid. FinishGame compares the human side's
 * points with the other side's, optionally settles lives, matches and statistics, reports net
 * games to the server, and wires the result screen's next step. Stop is the teardown path: for an
 * unfinished net game, or one played by a cyborg with net affection, it tells the server the
 * battle broke off before destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GmMaster : MonoBehaviour
{
    /// <summary>
    /// The single running game. Create destroys any previous one before replacing it, and Stop sets
    /// it back to null, so CurrentPlayer and State fall back to null and GameState.none between
    /// games.
    /// </summary>
    public static GmMaster ins;
    public static GameRoom groom = GameRoom.hz;

    /// <summary>
    /// "-1" means no duel; Reset restores it, and Stop writes it to the log when it reports a
    /// broken duel.
    /// </summary>
    public static string duel_id = "-1";
    public static int player_bid;
    public static int player_prize;
    public static bool is_checker_prize;
    public static int use_match;
    /// <summary>
    /// -1 means the game was not started from a map; FinishGame only offers the back-to-map action
    /// when this is above -1.
    /// </summary>
    public static int current_map = -1;
    public static int current_first = -1;

    public static FriendEntry current_opponent = null;
    public static string opponent_scheme = string.Empty;
    public static string waiting_op_uid = string.Empty;

    /// <summary>
    /// Any value above -1 marks a tournament game. MakeStartBid then keeps the bid even in checker
    /// activity, and FinishGame breaks point ties by turn time and advances the tournament round.
    /// </summary>
    public static int tournament_id = -1;
    public static int tour_round = -1;

    public static int is_patient_move = -1;
    public static string opponent_texture = string.Empty;
    /// <summary>
    /// Reset to 0 by Create and sent to the server in SendBattleFinish, from both FinishGame and
    /// Stop.
    /// </summary>
    public int turn = 0;

    public bool is_tracer_play = false;
    public static bool is_wait_online_request = false;

    /// <summary>
    /// Set by each start path to decide what "restart" does: the two-player game restarts in place,
    /// while the net-bot game returns to the map line.
    /// </summary>
    public static Receiver restartAction;

    public int round = 1;

    internal BoardController board;
    public PlayerInfo playerA;
    public PlayerInfo playerB;
    internal TimerCounter playerATimer = null;
    internal TimerCounter playerBTimer = null;
    internal TouchController controller = null;


    /// <summary>
    /// is_bid_maked stops MakeStartBid from charging twice on the same game object. is_finished is
    /// set by FinishGame and Stop, so Stop does not report a break for a game that already ended.
    /// </summary>
    internal bool is_go_next_round = false;
	internal bool is_bid_maked = false;
    internal bool is_go_win = false;
    internal bool is_finished = false;

    public PlayerInfo currentPlayer;
    internal GameState state;

    public static bool isGameLocal
    {
        // Local only when there is no NetGame instance and no live cyborg with net affection. This
        // is the same test FinishGame and Stop use to decide whether to report to the server.
        get
        {
            return NetGame.instance == null && !(Cyborg.Alive() && Cyborg.is_net_affection);
        }
    }

    public static PlayerInfo CurrentPlayer
    {
        get
        {
            return ins != null ? ins.currentPlayer : null;   
        }
    }
    public static GameState State
    {
        get
        {
            return ins != null ? ins.state : GameState.none;
        }
    }

    /// <summary>
    /// Order matters: the old game is destroyed first, then the new object is created under World
    /// with its own controller and a board loaded from the Prefabs/board resource and parented to
    /// it. Destroying the game object therefore also removes its controller and board.
    /// </summary>
    public static T Create<T>() where T : GmMaster
    {
        if (ins != null) Destroy(ins.gameObject);
        Debug.Log("Create Game (" + groom.ToString() + ") map: " + current_map + ";  bet: " + player_bid + ";   prize: " + player_prize + ";   match: " + use_match);
        ins = Utils.Create<T>(World.instance.transform, typeof(T).Name) as GmMaster;
        ins.controller = Utils.Create<TouchController>(ins.transform, "Controller");
        ins.board = (Instantiate(Resources.Load("Prefabs/board")) as GameObject).GetComponent<BoardController>();
        ins.board.transform.parent = ins.transform;
        ins.turn = 0;

        // The statistics event is sent only for the hz room, which is also the value Reset
        // restores.
        if (groom == GameRoom.hz) ServerOperations.SendStatisticsEvent(6, is_patient_move);
        OnlineView.Show(false);
        HotRequestView.Show(false);

        return ins as T;
    }

    /// <summary>
    /// Only these fields go back to their defaults. is_checker_prize, tour_round, current_opponent,
    /// is_patient_move and the other opponent strings keep their values.
    /// </summary>
    public static void Reset()
    {
        Debug.Log("Reset game parameters");
        groom = GameRoom.hz;
        duel_id = "-1";
        player_bid = 0;
        player_prize = 0;
        use_match = 0;
        current_map = -1;
        opponent_scheme = string.Empty;
        current_first = -1;
        tournament_id = -1;
    }

    /// <summary>
    /// The training path never calls MakeStartBid, so no lives or matches are deducted.
    /// </summary>
    public static void StartTrainingGame()
    {
        Interface.actionOnSwitch = GmMaster.StartTrainingGameAfterInterface;
        Interface.Create<InterfaceDemo>(true);
    }
    public static void StartTrainingGameAfterInterface()
    {
        TrainingGame.Create();
    }

    public static void StartTwoPlayersGame() 
    {
        Interface.actionOnSwitch = GmMaster.StartTwoPlayersGameAfterInterface;
        Interface.Create<InterfaceGame>(true);
    }
    public static void StartTwoPlayersGameAfterInterface()
    {
        // Reset runs before the room is set to p2p_local. It zeroes player_bid and use_match, so
        // the MakeStartBid below deducts nothing and only marks the bid as made.
        string eventName = "game_started";
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("type", "offline");
        FlurryComponent.LogEventWithParams(eventName, eventParams);

        GmMaster.Reset();
        GmMaster.groom = GameRoom.p2p_local;

        Game.Create();
        Game.Restart(null, null);
        GmMaster.restartAction = delegate() { Game.instance.RestartGame(null, null); };

        GmMaster.ins.MakeStartBid();
        Settings.Save();
    }

    public static void StartNetBotGame()
    {
        Interface.actionOnSwitch = GmMaster.StartNetBotGameAfterInterface;
        Interface.Create<InterfaceGame>(true);
    }
    public static void StartNetBotGameAfterInterface()
    {
        // Unlike the two-player path, this one does not call Reset, so the bid, map and match
        // count chosen by the caller stay in effect and MakeStartBid deducts them.
        Debug.Log("NetBot (single) game start for: " + player_bid);
        string eventName = "game_started";
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("type", "offline");
        FlurryComponent.LogEventWithParams(eventName, eventParams);

        Game.Create();

        Game.RestartWithNetCyborg();
        GmMaster.restartAction = delegate()
        {
            Debug.Log("current_map: " + current_map);
            GmMaster.Stop();
            Interface.Create<InterfaceMapLine>(true);
        };
        GmMaster.ins.MakeStartBid();
        Settings.Save();
    }

    public static void StartWaitingRandomNetGame()
    {
        // The wait screen below is created at once. The login callback then marks the game as
        // waiting for opponent data and reports ready status. When the server answers, the wait
        // screen's tm0_waiting is taken from the CyborgSummonDelay catalog value.
        ConnectionManager.CallOnLogin(delegate(bool isConnectedNewPlayer)
        {
            NetGame.is_waiting_opponentData = true;
            ServerOperations.SendToServerReadyToBattleStatus(true, delegate(string jsonString)
                                                                {
                                                                    Debug.Log("Ready To Battle Status: " + jsonString);
                                                                    string[] jsonParts = jsonString.Split(new char[] { '#' });
                                                                    InterfaceWaitEnemy.tm0_waiting = Catalogs.Values.Val("CyborgSummonDelay", 8);
                                                                });
        }, true);
        Interface.Create<InterfaceWaitEnemy>(true);
    }

    public static void StartWaitingGroupplayGame()
    {
        // The wait screen is shown first, then the group-play component is marked ready; the log
        // line confirms the resulting state.
        Interface.Create<InterfaceWaitEnemy>(true);
        ChordComponent.ReadyToGame(true);
        Debug.Log("Ready chord: " + (ChordComponent.currentMultiplayerState == ChordComponent.GameState.ReadyToGame));
    }

    public static void CreateNetGame(int newEnemyId = 0)// '1' means "Play with Himself", '0' - normal
    {
        NetGame.enemyId = newEnemyId;
        // Clears the flags and data left by any previous opponent before the new net game starts
        // waiting for data.
        NetGame.is_waiting_opponentData = true;
        NetGame.comed_opponentData = null;

        Interface.actionOnSwitch = GmMaster.CreateNetGameAfterInterface;
        
        // On the friends screen, the switch to the game interface waits until that screen has
        // finished updating lives. Anywhere else it switches immediately; either way
        // CreateNetGameAfterInterface then runs Create<NetGame>.
        if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends) {
            (Interface.currentInterface as InterfaceFriends).waitUntillUpdateLife(delegate {
                Interface.Create<InterfaceGame>(true);
            });     
        }else {
            Interface.Create<InterfaceGame>(true);
        }
	}
    public static void CreateNetGameAfterInterface()
    {
        Create<NetGame>();
    }

    /// <summary>
    /// Deducts the stake once per game object. In checker activity outside a tournament, bid and
    /// prize are zeroed and is_checker_prize is set, so FinishGame later computes the prize from
    /// the score. An active match subscription makes use_match 0, so no match is spent. Example:
    /// lives 20 and bid 5 give 15 lives.
    /// </summary>
    internal void MakeStartBid()
    {
        if (!is_bid_maked)
        {
            is_checker_prize = false;
            if (Settings.AB_type == ActivityType.CHECKER && tournament_id < 0)
            {
                player_bid = 0;
                player_prize = 0;
                is_checker_prize = true;
            }

            Settings.Lives -= player_bid;
            if (Settings.match_subscribtion > 0) use_match = 0;
            Settings.Matches -= use_match;
            is_bid_maked = true;
        }
    }

    public static void WaitTurnEnding()
    {
        if (ins != null)
        {
            ins.state = GameState.waitTurnEnding;
            // In a net game the local player's timer is stopped and the tracer starts recording
            // while the turn finishes.
            if (ins is NetGame)
            {
                ins.playerATimer.Stop();
                (ins as NetGame).tracer.StartRecord();
            }
        }
    }

	public InterfaceWin FinishGame( string _gname, bool _check_gain )
    {
        InterfaceWin resultInf = Interface.Create<InterfaceWin>(true);

        is_finished = true;// бывает что игра заканчивается сразу несколько раз (по таймауту, по хотойу, сменить бота)
        bool bIsNetGame = (ins is NetGame || (Cyborg.Alive() && Cyborg.is_net_affection));
        // pWinner is the human side (playerA if its type is player, otherwise playerB) and pLoser
        // is the other side; the names do not say who won. res is the human side's point lead.
        PlayerInfo pWinner = playerA.type==PlayerType.player ? playerA : playerB;
        PlayerInfo pLoser = playerA.type==PlayerType.player ? playerB : playerA;
        resultInf.playerA = pWinner;
        resultInf.playerB = pLoser;
        resultInf.playerA_total = pWinner.AllPoints;
        resultInf.playerB_total = pLoser.AllPoints;

        int res = pWinner.AllPoints - pLoser.AllPoints;
        float turn_result = pWinner.tm_turns - pLoser.tm_turns;
        string res_txt = string.Empty;
        if (GmMaster.tournament_id > -1)
        {
            // Tournament ties without an abort go to the side with less total turn time. Example:
            // 3:3 points with tm_turns 40 against 55 gives turn_result -15, so res becomes 1 and
            // the human side wins.
            if (res == 0 && !pWinner.is_abort && !pLoser.is_abort)
            {
                res = turn_result < 0 ? 1 : -1;
            }
            resultInf.is_show_timers = true;
        }
        Debug.Log("turn time A: " + pWinner.tm_turns + ";  B: " + pLoser.tm_turns + ";  res: " + res);
        bool win_me = false;

        // A draw needs equal points and no abort on either side. The background uses the shared
        // scheme if both schemes have the same name, otherwise "non". With _check_gain, the staked
        // lives and matches are refunded.
        if (res == 0 && !pWinner.is_abort && !pLoser.is_abort)
        {
            resultInf.winState = InterfaceWin.WinState.drawn;
            res_txt = "drawn_game";
            string aname = (pWinner.scheme != null) ? pWinner.scheme.name : "non";
            string bname = (pLoser.scheme != null) ? pLoser.scheme.name : "non";
            SchemsManager.MakeupBackground(SchemsManager.ByName(aname.Equals(bname) ? aname : "non"));
            if (_check_gain)
            {
                Settings.Draws++;
                Settings.Lives += player_bid;
                Settings.Matches += use_match;
            }
        }
        else
        {
            // The human side wins if it did not abort and either the opponent aborted or it leads
            // on points. With _check_gain, winState is set further down to winGame instead of
            // player1Win.
            if (!pWinner.is_abort && (pLoser.is_abort || res > 0))
            {
                resultInf.winner = pWinner;
                res_txt = pLoser.is_abort ? "win_game" : "enemy_out";
                if (_check_gain)
                {
                }
                else 
                {
                    resultInf.winState = InterfaceWin.WinState.player1Win;
                }
                win_me = true;
                SchemsManager.MakeupBackground(pWinner.scheme);
            }
            else
            {
                // Reached when the human side aborted, trails on points, or the points are equal
                // but someone aborted.
                resultInf.winner = pLoser;
                if (_check_gain)
                {
                    res_txt = (pWinner.is_abort) ? "win_game" : "enemy_out";
                }
                else
                {
                    res_txt = "lose_game";
                    resultInf.winState = InterfaceWin.WinState.player2Win;
                }
                SchemsManager.MakeupBackground(pLoser.scheme);
            }
            if (_check_gain)
            {
                if (win_me)
                {
                    Debug.Log("user win");
                    // In checker-prize games a win with a lead below 1 (possible when the opponent
                    // aborts) counts as 1 and is shown as 1:0. The prize is ten lives per point of
                    // lead, so a lead of 3 pays 30.
                    if (GmMaster.is_checker_prize)
                    {
                        if (res < 1)
                        {
                            res = 1;
                            resultInf.playerA_total = 1;
                            resultInf.playerB_total = 0;
                        }
                        GmMaster.player_prize = res * 10;
                    }
                    resultInf.winState = InterfaceWin.WinState.winGame;
                    resultInf.prize_size = player_prize;
                    // The win counters, the map win and the rating prompt only change when
                    // internet use is on. The prize and matches below are credited either way.
                    if (World.useInternet)
                    {
                        Settings.Wins++;
                        if (groom == GameRoom.map)
                        {
                            Settings.IncLSWin(current_map);
                        }
                        World.TryRateIt();
                    }
                    Settings.Lives += player_prize;
                    Settings.Matches += use_match;
                }
                else
                {
                    Debug.Log("user lose");
                    resultInf.winState = InterfaceWin.WinState.loseGame;
                    Settings.Loses++;
                }
            }
        }

        if (_check_gain)
        {            
            Settings.Games++;
            Settings.Save();
        }
        if (bIsNetGame)
        {
            Debug.Log("Send Battle Finish tournament: "+tournament_id+"  pres: "+ pWinner.AllPoints+"/"+pLoser.AllPoints);
            // Result code sent to the server: 0 for a draw, 1 for a human win, 2 otherwise. Stop
            // uses 3 for a broken battle.
            ServerOperations.SendBattleFinish(resultInf.winState == InterfaceWin.WinState.drawn ? 0 : (win_me ? 1 : 2) , turn, pWinner.AllPoints, pLoser.AllPoints);
        }
        string eventName = _gname;
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("result", res_txt);
        eventParams.Add("pointsA", pWinner.AllPoints.ToString());
        eventParams.Add("pointsB", pLoser.AllPoints.ToString());
        FlurryComponent.LogEventWithParams(eventName, eventParams);
        Debug.Log("End game(" + groom + ") winner : " + res_txt.ToString() + " A: " + pWinner.AllPoints.ToString() + " B: " + pLoser.AllPoints.ToString());

        if (GmMaster.tournament_id > -1)
        {
            // The round counter only advances while the player is not already marked defeated;
            // after that, the defeated flag is rewritten from this result. The result screen then
            // moves on through tm_gonext set to 2.
            if (!TournamentReflection.tself.is_defeated) TournamentReflection.tround++;
            TournamentReflection.tself.is_defeated = !win_me;

            resultInf.nextAction = delegate() {
                Stop();
                TournamentReflection.ShowNextInterface();
            };
            resultInf.tm_gonext = 2;
        }
        else if (GmMaster.current_map > -1)
        {
            resultInf.action_back = delegate() {
                GmMaster.Stop();
                Interface.Create<InterfaceMapLine>(true);
            };
        }
        
        return resultInf;
    }

    /// <summary>
    /// Names longer than 11 characters that contain a space are split at the first space. The first
    /// part is shown separately, cut to 11 characters plus ".." if it is over 12; the rest is cut
    /// to 9 plus ".." if it is over 10. Example: "Grey Mountainwalker" gives "Grey" and
    /// "Mountainw..". Shorter names, or names without a space, pass through whole with an empty
    /// first part.
    /// </summary>
    public static void TextEffect_PlayerName(PlayerInfo _player)
    {
        string _fname = string.Empty;

        string _name = _player.Name;
        if (_name.Length > 11)
        {
            string[] spl = _name.Split(new char[] { ' ' }, 2);
            if (spl.Length > 1)
            {
                _fname = spl[0];
                if (_fname.Length > 12) _fname = _fname.Substring(0, 11) + "..";
                _name = spl[1];
                if (_name.Length > 10) _name = _name.Substring(0, 9) + "..";
            }
        }
        TextEffect.Play(Localization.GetString("_ENEMY_TURN").Replace("@", _name), _fname, _player.pl_color, _player.Face, false, _player.is_updown, true, false);
    }

    public void CleanBoard()
    {
        CheckManager.DestroyCheckersAnimated();

        TextEffect.StopAll();

        if (playerATimer != null) playerATimer.Stop();
        if (playerBTimer != null) playerBTimer.Stop();
    }

    public void ShowOpponentSchemeMessage()
    {
        // Only in round 1, the non-human side announces its scheme unless that scheme is named
        // "non". playerA is checked first, so if neither side is the human player only playerA is
        // announced.
        if (round == 1)
        {
            if (playerA.type != PlayerType.player)
            {
                if (!playerA.scheme.name.Equals("non"))
                    TextEffect.Play(playerA.Name, Localization.GetString("_USE_SCHEME").Replace("#", playerA.scheme.local_sname), playerA.pl_color, true);
            }
            else if (playerB.type != PlayerType.player)
            {
                if (!playerB.scheme.name.Equals("non"))
                    TextEffect.Play(playerB.Name, Localization.GetString("_USE_SCHEME").Replace("#", playerB.scheme.local_sname), playerB.pl_color, true);
            }
        }
    }

    /// <summary>
    /// Returns true only if a game object existed. The background reset and the clearing of waiting
    /// data happen even when no game is running. The server is told about the break before the
    /// object is destroyed, because that report reads ins.playerA and ins.turn.
    /// </summary>
    public static bool Stop()
    {
        Debug.Log("Stop game: " + ins);
        var is_stop = false;
        TextEffect.StopAll();
        
        if (ins != null)
        {
            Debug.Log("is_fin: " + ins.is_finished+";   Cyborg: "+Cyborg.Alive()+",   "+Cyborg.is_net_affection);
            if (!ins.is_finished)
            {
                if (ins is NetGame || (Cyborg.Alive() && Cyborg.is_net_affection))
                {
                    if (ins is NetGame) NetGame.SendToEnemy("OpponentLeave", ins.playerA.Tag.ToString() , string.Empty);
                    ServerOperations.SendToServerReadyToBattleStatus(false, delegate(string jsonString)
                    {
                        Debug.Log("NetAffection break: " + jsonString);
                    });
                    ServerOperations.SendBattleFinish(3, ins.turn, 0, 0);
					// Marking the game finished keeps a later FinishGame or Stop from reporting
					// the same duel again, the repeated-finish case noted above.
					ins.is_finished = true;
                    Debug.Log("Break finish duel "+GmMaster.duel_id+" on server");
                }
            }

            CheckManager.DestroyCheckers();
            Destroy(ins.gameObject);
            ins = null;
            is_stop = true;
        }
        SchemsManager.MakeupBackground(SchemsManager.user_scheme);
        NetGame.is_waiting_opponentData = false;
        NetGame.comed_opponentData = null;
        return is_stop;
    }
}
