/*
 * Static helpers that send named requests to the game server through
 * ConnectionManager.SendRequest. Each builds a Parameter array from its arguments and from global
 * state in GmMaster, Settings and SchemsManager. Replies come back in the request callback. Most
 * callers get the server message on success and the string "OperationFailed" on failure. Many
 * methods return without sending when World.useInternet is off or ConnectionManager.IsConnected is
 * false. Some of those report "OperationFailed" at once, while others never call back. The
 * progress upload adds optional list fields only when their modified flags are set, and it clears
 * those flags after a successful reply.
 */
using UnityEngine;
using System;
 public class ServerOperations
{
	#region Private's consts
		/// <summary>
		/// Request names passed to SendRequest; several methods below pass a literal request name
		/// instead.
		/// </summary>
		private const string SET_START_DATA				= "set_start_data";
		private const string GET_PLAYERS_DATAS			= "get_players_datas";
		private const string GET_PLAYERS_STATUSES		= "get_players_statuses";
		private const string GET_MINING_TIME			= "get_mining_time";
		private const string SEND_MESSAGE				= "send_message";		
		private const string CHANGE_READY_STATUS		= "change_ready_status";
		private const string INVITE_FRIEND				= "invite_friend";
		private const string SUMMON_CYBORG				= "summon_cyborg";
		private const string ACCEPT_MATCH				= "accept_match";
		private const string INVITE_CONFIRM				= "invite_confirm";
		private const string FINISH_BATTLE				= "finish_battle";
		private const string SEND_PUSH_NOTIFICATION		= "send_push_notification";
		private const string STATISTICS_EVENT			= "statistics_event";
		private const string UPDATE_DEVICE_INFO			= "update_device_info";
		private const string LINK_PLATFORM_ID			= "link_platform_id";
	#endregion

	public static ServerResponseDelegate invitationListener;
	public static ServerResponseDelegate gameStartListener;
	public static ServerResponseDelegate turnListener;

