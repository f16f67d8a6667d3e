/*
 * Runs a two-player board match as a singleton component. Restart or RestartGame sets up players,
 * timers and the board, and starts player A's turn. Each frame Update runs CheckState: when a turn
 * is ending, CheckOnWin reads the board balance. A side with no pieces ends the round; after the
 * first round a second round is scheduled, and after the second MakeWin shows the result.
 * RestartWithNetCyborg builds a local player against a Cyborg opponent before restarting.
 */
using System;
using UnityEngine;

public class Game : GmMaster
{
	/// <summary>
	/// Set by Create; the static Restart and IsPaused do nothing or return false while it is null.
	/// </summary>
	public static Game instance;
	
	InterfaceGame interfaceGame;
	bool isPaused = false;
	
	public static bool IsPaused { get { if (instance != null) { return instance.isPaused; } return false; } }
	
	public static void Create ()
	{
		instance = GmMaster.Create<Game> (); 
	}
	
	/// <summary>
	/// Builds the local player from settings and takes the opponent from Cyborg.Rise, after first
	/// calling Cyborg.Down.
	/// </summary>
	public static void RestartWithNetCyborg () {
		Debug.Log("Restart With Net Cyborg");
		Cyborg.Down();
		PlayerInfo net_player1 = new PlayerInfo(Generator.GetAPlayerColor(), Settings.Name, PlayerType.player, -1);
		net_player1.scheme = SchemsManager.ByName (SchemsManager.user_scheme_name);
		net_player1.setFace (PlatformSocialManager.photo_url);
		PlayerInfo net_player2 = Cyborg.Rise ();
		
		Cyborg.is_net_affection = true; net_player2.setFace ("default");
		// A coin flip decides who plays as A and moves first.
		bool personalStarts = (UnityEngine.Random.value < 0.5f);
		// With the same solid-colour scheme on both sides, the player who will be B gets the
		// inverted scheme.
		if ((net_player1.scheme.name == net_player2.scheme.name) && net_player1.scheme.is_solidcolor_checker) { 
			if (personalStarts) { net_player2.scheme.is_inv = true; } else { net_player1.scheme.is_inv = true; } 
		} else if (!net_player1.scheme.is_solidcolor_checker) {
			// Re-picks the local player's colour up to ten times while kColorCompare rates the two
			// colours below 0.21.
			for (int i = 10; (Logic.kColorCompare(net_player1.pl_color, net_player2.pl_color) < 0.21f) && (i > 0); i--) {
				Debug.Log("Colors user_player: "+net_player1.pl_color+", cyborg_player: "+net_player2.pl_color+"; k: "+Logic.kColorCompare(net_player1.pl_color, net_player2.pl_color));
				Generator.NextColor();
				net_player1.pl_color = Generator.GetBPlayerColor();
			}
		}
		
		if (personalStarts) { Restart (net_player1, net_player2); } else { Restart (net_player2, net_player1); }
	}
	
	/// <summary>
	/// Null players are replaced with default local players in RestartGame.
	/// </summary>
	public static void Restart (PlayerInfo pA=null, PlayerInfo pB=null)
	{
		if (instance != null) { instance.RestartGame (pA, pB); }
	}
	
	/// <summary>
	/// Timers are placed above and below the board; in debug play mode both are disabled.
	/// </summary>
	void Awake () {
		playerATimer = Utils.Create<TimerCounter> (this.transform, new Vector3 (0, 5, -0.5f), "player_a_timer"); 
		playerBTimer = Utils.Create<TimerCounter> (this.transform, new Vector3 (0, -5, -0.5f), "player_b_timer");
		if (Cyborg.is_debug_playmode) { playerATimer.enabled = false; playerBTimer.enabled = false; }
	}
	
