/*
 * Builds and runs the friends screen: a vertical column of friend blobs scrolled by touch or mouse
 * wheel, and a round action board beside the selected friend whose buttons change with that
 * friend's relation. Start builds the sprites, the scroll and the per-entry arrays sized to
 * FriendEntry.list. Each Update turns scroll changes into MBallWave waves, moves the blobs, hides
 * the board while waves run and shows it again when they stop. UpdateFButton relays out the board
 * whenever the relation of the selected entry changes. The invite and reject handlers send
 * requests through server calls, or open the buy-life screen first when lives or matches are
 * short.
 */
using UnityEngine;
using System.Collections;

public class InterfaceFriends : Interface
{
	/// <summary>
	/// Parameterless callback type used for the static animation hooks, onCreate and the deferred
	/// actions passed to TryOnAvailablity and waitUntillUpdateLife.
	/// </summary>
	public delegate void Action();
	public static Action action = null;
	/// <summary>
	/// Layer given to every object built here that must render through the crop camera; lazily
	/// created labels and their colliders must be set to it too.
	/// </summary>
	public const int CROPCAMERA_LAYER = 8;

	public const float NAME_TEXT_SIZE = 0.078f;
	public const float map_size = 1.2f;
	/// <summary>
	/// ifc_lbord serves as the intro delay in seconds, the left inset of the scroll lines and the
	/// peak alpha of the selection pulse.
	/// </summary>
	private const float bet_dist = 4.5f;
	private const float infc_shift = 1.0f;
	private const float ifc_lbord = 0.8f;
	private const float ifc_rbord = 0.2f;

	public Label lb_back;
	private Label lb_25chk;
	private Label __lbl_invite;
	/// <summary>
	/// Created on first access, off-screen at (-555,-555), with a 1.4 by 0.8 collider child that
	/// calls menu_inviteFriend and tints the label on hover; UpdateFButton and Clear both read it,
	/// so either can trigger the creation.
	/// </summary>
	private Label lb_invite
	{
		get{
			if (__lbl_invite == null)
			{
				__lbl_invite = CreateLabel(1, new Vector3(-555, -555, 0.0f), "play", NAME_TEXT_SIZE, TextAnchor.MiddleCenter, "lb_invite");
				GameObject lbl_invb = Utils.CreateGameObject(__lbl_invite.transform, new Vector3(0.0f, 0.0f, 0.0f), "lbl_invite");
				ButtonCollider ub = ButtonCollider.AddToObject (lbl_invb, new Vector3(1.4f, 0.8f, 1.0f) * 1.0f, delegate() {
					menu_inviteFriend();
				}, delegate(bool hover) {
					__lbl_invite.SetSharedColor(hover ? Settings.touchedButtonColor : BUTTON_COLOR);
				});
				__lbl_invite.SetColor(BUTTON_COLOR);
				__lbl_invite.gameObject.layer = CROPCAMERA_LAYER;
				lbl_invb.layer = CROPCAMERA_LAYER;
			}
			return __lbl_invite;
		}
	}

	private Label __lbl_reject;
	/// <summary>
	/// Created lazily like lb_invite; its hover tint is suppressed while the selected entry has no
	/// app installed, so the button never lights up for such friends.
	/// </summary>
	private Label lb_reject
	{
		get{
			if (__lbl_reject == null)
			{
				__lbl_reject = CreateLabel(1, new Vector3(-555, -555, 0.0f), "reject", NAME_TEXT_SIZE, TextAnchor.MiddleCenter, "lb_reject");
				GameObject lbl_rejb = Utils.CreateGameObject(__lbl_reject.transform, new Vector3(0.0f, 0.0f, 0.0f), "lbl_reject");
				ButtonCollider ub = ButtonCollider.AddToObject (lbl_rejb, new Vector3(1.4f, 0.8f, 1.0f) * 1.0f, menu_rejectFriend, delegate(bool hover) {
					if (!selected_entry.is_app_installed)
						hover = false;
					__lbl_reject.SetSharedColor(hover ? Settings.touchedButtonColor : BUTTON_COLOR);
				});
				__lbl_reject.SetColor(BUTTON_COLOR);
				__lbl_reject.gameObject.layer = CROPCAMERA_LAYER;
				lbl_rejb.layer = CROPCAMERA_LAYER;
			}
			return __lbl_reject;
		}
	}
	private TimerCounter tcounter;
	public static Color32 TEXT_COLOR = new Color32(255, 255, 255, 255);
	public static Color BUTTON_COLOR = Color.white;
	public static Color32 BET_COLOR = new Color32(255, 255, 255, 255);
	public Transform preview_point;
	private Sprite sp_wline;
	private Transform t_wline;

	/// <summary>
	/// Per-entry name record; UpdateAspect refills longName and clears the flags on each aspect
	/// change so shortening is worked out again.
	/// </summary>
	public class ShortName {
		public string longName;
		public string shortName;
		public bool needShortening;
		public bool isShorted;
		public bool isCalculated;
		/*
		 * Creates shortname container
		 * */
		public ShortName(string _short, string _long, bool _needShortening)
		{
			shortName = _short;
			longName = _long;
			needShortening = _needShortening;
			isShorted = false;
			isCalculated = false;
		}
	}

	public ShortName[] nameSlasher;

	/// <summary>
	/// cval is the index into FriendEntry.list of the selected friend, not its visual index v_idx;
	/// -1 means nothing selected yet.
	/// </summary>
	private int id_spselected = -1;
	/// <summary>
	/// Rest position of each blob in column space, eased toward v_idx * mp_dist in Update; the
	/// array is sized once in Start from the list count.
	/// </summary>
	private Vector3[] map_vpos;
	/// <summary>
	/// Whether each blob was inside the viewport last frame, so the frame it leaves still gets one
	/// last position update and Switch(-1).
	/// </summary>
	private bool[] is_sp_vis;
	private Material mat_white;
	private Sprite sp_hline;
	/// <summary>
	/// Vertical spacing between blobs; scroll values are in entry steps and are multiplied by this
	/// to get world units.
	/// </summary>
	private static float mp_dist = 1.4f;
	private int friend_bet = 25;

