/*
 * Builds and runs the main menu screen. Start lays out labels, sprites and button colliders on the
 * animator's pivots, and World.useInternet decides which entries appear. Most button callbacks
 * open another interface through Interface.Create or start a game. UpdateAspect repositions
 * elements from Interface.wX, wY and whk and re-runs setGameWithFriendsText, which Start also
 * calls. Update watches connection and login state each frame, and Clear plays the animator out
 * before destroying the object. The static Interface.toLeft and fromLeft flags are set before each
 * Create so the next screen animates in the matching direction.
 */
using System;
using UnityEngine;
using WinPlugin;

public class InterfaceMainMenu : Interface
{
	public Label lb_mapsLine;
	public Label lb_tournamentLine;
	private Label lb_friends_ad;
	private Label friendsLabel;
	private ButtonCollider bt_friends;
	public Label twoPlayers;
	public Label decorLabel;
	private Label profileLabel;
	private Label lb_req_count;

	private float tm_checkInternet = 0;

	public LifeCounter lifeCounter;
	private Sprite settingsWheel;

	private Sprite FBLogin;
	private Label FBLabel;

	private bool show;

	/// <summary>
	/// Vertical position of the friends entry. Start overwrites it with 2.65 online or 1.25
	/// offline, and setGameWithFriendsText reuses it to place the label and the request badge.
	/// </summary>
	private float frLabel_hei = 1.65f;

	public InterfaceMainMenu ()
	{
	}

	void OnGUI ()
	{
		// The dev toggle is drawn only when ConnectionManager.isUntouchable is set and the menu
		// animation has finished.
		if (!ConnectionManager.isUntouchable || animator.IsPlaying ()) return;
		float ch = UnityEngine.Screen.height * 0.12f;
		// Sizes scale with screen height. For example, a 1080-pixel screen gives ch = 129.6 and cs
		// = 1.08, so the button is 237.6 pixels wide and starts 259.2 pixels from the right edge.
		float cs = ch / 120;
		string s = Settings.is_clergy_enabled ? "ON!" : "off";
		// The button is 40*cs tall while enabled and only 16*cs while off.
		if (GUI.Button (new Rect (UnityEngine.Screen.width - 240 * cs, 20 * cs, 220 * cs, (Settings.is_clergy_enabled ? 40 : 16) * cs), "Devmode is " + s)) {
			Settings.is_clergy_enabled = !Settings.is_clergy_enabled;
			// The state is persisted under "clergy_rank". Turning it off also drops "cler_server",
			// and Save flushes both changes.
			PlayerPrefs.SetInt ("clergy_rank", Settings.is_clergy_enabled ? 1 : 0);
			if (!Settings.is_clergy_enabled) {
				PlayerPrefs.DeleteKey ("cler_server");
			}
			PlayerPrefs.Save ();
		}
	}


	public static void OpenMainMenu ()
	{
		// The counter only advances while the FB login is incomplete and the network is up. On the
		// third such call it resets to 0, and InterfaceRegFB is shown instead of the menu.
		if (Settings.is_loginFB_complete == 0 && BaseFunctions.IsNetworkAvailable ()) {
			Settings.ask_loginFB += 1;
			
			if (Settings.ask_loginFB == 3) {
				Settings.ask_loginFB = 0;
				Interface.Create<InterfaceRegFB> ();
				return;
			}
		}
		Interface.Create<InterfaceMainMenu> ();
	}


	public static void StartMapLine ()
	{
		// Chained callbacks run login, then catalog loading, then map arrangement. The switch
		// happens only if arrangement succeeded and a main menu is still current, so leaving the
		// menu in the meantime drops the transition.
		ConnectionManager.CallOnLogin ((bool isConnectedNewPlayer) => {
			Catalogs.CallOnLoad (() => {
				Generator.CallOnMapsArrange ((bool is_success) => {
					if (is_success && Interface.currentInterface != null && Interface.currentInterface is InterfaceMainMenu) {
						Interface.toLeft = true;
						Interface.fromLeft = false;
						Interface.Create<InterfaceMapLine> ();
					}
				}, false);
			});
		}, false);
		// The click sound plays at once, before any of the callbacks above complete.
		SoundEffects.menuButton.Play ();
	}