	/// <summary>
	/// Order matters: players and enemies are set before the board is loaded, and the board is
	/// loaded before the first timer starts.
	/// </summary>
	public void RestartGame (PlayerInfo pA=null, PlayerInfo pB=null)
	{
		interfaceGame = Interface.Create<InterfaceGame> (true);

		Generator.NextColor ();
		playerA = pA; 
		// A missing player gets the next colour from Generator and the user's scheme.
		if (pA == null) { playerA = new PlayerInfo (Generator.GetAPlayerColor (), "Player 1", PlayerType.player, -1); playerA.scheme = SchemsManager.ByName (SchemsManager.user_scheme_name); }
		// AI timers are marked in-game only and stop counting when turns are instant.
		if (playerA.type == PlayerType.AI) { 
			playerATimer.is_ingame_only = true; 
			if (Cyborg.is_instant_turn) { playerATimer.counting = false; }
		} 
		
		playerB = pB; if (pB == null) { playerB = new PlayerInfo (Generator.GetBPlayerColor (), "Player 2", PlayerType.player, -1); playerB.scheme = SchemsManager.ByName (SchemsManager.user_scheme_name); }
		if (playerB.type == PlayerType.AI) { 
			playerBTimer.is_ingame_only = true; 
			if (Cyborg.is_instant_turn) { playerBTimer.counting = false; }
		}
		
		// With no AI, B's side is drawn upside down, and B's timer is turned 180 degrees when B is
		// a player.
		if ((playerA.type != PlayerType.AI) && (playerB.type != PlayerType.AI)) {
			interfaceGame.SetUpSideDown ();
			playerBTimer.transform.localEulerAngles = new Vector3(0, 0, ((playerB.type == PlayerType.player) ? 180 : 0));
			playerB.is_updown = true;
		}
		
		// Matching schemes are told apart by inverting B's.
		if (SchemsManager.isSame(playerA.scheme, playerB.scheme)) { playerB.scheme.is_inv = true; }
		
		playerB.enemy = playerA;
		playerA.enemy = playerB;
		
		// The non-AI player is always passed first, with its own timer.
		if (playerA.type != PlayerType.AI) { interfaceGame.SetPlayer (playerA, playerB, playerATimer, playerBTimer); } else { interfaceGame.SetPlayer (playerB, playerA, playerBTimer, playerATimer); }

		
		round = 1;
		
		Generator.NextLevel ();
		// A current_map above -1 overrides the level chosen by NextLevel.
		if (current_map > -1) { Generator.currentLevel = current_map; Debug.Log("Set map: "+current_map); }
		CheckManager.DestroyCheckers ();
		CheckManager.LoadDisposition (playerA, playerB, Generator.currentLevel);
		
		if (playerA.type == PlayerType.AI) { SmileManager.SetColors (playerB.pl_color, playerA.pl_color); } 
		else { SmileManager.SetColors (playerA.pl_color, playerB.pl_color); }
		
		state = GameState.readyToMove;
		isPaused = false;
		
		// A always opens the round; the receiver passed to A's timer calls MakeNextTurn.
		currentPlayer = playerA;
		SchemsManager.MakeupBackground (currentPlayer.scheme);
		playerBTimer.Stop ();
		playerATimer.Show (new Receiver (delegate() {
			MakeNextTurn ();
		}), 20, 0);
		
		TextEffect.StopAll ();
		TextEffect.Play (" ");
 		TextEffect.Play (Localization.GetString ("_ROUND_NUM").Replace ("@", round.ToString ()));
 		ShowOpponentSchemeMessage ();
 		if (!Cyborg.is_net_affection) { TextEffect.Play (Localization.GetString ("_PLAYER1_TURN"), playerA.pl_color, false, false, false, false); }
 		else { GmMaster.TextEffect_PlayerName(playerA); }
 		CyborgEmotions.HappenRoundStart();
	}
	
