/*
 * Runs a two-player networked checkers-style match on top of GmMaster by exchanging '#'-separated
 * text messages with the opponent, agreeing who moves first, setting up each round's start
 * position and passing turns back and forth. Outgoing messages go through SendToEnemy, over the
 * internet server or the local ChordComponent route. Incoming ones reach ProcessMessage, which
 * drops internet messages whose order counter is stale and then dispatches by tag to the single
 * static instance. The handshake runs as follows: Update sends HERE_MY_TAG, CheckGameOrder
 * compares player tags, the first player sends START_GAME, the receiver generates a position and
 * answers with START_POSITION, and the first player restores it and moves. Several steps are
 * driven by flags that messages set and Update polls each frame, so their effects land a frame
 * later.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

public class NetGame : GmMaster
{
    //---
    public static NetGame instance;
    internal Tracer tracer;

    /// <summary>
    /// Recipient id passed to ServerOperations for every internet message.
    /// </summary>
    public static int enemyId = -1;

    /// <summary>
    /// These strings are the first '#'-separated field of each message and pick the branch taken in
    /// ProcessMessage.
    /// </summary>
    public const string HERE_MY_TAG = "heremytag";
    public const string START_GAME = "startgame";
    public const string START_POSITION = "startposition";
	public const string YOUR_TURN = "your_turn";
    public const string NEXT_ROUND = "ready_to_next_round";
    public const string OPPONENT_LEAVE = "OpponentLeave";

    /// <summary>
    /// turnOrder is the counter appended after '@' to outgoing internet messages; enemyTurnOrder is
    /// the highest counter accepted from the opponent. Both restart at 0 on the handshake tags.
    /// </summary>
    static int turnOrder = 0;
    static int enemyTurnOrder = 0;

    /// <summary>
    /// Round number that the next handled NEXT_ROUND must match; it is incremented every time
    /// Update handles one.
    /// </summary>
    private int nxt_round_waiting = 1;
    /// <summary>
    /// Countdown in seconds before HERE_MY_TAG is sent; any value above zero means the tag is still
    /// unconfirmed, and -1 means the server confirmed delivery.
    /// </summary>
    private float tm_tag_sended = 0.2f;
    /// <summary>
    /// Turn count reported in SendBattleFinish when the game is torn down unfinished.
    /// </summary>
    static int gameTurn;

    /// <summary>
    /// Buffer for a HERE_MY_TAG that arrives before a NetGame exists; Awake consumes it.
    /// </summary>
    public static bool is_waiting_opponentData = false;
    public static string[] comed_opponentData = null;

    private InterfaceGame interfaceGame;
    private bool myTurn = false;
    private string startPosition = null;
    /// <summary>
    /// Negative level index derived in RestoreEnemyStartPosition and reused by StartNextRound to
    /// rebuild the same board.
    /// </summary>
    private int ch_num_level;
    private bool is_ready_nextRound = false;
    private bool is_roundLoaded = false;
	/// <summary>
	/// Caps the timer-driven HERE_MY_TAG sends in Update at one.
	/// </summary>
	private int cnt_tag_sended = 0;
    
    public static void SendToEnemy(string tag, string message, string statdata = "")
    {
        // Internet format is tag#message#0@order. For example, sending "your_turn" with "X#1.5"
        // when turnOrder was 3 produces "your_turn#X#1.5#0@4".
        if (World.useInternet)
        {
            // The increment happens before the handshake reset, so handshake messages always go
            // out with order 0.
            turnOrder++;
            if (tag == NetGame.START_POSITION || tag == NetGame.START_GAME || tag == NetGame.HERE_MY_TAG)
            {
                turnOrder = 0;
                enemyTurnOrder = 0;
            }

            // Whatever string the server hands back is split on '#' and dispatched like an
            // incoming message, with its first field as the tag.
            ServerOperations.SendMessageToAnotherPlayer(tag + '#' + message + "#" + "0" + "@" + turnOrder.ToString(), statdata, NetGame.enemyId, delegate (string jsonData) {
										var result = jsonData.Split('#');
                                        ProcessMessage(result[0], result);

				});
        }
        else
        {
            // The local route appends no '@' counter, so ProcessMessage's order check finds
            // nothing to parse and lets these messages through.
            ChordComponent.SendMessageToOpponent(tag + '#' + message);
        }
    }

    
    public static void ProcessMessage( string tag, string[] data )
    {
        string msg = string.Empty;
        for (int i = 0; i < data.Length; i++)
            msg += "#" + data[i];

	        if (NetGame.instance != null)
	        {
				// Проверяем порядок поступления сообщений
                // Каждое сообщение друг за дружкой идут (Добавлять значение порядка к каждому сообщению
                //  в строку сервера перед отправкой и считывать при распознавании) 

                if ( !( tag == "make_smile" || tag == "MessageSended" || tag == NetGame.NEXT_ROUND ) )
				{
	                // The order counter is the text after '@' in the last field. With
	                // enemyTurnOrder 4, a message ending "0@5" is accepted and stores 5, and a
	                // repeated "0@5" is then dropped. Handshake tags are accepted at any counter
	                // so both sides can restart from 0.
	                var texts = data[data.Length-1].Split('@');
	                var current = 0;
	                if (texts.Length > 1 && int.TryParse(texts[1], out current))
	                {
	                    if (current > enemyTurnOrder || tag == NetGame.START_POSITION || tag == NetGame.START_GAME || tag == NetGame.HERE_MY_TAG)
	                    {
	                        enemyTurnOrder = current;
                            UnityEngine.Debug.Log("order " + enemyTurnOrder);
	                    } else
	                    {
                            UnityEngine.Debug.LogWarning("wrong order: " + enemyTurnOrder + " / " + current);
                            return;
	                    }
	                }
				}
                switch (tag)
                {
                    // The payload is the opponent's SerializeToString output, so data[1] through
                    // data[6] hold tag, name, two colors and two scheme names.
                    case NetGame.HERE_MY_TAG:
                        instance.CheckGameOrder(data);
                        gameTurn = 0;
                        break;
                    case NetGame.START_GAME:
						instance.myTurn = false;
						// round is 1-based and capped at 2, the last round.
						instance.round++;
						if ( instance.round > 2 )
							instance.round = 2;
						if ( data.Length > 2 )
							instance.playerB.Name = data[2];

                        // Only the local route reads the scheme field here. The internet
                        // START_GAME carries the same field, followed by the "0@n" order field.
                        if ( !World.useInternet && data.Length > 2 )
                        {
                            opponent_scheme = data[3];
                            if (opponent_scheme.Length < 2)
                                opponent_scheme = "non";
                            instance.playerB.scheme = SchemsManager.ByName(opponent_scheme);
                        }
			            instance.GenerateStartPosition();
                        gameTurn = 0;
                        break;
                    // Received by the first player. data[1] is the board record produced by
                    // Tracer.RecordStartPosition on the other side.
                    case NetGame.START_POSITION:
						instance.round++;
						if ( instance.round > 2 )
							instance.round = 2;
                
                        instance.myTurn = true;
                        instance.startPosition = data[1];
                        instance.RestoreEnemyStartPosition( data[1] );
                        break;
                    // data[1] is the move record and data[2] the sender's tm_turns. The time is
                    // parsed only when another field follows it, as the internet order field does.
                    case NetGame.YOUR_TURN:
                        instance.PlayEnemyTurn( data[1] );
	                    if ( data.Length > 3 )
		                    instance.playerB.tm_turns = float.Parse( data[2], CultureInfo.InvariantCulture );
                        gameTurn++;
                        break;
                    // Only sets a flag. Update starts the round once this side has also finished
                    // the round and sent its own NEXT_ROUND.
                    case NetGame.NEXT_ROUND:
                        Debug.Log("Next round, state: " + instance.state);
                        instance.is_ready_nextRound = true;
                        break;
                    case NetGame.OPPONENT_LEAVE:
                        AbortGameByEnemy();
                        break;
                    case "make_smile":
                        if (data.Length > 1)
                            SmileManager.ShowByName(data[1]);
                        break;
                    // data[1] names the tag the server confirmed. Confirming HERE_MY_TAG stops the
                    // resend countdown. Confirming YOUR_TURN while is_go_win is set completes the
                    // win that CheckOnWin deferred until the final move was delivered.
                    case "MessageSended":
                        if (data.Length > 1 && data[1].Equals( NetGame.HERE_MY_TAG ) && instance.tm_tag_sended > 0)
                        {
                            Debug.Log("Tag sended");
                            instance.tm_tag_sended = -1f;
                        }
	                    if ( data.Length > 1 && data[1].Equals( NetGame.YOUR_TURN ) && instance.is_go_win )
	                    {
		                    Debug.Log("Final turn sended, make win");
		                    instance.MakeWin();
	                    }
                        break;
                }
            }
            else
            {
                // No game object exists yet, so only the first HERE_MY_TAG is kept for Awake.
                if ( is_waiting_opponentData && tag == NetGame.HERE_MY_TAG )
                {
                    is_waiting_opponentData = false;
                    comed_opponentData = data;
                    Debug.Log("save tag data: " + comed_opponentData);
                }
            }
    }

    public static void AbortGameByEnemy()
    {
        if (instance != null)
        {
            Debug.Log("Abort by enemy;  state:" + instance.state );
            // Ignored when the active game is not a NetGame or has already finished.
            if (ins == null || !(ins is NetGame) || instance.is_finished)
                return;
            // Pushing the counter up by 100 makes later non-handshake messages from the opponent
            // look stale. For example, 7 becomes 107, so a message ordered 8 is dropped.
            enemyTurnOrder += 100;
	        instance.playerB.is_abort = true;
		instance.MakeWin();
        }
    }
    
    public static void AbortGameBySelf()
    {
        if (instance != null && !instance.is_finished )
        {
            Debug.Log("Abort by self;  state:" + instance.state );
            // Before the game starts and between rounds, a self-abort does nothing.
            if (instance.state == GameState.none || instance.state == GameState.waitNextRound )
                return;

            if (!(ins is NetGame)) // for unavailable button firstplay
                return;

            enemyTurnOrder += 100;
            // Ends through the same MakeWin path as an enemy abort; only the is_abort flag
            // distinguishes which side left.
            instance.playerA.is_abort = true;
		instance.MakeWin();
        }
    }

		public static void AbortNetGame()
		{
			if (NetGame.instance != null )
			{
			    GmMaster.Stop();
            }
		}

    /// <summary>
    /// Runs on the player who receives START_GAME. It builds the board, records it and sends it,
    /// then waits because the opponent makes the first move of the round.
    /// </summary>
    void GenerateStartPosition()
    {
        Debug.Log("Generate Start Position..");
        MakeStartBid();
        Generator.NextLevel();
		// A chosen map overrides the level picked by Generator.NextLevel.
		if ( GmMaster.current_map > -1 )
			Generator.currentLevel = GmMaster.current_map;

        CheckManager.LoadDisposition(instance.playerA, instance.playerB, Generator.currentLevel);

        tracer.Init(CheckManager.checkers);

        instance.playerA.ResetBeatenChess();
        instance.playerB.ResetBeatenChess();
        instance.interfaceGame.SetPlayer(instance.playerA, instance.playerB, instance.playerATimer, instance.playerBTimer);
        Interface.UpdateInterface();
        TextEffect.StopAll();
        if (round == 1)
            TextEffect.Play(" ");

        // The counters are reset before START_POSITION is sent, so it and the replies that follow
        // restart at order 0 on both sides.
        turnOrder = 0;
        enemyTurnOrder = 0;
        startPosition = Tracer.RecordStartPosition();

        SendToEnemy(NetGame.START_POSITION, startPosition, string.Empty);
        TextEffect.Play(Localization.GetString("_ROUND_NUM").Replace("@", round.ToString()));

        ShowOpponentSchemeMessage();
        GmMaster.TextEffect_PlayerName( instance.playerB );
        // On the other side, START_POSITION sets myTurn, so that player moves first.
        instance.state = GameState.waitEnemyTurn;
    }

    public static void MakeTurn()
    {
        // If CheckOnWin ends the round, no turn is started.
        if (instance != null && !instance.CheckOnWin())
        {
            GmMaster.TextEffect_PlayerName ( instance.playerA );
            
            instance.currentPlayer = instance.playerA;
            instance.state = GameState.readyToMove;
            SchemsManager.MakeupBackground ( instance.playerA.scheme );

            // The timer receiver runs when the 20-count timer finishes. It releases touch, sends
            // the whole board via RecordStartPosition instead of only the last move, and hands the
            // turn to the enemy.
            instance.playerATimer.Show(new Receiver(() =>
            {
                Debug.Log("timer finish");
                instance.controller.FreeTouch();
                GmMaster.TextEffect_PlayerName ( instance.playerB );
                SchemsManager.MakeupBackground ( instance.playerB.scheme );

                SendToEnemy(NetGame.YOUR_TURN, Tracer.RecordStartPosition() + "#" + instance.playerA.tm_turns_str, "turn_stat_data");
                gameTurn++;
                instance.state = GameState.waitEnemyTurn;
            }), 20, 0);
			
        }
    }

    /// <summary>
    /// Called only from Update once both sides have agreed on the next round. The side with myTurn
    /// rebuilds the stored board, replays startPosition, sends START_POSITION once and waits. The
    /// other side only switches the background and waits for that message.
    /// </summary>
    void StartNextRound()
    {
        Debug.Log( "Start Next Round; myTurn: " + instance.myTurn + "; is_roundLoaded: " + is_roundLoaded ); 

        if (instance.myTurn)
        {


            // is_roundLoaded is cleared by CheckOnWin when a round ends, so the board is rebuilt
            // once per round.
            if ( !is_roundLoaded )
            {
                CheckManager.DestroyCheckers();
                CheckManager.LoadDisposition(instance.playerA, instance.playerB, ch_num_level);
                tracer.Init(CheckManager.checkers);
            }

            instance.playerA.ResetBeatenChess();
            instance.playerB.ResetBeatenChess();
            instance.round++;
            Interface.UpdateInterface();
            if (round > 2)
                round = 2;
            if (round == 1)
                TextEffect.Play(" ");
            TextEffect.Play(Localization.GetString("_ROUND_NUM").Replace("@", round.ToString()));
            if (startPosition != string.Empty)
            {
                Debug.Log("Restore start position: " + startPosition);
                Tracer.PlayRecord(startPosition, delegate { }, false);
				GmMaster.TextEffect_PlayerName ( instance.playerB );
				
                // This guard keeps START_POSITION from being sent twice; myTurn is cleared so the
                // roles swap for the following round.
                if ( !is_roundLoaded )
                {
                    SendToEnemy(NetGame.START_POSITION, startPosition, string.Empty);
                    instance.myTurn = false;
                    is_roundLoaded = true;
                }
            }
			
                SchemsManager.MakeupBackground ( instance.playerB.scheme );
                state = GameState.waitEnemyTurn;
        } else
            SchemsManager.MakeupBackground ( instance.playerA.scheme );
    }

    
    void RestoreEnemyStartPosition(string positionString)
    {
        // Splits on the literal "checker". For example, a record that splits into 12 pieces gives
        // ch_num_level -6.
        string[] checkersData = positionString.Split(new[] { "checker" }, StringSplitOptions.RemoveEmptyEntries);

        Debug.Log("Restore Enemy Start Position (" + checkersData.Length + ")..: " + positionString);
        MakeStartBid();
        ch_num_level = -(checkersData.Length / 2);

        CheckManager.DestroyCheckers();

        // The players are passed in swapped order compared with GenerateStartPosition, because
        // this side is setting up the opponent's generated board.
        CheckManager.LoadDisposition(playerB, playerA, ch_num_level);
        tracer.Init(CheckManager.checkers);
        is_roundLoaded = true;
		
        TextEffect.StopAll();
        instance.interfaceGame.SetPlayer(instance.playerA, instance.playerB, instance.playerATimer, instance.playerBTimer);
        SchemsManager.MakeupBackground(instance.playerA.scheme);
        if (round == 1)
            TextEffect.Play(" ");
        TextEffect.Play(Localization.GetString("_ROUND_NUM").Replace("@", round.ToString()));
        ShowOpponentSchemeMessage();
        if (positionString != string.Empty)
        {
            // After the replay finishes, the first move of the round belongs to this player.
            Tracer.PlayRecord(positionString, delegate
            {
                MakeTurn();
            }, true);
        }
    }

    void PlayEnemyTurn(string positionString)
    {
        if (positionString != string.Empty)
        {
			
            SchemsManager.MakeupBackground ( instance.playerB.scheme );
            // This flag is raised for the whole replay and cleared in the callback.
            is_tracer_play = true;
			
            Tracer.PlayRecord(positionString, delegate
            {
                is_tracer_play = false;
                // If the replayed move ended the round, no turn is started; the next-round
                // handshake in Update takes over.
                if (state == GameState.waitNextRound)
                {
                    
                } else
                MakeTurn();
            }, true);
        }
        // Clears the opponent-waiting indicator; Update turns it back on while the state is
        // waitEnemyTurn.
        instance.interfaceGame.WaitOpponentTiming(false, 20);
    }

    void Awake()
    {

        Debug.Log("Awake instance: " + this);
        instance = this;
        tracer = Utils.Create<Tracer>(transform, "Tracer");
        round = 0;
        Generator.NextColor();
        // playerA is always the local player and playerB the remote one; each points to the other
        // so SerializeToString can include the enemy color.
        playerA = new PlayerInfo(Generator.GetAPlayerColor(), Settings.Name, PlayerType.player);
        playerB = new PlayerInfo(Generator.GetBPlayerColor(), "enemy", PlayerType.wifi);
        playerA.enemy = playerB;
        playerB.enemy = playerA;
        playerATimer = Utils.Create<TimerCounter>(transform, new Vector3(0, 5), "player_a_timer");
        playerBTimer = Utils.Create<TimerCounter>(transform, new Vector3(0, 5), "player_b_timer");
        playerBTimer.counting = false;
        interfaceGame = Interface.currentInterface as InterfaceGame;
        interfaceGame.SetPlayer(playerA, playerB, playerATimer, playerBTimer);

        if (opponent_scheme.Length < 2)
            opponent_scheme = "non";
        playerA.scheme = SchemsManager.ByName(SchemsManager.user_scheme_name);
        playerB.scheme = SchemsManager.ByName(opponent_scheme);

        Debug.Log("playerA schm: " + SchemsManager.user_scheme_name + " - " + playerA.scheme + ";  playerB: " + opponent_scheme + " - " + playerB.scheme);

        // When both players use the same scheme, exactly one is inverted: playerA when
        // current_first is 0, playerB when it is 1, and neither while current_first is still
        // negative.
        if ( SchemsManager.isSame ( playerA.scheme, playerB.scheme ) )
        {
	        playerA.scheme.is_inv = GmMaster.current_first == 0;
            playerB.scheme.is_inv = GmMaster.current_first == 1;
        }
        if ( GmMaster.current_first == 0 )
            SchemsManager.MakeupBackground ( playerB.scheme );

        SmileManager.SetColors ( playerA.pl_color, playerB.pl_color );

        Debug.Log( "use tag data: " + comed_opponentData );
        // Handles a HERE_MY_TAG that arrived before this object existed, so it is not lost.
        if ( comed_opponentData != null )
        {
            CheckGameOrder ( comed_opponentData ); 
            comed_opponentData = null;
        }
    }
    
    void Start()
    {
        Debug.Log("Start Net Game");
        playerA.setFace ( PlatformSocialManager.photo_url );

        if (opponent_texture.Length > 5)
            playerB.setFace(opponent_texture);

		// In a tournament, a DuelDeadtime expiry makes this side leave: it notifies the opponent
		// and aborts.
		if ( tournament_id > -1 )
		{
			DuelDeadtime.MakeActive ( delegate { 
				SendToEnemy ( NetGame.OPPONENT_LEAVE, instance.playerA.Tag.ToString() );
                AbortGameBySelf();
	            } );
		}
		
        state = GameState.none;
        // HERE_MY_TAG goes out after about 0.4 s of Update countdown.
        tm_tag_sended = 0.4f;
    }
   
    bool CheckOnWin()
    {
        // balance[0] and balance[1] are the piece counts of playerA and playerB.
        int[] balance = CheckManager.GetBalance(new PlayerInfo[] { playerA, playerB });
        int A = balance[0];
        int B = balance[1];
        bool check = false;
        if (A == 0 || B == 0)
        {
            Debug.Log("CheckOnWin round: " + round + ";  old state: " + state );
            // A finished first round clears the board and flags the next round; Update sends
            // NEXT_ROUND once CheckManager finishes cleaning.
            if (round < 2)
            {
                CleanBoard();
                is_go_next_round = true;
                is_roundLoaded = false;
            }
            else
				if ( state == GameState.waitEnemyTurn || !World.useInternet )
					MakeWin();
				else
					is_go_win = true;

            // Every ending path leaves the state at waitNextRound, which stops CheckState from
            // sending YOUR_TURN again.
            state = GameState.waitNextRound;
            check = true;
        }
        return check;
    }

    void MakeWin()
    {
		Debug.Log ( "MakeWin, map: " + current_map + ", opponent: " + current_opponent );
        CleanBoard();
		Interface.toLeft = true;
		var _win = FinishGame( "online_win_game", true );
		// The nextAction set below decides where the player goes after the finish screen: nowhere
		// extra in a tournament, the map line for a map game, the friends list against a chosen
		// opponent, otherwise the main menu.
		_win.time = -2.6f;

		if ( tournament_id > -1 )
		{

		} else
        if ( current_map > -1 )
        {
            _win.nextAction = delegate {
                Stop();
                Interface.Create<InterfaceMapLine>();
            };
        } else {
			if ( current_opponent != null )
				_win.nextAction = delegate {
		            Stop();
					InterfaceFriends.CreateWithFB ( null, true );
					};
			else
				_win.nextAction = delegate {
		            Stop();
		            InterfaceMainMenu.OpenMainMenu();
					};

        }
    }
    
    void CheckState()
    {
        // waitTurnEnding is the state after the local player's move. While IsFuckinShevelyaten
        // returns true, only the player A timer is stopped; once it returns false, the move is
        // finalized in a single frame.
        if (State == GameState.waitTurnEnding)
        {
            if (CheckManager.IsFuckinShevelyaten())
            {
                if (playerATimer.showed)
                    playerATimer.Stop();
            }
            else
            {
                if (!CheckOnWin())
                {
                    state = GameState.waitEnemyTurn;
                    currentPlayer = playerB;
                    GmMaster.TextEffect_PlayerName( playerB );
                    SchemsManager.MakeupBackground ( instance.playerB.scheme );
                }
                // Sent even when CheckOnWin ends the round, so the opponent still receives the
                // final move; the server confirmation of this message is what completes a deferred
                // win.
                SendToEnemy(NetGame.YOUR_TURN, Tracer.GetLastRecord() + "#" + instance.playerA.tm_turns_str, string.Empty);
            }
        }
        else
        {
            // Outside waitTurnEnding, this branch only manages the opponent's timer: it is shown
            // during playerB's turn and hidden otherwise.
            if (currentPlayer == playerA || is_finished)
            {
                if (playerBTimer.showed)
                    playerBTimer.Stop();
            }
            else
            if (!playerBTimer.showed)
                playerBTimer.Show(null, 40, 0);
        }
    }

    void Update()
    {
        CheckState();
        // NEXT_ROUND is held back until CheckManager has finished clearing the board.
        if ( is_go_next_round && !CheckManager.is_wait_clean )
        {
            is_go_next_round = false;
            playerA.ResetBeatenChess();
            playerB.ResetBeatenChess();

			SendToEnemy(NetGame.NEXT_ROUND, "0", string.Empty);
        }
			
        interfaceGame.WaitOpponentTiming(state == GameState.waitEnemyTurn, 25);
        // Trace: Start sets 0.4. When it reaches 0, it is reset to 3 and, with the send count at
        // 0, HERE_MY_TAG is sent and the count becomes 1. After that it keeps restarting every 3 s
        // without sending, until a MessageSended confirmation sets it to -1.
        if (tm_tag_sended > 0)
        {
            tm_tag_sended -= Time.deltaTime;
            if (tm_tag_sended <= 0)
            {
	            tm_tag_sended = 3;
                if (cnt_tag_sended < 1 )
	            {
                        SendToEnemy(NetGame.HERE_MY_TAG, playerA.SerializeToString(), string.Empty);
                }
	            cnt_tag_sended++;
            }

        }

        // Requires the opponent's NEXT_ROUND, this side's round to be over, and this side's own
        // NEXT_ROUND already sent.
        if (is_ready_nextRound && state == GameState.waitNextRound && !is_go_next_round)
        {
            is_ready_nextRound = false;
            Debug.Log("round: " + round + ";   nxt_round_waiting: " + nxt_round_waiting );
            // After round 1 ends, round is 1 and nxt_round_waiting is 1, so the round starts. A
            // mismatch only resets the incoming counter so the next message is accepted.
            if ( nxt_round_waiting == round )
            {
			    StartNextRound();
            } else
            {
                Debug.LogWarning ( "START_POSITION already loaded?");
                enemyTurnOrder = 0;
            }
            nxt_round_waiting ++;
        }
    }

    void CheckGameOrder(string[] data)
    {
        Debug.Log("Check Game Order: " + state + ";  current_first: " + current_first);
        int tempEnemyId = 0;
        // data holds the opponent's SerializeToString fields: [1] tag, [2] name, [3] its color,
        // [4] the color it gave its enemy, [5] its user scheme name.
        if (int.TryParse(data[1], out tempEnemyId))
        {
            playerB.Tag = tempEnemyId;
            playerB.Name = data[2];

            if (!World.useInternet)
            {
                opponent_scheme = data[5];
                if ( opponent_scheme.Length  < 2)
                    opponent_scheme = "non";
                playerB.scheme = SchemsManager.ByName(opponent_scheme);
            }


            if (current_first < 0)
            {
                // Equal tags cannot decide an order. This side picks a new tag from 0 to 9999,
                // resends, and waits for the opponent's next HERE_MY_TAG.
                if (playerB.Tag == playerA.Tag)
                {
                    playerA.Tag = UnityEngine.Random.Range(0, 10000);
                    SendToEnemy(HERE_MY_TAG, playerA.SerializeToString() );
                    return;
                }
                else
                if (playerB.Tag < playerA.Tag)
                    current_first = 0;
                else
                    current_first = 1;
            }
            if (current_first == 1)
            {
                Debug.Log("I am first player");
                // The first player adopts the opponent's view of the colors (its enemy color
                // becomes this side's color), so both sides show the same pair.
                playerA.pl_color = GetColor(data[4]);
                playerB.pl_color = GetColor(data[3]);
                
                SmileManager.SetColors ( playerA.pl_color, playerB.pl_color );
                SendToEnemy(START_GAME, playerA.Tag + "#" + playerA.Name + "#" + playerA.scheme.name, 
                    string.Empty);
            } else
            {

                Debug.Log("I am second player");
                SchemsManager.MakeupBackground ( instance.playerB.scheme );
            }


			FlurryComponent.LogEventWithParams ( "game_started" , new Dictionary<string, string> { 
				{ "type", World.useInternet ? "internet" : "group_play" }, 
			} );

            // Both roles now wait for the board: the second player gets START_GAME and generates
            // it, and the first gets START_POSITION.
            state = GameState.waitDisposition;

        }
        else
        {
            // A non-numeric tag leaves the state unchanged and sends nothing.
            Debug.Log("start tag error");
        }
    }

    Color GetColor(string colorString)
    {
        // Accepts forms such as "(0.5,0.25,1)" or "RGBA(0.5, 0.25, 1, 1)". Only the first three
        // numbers are used, so alpha is always 1.
        var colorArray = colorString.Split(new[] { 'R', 'G', 'B', 'A', '(', ',', ' ', ')' }, StringSplitOptions.RemoveEmptyEntries);
        var color = new Color(float.Parse(colorArray[0], CultureInfo.InvariantCulture), float.Parse(colorArray[1], CultureInfo.InvariantCulture), float.Parse(colorArray[2], CultureInfo.InvariantCulture));

        return color;
    }
    
    void OnDestroy()
    {
        // Leaving before the game finished is recorded as a loss, reported to the server with the
        // local player's points first, and announced to the opponent.
        if (!is_finished)
        {
	        Settings.Games++;
            Settings.Loses++;
            Settings.Save();

            int my_pts = playerA.type == PlayerType.player ? playerA.AllPoints : playerB.AllPoints;
            int op_pts = playerA.type == PlayerType.player ? playerB.AllPoints : playerA.AllPoints;
            ServerOperations.SendBattleFinish(3, gameTurn, my_pts, op_pts);
			SendToEnemy(OPPONENT_LEAVE, instance.playerA.Tag.ToString());
            state = GameState.waitNextRound;

            is_finished = true;
        }
        // The handshake buffer is cleared on every destroy so a later game does not pick up stale
        // opponent data.
        is_waiting_opponentData = false;
        comed_opponentData = null;
    }
}