	public static void OpenFriendsMenu ()
	{
		SoundEffects.menuButton.Play ();
		InterfaceFriends.CreateWithFB (null, true);
	}


	void StartTwoPlayersGame ()
	{
		ServerOperations.SendStatisticsEvent (4, 0);
		GmMaster.StartTwoPlayersGame ();
		SoundEffects.menuButton.Play ();
	}
	
	/// <summary>
	/// The flag is per instance, so statistics event 3 is sent once for each main menu instance,
	/// however often decor is opened.
	/// </summary>
	bool alreadyOpened = false; 
	void OpenDecorMenu ()
	{
		if (!alreadyOpened) {
			ServerOperations.SendStatisticsEvent (3, 0);
			alreadyOpened = true;
		}

		Interface.toLeft = true;
		Interface.fromLeft = false;
		Interface.Create<InterfaceDecorLine> ();		SoundEffects.menuButton.Play ();
	}


	void OpenProfile ()
	{
		Interface.fromLeft = false;
		Interface.Create<InterfaceProfile> ();
		SoundEffects.menuButton.Play ();
	}


	void OpenSettings ()
	{
		Interface.Create<InterfaceSettings> ();
		SoundEffects.menuButton.Play ();
	}

	/// <summary>
	/// Offline, a wide screen puts both group strings in one label with a centered 7x1 collider. A
	/// narrow screen splits them across two labels and uses a 6x2 collider raised by 0.5. Online,
	/// pending match requests add a badge with the count.
	/// </summary>
	public void setGameWithFriendsText ()
	{
		// Guards calls made before Start has created the friends label.
		if (friendsLabel != null) {
			if (!World.useInternet) {
				if (Interface.is_wide) {
					friendsLabel.Text = Localization.GetString ("_GAME_GROUP") + Localization.GetString ("_GAME_GROUP2");
					lb_friends_ad.Text = string.Empty;
					bt_friends.transform.localPosition = Vector3.zero;
					bt_friends.SetSize (new Vector3 (7f, 1, 1));
				} else {
					friendsLabel.Text = Localization.GetString ("_GAME_GROUP2");
					lb_friends_ad.Text = Localization.GetString ("_GAME_GROUP");
					bt_friends.transform.localPosition = new Vector3 (0, 0.5f, 0f);
					bt_friends.SetSize (new Vector3 (6f, 2, 1));
				}
			} else {
				friendsLabel.Text = Localization.GetString ("_GAME_FRIENDS");
				if (MatchRequest.countMatchRequests () > 0) {
					Sprite sprt = Sprite.Create(
						friendsLabel.transform.parent,
						(Vector2.one * transform.localScale.x * 0.7f),
						Resources.Load<Material>("Materials/checker"),
						"requestsCount"
					);
					// The label shifts left by 0.5 to leave room for the badge on its right.
					friendsLabel.transform.localPosition = new Vector3(-0.5f, frLabel_hei, 0);
					// Renderer bounds are in world units, so dividing by localScale.x converts the
					// label's half-width to local units. This puts the badge at its right edge.
					sprt.transform.localPosition = new Vector3(friendsLabel.renderer.bounds.extents.x / transform.localScale.x, 0.1f + frLabel_hei, 0);
					// The count label is created once and red, then only has its text refreshed on
					// later calls.
					if(lb_req_count != null) {
						lb_req_count.SetText(MatchRequest.countMatchRequests().ToString());
					}
					else {
						
						lb_req_count = Label.Create (
							sprt.transform,
							new Vector3(0, - 0.12f * transform.localScale.x, -0.1f ),
							MatchRequest.countMatchRequests ().ToString (),
							0.12f * transform.localScale.x,
							"label"
							);
						lb_req_count.SetColor (Color.red);
					}
				}
				
			}


		}
	}