	/// <summary>
	/// Swaps the current player and hands the running timer to the other side.
	/// </summary>
	void MakeNextTurn ()
	{
		currentPlayer = (currentPlayer == playerA) ? playerB : playerA;
		SchemsManager.MakeupBackground (currentPlayer.scheme);
		
		// In an online Cyborg game that has lost its connection, the side of type player is marked
		// aborted and the game ends at once.
		if (Cyborg.Alive() && Cyborg.is_net_affection && World.useInternet && !ConnectionManager.IsConnected) { if (playerA.type == PlayerType.player) { playerA.is_abort = true; } else { playerB.is_abort = true; }  CleanBoard(); MakeWin(); return; }
		
		controller.FreeTouch ();
		if (currentPlayer == playerA) {
			playerBTimer.Stop ();
			playerATimer.Show (new Receiver (delegate() {
				MakeNextTurn ();
			}), 20, 0);
		} else {
			playerATimer.Stop ();
			playerBTimer.Show (new Receiver (delegate() {
				MakeNextTurn ();
			}), 20, 0);
		}
		
		Debug.Log ("Current turn: " + currentPlayer.Name);
		
		// The name banner is skipped while waiting for the next round, because NextRound shows it.
		if (state != GameState.waitNextRound) {
			GmMaster.TextEffect_PlayerName (currentPlayer);
		}
		
		state = GameState.readyToMove;
		// Counts every turn across rounds.
		GmMaster.ins.turn++;
		CyborgEmotions.HappenTurn();
	}
	
	/// <summary>
	/// Returns true only when the match ends. The end of round 1 returns false, so CheckState still
	/// calls MakeNextTurn and round 2 starts with B.
	/// </summary>
	private bool CheckOnWin ()
	{
		int[] _arr = CheckManager.GetBalance (new PlayerInfo[]{playerA, playerB});
		int x = _arr [0];
		int y = _arr [1];
		bool ret = false;
		// Either side at zero pieces ends the round.
		if (x == 0 || y == 0) {
			CleanBoard ();
			state = GameState.waitNextRound;
			// After round 1, is_go_next_round makes Update reload the board once the clean-up has
			// finished.
			if (round < 2) { isPaused = false; is_go_next_round = true; currentPlayer = playerA; } 
			else { isPaused = true; MakeWin();  ret = true; }
		}
		return ret;
	}
	
	/// <summary>
	/// Restarts the interface and gives the timer to B, matching the turn switch MakeNextTurn has
	/// just made.
	/// </summary>
	private void NextRound ()
	{
		Interface.UpdateInterface ();
		if (playerA.type != PlayerType.AI) { interfaceGame.SetPlayer (playerA, playerB, playerATimer, playerBTimer); } else { interfaceGame.SetPlayer (playerB, playerA, playerBTimer, playerATimer); }
		playerATimer.Stop ();
		playerBTimer.Show (new Receiver (delegate() {
			MakeNextTurn ();
		}), 20, 0);
		
		TextEffect.StopAll();
		TextEffect.Play (Localization.GetString ("_ROUND_NUM").Replace ("@", round.ToString ()));
		GmMaster.TextEffect_PlayerName (currentPlayer);
		CyborgEmotions.HappenRoundStart();
	}
	
	/// <summary>
	/// Acts only while the global state is waitTurnEnding.
	/// </summary>
	void CheckState ()
	{
		if (GmMaster.State == GameState.waitTurnEnding) {
			// When CheckManager.IsFuckinShevelyaten reports true, both timers stop and the turn is
			// not advanced.
			if (CheckManager.IsFuckinShevelyaten()) { playerATimer.Stop(); playerBTimer.Stop(); return; }
			
			if (!CheckOnWin ()) { MakeNextTurn(); }
		}
	}
	
	/// <summary>
	/// A live Cyborg selects the Cyborg win screen; the restart action is attached only outside
	/// tournaments, where tournament_id is below 0.
	/// </summary>
	public void MakeWin () { Interface.toLeft = true; InterfaceWin win_layout = FinishGame ((Cyborg.Alive()) ? "win_cyborg_game" : "win_game", (Cyborg.Alive())); win_layout.time = -2.6f; if (tournament_id < 0) { win_layout.nextAction = restartAction; } }
	
	void Update () {
		CheckState ();
		// Waits for the board clean-up to finish, then raises the round, reloads pieces, resets
		// beaten counts and calls NextRound.
		if (is_go_next_round && !CheckManager.is_wait_clean) { is_go_next_round = false; round++; CheckManager.LoadDisposition(playerA, playerB, Generator.currentLevel); playerA.ResetBeatenChess(); playerB.ResetBeatenChess(); NextRound(); }
	}
	
	/// <summary>
	/// Takes the Cyborg opponent down with the game.
	/// </summary>
	void OnDestroy () {
		Cyborg.Down();
	}
}