	private Sprite sp_selected;
	/// <summary>
	/// Selection pulse progress from 0 to 1; any value at or above 1 stops the pulse.
	/// </summary>
	private float tm_spselected_anim = -1.0f;
	private float savedScreenWidth;

	/// <summary>
	/// dest_val is -1 when no target is pending; only then does cval follow the scroll position in
	/// Update.
	/// </summary>
	public int cval = -1;
	public int dest_val = -1;
	private Vector3 p_spselected_anim;

	public Transform t_board;
	public Sprite sp_board;
	public Sprite sp_2board;

	private Sprite sp_get_checker;

	/// <summary>
	/// Sign gives the board state: positive means growing in (counts down from 1.5), negative means
	/// shrinking out (counts up from -1), zero means idle.
	/// </summary>
	private float tm_board_show = 0.0f;
	private ButtonCollider scrollBCol;
	private Scrolll scroll;
	/// <summary>
	/// Scroll value already turned into waves; Update compares scroll.val against it each frame and
	/// sends the difference to MBallWave.
	/// </summary>
	private float sh_val;

	/// <summary>
	/// Wave currently being fed by scrolling; it is extended while the scroll keeps the same
	/// direction and released once scrolling stops.
	/// </summary>
	private MBallWave crwave = null;

	/// <summary>
	/// Set once a wave or jump is under way; when MBallWave's center stops moving, Update clears it
	/// and shows the board at the new selection.
	/// </summary>
	private bool is_wave_went = false;

	public enum FriendRelation
	{
		Play,
		ComingCall,
		SendedCall,
		Request,
		Invite,
		FirstInvite,
		Unknown
	}
	public FriendEntry c_friend = null;
	public FriendRelation c_relation = FriendRelation.Unknown;
	
	/// <summary>
	/// Entry at cval, or null when cval is out of range, for example -1 before StartSorting or
	/// after the list shrank.
	/// </summary>
	public FriendEntry selected_entry
	{
		get{
			FriendEntry _sfriend = null;
			if (cval >= 0 && cval < FriendEntry.list.Count)
				_sfriend = FriendEntry.list[cval];
			return _sfriend;
		}
	}

	private float tm_anim_coming = ifc_lbord;

	private bool is_anim_comed = false;

	/// <summary>
	/// Set by Clear when the screen is leaving; Update then skips input, connection checks and the
	/// back button.
	/// </summary>
	private bool is_gouot;
	private bool isConnected = true;
	/// <summary>
	/// Highest number of blobs handled in a single frame so far; only used for logging when it
	/// grows.
	/// </summary>
	private int mx_read = 10;