	/// <summary>
	/// newDelegate is called on both outcomes, so it must not be null; this method sends without
	/// checking the connection state.
	/// </summary>
	public static void SendMessageToAnotherPlayer(string messageToSend, string statdata, int contactId, ServerResponseDelegate newDelegate)
	{
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("target_contact_id", contactId.ToString()),
			new ConnectionManager.Parameter("message", messageToSend),
			new ConnectionManager.Parameter("statdata", statdata)
		};
		ConnectionManager.SendRequest(SEND_MESSAGE, param, delegate(string message, bool success)
		{
			if (success)
			{
				newDelegate(message);
			}
			else
			{
				newDelegate("OperationFailed");
			}
		}
		);
	}

	public static void SendToServerReadyToBattleStatus(bool newReadyToBattleStatus, ServerResponseDelegate newDelegate)
	{
		// The wait flag is set before the request goes out, so it stays set even if the request
		// fails; map and bet come from GmMaster's current values.
		GmMaster.is_wait_online_request = newReadyToBattleStatus;
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("new_status", (!newReadyToBattleStatus) ? "0" : "1"),
			new ConnectionManager.Parameter("map", string.Empty + GmMaster.current_map),
			new ConnectionManager.Parameter("bet", string.Empty + GmMaster.player_bid)
		};
		ConnectionManager.SendRequest(CHANGE_READY_STATUS, param, delegate(string message, bool success)
		{
			if (success)
			{
				newDelegate(message);
			}
			else
			{
				newDelegate("OperationFailed");
			}
		}
		);
	}

	public static void SendBattleInvitationConfirm(bool isBattleAccepted)
	{
		// Accepting freezes InterfaceWaitEnemy before the confirmation is sent; the server's reply
		// is not used either way.
		if (isBattleAccepted)
		{
			InterfaceWaitEnemy.MakeFreezed(true);
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("confirm_invite", (!isBattleAccepted) ? "0" : "1")
		};
		ConnectionManager.SendRequest(INVITE_CONFIRM, param, delegate(string message, bool success)
		{
			if (success)
			{
			}
		}
		);
	}

	/// <summary>
	/// Reports a finished duel using GmMaster's duel and tournament ids; the reply is ignored, and
	/// every count defaults to 0.
	/// </summary>
	public static void SendBattleFinish(int result = 0, int rounds = 0, int playerPoints = 0, int enemyPoints = 0)
	{
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("duel_id", GmMaster.duel_id),
			new ConnectionManager.Parameter("battle_result", string.Empty + result),
			new ConnectionManager.Parameter("player_points", string.Empty + playerPoints),
			new ConnectionManager.Parameter("enemy_points", string.Empty + enemyPoints),
			new ConnectionManager.Parameter("rounds", string.Empty + rounds),
			new ConnectionManager.Parameter("tour_id", string.Empty + GmMaster.tournament_id),
			new ConnectionManager.Parameter("tour_rnd", string.Empty + GmMaster.tour_round)
		};
		ConnectionManager.SendRequest(FINISH_BATTLE, param, delegate(string message, bool success)
		{
		}
		);
	}

	public static void SendCharacterInfo(ServerResponseDelegate newDelegate = null)
	{
		// Skips the request when offline; the callback runs only on success and only when given,
		// so a failure reaches no caller.
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		string token = PushComponent.GetToken();
		string text = "NULL";
		// Android maps to GCM, iPhone to iOS, WP8 to WP8, and any of the three Metro players to
		// METRO; every other platform, such as the editor, sends "NULL".
		RuntimePlatform platform = Application.platform;
		if (platform != RuntimePlatform.Android)
		{
			if (platform != RuntimePlatform.IPhonePlayer)
			{
				if (platform != RuntimePlatform.WP8Player)
				{
					if (platform == RuntimePlatform.MetroPlayerARM || platform == RuntimePlatform.MetroPlayerX64 || platform == RuntimePlatform.MetroPlayerX86)
					{
						text = "METRO";
					}
				}
				else
				{
					text = "WP8";
				}
			}
			else
			{
				text = "iOS";
			}
		}
		else
		{
			text = "GCM";
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("nickName", Settings.Name),
			new ConnectionManager.Parameter("schemeName", SchemsManager.user_scheme_name),
			new ConnectionManager.Parameter("face_link", PlatformSocialManager.photo_url),
			new ConnectionManager.Parameter("fb_id", string.Empty + Settings.FB_id_int),
			new ConnectionManager.Parameter("token", token),
			new ConnectionManager.Parameter("platform", text),
			new ConnectionManager.Parameter("llocale", Localization.locale),
			new ConnectionManager.Parameter("client_version", Settings.GVER_N)
		};
		ConnectionManager.SendRequest(SET_START_DATA, param, delegate(string message, bool success)
		{
			if (success && newDelegate != null)
			{
				newDelegate(message);
			}
		}
		);
	}

	public static void SendPurchaseInfo(string purchase_name, string purchase_desc, ServerResponseDelegate datareader)
	{
		// The store is sent as the numeric value of usedStoreName; the callback is optional here,
		// and a failure is passed on as "OperationFailed".
		string text = string.Empty + (int)PluginParameters.pluginParameters.usedStoreName;
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("pur", purchase_name),
			new ConnectionManager.Parameter("store", text),
			new ConnectionManager.Parameter("p_desc", purchase_desc),
			new ConnectionManager.Parameter("ver", "2.0.9")
		};
		ConnectionManager.SendRequest("write_purchase", param, delegate(string message, bool success)
		{
			Debug.Log("Send Purchase Info: " + success + ", " + message);
			if (!success)
			{
				message = "OperationFailed";
			}
			if (datareader != null)
			{
				datareader(message);
			}
		}
		);
	}

	public static void SendCharacterProgress()
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		// Whole seconds since Settings.last_lifesMining, truncated: 90.7 seconds becomes 90.
		int dTime = (int)DateTime.Now.Subtract(Settings.last_lifesMining).TotalSeconds;
		// For each list that has not changed, a parameter with an empty name and an empty value
		// goes in its place, so the array layout stays fixed.
		ConnectionManager.Parameter parameter = new ConnectionManager.Parameter(string.Empty, string.Empty);
		if (Settings.__is_lswins_modified)
		{
			parameter = new ConnectionManager.Parameter("warray", Settings.str_lswins);
		}
		ConnectionManager.Parameter parameter2 = new ConnectionManager.Parameter(string.Empty, string.Empty);
		if (Settings.__is_fb_invited_list_modified)
		{
			parameter2 = new ConnectionManager.Parameter("invfriends", Settings.fb_invited_list);
		}
		ConnectionManager.Parameter parameter3 = new ConnectionManager.Parameter(string.Empty, string.Empty);
		if (SchemsManager.__is_schemes_availablity_modified)
		{
			parameter3 = new ConnectionManager.Parameter("sarray", SchemsManager.SchemesDump());
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("trn_fin", string.Empty + ((!Settings.NeedShowTraining) ? 1 : 0)),
			new ConnectionManager.Parameter("plevel", string.Empty + Settings.PLevel),
			new ConnectionManager.Parameter("pw_lim", string.Empty + Generator.__paywall_bound),
			new ConnectionManager.Parameter("lives", string.Empty + Settings.Lives),
			new ConnectionManager.Parameter("matches", string.Empty + Settings.Matches),
			new ConnectionManager.Parameter("wins", string.Empty + Settings.Wins),
			new ConnectionManager.Parameter("draws", string.Empty + Settings.Draws),
			new ConnectionManager.Parameter("defeats", string.Empty + Settings.Loses),
			new ConnectionManager.Parameter("lmine_dtime", "0"),
			new ConnectionManager.Parameter("matches_dtime", string.Empty + dTime),
			parameter,
			parameter3,
			parameter2
		};
		ConnectionManager.SendRequest("set_player_progress", param, delegate(string message, bool success)
		{
			// The flags are cleared only on success, so a failed upload sends the lists again on
			// the next call.
			if (success)
			{
				Settings.__is_lswins_modified = false;
				Settings.__is_fb_invited_list_modified = false;
				SchemsManager.__is_schemes_availablity_modified = false;
			}
		}
		);
	}

	public static void SendSetSubscription(int _subscr_id, int _subscr_days = -1)
	{
		// subscr_days defaults to -1 and is sent as "-1"; there is no connection check, and the
		// reply is ignored.
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("subscr_id", string.Empty + _subscr_id),
			new ConnectionManager.Parameter("subscr_days", string.Empty + _subscr_days)
		};
		ConnectionManager.SendRequest("set_player_subscription", param, delegate(string message, bool success)
		{
		}
		);
	}

	public static void GetPlayersData(string _netbase, string[] _b_ids, ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		// Joins the ids quoted: ["a","b"] gives "'a','b'", and an empty array gives "". When
		// offline, datareader is never called.
		string text = string.Empty;
		for (int i = 0; i < _b_ids.Length; i++)
		{
			if (i > 0)
			{
				text += ",";
			}
			text = text + "'" + _b_ids[i] + "'";
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("netbase", _netbase),
			new ConnectionManager.Parameter("ids_list", text)
		};
		ConnectionManager.SendRequest(GET_PLAYERS_DATAS, param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void GetPlayersStatuses(string[] _b_ids, ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			datareader("OperationFailed");
			return;
		}
		// Ids are joined without quotes: ["7","9"] gives "7,9". When offline, "OperationFailed" is
		// reported at once, before any request.
		string text = string.Empty;
		for (int i = 0; i < _b_ids.Length; i++)
		{
			if (i > 0)
			{
				text += ",";
			}
			text = text + string.Empty + _b_ids[i];
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("ids_list", text)
		};
		ConnectionManager.SendRequest(GET_PLAYERS_STATUSES, param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void GetCheckersRevealTime(ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			datareader("OperationFailed");
			return;
		}
		// This request takes no parameters.
		ConnectionManager.SendRequest(GET_MINING_TIME, null, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void GetMatchesRevealTime(ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			datareader("OperationFailed");
			return;
		}
		Debug.Log("Get Matches Reveal Time");
		// Same pattern as GetCheckersRevealTime, with a literal request name.
		ConnectionManager.SendRequest("get_matches_restore_time", null, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void InviteFriendToMatch(string _f_uid, int _bet, ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		// The map comes from GmMaster and the bet from the argument; when offline, datareader is
		// never called.
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("f_uid", _f_uid),
			new ConnectionManager.Parameter("map", string.Empty + GmMaster.current_map),
			new ConnectionManager.Parameter("bet", string.Empty + _bet)
		};
		ConnectionManager.SendRequest(INVITE_FRIEND, param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void RejectFriendInvition(string _f_uid, ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		// Returns silently when offline; otherwise datareader must not be null.
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("f_uid", _f_uid)
		};
		ConnectionManager.SendRequest("reject_invition", param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void AcceptMatchToFriend(string _f_uid, int _bet, bool is_accept, ServerResponseDelegate datareader)
	{
		// Sent with no connection check; accept is encoded as "0" or "1".
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("f_uid", _f_uid),
			new ConnectionManager.Parameter("bet", string.Empty + _bet),
			new ConnectionManager.Parameter("accept", (!is_accept) ? "0" : "1")
		};
		ConnectionManager.SendRequest(ACCEPT_MATCH, param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void PickupTournament(int _bet, int _prize, ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		string debehParams = string.Empty;
		// The fixed debeh string is sent only in develop builds; otherwise the field is empty.
		if (Settings.is_develop)
		{
			debehParams = "stcn=4,wtm0=6,wtm1=1";
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("bet", string.Empty + _bet),
			new ConnectionManager.Parameter("prize", string.Empty + _prize),
			new ConnectionManager.Parameter("debeh", debehParams)
		};
		ConnectionManager.SendRequest("pickup_tournament", param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void SummonCyborg(ServerResponseDelegate datareader)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		// Both map and bet come from GmMaster's current state.
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("map", string.Empty + GmMaster.current_map),
			new ConnectionManager.Parameter("bet", string.Empty + GmMaster.player_bid)
		};
		ConnectionManager.SendRequest(SUMMON_CYBORG, param, delegate(string message, bool success)
		{
			if (success)
			{
				datareader(message);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void SendPushNotification(string userIds, string title, string message, string data = "", ServerResponseDelegate datareader = null)
	{
		// The data argument is replaced, not extended: token T, bid 50, map 2 and nick N give
		// "T;bet;50;map;2;nick;N".
		data = string.Concat(new object[]
		{
			ConnectionManager.ClientToken,
			";bet;",
			GmMaster.player_bid,
			";map;",
			GmMaster.current_map,
			";nick;",
			Settings.Name
		});
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("user_ids", userIds),
			new ConnectionManager.Parameter("title", title),
			new ConnectionManager.Parameter("message", message),
			new ConnectionManager.Parameter("data", data)
		};
		ConnectionManager.SendRequest(SEND_PUSH_NOTIFICATION, param, delegate(string smessage, bool success)
		{
			// With no callback, the reply is dropped whatever the result.
			if (datareader == null)
			{
				return;
			}
			if (success)
			{
				datareader(smessage);
			}
			else
			{
				datareader("OperationFailed");
			}
		}
		);
	}

	public static void SendStatisticsEvent(int eventId, int param = 0)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		ConnectionManager.Parameter[] param2 = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("event", eventId.ToString()),
			new ConnectionManager.Parameter("param", param.ToString())
		};
		// Event id and parameter are sent as decimal strings, and the reply is ignored.
		ConnectionManager.SendRequest(STATISTICS_EVENT, param2, delegate(string message, bool success)
		{
		}
		);
	}

	public static void SendDeviceInfo(string licensed = "lisenced", ServerResponseDelegate datareader = null)
	{
		if (!World.useInternet || !ConnectionManager.IsConnected)
		{
			return;
		}
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("device_model", SystemInfo.deviceModel),
			new ConnectionManager.Parameter("os_version", SystemInfo.operatingSystem),
			new ConnectionManager.Parameter("gpu_model", SystemInfo.graphicsDeviceName),
			new ConnectionManager.Parameter("licensed", licensed),
			new ConnectionManager.Parameter("language", Application.systemLanguage.ToString()),
			new ConnectionManager.Parameter("af_uid", AppsFlyerComponent.UID),
			new ConnectionManager.Parameter("af_referrer", AppsFlyerComponent.INSTALL_REFERRER)
		};
		// The callback gets the message even on failure, without the "OperationFailed"
		// substitution used elsewhere.
		ConnectionManager.SendRequest(UPDATE_DEVICE_INFO, param, delegate(string message, bool success)
		{
			if (datareader != null)
			{
				datareader(message);
			}
		}
		);
	}

	public static void LinkPlatformId(string platformId, ServerOperations.LinkCreatedDelegate callback)
	{
		ConnectionManager.Parameter[] param = new ConnectionManager.Parameter[]
		{
			new ConnectionManager.Parameter("pid", platformId)
		};
		ConnectionManager.SendRequest(LINK_PLATFORM_ID, param, delegate(string message, bool success)
		{
			if (success)
			{
				Debug.Log(message);
				// The reply is split on ';'. "need_relogin;12;3" calls back (true, 12, 3), and a
				// field TryParse cannot read becomes 0. "linked" calls back (false, 0, 0). Any
				// other reply, or a failure, calls nothing.
				string[] array = message.Split(new char[]
				{
					';'
				});
				if (array[0] == "need_relogin" && callback != null)
				{
					int loginUserLevel = 0;
					int.TryParse(array[1], out loginUserLevel);
					int loginUserLives = 0;
					int.TryParse(array[2], out loginUserLives);
					callback(true, loginUserLevel, loginUserLives);
				}
				if (array[0] == "linked" && callback != null)
				{
					callback(false, 0, 0);
				}
			}
		}
		);
	}

	/// <summary>
	/// needRelogin is true only for a need_relogin reply, which also carries level and lives.
	/// </summary>
	public delegate void LinkCreatedDelegate(bool needRelogin, int loginUserLevel, int loginUserLives);
}
