using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStandIn;
using Xunit;

/// <summary>
/// The friends screen (the Facebook logo on the main menu, InterfaceFriends.CreateWithFB): the game signs in
/// through the Facebook stand-in as its first user (Alice, 1000001); Bob (1000002) is a friend whose client
/// the test drives through the server protocol; Carol (1000003) is a friend who hasn't the game.
/// </summary>
public class FriendsTests
{
	/// <summary>A friend's client as the server sees it: login, set_start_data with the Facebook id, commands and polls.</summary>
	sealed class ProtocolFriend : ProtocolClient
	{
		public ProtocolFriend(GameServer server, string name, string fbId) : base(server, fbId, name, "fb_id", fbId) { }

		/// <summary>Polls while the game runs until a message holding text comes; null if none in about 10 s.</summary>
		public string Await(GameHarness game, string text)
		{
			for (int i = 0; i < 30; i++)
			{
				game.Frames(0.2f);
				string message = Listen();
				if (message.Contains(text)) return message;
			}
			return null;
		}
	}

	static GameHarness SignedIn(GameServer server = null)
	{
		var game = new GameHarness(server: server);
		Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
		game.Frames(1f);
		Assert.True(game.Tap("Log in with Facebook"));
		Assert.True(game.Until(() => GameHarness.Current is InterfaceFriends && GameHarness.LabelOf("Carol Local") != null, 10));
		game.Frames(1.5f);
		return game;
	}

	static FriendEntry Friend(string name)
	{
		return FriendEntry.list.Find(f => f.name == name);
	}

	[Fact]
	public void SignInPaysThePrizeOnceShowsTheNameAndSignsOut()
	{
		if (Isolated.Enter(this)) return;
		using (var game = new GameHarness())
		{
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu && ConnectionManager.IsConnected, 15));
			game.Frames(1f);
			int before = Settings.Lives;
			Assert.True(game.Tap("Log in with Facebook"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceFriends, 10));
			Assert.True(LoginSupervisor.is_fb_loggedin);
			Assert.Equal("1000001", Settings.FB_id);
			Assert.Equal(before + 1000, Settings.Lives); // FBLoginPrize of the stand-in's catalogs.json
			game.Frames(1.5f);

			Assert.True(game.Tap("Menu"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 5));
			game.Frames(1f);
			Assert.Null(GameHarness.LabelOf("Log in with Facebook"));
			Assert.True(game.Tap("Profile"));
			Assert.True(game.Until(() => GameHarness.Current is InterfaceProfile, 5));
			game.Frames(1f);
			Assert.NotNull(GameHarness.LabelOf("Alice Local"));

			Assert.True(game.Tap("Facebook logout"));
			Assert.True(game.Until(() => GameHarness.LabelOf("Facebook login") != null, 5));
			Assert.False(LoginSupervisor.is_fb_loggedin);
			Assert.Equal("0", Settings.FB_id);