	void Start ()
	{


		// Starting with the inverse forces a mismatch on the first Update, so the online path
		// refreshes ServerNotResponds and the life counter's visibility straight away.
		isConnected = !ConnectionManager.IsConnected;
		
		Interface.toLeft = true;

		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		// The animator takes the incoming direction, then fromLeft is reset to true as the default
		// for the next screen.
		animator.startFromLeft = Interface.fromLeft;
		Interface.fromLeft = true;



		OnlineView.Show(true);
		HotRequestView.Show(true);

		// === .. <serverNotResponds
		ServerNotResponds.Attach(animator.pivots[0].transform);
		// === .. serverNotResponds>

		// === .. <lifeCounter
		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;
		lifeCounter.MakeButton (false, true, null, () => {InterfaceBuyLife.is_back2main_menu = true;});
		// === .. lifeCounter>

		// === .. <settingsWheel
		settingsWheel = Sprite.Create(animator.pivots[8].transform, Vector2.one * 0.45f, Resources.Load("Materials/settings") as Material);
		settingsWheel.SetColor(Settings.buttonColor);
		// === .. settingsWheel>

		if(! SchemsManager.user_scheme.name.Equals(SchemsManager.ins.bg_scheme_name)) {
			SchemsManager.MakeupBackground(SchemsManager.user_scheme);
		}
		
		if (World.useInternet) {

			// === .. <btn_friends
			FBLogin = Sprite.Create (animator.pivots [8].transform, new Vector2 (5, 1) * 0.7f, Resources.Load<Material>("Materials/fb_logo"));
			FBLabel = Label.Create (FBLogin.transform, new Vector3 (0.3f, -0.1f, -0.1f), Localization.GetString ("_FB_BUTTON"), Localization.GetSize ("_FB_BUTTON") * 0.7f);
			FBLabel.SetColor (Settings.buttonColor);
			ButtonCollider.AddToObject (FBLogin.gameObject, new Vector3 (3, 1, 1) * 1.2f, () => {
				Interface.toLeft = false;
				// While disconnected or in soft reset, a tap only blinks the server-not-responding
				// indicator.
				if (!ConnectionManager.IsConnected || ConnectionManager.isSoftReset) MakeBlink (ServerNotResponds.ins.gameObject);
				else OpenFriendsMenu ();
			}, (bool hover) => {
			});
			// === .. btn_friends>

			// === .. <lb_mapsLine
			lb_mapsLine = CreateLabel (2, new Vector3 (0, -0.35f, 0), Localization.GetString ("_GAME_ONLINE"), 0.15f, TextAnchor.MiddleCenter);
			GameObject sbj_lb_mapsLine = Utils.CreateGameObject (lb_mapsLine.transform, new Vector3 (0f, 0.1f, 0f), "lb_mapsLine");
			ButtonCollider.AddToObject (sbj_lb_mapsLine, new Vector3 (6, 1, 1) * 1f, () => {
				if (!ConnectionManager.IsConnected || ConnectionManager.isSoftReset) MakeBlink (ServerNotResponds.ins.gameObject);
				else StartMapLine ();
			}, (bool hover) => {
				SetButtonColor (lb_mapsLine, hover);
			});
			// === .. lb_mapsLine>
		} else {
			// Offline, a blank placeholder takes pivot 3 and the life counter is hidden.
			lb_mapsLine = CreateLabel (3, new Vector3 (0, 0, 0), " ", 0.18f, TextAnchor.MiddleCenter);
			lifeCounter.gameObject.SetActive(false);
		}

		frLabel_hei = World.useInternet ? 2.65f : 1.25f;

		// === .. <friendsLabel
		friendsLabel = CreateLabel (World.useInternet ? 4 : 3, new Vector3 (0, frLabel_hei, 0), string.Empty, 0.15f, TextAnchor.MiddleCenter);
		if (!World.useInternet) {
			lb_friends_ad = CreateLabel (3, new Vector3 (0, 2.15f, 0), string.Empty, 0.15f, TextAnchor.MiddleCenter);
		}
		GameObject sbj_friendsLabel = Utils.CreateGameObject (friendsLabel.transform, new Vector3 (0f, 0.1f, 0f), "bt_friends");
		bt_friends = ButtonCollider.AddToObject (sbj_friendsLabel, new Vector3 (6, 1, 1), () => {
			Interface.toLeft = false;
			if (!World.useInternet) {
				// With no name set, the name picker opens first. action_back is assigned
				// afterwards so the group game starts once the picker returns.
				if(Settings.Name == string.Empty) {
					Interface.Create<InterfaceSelectName>();
					InterfaceSelectName.action_back = () => {
						GmMaster.StartWaitingGroupplayGame();
					};
				}
				else
					GmMaster.StartWaitingGroupplayGame ();
				
			} else {
				if (!ConnectionManager.IsConnected || ConnectionManager.isSoftReset) MakeBlink (ServerNotResponds.ins.gameObject);
				else OpenFriendsMenu ();
			}
		}, (bool hover) => {
			SetButtonColor (friendsLabel, hover);
			if (lb_friends_ad != null) SetButtonColor (lb_friends_ad, hover);
		});
		// === .. friendsLabel>

		setGameWithFriendsText ();

		// === .. <two_players
		twoPlayers = CreateLabel (World.useInternet ? 5 : 4, new Vector3 (0, World.useInternet ? 3.65f : 2.15f, 0), Localization.GetString ("_GAME_2PLAYERS"), 0.15f, TextAnchor.MiddleCenter);
		GameObject sbj_two_players = Utils.CreateGameObject (twoPlayers.transform, new Vector3 (0f, 0.1f, 0f), "two_players");
		ButtonCollider.AddToObject (sbj_two_players, new Vector3 (6, 1, 1) * 1f, () => {
			StartTwoPlayersGame ();
		}, (bool hover) => {
			SetButtonColor (twoPlayers, hover);
		});
		// === .. two_players>

		// === .. <lb_decor
		decorLabel = CreateLabel (6, new Vector3 (0, -0.3f, 0), Localization.GetString ("_MM_DECOR"), 0.1f, TextAnchor.MiddleCenter);
		GameObject sbj_lb_decor = Utils.CreateGameObject (decorLabel.transform, new Vector3 (0f, 0.1f, 0f), "decor");
		ButtonCollider.AddToObject (sbj_lb_decor, new Vector3 (4, 1, 1) * 0.8f, () => {
			OpenDecorMenu ();
		}, (bool hover) => {
			SetButtonColor (decorLabel, hover);
		});
		// === .. lb_decor>

		// === .. <lb_profile
		profileLabel = CreateLabel (7, new Vector3 (0, 0.6f, 0), Localization.GetString ("_PROFILE"), 0.1f, TextAnchor.MiddleCenter);
		GameObject sbj_profile = Utils.CreateGameObject (profileLabel.transform, new Vector3 (0f, 0.1f, 0f), "profile");
		ButtonCollider.AddToObject (sbj_profile, new Vector3 (4, 1, 1) * 0.8f, () => {
			// Unlike the other online buttons, only the connection is checked here; soft reset
			// does not block the profile.
			if (!ConnectionManager.IsConnected) MakeBlink (ServerNotResponds.ins.gameObject);
			else OpenProfile ();
		}, (bool hover) => {
			SetButtonColor (profileLabel, hover);
		});
		// The profile entry exists in both modes but is shown only online.
		profileLabel.gameObject.SetActive (World.useInternet);
		// === .. lb_profile>

		// === .. <btn_SettingsWheel
		GameObject sbj_settingsWheel = Utils.CreateGameObject (settingsWheel.transform, new Vector3 (0f, 0, 0f), "button_Settings");
		ButtonCollider.AddToObject (sbj_settingsWheel, new Vector3 (1.2f, 1, 1) * 1.6f, () => {
			OpenSettings ();
		}, (bool hover) => {
		});
		// === .. btn_SettingsWheel>

		if (Interface.wX > 0 && Interface.wY > 0) UpdateAspect ();
		is_started = true;
	}