	/// <summary>
	/// Drag handler for the scroll collider; ignored until the intro delay ends. Vertical drag
	/// deltas are added straight to scroll.val, and is_control is held between Began and
	/// Ended/Canceled.
	/// </summary>
	private void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase)
	{
		if (!is_anim_comed)
			return;
		if (_phase == TouchPhase.Began)
			scroll.is_control = true;
		if (_is_moved)
		{
			float shift = _dpos.y;
			scroll.val += shift;
		}
		if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled)
			scroll.is_control = false;
	}

	public static InterfaceFriends.Action tBoardHide_animation = null;
	public static InterfaceFriends.Action inviteFriend_animation = null;
	public static InterfaceFriends.Action inviteFriend_anim_final = null;
	public LifeCounter lifeCounter;

	private void ReturnToMainMenu()
	{
		SoundEffects.menuButton.Play();
		Interface.toLeft = true;
		Interface.fromLeft = false;
		InterfaceMainMenu.OpenMainMenu();
	}

	/// <summary>
	/// Jumps the scroll to a friend's visual slot. Nothing happens for an out-of-range tag or the
	/// already selected one, so UpdateSorted may pass dest_val = -1 safely. Starting a jump hides
	/// the board.
	/// </summary>
	public void ScrollToMap(int btag)
	{
		if (btag > -1 && btag < FriendEntry.list.Count)
		{
			if (btag != cval)
			{
				float c_cval = MBallWave.pos_final();
				if (tm_board_show >= 0.0f)
					tm_board_show = -1.0f;

				scroll.val = FriendEntry.list[btag].v_idx;

				// If waves are still moving, mark the jump as a wave so the board comes back only
				// after the motion stops.
				if (MBallWave.is_moving)
					is_wave_went = true;
			}
		}
	}

	/// <summary>
	/// Forwards to ScrollToMap only when the friends screen is the current interface; otherwise it
	/// does nothing.
	/// </summary>
	public static void ScrollToMapGlobal(int btag)
	{
		if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends)
			(Interface.currentInterface as InterfaceFriends).ScrollToMap(btag);
	}

	public static Action onCreate = null;

	/// <summary>
	/// Handles the main board button. Precedence: an outgoing request still in its repeat delay
	/// only bumps the blob; an incoming request is accepted, or the buy-life screen opens when
	/// lives or matches are short; an installed and online friend gets a server match invite; an
	/// installed but offline friend gets an invitation plus a push notification; anyone else gets a
	/// social invitation.
	/// </summary>
	void menu_inviteFriend()
	{
		Interface.toLeft = true;
		
		FriendEntry _selected = selected_entry;
		
		// Clear any pending final action so an older animation cannot accept a request that no
		// longer applies.
		inviteFriend_anim_final = null;
		if (_selected != null)
		{
			Debug.Log("menu invite Friend: " + _selected.name);
			if (_selected.match_rq != null && _selected.match_rq.is_outsended && _selected.match_rq.is_rep_delay)
			{
				PreordainedFriends.blobOnExist(_selected, delegate(PreordainedFriends.FBlob blob) {
					blob.tm_bump = 0.7f;
				});
			}else
			if (_selected.match_rq != null && !_selected.match_rq.is_outsended)
			{
				// The incoming bet is compared with the current lives; lives take precedence, so
				// scroll type 1 wins over 2 when both are short.
				if (_selected.match_rq.f_bet > Settings.Lives || Settings.Matches < 1)
				{
					if (_selected.match_rq.f_bet > Settings.Lives)
						InterfaceBuyLife.scrollType = 1;
					else
					if (Settings.Matches < 1)
						InterfaceBuyLife.scrollType = 2;

					Interface.fromLeft = false;
					Interface.toLeft = true;

					Interface.Create<InterfaceBuyLife>(true);
					// Both back and complete on the buy-life screen reopen this screen and skip
					// the accept, so the player has to press the button again.
					InterfaceBuyLife.action_back = delegate() {
						Interface.toLeft = false;
						Interface.Create<InterfaceFriends>(true);
					};
					InterfaceBuyLife.action_complete = InterfaceBuyLife.action_back;
					SoundEffects.menuButton.Play();
				}else
				if (inviteFriend_animation != null)
				{
					// When an invite animation is registered, the accept is deferred to
					// inviteFriend_anim_final, which the animation is expected to run at its end.
					inviteFriend_anim_final = delegate() {
						_selected.match_rq.Accept();
					};
					inviteFriend_animation.Invoke();
				}
				else
				{
					_selected.match_rq.Accept();
				}
			}else
			if (_selected.is_app_installed) // make request or invitation
			{
				if (_selected.is_online)
				{
					// Every uid gets a trailing comma, e.g. "a,b,"; the split below drops the
					// empty last piece through the length check.
					string _inv_uid = string.Empty;
					foreach (FriendUID fuid in _selected.uids)
					{
						_inv_uid += fuid.uid + ",";
					}
					// Login first, then the bet check in TryOnAvailablity, which may route through
					// the buy-life screen before the server call runs.
					ConnectionManager.CallOnLogin(delegate(bool isConnectedNewPlayer) {
						TryOnAvailablity(delegate () {
							Debug.Log("Make request 2 friend: " + _inv_uid);
							ServerOperations.InviteFriendToMatch(_inv_uid, GmMaster.player_bid, delegate(string jsonString) {
								if (!jsonString.Equals("OperationFailed"))
								{
									Debug.Log("Request 2 friend sended: " + _inv_uid + ", bid:" + GmMaster.player_bid);
									// One outgoing MatchRequest is made per uid in the invite
									// list, all with the bet just set in TryOnAvailablity.
									string[] _req_uids = _inv_uid.Split(',');
									foreach (string _ruid in _req_uids)
									{
										if (_ruid.Length > 0)
											MatchRequest.Make(_ruid, GmMaster.player_bid, true);
									}
								}
								else
								{
									Debug.Log("Request rejected");
								}
							});
						});
					});
				}
				else
				{
					_selected.SendInvitation();
					if (_selected.uids.Count > 0)
					{
						string p_ids = string.Empty;
						foreach (FriendUID fuid in _selected.uids)
						{
							if (p_ids.Length > 1)
								p_ids += ",";
							p_ids += fuid.uid;
						}
						TryOnAvailablity(delegate() {
							Debug.Log("push it to: " + p_ids + ";   bet: " + GmMaster.player_bid);
							ServerOperations.SendPushNotification(p_ids, Settings.Name, "Go to DotsOut, man!", string.Empty, delegate(string jsonString)	{
								// Once the push call returns, the request is tied to the first uid
								// only and the entry is marked RequestSended; Update clears that
								// mark when the request's repeat delay ends.
								MatchRequest _new_rqs = MatchRequest.Make(_selected.uids[0].uid, GmMaster.player_bid, true);
								_selected.SetMatch(_new_rqs);
								_selected.fmessage = FriendEntry.FriendMessage.RequestSended;
								_selected.UpdateGUIStatus();
								Debug.Log("MatchRequest to: " + _selected + ";   mess: " + _selected.fmessage);
							});
						});
					}
				}
				if (inviteFriend_animation != null)
					inviteFriend_animation.Invoke();
			}else
			{
				Debug.Log("Player without DB id, invite with social net...");
				_selected.SendInvitation();
				if (inviteFriend_animation != null)
					inviteFriend_animation.Invoke();
			}
		}
	}

	/// <summary>
	/// Rejects an incoming or outgoing match request: tells the server, deletes the request, clears
	/// the message, re-sorts the list, refreshes the blob and reselects within range. With no
	/// request it does nothing.
	/// </summary>
	void menu_rejectFriend()
	{
		FriendEntry _selected = selected_entry;
		inviteFriend_anim_final = null;
		if (_selected != null)
		{
			if (_selected.match_rq != null)
			{
				ServerOperations.RejectFriendInvition(_selected.match_rq.f_uid, delegate(string res) {
				});
				_selected.match_rq.delete();
				_selected.fmessage = FriendEntry.FriendMessage.None;
				FriendEntry.SortListByStatus();
				PreordainedFriends.blobOnExist(_selected, delegate(PreordainedFriends.FBlob blob) {
					blob.MessageUpdate();
				});

				// Passing -1 keeps cval but clamps it, since sorting may have changed the list.
				UpdateSelectedMap(-1);
				if (inviteFriend_animation != null)
					inviteFriend_animation.Invoke();
			}
		}
	}

	/// <summary>
	/// Opens the friends screen only after a successful login and a friends-permission login; act
	/// is stored in onCreate and run at the start of Start. Any failure goes to the main menu when
	/// requested. No screen is made while GmMaster.ins exists.
	/// </summary>
	public static void CreateWithFB(InterfaceFriends.Action act = null, bool is_mainmenu_on_failure = true)
	{
		Debug.Log("CreateWithFB..");

		ConnectionManager.CallOnLogin(delegate(bool isConnectedNewPlayer) {
			Debug.Log("CallOnLogin, isConnectedNewPlayer: " + isConnectedNewPlayer);
			if (isConnectedNewPlayer)
			{
				LoginSupervisor.LoginFB(delegate(FacebookComponent.TransactionResult openingResult) {
					Debug.Log("On LoginFB..: " + openingResult + ";  use_friends: " + LoginSupervisor.is_fb_use_friends);
					if (openingResult == FacebookComponent.TransactionResult.Success && LoginSupervisor.is_fb_use_friends)
					{
						if (GmMaster.ins == null)
						{
							onCreate = act;
							Interface.Create<InterfaceFriends>(true);
						}
					}else
					{
						CreateWithFBFailure(is_mainmenu_on_failure);
					}
				}, true);
			}else
			{
				CreateWithFBFailure(is_mainmenu_on_failure);
			}
		}, false);
	}

	/*
	 * if failed.. going mainmenu
	 * */
	static void CreateWithFBFailure(bool is_mainmenu_on_failure)
	{
		if (is_mainmenu_on_failure && GmMaster.ins == null)
			Interface.Create<InterfaceMainMenu>(true);
	}

	/// <summary>
	/// Sets the match bid, a prize of twice the bet (25 gives 50) and one match use, then runs the
	/// action if the player can afford it. Otherwise it opens the buy-life screen, whose complete
	/// callback reopens this screen with the action queued as onCreate, while back reopens it
	/// without one.
	/// </summary>
	private void TryOnAvailablity(InterfaceFriends.Action _act)
	{
		GmMaster.player_bid = friend_bet;
		GmMaster.player_prize = friend_bet * 2;
		GmMaster.use_match = 1;
		if (friend_bet > Settings.Lives || Settings.Matches < 1)
		{
			if (friend_bet > Settings.Lives)
				InterfaceBuyLife.scrollType = 1;
			else
			if (Settings.Matches < 1)
				InterfaceBuyLife.scrollType = 2;

			Interface.fromLeft = false;
			Interface.toLeft = true;

			Interface.Create<InterfaceBuyLife>(true);
			InterfaceBuyLife.action_back = delegate() {
				Interface.toLeft = false;
				CreateWithFB(null, true);
			};
			InterfaceBuyLife.action_complete = delegate() {
				Interface.toLeft = false;
				CreateWithFB(_act, true);
			};
		}else
		{
			_act();
		}
	}

	/// <summary>
	/// Setup order matters: the animator pivots must exist before anything is attached to them, and
	/// UpdateAspect runs last because it positions lb_back, the life counter, both lines, the
	/// scroll collider and the board.
	/// </summary>
	void Start()
	{
		Interface.fromLeft = true;
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;

		// An active hot request is accepted before the view is hidden, so opening this screen does
		// not drop it.
		if (HotRequestView.is_active)
			HotRequestView.AcceptRequest();
		HotRequestView.Show(false);

		// Consumed once so a deferred action from CreateWithFB or TryOnAvailablity runs only on
		// the next creation.
		if (onCreate != null)
		{
			onCreate();
			onCreate = null;
		}

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_allLeft = true;
		lifeCounter.is_show_mining = true;
		lifeCounter.MakeButton(false, true, delegate() {
			Interface.toLeft = false;
			Interface.Create<InterfaceFriends>(true);
		}, null);

		preview_point = new GameObject("preview").transform;
		preview_point.gameObject.layer = CROPCAMERA_LAYER;
		preview_point.parent = animator.pivots[4].transform;
		preview_point.localPosition = new Vector3(0.0f, 2.0f, map_size);

		lb_back = CreateLabel(6, new Vector3(0.0f - infc_shift, 1.0f, 0.0f), Localization.GetString("_MENU"), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject lbl_back = Utils.CreateGameObject(lb_back.transform, new Vector3(0.0f, 0.0f, 0.0f), "lb_back");
		ButtonCollider bc = ButtonCollider.AddToObject (lbl_back, new Vector3(3.0f, 1.0f, 1.0f), ReturnToMainMenu, delegate(bool hover) {
			SetButtonColor(lb_back, hover);
		});

		sp_wline = Sprite.Create(preview_point, new Vector3(2.5f, 0.0f, 0.0f), new Vector2(0.05f, 50.0f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_wline.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.999f));
		t_wline = new GameObject("t_wline").transform;
		t_wline.gameObject.layer = CROPCAMERA_LAYER;
		t_wline.parent = sp_wline.transform;
		t_wline.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

		PreordainedFriends.Hide();
		// Blobs are parented under t_wline, so they scroll and scale with the vertical line.
		PreordainedFriends.Show(t_wline);

		sp_hline = Sprite.Create(preview_point, new Vector3(2.5f, 0.0f, map_size), new Vector2(4.3999996f, 0.05f * 1.0f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_hline.SetPivot(new Vector2(1.0f, 0.5f));
		sp_hline.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.999f));

		// Selection pulse sprite; it starts far off-screen at x 555 and is scaled and faded by
		// Update.
		sp_selected = Sprite.Create(t_wline, new Vector3(555.0f, 0.0f, map_size), Vector2.one, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		sp_selected.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

		int _scount = FriendEntry.list.Count;

		// Range is 0 to count-1 in entry steps, so scroll.val maps directly to a visual index; an
		// empty list gives a range of 0.
		scroll = Scrolll.create(sp_wline.transform, _scount - 1 < 0 ? 0 : _scount - 1, 0.0f, 0.0f);
		scroll.snap_steps = _scount - 1;
		scroll.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		scroll.exc_top = 0.3f;
		scroll.exc_bottom = 0.3f;

		scrollBCol = ButtonCollider.AddToObject (scroll.gameObject, new Vector3(11.5f, 20.0f, 1.0f), null, null);
		scrollBCol.is_onlybutton = false;
		scrollBCol.watch = scroll_move;

		// The wave system gets the viewport height in entry steps as a callback, so later camera
		// changes are followed.
		MBallWave.initialize(_scount, delegate() { return InterfaceCamera.worldSpace.y / mp_dist; });

		mat_white = new Material(Resources.Load("Materials/checker") as Material);
		mat_white.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		map_vpos = new Vector3[_scount];

		is_sp_vis = new bool[_scount];
		nameSlasher = new ShortName [_scount];
		// Every slot starts far below the view at y -555 so blobs ease in once StartSorting
		// assigns real targets.
		for (int btn = 0; btn < _scount; btn++) {
			nameSlasher[btn] = new ShortName(string.Empty, string.Empty, false);
			map_vpos[btn] = new Vector3(0.0f, -555.0f, 0.0f);
		}

		tm_anim_coming = ifc_lbord;
		is_anim_comed = false;

		t_board = new GameObject("t_board").transform;
		t_board.gameObject.layer = CROPCAMERA_LAYER;
		t_board.parent = preview_point;
		t_board.localPosition = new Vector3(555.0f, 0.0f, 0.0f - 0.5f);

		sp_board = Sprite.Create(t_board, Vector3.zero, Vector2.one * 1.5f * map_size, "Textures/white", "Added/VertexColoredAlpha", "sp_board");
		sp_board.is_soft_circle = true;
		sp_board.soft_circle_scnt = 47;
		sp_board.soft_circle_bsize = 0.01f;

		Sprite sp_board_bk = Sprite.Create(sp_board.transform, new Vector3(0.0f, 0.0f, 0.01f), Vector2.one * 1.55f * map_size, "Textures/white", "Added/VertexAlpha", "sp_board_bk");
		sp_board_bk.is_soft_circle = true;
		sp_board_bk.soft_circle_scnt = 47;
		sp_board_bk.soft_circle_bsize = 0.01f;
		sp_board_bk.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

		lb_25chk = Label.Create(sp_board.transform, new Vector3(0.0f, 0.0f - 0.42f , 0.0f - 0.1f), "25   \\ ", NAME_TEXT_SIZE, "lb_25chk");
		lb_25chk.SetAnchor(TextAnchor.MiddleCenter);
		lb_25chk.SetColor(new Color32(247, 247, 247, 255));

		sp_2board = Sprite.Create(t_board, Vector3.zero, Vector2.one * 1.5f * map_size, "Textures/white", "Added/VertexColoredAlpha", "sp_2board");
		sp_2board.is_soft_circle = true;
		sp_2board.soft_circle_scnt = 47;
		sp_2board.soft_circle_bsize = 0.01f;
		
		Sprite sp_2board_bk = Sprite.Create(sp_2board.transform, new Vector3(0.0f, 0.0f, 0.01f), Vector2.one * 1.55f * map_size, "Textures/white", "Added/VertexAlpha", "sprite");
		sp_2board_bk.is_soft_circle = true;
		sp_2board_bk.soft_circle_scnt = 47;
		sp_2board_bk.soft_circle_bsize = 0.01f;
		sp_2board_bk.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

		sp_get_checker = Sprite.Create(sp_board.transform, Vector2.one * 0.34f, Resources.Load("Materials/heart") as Material, "sp_get_checker");

		p_spselected_anim = sp_board.transform.position;

		tcounter = Utils.Create<TimerCounter>(sp_board.transform, new Vector3(0.0f, 5.0f, 0.0f - 0.5f), "wait_timer");
		tcounter.transform.localPosition = new Vector3(0.0f, 0.0f, -0.4f);
		tcounter.is_passive = true;

		UpdateAspect();
		// The board is hidden by a tiny scale and an off-screen position until the first wave
		// settles and Update shows it.
		t_board.localScale = Vector3.one * 0.001f;
		t_board.localPosition = new Vector3(-555, -555, -555);

		is_started = true;

		if (afterStart != null)
			afterStart();
	}

	/// <summary>
	/// Runs once when the intro delay ends. Picks a default selection, then sets sh_val to count +
	/// 10 so the next Update sees a large gap and starts one wave. With 5 friends and the selection
	/// at v_idx 4: sh_val 15, wave size 4 - 15 = -11.
	/// </summary>
	private void StartSorting()
	{
		Debug.Log("Start Sorting, cval: " + cval);
		is_wave_went = true;
		if (cval < 0 && FriendEntry.list.Count > 0)
			cval = FriendEntry.iByVIdx(FriendEntry.list.Count - 1);

		int _scount = FriendEntry.list.Count;
		if (_scount > 0)
		{
			scroll.val = FriendEntry.list[cval].v_idx;
			sh_val = _scount + 10;
			MBallWave.gshift = -(sh_val);
			for (int stun = 0; stun < _scount; stun++) 
				map_vpos[stun] = new Vector3(0.0f, FriendEntry.list[stun].v_idx * mp_dist, 0.0f - 0.1f);

			UpdateSelectedMap();
		}
	}

	/// <summary>
	/// Per-frame driver. Order matters: waves are started from scroll changes, the board is shown
	/// when waves stop, blob positions are worked out, then selection, button layout and the board
	/// scale animation follow.
	/// </summary>
	void Update()
	{
		Color c_board_white = ColoredBackground.GetCurrentColor();

		if (sp_board != null)
			sp_board.renderer.material.color = c_board_white;
		if (sp_2board != null)
			sp_2board.renderer.material.color = c_board_white;

		// The board exists only while there are friends to act on.
		if (FriendEntry.list.Count > 0)
		{
			if (!t_board.gameObject.activeSelf)
				t_board.gameObject.SetActive(true);
		}else
		{
			if (t_board.gameObject.activeSelf)
				t_board.gameObject.SetActive(false);
		}

		float c_val = scroll.val;
		if (sh_val != c_val)
		{
			float wave_size = c_val - sh_val;
			// A new wave is started when there is none, the old one is finished, or the scroll
			// direction reversed; otherwise the current wave grows by the delta. E.g. a wave of +2
			// followed by a delta of +0.5 becomes +2.5.
			if (crwave == null || crwave.is_finished || (wave_size < 0.0f && crwave.wsize > 0.0f) || (wave_size > 0.0f && crwave.wsize < 0.0f))
			{
				if (crwave != null)
					crwave.is_released = true;
				crwave = MBallWave.LetTheWave(wave_size);
				// Only the first wave of a scroll gesture hides the board and fires the hide hook;
				// later waves in the same gesture do not.
				if (!is_wave_went)
				{
					if (tm_board_show >= 0.0f)
						tm_board_show = -1.0f;
					
					is_wave_went = true;
					if (tBoardHide_animation != null)
						tBoardHide_animation.Invoke();
				}
			}else
			{
				crwave.is_released = false;
				crwave.SetSize(crwave.wsize + wave_size);
			}
			sh_val = c_val;
		}else
		{
			if (crwave != null)
				crwave.is_released = true;
		}

		// Waves have settled: grow the board in, place it, restart the selection pulse at the
		// selected blob.
		if (is_wave_went && !MBallWave.is_center_moving)
		{
			is_wave_went = false;
			tm_board_show = 1.5f;
			t_board.gameObject.SetActive(true);
			UpdateTBoardPosition();
			tm_spselected_anim = 0.0f;
			p_spselected_anim = FriendEntry.list.Count > 0 ? PreordainedFriends.blob(cval).transform.position : Vector3.zero;
		}

		// While leaving, if another friends screen is already current or coming, stop here so this
		// copy does not drive the shared static MBallWave state.
		if (is_gouot)
		{
			if (Interface.comingInterface != null && Interface.comingInterface is InterfaceFriends
			    || Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends) return;
		}

		MBallWave.UpdateWaves();
		float[] c_transposition = MBallWave.GetTransposition(FriendEntry.list.Count);
		if (cval > -1 && tm_spselected_anim < 1.0f)
		{
			// Pulse runs about 0.53 s (1 / 1.9); scale goes from 1.3 to 2.6 while alpha fades from
			// 0.8 to 0.
			tm_spselected_anim += Time.deltaTime * 1.90f;
			sp_selected.transform.localScale = Vector3.one * (1.3f + (tm_spselected_anim) * 1.3f);
			sp_selected.SetColor(new Color(1.0f, 1.0f, 1.0f, ifc_lbord * (1.0f - tm_spselected_anim)));
		}

		// Rest positions move at most 18 units per second toward their slot, so re-sorted blobs
		// slide instead of jumping.
		float c_movedown_val = 18.0f * Time.deltaTime;
		if (is_anim_comed)
		{
			for (int utc = 0; utc < map_vpos.Length; utc++)
			{
				float c_movedown_dz = (FriendEntry.list[utc].v_idx * mp_dist) - map_vpos[utc].y;
				if (c_movedown_dz > c_movedown_val)
					c_movedown_dz = c_movedown_val;
				else if (c_movedown_dz < -c_movedown_val)
					c_movedown_dz = -c_movedown_val;
				map_vpos[utc].y += c_movedown_dz;
			}
		}

		int is_OnViewport = 0;
		for (int n = 0; n < FriendEntry.list.Count; n++) {
			// The on-screen position is the rest position plus the wave offset for that entry's
			// visual index, both scaled by mp_dist.
			Vector3 c_map_z = map_vpos[n] + new Vector3(0.0f, c_transposition[FriendEntry.list[n].v_idx] * mp_dist, 0.0f);

			// Visible means within 9 units of the center, half of an 18-unit band.
			bool is_vis = Mathf.Abs(c_map_z.y) < 18.0f / 2.0f;
			if (is_vis || is_sp_vis[n])
			{
				PreordainedFriends.FBlob blob = PreordainedFriends.blob(n);
				blob.transform.localPosition = c_map_z;
				is_sp_vis[n] = is_vis;
				if (!is_vis)
				{
					blob.Switch(-1);
				}
				is_OnViewport++;
			}

			if (is_OnViewport > mx_read)
			{
				mx_read = is_OnViewport;
				Debug.Log("Nex mx visible: " + mx_read);
			}
		}

		if (!is_anim_comed)
		{
			tm_anim_coming -= Time.deltaTime;
			if (tm_anim_coming <= 0.0f)
			{
				is_anim_comed = true;
				StartSorting();
			}
		}

		// With no pending target and the board not shrinking, the selection follows the integer
		// part of the scroll value, mapped from visual index to list index.
		if (dest_val < 0 && cval >= 0)
		{
			if (tm_board_show >= 0.0f)
			{
				int b_cval = FriendEntry.iByVIdx((int)scroll.val);
				if (b_cval >= 0 && b_cval < FriendEntry.list.Count && cval != b_cval)
				{
					cval = b_cval;
					UpdateSelectedMap(cval);
				}
			}
		}

		// The button layout is rebuilt only when the selected entry or its relation changes.
		if (c_friend != selected_entry)
		{
			c_friend = selected_entry;
			c_relation = RelationOf(c_friend);
			UpdateFButton();
		}else
		{
			FriendRelation _rel = RelationOf(c_friend);
			if (c_relation != _rel)
			{
				c_relation = _rel;
				UpdateFButton();
			}
		}

		float k_div = 2.0f;
		// Growing: scale = (1 - t*0.9)*2 clamped to [0.001, 1]. At t 1.5 it is clamped to 0.001,
		// at t 1.0 it is 0.2, at t 0.5 it is 1, so the board stays hidden for about 0.14 s and
		// then pops in.
		if (tm_board_show > 0.0f)
		{
			tm_board_show -= Time.deltaTime * 2.8f;
			if (tm_board_show < 0.0f)
				tm_board_show = 0.0f;
			float _sval = (1.0f - tm_board_show * 0.9f) * k_div;
			if (_sval > 1.0f)
				_sval = 1.0f;
			if (_sval < 0.001f)
				_sval = 0.001f;
			t_board.localScale = Vector3.one * _sval;
		}else
		if (tm_board_show < 0.0f)
		{
			tm_board_show += Time.deltaTime * 2.8f;
			if (tm_board_show >= 0.0f)
			{
				tm_board_show = 0.0f;
				t_board.gameObject.SetActive(false);
			}
			float _sval = -(tm_board_show * k_div + 1.0f);
			if (_sval < 0.001f)
				_sval = 0.001f;
			t_board.localScale = Vector3.one * _sval;
		}

		if (is_gouot) return;

		for (int i = 0; i < FriendEntry.list.Count; i++)
		{
			FriendEntry cfriend = FriendEntry.list[i];
			// Sent-call, request and invite marks are cleared once the request's repeat delay has
			// ended, and the board is refreshed if that friend is selected.
			if (cfriend.fmessage == FriendEntry.FriendMessage.CallSended || cfriend.fmessage == FriendEntry.FriendMessage.RequestSended || cfriend.fmessage == FriendEntry.FriendMessage.InviteSended)
			{
				if (cfriend.match_rq != null)
				{
					if (!cfriend.match_rq.is_rep_delay)
					{
						cfriend.fmessage = FriendEntry.FriendMessage.None;
						if (cfriend == selected_entry)
							UpdateSelectedMap();
						cfriend.UpdateGUIStatus();
					}
				}
			}
		}

		scroll.val += World.GetMouseWheel();

		// Losing the connection or entering a soft reset leaves for the main menu.
		if (!(ConnectionManager.IsConnected && !ConnectionManager.isSoftReset))
		{
			Interface.toLeft = true;
			Interface.fromLeft = false;
			Interface.Create<InterfaceMainMenu>(true);
		}

		if (World.BackButtonPressed(BackButtonEnabled))
			ReturnToMainMenu();
	}

	/// <summary>
	/// Rescales the whole interface by whk and places the UI against the screen edges in unscaled
	/// units; it also marks every name for shortening again and widens the scroll collider to
	/// (wX/whk*4/3 - 0.2)*2.
	/// </summary>
	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * Interface.whk;
		float _x = Interface.wX / Interface.whk;
		lb_back.transform.localPosition = new Vector3(0.0f - 0.2f + _x - lb_back.renderer.bounds.size.x * 0.5f / Interface.whk, 0.0f - Interface.wY / Interface.whk + 6.0f + 0.5f, 0.0f);
		if (lifeCounter != null)
			lifeCounter.transform.localPosition = new Vector3(0.0f - 0.2f + _x - lifeCounter.getWidth() * 0.5f, Interface.wY / Interface.whk - 6.0f - 0.5f, 0.0f);
		UpdateTBoardPosition();
		sp_wline.transform.localPosition = new Vector3(ifc_lbord - Interface.wX / Interface.whk, 0.0f, 0.0f);
		sp_hline.transform.localPosition = new Vector3(ifc_lbord - Interface.wX / Interface.whk, 0.0f, 0.5f);
		for(int n = 0; n < FriendEntry.list.Count; n++)
		{
			string _nm = FriendEntry.list[n].name;
			nameSlasher[n].longName = _nm;
			nameSlasher[n].needShortening = false;
			nameSlasher[n].isShorted = false;
			nameSlasher[n].isCalculated = false;
		}

		scrollBCol.SetSize(new Vector3((Interface.wX / Interface.whk * 4.0f / 3.0f - ifc_rbord) * 2.0f, 20.0f, 1.0f));
	}

	private void UpdateTBoardPosition()
	{
		float c_wx = InterfaceCamera.worldSpace.x;
		float c_wy = InterfaceCamera.worldSpace.y;
		// In landscape the x offset is divided by the width-to-height ratio of the camera space;
		// in portrait the ratio is 1.
		float _ratio = Screen.width > Screen.height ? c_wx / c_wy : 1.0f;
		// The board is left in place while a wave is pending, since Update places it again when
		// the wave settles.
		if (!is_wave_went)
			t_board.localPosition = new Vector3(0.0f - 0.2f + c_wx / _ratio - sp_board.renderer.bounds.size.x * 0.5f / t_board.localScale.x / _ratio, 0.0f, 0.0f - 0.8f);
	}

	/*
	 * Updates the selected map
	 * **/
	public void UpdateSelectedMap(int n_cval = -1)
	{
		// Clamps cval into [0, Count-1] and clears dest_val, which lets Update's scroll-follow
		// logic drive the selection again. -1 keeps the current cval.
		if (FriendEntry.list.Count == 0)
			return;

		if (n_cval > -1)
			cval = n_cval;

		if (cval >= FriendEntry.list.Count)
			cval = FriendEntry.list.Count - 1;
		if (cval < 0)
			cval = 0;
		FriendEntry _sel = FriendEntry.list[cval];

		dest_val = -1;
	}

	/*
	 ** Update current button
	 ** **/
	public void UpdateFButton()
	{
		// Resets the common layout first, with off-screen labels and the second board hidden, then
		// each relation branch shows only what it needs.
		sp_get_checker.gameObject.SetActive(false);
		sp_board.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		sp_board.transform.localScale = Vector3.one;
		lb_invite.transform.parent = sp_board.transform;
		lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f-0.08f, 0.0f-0.1f);
		lb_invite.transform.localScale = Vector3.one;
		lb_invite.SetSize(NAME_TEXT_SIZE * 0.92f);
		lb_reject.transform.localPosition = new Vector3(-555, -555, 0.0f);
		sp_2board.gameObject.SetActive(false);
		lb_25chk.visible = false;

		float _wait_time = -1.0f;

		if (c_relation == FriendRelation.Play)
		{
			lb_invite.SetText(Localization.GetString("_F_PLAY"));
			// The bet shown and later used by TryOnAvailablity comes from the catalog, defaulting
			// to 25.
			friend_bet = Catalogs.Values.Val("RequestFriendBet", 25);
			if (Settings.AB_type == 12)
			{
				lb_25chk.visible = false;
				lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f-0.05f, 0.0f - 0.1f);
				lb_25chk.SetText("");
				sp_get_checker.gameObject.SetActive(false);
			}else
			{
				lb_25chk.visible = true;
				lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f + 0.11f, 0.0f - 0.1f);
				lb_25chk.SetText("" + friend_bet + "   \\ ");
				sp_get_checker.gameObject.SetActive(true);
				sp_get_checker.transform.localPosition = new Vector3(0.0f + 0.27f, 0.0f - 0.34f, 0.0f - 0.1f);
			}
		}else
		if (c_relation == FriendRelation.ComingCall)
		{
			// An incoming call splits the board in two: play above at 0.9 scale and a second board
			// with reject below.
			sp_board.transform.localPosition = new Vector3(0.0f, 0.0f + 0.60f, 0.0f);
			sp_board.transform.localScale = Vector3.one * 0.9f;
			lb_invite.SetText(Localization.GetString("_F_PLAY"));
			lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f + 0.11f, 0.0f - 0.1f);
			sp_2board.gameObject.SetActive(true);
			sp_2board.transform.localPosition = new Vector3(0.0f, 0.0f - 0.60f, ifc_rbord);
			sp_2board.transform.localScale = Vector3.one * 0.9f;
			lb_reject.transform.parent = sp_2board.transform;
			lb_reject.SetText(Localization.GetString("_F_REJECT"));
			lb_reject.transform.localPosition = new Vector3(0.0f, 0.0f - 0.08f, 0.0f - 0.1f);
			lb_reject.transform.localScale = Vector3.one;
			friend_bet = Catalogs.Values.Val("RequestFriendBet", 25);
			lb_25chk.visible = true;
			lb_25chk.SetText("" + friend_bet + "   \\ ");
			sp_get_checker.gameObject.SetActive(true);
			sp_get_checker.transform.localPosition = new Vector3(0.0f + 0.27f, 0.0f - 0.34f, 0.0f - 0.1f);
		}else
		if (c_relation == FriendRelation.SendedCall)
		{
			// Timer length is the request's repeat delay plus one second; it is shown only when
			// positive.
			if (c_friend != null && c_friend.match_rq != null)
				_wait_time = c_friend.match_rq.repeat_delay + 1.0f;
			lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f - 0.08f, 0.0f - 0.1f);
			lb_invite.SetText("");
		}else
		if (c_relation == FriendRelation.Request)
		{
			lb_invite.SetText(Localization.GetString("_F_REQUEST"));
		}else
		if (c_relation == FriendRelation.Invite || c_relation == FriendRelation.FirstInvite)
		{
			lb_invite.SetText(Localization.GetString("_F_INVITE"));
			if (c_relation == FriendRelation.FirstInvite)
			{
				// The first invite reuses the reject label as a prize caption on the main board,
				// so lb_reject has no button meaning in this state.
				lb_reject.transform.parent = sp_board.transform;
				lb_reject.SetText("+" + Catalogs.Values.Val("FBFriendPrize", 100) + "   \\");
				lb_reject.transform.localScale = Vector3.one;
				lb_invite.transform.localPosition = new Vector3(0.0f, 0.0f + 0.21f, 0.0f - 0.1f);
				lb_reject.transform.localPosition = new Vector3(0.0f, 0.0f - 0.32f, 0.0f - 0.1f);
				sp_get_checker.gameObject.SetActive(true);
				sp_get_checker.transform.localPosition = new Vector3(0.0f + 0.47f, 0.0f - 0.24f, 0.0f - 0.1f);
			}
		}else
		{
			lb_invite.transform.localPosition = new Vector3(-555, -555, 0.0f);
		}
		if (_wait_time > 0.0f)
		{
			tcounter.Show(delegate() { 
							tcounter.Stop(); 
						  }, MatchRequest.wait_tm, _wait_time);
		}else
		{
			tcounter.StopImmediate();
		}
	}

	/// <summary>
	/// Called after the list is re-sorted. If waves are idle, it snaps the scroll and the wave
	/// shift to the selected entry's new slot without starting a wave; a non-empty uid reselects
	/// only when it belongs to the selected entry. Otherwise it retries the pending dest_val
	/// through ScrollToMap.
	/// </summary>
	public static void UpdateSorted(string _uid = "")
	{
		if (Interface.currentInterface != null && Interface.currentInterface is InterfaceFriends)
		{
			InterfaceFriends id_fl = Interface.currentInterface as InterfaceFriends;
			Debug.Log("Update Sorted: " + id_fl.cval);
			if (!MBallWave.is_moving && id_fl.scroll != null)
			{
				int _cval = id_fl.cval;
				if (_cval >= 0 && _cval < FriendEntry.list.Count)
				{
					float c_cval = MBallWave.pos_final();
					id_fl.scroll.val = FriendEntry.list[_cval].v_idx;

					id_fl.sh_val = id_fl.scroll.val;
					MBallWave.gshift = -id_fl.sh_val;

					if (_uid.Length > 0)
					{
						if (FriendEntry.list[_cval].isUIDinEntry(_uid))
							id_fl.UpdateSelectedMap();	
					}else
					{
						id_fl.UpdateSelectedMap(_cval);
					}
				}
			}else id_fl.ScrollToMap(id_fl.dest_val);
		}
	}

	/// <summary>
	/// An existing request decides the relation when it is incoming, or outgoing and still in
	/// repeat delay; otherwise online, app installed and app invited are checked in that order, and
	/// FirstInvite is the fallback. A null friend gives Unknown.
	/// </summary>
	public FriendRelation RelationOf(FriendEntry friend)
	{
		FriendRelation _st = FriendRelation.Unknown;
		if (friend != null)
		{
			if (friend.match_rq != null && (!friend.match_rq.is_outsended || friend.match_rq.is_rep_delay))
				_st = friend.match_rq.is_outsended ? FriendRelation.SendedCall : FriendRelation.ComingCall;
			else
			if (friend.is_online)
				_st = FriendRelation.Play;
			else
			if (friend.is_app_installed)
				_st = FriendRelation.Request;
			else
			if (friend.is_app_invited)
				_st = FriendRelation.Invite;
			else
				_st = FriendRelation.FirstInvite;
		}
		return _st;
	}

	public void waitUntillUpdateLife(InterfaceFriends.Action afterUpdate)
	{
		// Shows the balance with the bid already taken off while the real life update is pending.
		lifeCounter.fake_lives = Settings.Lives - GmMaster.player_bid;
		lifeCounter.MakeBlink();
		lifeCounter.waitUntilUpdateLife(delegate() {
			StartCoroutine(DelayAfterChipsUpdate(afterUpdate)); // so others can get data about updated balance
		});
	}

	/// <summary>
	/// Waits half a second after the life update before running the callback.
	/// </summary>
	private IEnumerator DelayAfterChipsUpdate(InterfaceFriends.Action afterUpdate)
	{
		yield return new WaitForSeconds(0.5f);
		afterUpdate();
	}

	/// <summary>
	/// Disables the invite buttons, marks the screen as leaving, plays the exit animation when an
	/// animator exists and destroys the object after it, then clears the shared wave state.
	/// </summary>
	public override void Clear ()
	{
		ButtonCollider.StunButtonsOnChildren(lb_invite.transform);

		is_gouot = true;
		if (animator != null)
		{
			animator.PlayToEnd(delegate() {
				Destroy(this.gameObject);
			}, Interface.toLeft);
		}else
			Destroy(this.gameObject);

		MBallWave.Clear();
	}

	void OnDestroy()
	{
		// Takes down the blobs that were attached under t_wline.
		PreordainedFriends.Hide(t_wline);
		SchemsManager.RemoveBGInterface(this);
	}
}