			// Signing in again pays nothing (a sign-in in progress blocks another for 5 s).
			game.Frames(5f);
			int after = Settings.Lives;
			Assert.True(game.Tap("Facebook login"));
			Assert.True(game.Until(() => GameHarness.LabelOf("Facebook logout") != null, 5));
			Assert.True(LoginSupervisor.is_fb_loggedin);
			game.Frames(1f);
			Assert.Equal(after, Settings.Lives);
		}
	}

	[Fact]
	public void SignedInPlayerSeesFriendsListedFromTheServer()
	{
		if (Isolated.Enter(this)) return;
		using (var server = new GameServer { PollHoldSeconds = 0.5 })
		{
			server.Start();
			var bob = new ProtocolFriend(server, "Bob Local", "1000002");
			using (var game = SignedIn(server))
			{
				Assert.NotNull(GameHarness.LabelOf("Bob Local"));
				FriendEntry bobEntry = Friend("Bob Local"), carol = Friend("Carol Local");
				Assert.True(bobEntry.is_app_installed);
				Assert.True(bobEntry.is_online);
				Assert.Equal(bob.Uid, bobEntry.uid_online);
				Assert.False(carol.is_app_installed);
				Assert.False(carol.is_online);
				// The online friend is selected first: a challenge with the catalog's stake.
				Assert.Same(bobEntry, ((InterfaceFriends)GameHarness.Current).selected_entry);
				Assert.NotNull(GameHarness.LabelOf("Play"));
				Assert.NotNull(GameHarness.LabelOf("25   \\ "));
			}
		}
	}

	[Fact]
	public void OpenFriendsListFollowsAFriendWhoSignsInAndStartsADuel()
	{
		if (Isolated.Enter(this)) return;
		using (var server = new GameServer { PollHoldSeconds = 0.5 })
		{
			server.Start();
			using (var game = SignedIn(server))
			{
				FriendEntry bobEntry = Friend("Bob Local");
				Assert.False(bobEntry.is_app_installed);

				// Bob signs in while the list is open: the server's notes make him an online player there.
				var bob = new ProtocolFriend(server, "Bob Local", "1000002");
				Assert.True(game.Until(() => bobEntry.is_online, 10));
				Assert.True(bobEntry.is_app_installed);
				Assert.Equal(bob.Uid, bobEntry.uid_online);

				// He is paired on the map line with another player: busy.
				var dave = new ProtocolClient(server, "Dave", "Dave");
				bob.Command("change_ready_status", "new_status", "1", "map", "0", "bet", "25");
				dave.Command("change_ready_status", "new_status", "1", "map", "0", "bet", "25");
				Assert.True(game.Until(() => bobEntry.is_busy, 10));
				Assert.True(GameHarness.Current is InterfaceFriends);
			}
		}
	}

	[Fact]
	public void ChallengeFromAFriendReachesThePlayerAsARequest()
	{
		if (Isolated.Enter(this)) return;
		using (var server = new GameServer { PollHoldSeconds = 0.5 })
		{
			server.Start();
			var bob = new ProtocolFriend(server, "Bob Local", "1000002");
			using (var game = SignedIn(server))
			{
				string me = ConnectionManager.ClientToken.ToString();
				Assert.True(game.Tap("Menu"));
				Assert.True(game.Until(() => GameHarness.Current is InterfaceMainMenu, 5));
				game.Frames(1f);

				// On the main menu the challenge shows in the hot request view; a tap on it opens the friends screen.
				bob.Command("invite_friend", "f_uid", me + ",", "map", "-1", "bet", "25");
				Assert.True(game.Until(() => HotRequestView.is_active, 5));
				game.Frames(0.5f);
				Assert.Equal("Bob Local", HotRequestView.lb_name.labelMesh.text);
				game.TapAt(HotRequestView.lb_name.transform.position, true);
				Assert.True(game.Until(() => GameHarness.Current is InterfaceFriends && GameHarness.LabelOf("Decline") != null, 10));
				Assert.False(Friend("Bob Local").match_rq.is_outsended);
				game.Frames(3f);

				// Declining tells the challenger.
				Assert.True(game.Tap("Decline"));
				Assert.NotNull(bob.Await(game, "reject_call;" + me));
				Assert.Null(Friend("Bob Local").match_rq);

				// A second challenge reaches the friends screen itself; Play accepts it and the duel starts on both.
				bob.Command("invite_friend", "f_uid", me + ",", "map", "-1", "bet", "25");
				Assert.True(game.Until(() => Friend("Bob Local").match_rq != null, 5));
				game.Frames(0.5f);
				Assert.Equal(InterfaceFriends.FriendRelation.ComingCall, ((InterfaceFriends)GameHarness.Current).c_relation);
				Assert.True(game.Tap("Play"));
				Assert.NotNull(bob.Await(game, "battle_invite"));
				bob.Command("invite_confirm", "confirm_invite", "1");
				Assert.NotNull(bob.Await(game, "battle_start"));
				Assert.True(game.Until(() => GmMaster.ins is NetGame && GmMaster.groom == GameRoom.friend, 10));
				Assert.Equal(25, GmMaster.player_bid);
			}
		}
	}

	[Fact]
	public void ChallengingAnOnlineFriendSendsTheStakeAndHearsTheAnswer()
	{
		if (Isolated.Enter(this)) return;
		using (var server = new GameServer { PollHoldSeconds = 0.5 })
		{
			server.Start();
			var bob = new ProtocolFriend(server, "Bob Local", "1000002");
			using (var game = SignedIn(server))
			{
				string me = ConnectionManager.ClientToken.ToString();
				Assert.True(game.Tap("Play"));
				Assert.NotNull(bob.Await(game, "BattleInviteNotifiction;" + me + ";nick;Alice Local;bet;25"));
				Assert.True(game.Until(() => GameHarness.LabelOf("Challenge sent") != null, 5));

				bob.Command("reject_invition", "f_uid", me);
				Assert.True(game.Until(() => GameHarness.LabelOf("Declined") != null, 10));

				Assert.True(game.Until(() => GameHarness.LabelOf("Play") != null, 5));
				Assert.True(game.Tap("Play"));
				Assert.NotNull(bob.Await(game, "BattleInviteNotifiction;" + me));
				Assert.Equal("OpenParty", bob.Command("accept_match", "f_uid", me, "bet", "25", "accept", "1"));
				Assert.NotNull(bob.Await(game, "battle_invite"));
				bob.Command("invite_confirm", "confirm_invite", "1");
				Assert.True(game.Until(() => GmMaster.ins is NetGame && GmMaster.groom == GameRoom.friend, 10));
			}
		}
	}

	[Fact]
	public void InvitingAFriendWithoutTheGamePaysThePrizeOnce()
	{
		if (Isolated.Enter(this)) return;
		using (var game = SignedIn())
		{
			Assert.True(game.Tap("Carol Local"));
			Assert.True(game.Until(() => GameHarness.LabelOf("+100   \\") != null && GameHarness.LabelOf("Invite") != null, 5));
			int before = Settings.Lives;
			Assert.True(game.Tap("Invite"));
			Assert.True(game.LogHas("to 1000003 sent"));
			Assert.Equal(before + 100, Settings.Lives); // FBFriendPrize of the stand-in's catalogs.json
			Assert.True(game.Until(() => GameHarness.LabelOf("Invited") != null, 5));

			// A minute later the friend can be invited again, for no prize.
			FriendEntry carol = Friend("Carol Local");
			carol.match_rq.timedate -= TimeSpan.FromSeconds(MatchRequest.wait_tm + 1).Ticks;
			Assert.True(game.Until(() => GameHarness.LabelOf("Invite") != null, 5));
			game.Frames(0.5f);
			Assert.True(game.Tap("Invite"));
			lock (game.Log) Assert.Equal(2, game.Log.Count(l => l.Contains("to 1000003 sent")));
			Assert.Equal(before + 100, Settings.Lives);
		}
	}

	[Fact]
	public void TooFewCheckersForTheStakeOpensTheShopAndComesBack()
	{
		if (Isolated.Enter(this)) return;
		string catalogs = Path.Combine(Path.GetTempPath(), "friends-catalogs-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(catalogs, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogs.json"))
			.Replace("\"RequestFriendBet\": \"25\"", "\"RequestFriendBet\": \"5000\""));
		try
		{
			var server = new GameServer { PollHoldSeconds = 0.5, CatalogPath = catalogs };
			server.Start();
			new ProtocolFriend(server, "Bob Local", "1000002");
			using (var game = SignedIn(server))
			{
				Assert.True(Settings.Lives < 5000);
				Assert.NotNull(GameHarness.LabelOf("5000   \\ "));
				Assert.True(game.Tap("Play"));
				Assert.True(game.Until(() => GameHarness.Current is InterfaceBuyLife, 5));
				Assert.Null(Friend("Bob Local").match_rq);

				game.Frames(1.5f);
				Assert.True(game.Tap("Back"));
				Assert.True(game.Until(() => GameHarness.Current is InterfaceFriends && GameHarness.LabelOf("Bob Local") != null, 10));
			}
		}
		finally
		{
			File.Delete(catalogs);
		}
	}
}