	public override void Clear ()
	{
		if (animator != null) {
			// The object is destroyed only after the exit animation finishes, and toLeft gives its
			// direction.
			animator.PlayToEnd (() => {
				Destroy (gameObject);
			}, Interface.toLeft);
		} else {
			Destroy (gameObject);
		}
	}


	public override void UpdateAspect ()
	{
		transform.localScale = Vector3.one * Interface.whk;
		
		// Left margin in local units. For example, wX = 5 and whk = 1 give ml = -4.8.
		float ml = 0.2f - Interface.wX / Interface.whk;
		
		if (Interface.is_wide) {
			// When whk exceeds 2/3, both entries move up by 1.4. For example, whk = 0.75 puts
			// decor at 3.7 and profile at 5.0.
			float addX = Interface.whk > 2.0f / 3 ? 1.4f : 0f;
			if (decorLabel != null) decorLabel.transform.localPosition = new Vector3 (0, 2.3f + addX, 0);
			profileLabel.transform.localPosition = new Vector3 (0, 3.6f + addX, 0);
		} else {
			if (decorLabel != null) decorLabel.transform.localPosition = new Vector3 (0, 2.7f, 0);
			profileLabel.transform.localPosition = new Vector3 (0, 3.9f, 0);
		}
		// Re-runs the friends layout because it depends on Interface.is_wide.
		setGameWithFriendsText ();

		if (lifeCounter != null) {
			lifeCounter.transform.localPosition = new Vector3 (ml + 0.4f, Interface.wY / Interface.whk - 6f - 0.5f, -2);
		}
		
		// The settings wheel and the FB button share the y value 10.4 - wY/whk, near the
		// bottom-left and bottom-right edges.
		settingsWheel.transform.localPosition = new Vector3 (ml + 0.25f, (-Interface.wY + 10.4f * Interface.whk) / Interface.whk, 0f);
		if (FBLogin != null)
			FBLogin.transform.localPosition = new Vector3 ((Interface.wX - 1.8f * Interface.whk) / Interface.whk, (-Interface.wY + 10.4f * Interface.whk) / Interface.whk, 0f);
		
		ServerNotResponds.UpdateAspect ();
	}


	void Update ()
	{

		if (World.useInternet) {
			// The FB button is visible exactly when FB login is absent, and SetActive is called
			// only when the state disagrees.
			if (FBLogin.gameObject.activeSelf == LoginSupervisor.is_fb_loggedin){
				FBLogin.gameObject.SetActive(!LoginSupervisor.is_fb_loggedin);
			}
			
			// Visibility work runs only on a change of connection state, not every frame.
			if (isConnected != ConnectionManager.IsConnected) {
				isConnected = ConnectionManager.IsConnected;
				ServerNotResponds.ins.Update ();
				lifeCounter.gameObject.SetActive(! ServerNotResponds.is_shown);
				// A connection that returns during soft reset is logged out.
				if (ConnectionManager.IsConnected && ConnectionManager.isSoftReset) {
					ConnectionManager.Logout ();
				}
			}
		}
		
		ConnectionManager.CheckReconnect ();
		
		// Back opens the exit screen, but not while the current interface is still animating.
		if (World.BackButtonPressed(BackButtonEnabled) && !currentInterface.animator.animation.isPlaying) {
			Interface.toLeft = false;
			Interface.Create<InterfaceOutGame> ();
		}
	}
}
