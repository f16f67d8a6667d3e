/*
 * Keeps a static copy of the tournament state sent by the server and starts client reactions to
 * it. MakeReady sets tid to -2 so that the next ReflectData fixes bet, prize and the player slots.
 * Later messages with another t_id are dropped. ReflectData stores a pending duel that StartDuel
 * consumes, and it may call ShowNextInterface or refresh an open tournament interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Зеркалирует данные последних обновлений/ответов от сервера в статич переменных, описывающих последний отражённый срез турнира
/// Параллелельно инициализирует изменения в клиенте, вызывая функции обновления интерфейса и вызов стартов дуэлей
/// </summary>
public class TournamentReflection: MonoBehaviour
{
	public static int bet;
	public static int prize;

	/// <summary>
	/// One slot per server index "pi". rpos has four entries set to -1, of which ReflectData fills
	/// at most three; the is_update flags are raised when uid or tround change.
	/// </summary>
	public class TourParticipant {
		public int uid = -1;
		public string name = string.Empty;
		public string face = string.Empty;
		public bool is_update_face;
		public int tround = -1; // current round
		public int[] rpos; // all rounds positions
		
		public bool is_defeated;
		public bool is_update_status;
	}

	/// <summary>
	/// -1 at first, -2 after MakeReady to accept the first tournament id, then the id of the
	/// tournament being mirrored.
	/// </summary>
	public static int tid = -1;
	public static int map_nm;
	public static int tround;

	public static int min_live_round;// min round from array: !players[ i ].is_defeated && players[ i ].tround 
	public static int max_live_round;// max round from array

	public static TourParticipant[] players;
	public static TourParticipant tself;

	public static bool is_prized;

	/// <summary>
	/// Must run before a new tournament so that ReflectData rebuilds players and clears tself, the
	/// prize flag and any pending duel.
	/// </summary>
	public static void MakeReady() {
		TournamentReflection.tid = -2;

		TournamentReflection.players = null;
		TournamentReflection.tself     = null;
		TournamentReflection.is_prized   = false;

		TournamentReflection.duel_data = null;
		TournamentReflection.tself     = null;
	}

	public static void ReflectData( string _data )
	{
		UnityEngine.Debug.Log( "Reflect data: " + _data );

		IDictionary data = World.jsonDecode( _data ) as IDictionary;
		// A message without "t_id" is ignored entirely.
		if ( !data.Contains( "t_id" ) ) {
			UnityEngine.Debug.Log( "Not enought data 4 tournament." );
			return;
		}
		int t_id = int.Parse( (string)data[ "t_id" ] );
		

		if ( tid != t_id ) UnityEngine.Debug.Log( "tid: " + tid + " -> " + t_id );
		// Only the first message after MakeReady sets bet, prize and the slot count from
		// "mx_players", all sent as strings.
		if ( tid == -2 ) {
			bet = int.Parse( (string)data[ "bet" ] );
			prize = int.Parse( (string)data[ "prize" ] );

			int max_players = int.Parse( (string)data[ "mx_players" ] );
			
			players = new TourParticipant[ max_players ];
			for (int i = 0; i < max_players; i++) {
				players[ i ] = new TourParticipant();
				players[ i ].rpos = new int[] { -1,-1,-1,-1 };
			}
			tid = t_id;
			tround = 0;
		} else {
			if ( t_id != tid ) return;
		}

		bool can_showNext = false;

		if ( data.Contains( "players" ) )
		{
			IList prs = data[ "players" ] as IList;
			int count = prs.Count; // players amount
			
			// Reset on each player list: if no live player is found, min stays 9 and max stays 0.
			min_live_round = 9;
			max_live_round = 0;
			
			for ( int p = 0; p < count; p++ )
			{
				IDictionary pl = prs[ p ] as IDictionary;
				
				int pi = int.Parse( (string)pl[ "pi" ] );
				// Server indices outside the slot array are skipped.
				if ( pi < 0 || pi >= players.Length ) continue;
				int uid = int.Parse( (string)pl[ "uid" ] );
				if ( players[ pi ].uid != uid ) {
					players[ pi ].uid = uid;
					players[ pi ].is_update_face = true;
					
					// The slot whose uid equals the client token becomes tself.
					if ( players[ pi ].uid == ConnectionManager.ClientToken ) {
						TournamentReflection.tself = players[ pi ];
					}
				}
				
				players[ pi ].name = (string)pl[ "name" ];
				players[ pi ].face = (string)pl[ "face" ];
				
				int p_tround = int.Parse( (string)pl[ "tround" ] );
				if ( players[ pi ].tround != p_tround ) {
					UnityEngine.Debug.Log( "p" + pi + " set tround: " + players[ pi ].tround + " -> " + p_tround + "    current: " + tround );
					players[ pi ].tround = p_tround;
					
					players[ pi ].is_update_status = true;
					
					// The prize is added to Settings.Lives once, when the own undefeated player
					// reaches round 3; is_prized blocks repeats until MakeReady.
					if ( players[ pi ]==(tself) && p_tround == 3 && !tself.is_defeated && !is_prized ) {
						UnityEngine.Debug.Log( ">>> prized: " + prize );
						Settings.Lives += prize;
						is_prized = true;
					}
				}
				
				IList rposes = pl[ "rpos" ] as IList;
				for ( int r = 0; r < 3 && r < rposes.Count ; r++ ) players[ pi ].rpos[r] = int.Parse( rposes[r].ToString() );
				
				// The "dft" key only ever sets is_defeated, so a defeated slot stays defeated
				// until the array is rebuilt.
				if ( pl.Contains( "dft" ) ) {
					players[ pi ].is_defeated = true;
				}
				
				if ( !players[ pi ].is_defeated && players[ pi ].tround < min_live_round )
					min_live_round = players[ pi ].tround;
				if ( !players[ pi ].is_defeated && players[ pi ].tround > max_live_round )
					max_live_round = players[ pi ].tround;
			}

			// A defeated own player follows the tournament: tround jumps to the highest live
			// round, and at round 3 with the process interface open the next screen is shown at
			// once.
			if ( tself != null && tself.is_defeated && max_live_round > tround ) {
				tround = max_live_round;
				can_showNext = true;

				if ( Interface.currentInterface != null && Interface.currentInterface is InterfaceTournamentProcess && tround == 3 ) {
					ShowNextInterface();
				}
			}
		}
		
		if (  tself != null && tself.is_defeated && data.Contains( "map" ) )
		{
			// вынужденно перешел на observer-mode
			map_nm = int.Parse( (string)data[ "map" ] );
		}

		// A duel entry is kept for StartDuel, and its map overrides any observer map set above.
		if ( data.Contains( "duel" ) )
		{
			duel_data = data[ "duel" ] as IDictionary;
			map_nm = int.Parse( (string)duel_data[ "map" ] );
		}


		if ( Interface.currentInterface!=null && Interface.currentInterface is InterfaceTournamentProcess ) 
			(Interface.currentInterface as InterfaceTournamentProcess).UpdateReflection( can_showNext );
	}

	public static IDictionary duel_data;
	/// <summary>
	/// Returns false with no pending duel. An "ouid" of 0 starts a local bot game with the sent
	/// "perfocard"; otherwise the battle invitation is confirmed. Clearing duel_data makes each
	/// duel start once, and tself must already be set.
	/// </summary>
	public static bool StartDuel() {
		if ( duel_data==null) return false;

		GmMaster.Stop();
		int ouid = int.Parse( (string)duel_data[ "ouid" ] );

		if ( ouid == 0 ) {
			GmMaster.Reset();
			GmMaster.tournament_id = tid;
			GmMaster.current_map = int.Parse( (string)duel_data[ "map" ] );
			Cyborg.perfocard = (string)duel_data[ "perfocard" ];
			Cyborg.is_use_perfocard = true;
			GmMaster.StartNetBotGame();
		} else {
			ServerOperations.SendBattleInvitationConfirm( true );
		}
		GmMaster.tour_round = tself.tround;
		duel_data = null;
		return true;
	}
	
	// Show next (val(tround)+1) interface
	public static void ShowNextInterface()
	{
		// Below round 3 the process interface is recreated. Otherwise the win screen shows tself
		// if it reached round 3, else the last round-3 slot, else the last round-2 slot other than
		// tself.
		if ( tround < 3 )
			Interface.Create<InterfaceTournamentProcess>( true );
		else {
			InterfaceTournamentWin intf = Interface.Create<InterfaceTournamentWin>( true );

			TourParticipant toPresent = null;
			if ( tself.tround == 3 ) toPresent = tself;
			else {
				foreach ( TourParticipant pl in players ) {
					if ( pl.tround == 3 )
						toPresent = pl;
				}
				if ( toPresent == null ) {

					foreach ( TourParticipant pl in players ) {
						if ( pl.tround == 2 && pl != tself )
							toPresent = pl;
					}
				}
				if ( toPresent == null ) {
					UnityEngine.Debug.LogWarning( "No winner found..." );
				}
			}

			if ( toPresent != null ) {
				intf.txt_name = toPresent.name;
				intf.link_face = toPresent.face;
			}

			intf.txt_prize = string.Empty + TournamentReflection.prize;
		}
	}


}
