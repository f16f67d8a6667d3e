/*
 * Runs a vertical level-select screen whose scroll slots hold either playable maps or paywalls,
 * with a preview board and action labels at the side. Start builds the labels, buttons and board
 * sprites, and the mredirect table that turns a scroll slot into a map index or a negative paywall
 * marker. Update then feeds scroll changes into MBallWave, places the slot blobs each frame and
 * runs the timed show, hide, blink, lock and level-up animations. A selection settles through
 * UpdateSelectedMap, which rewrites the labels and the board for the slot in cval; the play,
 * unlock and purchase handlers read that same cval. Static fields such as plevel, level_starting,
 * level_available and life_count outlive each instance, so a rebuilt screen can tell that the
 * player level changed and play the level-up sequence.
 */
using UnityEngine;
using WinPlugin;

public class InterfaceMapLine : Interface
{
    /// <summary>
    /// Scale of the preview board and its checkers, also used as the z offset of the preview
    /// objects.
    /// </summary>
    private const float map_size = 1.2f;
    private const float infc_shift = 1f;
    public const float sz_map_ltl = 0.63f;
    /// <summary>
    /// Besides its name, this also serves as the intro delay in seconds, the initial checker grid
    /// step and the starting alpha of the selection flash.
    /// </summary>
    public const float sz_map_big = 0.8f;
    /// <summary>
    /// Left margin of the label column in local units; the blink animations in Update reuse it as
    /// their amplitude.
    /// </summary>
    private const float ifc_lbord = 0.2f;
    /// <summary>
    /// Distance of the map line and the board from the right screen edge; it is also the base scale
    /// of the selection flash.
    /// </summary>
    private const float ifc_rbord = 1.3f;

    /// <summary>
    /// Local x of the left label column, recomputed in UpdateAspect from the screen width.
    /// </summary>
    private float dposx;
    private Label lb_wins;
    public Label lb_bet;
    private Label lb_betNum;
    private Sprite sp_checkerIcon;
    private Label lb_or;
    private Label lb_dollar;
    public Label lb_buy;
    public Label lb_back;
    private Transform preview_point;
    private Sprite sp_wline;
    private Transform t_wline;
    /// <summary>
    /// Per-slot vertical offsets from MBallWave.GetTransposition, refreshed every frame; null until
    /// the first Update.
    /// </summary>
    private float[] tpos;
    /// <summary>
    /// Base position of each slot: parked at y -555 until the intro delay ends, then set to slot
    /// index times mp_dist.
    /// </summary>
    private Vector3[] map_vpos;
    /// <summary>
    /// Extra per-slot y offsets: the slot of the available level gets a clamp correction, and its
    /// neighbours get a push-away that decays.
    /// </summary>
    private float[] map_dump;
    /********/
    /******
     * INDICATOR
     **/
    private bool[] is_sp_vis;
	/********/
	/******
	 * HORIZONTAL LINE
	 **/
	private Sprite sp_hline;
	/********/
	/******
	 * SELECTED AREA
	 **/
	private Sprite sp_selected;
	/// <summary>
	/// Progress of the selection flash as it moves from the blob to the board; a value of 1 or more
	/// means the flash is idle.
	/// </summary>
	private float tm_spselected_anim = 0f;
	
	/********/
	/******
	 * BOARD
	 **/
	private Transform t_board;
	/// <summary>
	/// Start point of the selection flash, set to the selected blob's world position when a
	/// selection settles.
	/// </summary>
	public Vector3 p_spselected_anim;
	private Sprite sp_board;
	private Sprite[] sp_checher;
	private Sprite sp_board_mapup;
	private Sprite sp_board_locka;
	private Sprite sp_board_lockb;
	/// <summary>
	/// True when the selected map is reached by level but not available; Update then tints the
	/// board toward the background color.
	/// </summary>
	private bool is_sp_board_HO = false;

	/// <summary>
	/// Countdown of the paywall lock-opening animation, started at 1 by AnimateUnlock; while it is
	/// non-zero a selection cannot settle.
	/// </summary>
	private float anim_lock_tm = 0f;

    /******
     * SCROLL LIST
     **/
    public Scrolll scroll;
    private ButtonCollider scrollBCol;

    /// <summary>
    /// Scroll value seen in the last frame; Update compares it with scroll.val to detect movement
    /// and to size the waves.
    /// </summary>
    private float sh_val = 0;

    /// <summary>
    /// Seconds left before the map line first appears; is_anim_comed turns true when it runs out,
    /// and drag input is ignored until then.
    /// </summary>
    private float tm_anim_coming;
    private bool is_anim_comed = false;

    private float tm_bet_blink;
    private bool is_bet_blink;
    private float tm_board_blink;
    private bool is_board_blink;
    /// <summary>
    /// Board show/hide timer: a positive value counts down while the board grows in, a negative
    /// value counts up while it shrinks away, and 0 means idle.
    /// </summary>
    private float tm_board_show;
    private float tm_dollar_blink;
    private MBallWave crwave;
    /// <summary>
    /// Set when scrolling starts a wave; Update clears it once the wave stops and the new selection
    /// settles.
    /// </summary>
    private bool is_wave_went;

    private int id_spselected = -1;

	/// <summary>
	/// Index into Generator.pwalls of the paywall whose lock is animating, or -1 when none is.
	/// </summary>
	private int anim_locki = -1;
    
	private int shifted_lvl = -1;

    /// <summary>
    /// Selected scroll slot, taken from the integer part of scroll.val and clamped in
    /// UpdateSelectedMap.
    /// </summary>
    int cval = -1;
	/// <summary>
	/// Vertical spacing in world units between neighbouring slots.
	/// </summary>
	private static float mp_dist = 1f + 0.5f;
	/// <summary>
	/// Largest number of slots placed in one frame so far; it is only used for logging.
	/// </summary>
	private int mx_read = 13;
	
	/************
	 * LIFES
	 **/
	public static int plevel = -1;
	/// <summary>
	/// Player level when the screen was first built; a later Start that sees a different plevel
	/// triggers the level-up animation.
	/// </summary>
	public static int level_starting = -1;
	/// <summary>
	/// One past the highest map the player can currently afford, set by UpdateAvailablity;
	/// LiftByPaywalls turns it into a scroll slot.
	/// </summary>
	public static int level_available = 0;

	/// <summary>
	/// Level-up state: 0 is idle, 1 waits to scroll to the new level, and 2 has scrolled and waits
	/// for the selection to settle so the friend photo can move.
	/// </summary>
	int animate_levelup = 0;
	public LifeCounter lifeCounter;
	/// <summary>
	/// Lives count at the last UpdateAvailablity; Update recomputes availability whenever
	/// Settings.Lives differs from it.
	/// </summary>
	public static int life_count = 0;

	private void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase)
    {
        // Dragging is ignored until the intro delay ends and during a level-up, so those
        // animations keep control of the scroll value.
        if (!is_anim_comed || animate_levelup > 0)
            return;

        // is_control marks the scroll as held from touch start until the touch ends or is
        // cancelled.
        if (_phase == TouchPhase.Began) scroll.is_control = true;
        if (_is_moved)
        {
            // The vertical drag delta is added unscaled to the scroll value.
            float sdpspy = _dpos.y;
            scroll.val += sdpspy;
        }
        if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) scroll.is_control = false;
    }

    /// <summary>
    /// Returns zero before the first transposition arrives or for a slot past its end. Otherwise it
    /// returns the base position plus the wave offset times mp_dist plus the clustering offset; for
    /// example, base y 4.5, tpos -2 and dump 0.1 give y 4.5 - 3 + 0.1 = 1.6.
    /// </summary>
    public Vector3 Pos4idx(int idx)
    {
        if (tpos == null || tpos.Length <= idx)
        {
            return Vector3.zero;
        }
        return map_vpos[idx] + new Vector3(0f, tpos[idx] * mp_dist + map_dump[idx], 0f);
    }

    /// <summary>
    /// Any one of the listed conditions makes a map playable; without them, only the last
    /// affordable level (level_available - 1) or a map listed in Generator.available_maps is
    /// playable.
    /// </summary>
    public static bool IsLevelAvailable(int lid)
    {
        if (Settings.AB_type > 10) return true;
        if (!Catalogs.Values.isStoreInGroup("GroupStore_HardPushing")) return true;

        if (lid == level_available - 1) return true;
        
        foreach (int i in Generator.available_maps) if (lid == i) return true;
        if (ConnectionManager.isUntouchable && Settings.is_clergy_enabled) return true;
        return false;
    }

    /// <summary>
    /// Handles the play action for the slot in cval. It checks in order: paywall slots, a missing
    /// player name, a locked map, then, only while connected, lives, matches and availability
    /// before it starts a game. Each refusal shows a message only when none is already showing, so
    /// repeated taps do not restart the message timer.
    /// </summary>
    void PlaySelected()
    {
        int wlvl = mredirect[cval];
        Debug.Log("Play Selected: " + cval + "("+wlvl+");    plevel: " + plevel);
        if (wlvl < 0)
        {
            // Negative markers from mredirect map back to paywalls: -1 is pwalls[0], -2 is
            // pwalls[1], and so on.
            var _pw = Generator.pwalls[-1 - wlvl];

            // Marker -16 is handled on its own and only shows the new-levels message.
            if (wlvl == -16)
            {
                if (LabelBehaviour.instance.tm_lbmessage <= 0f)
                {
                    LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                    LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_NEW_LEVELS_SOON");
                    LabelBehaviour.instance.str_lbmessage2 = string.Empty;
                    LabelBehaviour.instance.ti_lbmessage1 = 0;
                    LabelBehaviour.instance.ti_lbmessage2 = 0;
                }
                return;
            }

            // Returns silently whenever plevel is at least order + 1, which leaves reached
            // paywalls to the unlock buttons; below that, the _GO_LOMAP messages are shown.
            if ((!_pw.is_opened && plevel == _pw.order + 1) || plevel >= _pw.order + 1) return;

            if (LabelBehaviour.instance.tm_lbmessage <= 0f)
            {
                LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_LOMAP1");
                LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_LOMAP");
                LabelBehaviour.instance.ti_lbmessage1 = 0;
                LabelBehaviour.instance.ti_lbmessage2 = 0;
            }
            return;
        }

        // Without a name, the name screen opens first, and its back action rebuilds this screen.
        if (Settings.Name == string.Empty)
        {
            fromLeft = true;
            Interface.Create<InterfaceSelectName>();
            InterfaceSelectName.action_back = delegate
            {
                toLeft = true;
                Interface.Create<InterfaceMapLine>();
            };
            SoundEffects.menuButton.Play();
            return;
        }

        // A map at or above plevel, or at or beyond the paywall bound, is locked.
        if (plevel <= wlvl || Generator.__paywall_bound <= wlvl)
        {
            if (LabelBehaviour.instance.tm_lbmessage <= 0f)
            {
                LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_LOMAP1");
                LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_LOMAP");
                LabelBehaviour.instance.ti_lbmessage1 = 0;
                LabelBehaviour.instance.ti_lbmessage2 = 0;
            }
            return;
        }

        // When not connected, none of the branches below runs and the tap does nothing.
        if (plevel > wlvl && Generator.__paywall_bound > wlvl && ConnectionManager.IsConnected)
        {
            if (Generator.map(wlvl).bet2play > Settings.Lives)
            {
                if (LabelBehaviour.instance.tm_lbmessage <= 0f)
                {
                    LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                    LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_CHECKS1");
                    LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_CHECKS");
                    LabelBehaviour.instance.ti_lbmessage1 = 0;
                    LabelBehaviour.instance.ti_lbmessage2 = 0;
                }
                // scrollType is read by InterfaceBuyLife; this path sets 1, and the no-matches
                // path sets 2.
                InterfaceBuyLife.scrollType = 1;
                // Invoke calls the method by its name string, so GoCheckersShop must keep that
                // exact name.
                Invoke("GoCheckersShop", 2f);
            }
            else if (Settings.Matches <= 0)
            {
                if (LabelBehaviour.instance.tm_lbmessage <= 0f)
                {
                    LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                    LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_MATCHES1");
                    LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_MATCHES");
                    LabelBehaviour.instance.ti_lbmessage1 = 0;
                    LabelBehaviour.instance.ti_lbmessage2 = 0;
                }
                InterfaceBuyLife.scrollType = 2;
                Invoke("GoCheckersShop", 2f);
            }
            else if (!IsLevelAvailable(wlvl))
            {
                if (LabelBehaviour.instance.tm_lbmessage <= 0f)
                {
                    LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
                    LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_HIMAP1");
                    LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_HIMAP");
                    LabelBehaviour.instance.ti_lbmessage1 = 0;
                    LabelBehaviour.instance.ti_lbmessage2 = 0;
                }
            }
            else
            {
                SoundEffects.menuButton.Play();

                Debug.Log("Play Map " + wlvl);

                GmMaster.Reset();
                GmMaster.groom = GameRoom.map;
                GmMaster.current_map = wlvl;
                // The prize is twice the bid, so a bet of 5 gives a prize of 10; AB type 11
                // overrides the prize on map 0 to 30.
                GmMaster.player_bid = Generator.map(wlvl).bet2play;
                GmMaster.player_prize = GmMaster.player_bid * 2;
                GmMaster.use_match = 1;

                if (Settings.AB_type == 11 && wlvl == 0) GmMaster.player_prize = 30;

                // is_patient_move is 1 only when the chosen slot is the slot of the last available
                // level.
                int wlvl1 = Generator.LiftByPaywalls(level_available);
                GmMaster.is_patient_move = wlvl1 - 1 == cval ? 1 : 0;

                // The counter shows the lives with the bid already removed and blinks; buttons
                // under this screen are stunned while the game is waiting to start.
                lifeCounter.fake_lives = Settings.Lives - GmMaster.player_bid;
                lifeCounter.MakeBlink();
                InterfaceWaitEnemy.action_back = delegate
                {
                    GmMaster.Stop();
                    Interface.Create<InterfaceMapLine>();
                };
                ButtonCollider.StunButtonsOnChildren(this.transform);
                // The network game starts 0.47 seconds after the life counter reports that its
                // update is done.
                lifeCounter.waitUntilUpdateLife(delegate
                    {
                        Invoke("CallStartWaitingRandomNetGame", 0.47f);
                    });
            }
        }
    }



    /// <summary>
    /// Target of the delayed Invoke in PlaySelected.
    /// </summary>
    private void CallStartWaitingRandomNetGame()
    {
        GmMaster.StartWaitingRandomNetGame();
    }

    /// <summary>
    /// Hover feedback for the play label and the board. It picks which element pulses for the
    /// selected slot and whether the main label keeps its highlight; locked and unaffordable cases
    /// clear the highlight.
    /// </summary>
    void PlayButtonHover(bool is_hover)
    {
        int wlvl = mredirect[cval];
        if (wlvl < 0)
        {
            var _pw = Generator.pwalls[-1 - wlvl];

            if (wlvl == -16)
            {
            }
            else
            {
            // For a reachable unopened paywall, the price labels pulse and the highlight stays.
            if (!_pw.is_opened && plevel == _pw.order + 1 && is_hover)
            {
                is_bet_blink = true;
                if (tm_dollar_blink <= 0f) tm_dollar_blink = 0.7f;
            }
            if (!_pw.is_opened && plevel != _pw.order + 1 && is_hover)
            {
                is_board_blink = true;
                if (tm_board_blink <= 0f) tm_board_blink = 0.7f;
            }
            // This branch runs on both hover enter and hover exit for opened or unreached
            // paywalls: it pulses the board and clears the highlight.
            if (_pw.is_opened || plevel != _pw.order + 1)
            {
                is_board_blink = true;
                if (tm_board_blink <= 0f) tm_board_blink = 0.7f;
                is_hover = false;
            }
            }
        }
        else if (plevel <= wlvl)
        {
            if (is_hover)
            {
                is_board_blink = true;
                if (tm_board_blink <= 0f) tm_board_blink = 0.7f;
            }
            is_hover = false;
        }
        else if (Generator.map(wlvl).bet2play > Settings.Lives || Settings.Matches <= 0)
        {
            // When the bet is too high or no matches are left, the bet label and the life counter
            // pulse; the counter blinks at most once per 0.7-second pulse.
            if (is_hover)
            {
                is_bet_blink = true;
                if (tm_bet_blink <= 0f)
                {
                    lifeCounter.MakeBlink();
                    tm_bet_blink = 0.7f;
                }
            }
            is_hover = false;
        }
        else if (!IsLevelAvailable(wlvl))
        {
            if (is_hover)
            {
                is_board_blink = true;
                if (tm_board_blink <= 0f) tm_board_blink = 0.7f;
            }
            is_hover = false;
        }
        else
            if (is_hover)
            {
                // For a playable map, the board pulses and the highlight follows is_hover.
                is_board_blink = true;
                if (tm_board_blink <= 0f) tm_board_blink = 0.7f;
            }
        SetButtonColor(LabelBehaviour.instance.mainLabel, is_hover);
    }

    /// <summary>
    /// Slot-to-content table built in Start: it holds a map index for map slots, or -k for the k-th
    /// paywall. For example, one paywall at position 3 gives slots 0 to 4 the values 0, 1, 2, -1,
    /// 3.
    /// </summary>
    public static int[] mredirect;

    void ReturnToMainMenu()
    {
        // These slide directions make the main menu enter from the left.
        Interface.toLeft = false;
        Interface.fromLeft = true;
        SoundEffects.menuButton.Play();
        InterfaceMainMenu.OpenMainMenu();
    }

    /// <summary>
    /// Pays for a reachable, unopened paywall with lives. With too few lives it shows a message and
    /// opens the shop after 2 seconds; otherwise it deducts the bet and calls
    /// Generator.UnlockTreshold. Other paywall states do nothing, and map slots only log a warning.
    /// </summary>
    void UnlockByCheckersSelected()
    {
		int wlvl = mredirect[cval];
        
        Debug.Log("Unlock by checkers selected: " + cval + "(" + wlvl + ");    plevel: " + plevel);

        if (wlvl < 0)
        {
			var _pw = Generator.pwalls[-1 - wlvl];
			
			if (!_pw.is_opened && plevel == _pw.order + 1)
			{
				if (Settings.Lives < _pw.bet)
				{
					if (LabelBehaviour.instance.tm_lbmessage <= 0f)
					{
						LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
						LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_GO_CHECKS1");
						LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_GO_CHECKS");
						LabelBehaviour.instance.ti_lbmessage1 = 0;
						LabelBehaviour.instance.ti_lbmessage2 = 0;
					}
					InterfaceBuyLife.scrollType = 1;
					Invoke("GoCheckersShop", 2f);
				}
				else
				{
					Settings.Lives -= _pw.bet;
					lifeCounter.MakeBlink();
					lifeCounter.waitUntilUpdateLife(delegate{});
					// The counter's Update is called directly here, instead of waiting for the
					// next frame.
					lifeCounter.Update();
					Generator.UnlockTreshold();
				}
			}
        }
        else
        {
            Debug.LogWarning("This is not treshold!");
        }

    }

    /// <summary>
    /// Only starts the store purchase for a reachable, unopened paywall; nothing here reacts to the
    /// result.
    /// </summary>
    void BuyUnlockSelected()
    {
        int wlvl = mredirect[cval];

        Debug.Log("Unlock by 1$ selected: " + cval + "(" + wlvl + ");    plevel: " + plevel);

        if (wlvl < 0)
        {
            var _pw = Generator.pwalls[-1 - wlvl];

            if (!_pw.is_opened && plevel == _pw.order + 1)
            {
                World.TryToPurchase("pur_unlock_treshold");
            }
        }
        else
        {
            Debug.LogWarning("This is not treshold!");
        }

    }

    /// <summary>
    /// Starts the lock-opening animation on the live screen if it is a map line. locki indexes
    /// Generator.pwalls, and Update finishes the unlock when anim_lock_tm runs out.
    /// </summary>
    public static void AnimateUnlock(int locki)
    {
        if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMapLine)
        {
            var inst = Interface.currentInterface as InterfaceMapLine;
            inst.anim_locki = locki;
            inst.anim_lock_tm = 1f;
            SoundEffects.win.Play();
        }
    }

    /// <summary>
    /// Runs from Invoke after a refusal; whether the shop is left by back or by completing a
    /// purchase, this screen is rebuilt.
    /// </summary>
    void GoCheckersShop()
    {
		fromLeft = false;
		Interface.Create<InterfaceBuyLife>();
		InterfaceBuyLife.action_back = delegate
		{
			toLeft = false;
			Interface.Create<InterfaceMapLine>();
		};
		InterfaceBuyLife.action_complete = InterfaceBuyLife.action_back;
    }
    /// <summary>
    /// Jumps the scroll value to a slot; if a wave is already moving, is_wave_went makes Update
    /// settle the selection again once the wave stops.
    /// </summary>
    public void ScrollToMap(int btag)
    {
		float posx = MBallWave.pos_final();
		scroll.val = btag;
		if (MBallWave.is_moving) is_wave_went = true;
    }
    /// <summary>
    /// Forwards the call only when the live screen is a map line; otherwise it does nothing.
    /// </summary>
    public static void ScrollToMapGlobal(int btag)
    {
        if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMapLine)
        {
            (Interface.currentInterface as InterfaceMapLine).ScrollToMap(btag);
        }
    }

    /// <summary>
    /// Builds the whole screen. UpdateAvailablity runs before the labels so level_available is
    /// current, and UpdateAspect at the end moves the labels created here into place.
    /// </summary>
    void Start()
    {
		fromLeft = false;
        toLeft = false;
        
        animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
        animator.startFromLeft = fromLeft;
		
		plevel = Settings.PLevel;
		// plevel is clamped to the slot count and to one past the paywall bound; for example,
		// PLevel 40 with 30 slots and bound 20 gives 21.
		if(plevel > Generator.cnt_maps_walls) plevel = Generator.cnt_maps_walls;
		if(plevel > Generator.__paywall_bound + 1) plevel = Generator.__paywall_bound + 1;
        
		// The first build records the starting level; a later build that sees a different level
		// queues the level-up animation.
		if(level_starting == -1)
		{
			level_starting = plevel;
		}
		else if(level_starting != plevel)
		{
			animate_levelup = 1;
		}
		
		/******
		 * MAIN LABEL
		 **/
        UpdateAvailablity();
        
        // The life counter's button rebuilds this screen.
        lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;
        lifeCounter.MakeButton(false, false, delegate
            {
                toLeft = false;
                Interface.Create<InterfaceMapLine>();
            });

        lb_wins = CreateLabel(1, new Vector3(-1, -1, 0f), " ", 0.1f, TextAnchor.MiddleLeft, "lb_wins");

        lb_bet = CreateLabel(5, new Vector3(-1f, -1f, 0f), "bet", 0.1f, TextAnchor.MiddleLeft, "lb_bet");
        lb_betNum = CreateLabel(lb_bet.transform, new Vector3(0f, -1f, 0f), "bet", 0.1f, TextAnchor.MiddleLeft, "lb_betNum");
        sp_checkerIcon = Sprite.Create(lb_bet.gameObject.transform, Vector2.one * 0.4f, Resources.Load("Materials/heart") as Material, "checkerIcon");

        LabelBehaviour.SetLabel(Localization.GetString("_PLAY_GAME"),
            string.Empty, PlaySelected, PlayButtonHover, this);

        // The or, price and buy labels start at 555 on each axis, the far-off spot this class uses
        // for hidden objects.
        lb_or = CreateLabel(lb_bet.transform, Vector3.one * 555f, Localization.GetString("_OR"), 0.1f, TextAnchor.MiddleLeft, "lb_or");
        lb_dollar = CreateLabel(lb_bet.transform, Vector3.one * 555f, "$0.99", 0.1f, TextAnchor.MiddleLeft, "lb_dollar");
        lb_buy = CreateLabel(5, Vector3.one * 555f, "Unlock 1$", 0.13f , TextAnchor.MiddleLeft, "lb_buy");
        lb_back = CreateLabel(6, new Vector3(-1, 1, 0f), Localization.GetString("_MENU"), 0.1f, TextAnchor.MiddleLeft, "lb_back");
        
        // Parent of the map line, the board and the selection sprites, placed on layer 8.
        preview_point = new GameObject("preview").transform;
        preview_point.gameObject.layer = 8;
        preview_point.parent = animator.pivots[4].transform;
        preview_point.localPosition = new Vector3(0f, 2f, map_size);
        
        GameObject bt_back = Utils.CreateGameObject(lb_back.transform, Vector3.zero, "bt_back");
        ButtonCollider.AddToObject(bt_back, new Vector3(3f, 1f, 1f), ReturnToMainMenu, delegate(bool hover){ SetButtonColor(lb_back, hover); });

        // The bet number acts as a play button only while the or/price pair is hidden, that is,
        // when the slot is not a reachable paywall.
        GameObject bt_bet = Utils.CreateGameObject(lb_betNum.transform, new Vector3(0f, 0f, 1f), "bt_bet");
        ButtonCollider.AddToObject(bt_bet, new Vector3(3f, 1f, 1f),
            delegate {
                if(!lb_or.visible) PlaySelected();
            }, delegate(bool hover)
            {
                if (!lb_or.visible) PlayButtonHover(hover);
            }).is_onlybutton = false;



        // Hit box below the or label that pays for a paywall with lives; hovering it highlights
        // the bet number.
        GameObject bt_unbyck = Utils.CreateGameObject(lb_or.transform, new Vector3(0f, -0.6f, 0f), string.Empty);
        ButtonCollider.AddToObject(bt_unbyck, new Vector3(2.5f, 1f, 1f), UnlockByCheckersSelected, delegate (bool hover) { SetButtonColor(lb_betNum, hover); });

        GameObject bt_bydol = Utils.CreateGameObject(lb_dollar.transform, new Vector3(0.5f, 0f, 0f), string.Empty);
        ButtonCollider.AddToObject(bt_bydol, new Vector3(2.5f, 1f, 1f), BuyUnlockSelected, delegate (bool hover) { SetButtonColor(lb_dollar, hover); });
        
		sp_wline = Sprite.Create(preview_point, new Vector3(2.5f, 0, 0), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sprite");
        sp_wline.SetColor(new Color(1, 1, 1, 0.999f));

        t_wline = new GameObject("t_wline").transform;
        t_wline.gameObject.layer = 8;
        t_wline.parent = sp_wline.transform;
        t_wline.localPosition = new Vector3(0f, 0f, -0.2f);
        // PreordainedMapline shows the slot blobs under t_wline; OnDestroy hides them again.
        PreordainedMapline.Show(t_wline);
        
		sp_hline = Sprite.Create(preview_point, new Vector3(2.5f, 0f, map_size), new Vector2(5.5f, 0.05f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_hline.SetPivot(new Vector2(0f, 0.5f));
        sp_hline.SetColor(new Color(1, 1, 1, 0.999f));
        
		sp_selected = Sprite.Create(t_wline, new Vector3(555f, 0f, map_size), Vector2.one, new Material(Resources.Load("Materials/checker") as Material), "sp_selected");
		sp_selected.SetColor(new Color(1, 1, 1, 1f));
		
		t_board = new GameObject("t_board").transform;
		t_board.gameObject.layer = 8;
		t_board.parent = preview_point;
		// The board starts at x 555 until a settled selection brings it in.
		t_board.localPosition = new Vector3(555f, 0f, -0.5f);
		
		sp_board = Sprite.Create(t_board, Vector3.zero, Vector2.one * 1.5f * map_size, "Textures/white", "Added/ColoredAlpha", "sp_board");
		sp_board.is_soft_circle = true;
		sp_board.soft_circle_scnt = 47;
		sp_board.soft_circle_bsize = 0.01f;
		sp_board.SetColor(new Color(1, 1, 1, 1f));

        // Initial start point for the selection flash.
        p_spselected_anim = sp_board.transform.position;

        Material m = new Material(Resources.Load("Materials/checker") as Material);
        m.color = new Color(1, 0.5f, 0f, 0.93f);
        Material m1 = new Material(Resources.Load("Materials/checker") as Material);
        m1.color = new Color(0, 0.5f, 1f, 0.93f);
        // Sixteen checker sprites: 0 to 7 use the orange material and 8 to 15 the blue one.
        // UpdateSelectedMap replaces this initial grid with the map's real positions.
        sp_checher = new Sprite[16];
		for(int i=0; i<16; i++)
        {
            sp_checher[i] = Sprite.Create(
                t_board, 
                new Vector3(sz_map_big*(float)(i%4), sz_map_big*(float)(i/4), -0.1f),
                Vector2.one * map_size * .1f, i < 8 ? m : m1, "sprite");
        }
		
		// Cover over the board, shown for paywalls that are not yet reached.
		sp_board_mapup = Sprite.Create(
				sp_board.transform, 
				new Vector3(0f, 0f, -0.1f),
                Vector2.one * 1.45f * map_size, PreordainedMapline.ins.mat_whitebg, "sp_board_mapup");
		
        // Two-part lock: lock b is a child of lock a, and its rotation shows the lock opening.
        sp_board_locka = Sprite.Create(sp_board.transform,
				new Vector3(0f, 0f, -0.4f),
				new Vector3(0.178f, 0.125f, 0.1f) * 4.5f, PreordainedMapline.ins.mat_lock_a, "sp_board_locka");
		sp_board_locka.SetPivot(0.5f,0.86f);

		sp_board_lockb = Sprite.Create(sp_board_locka.transform,
				new Vector3(0.052f, 0.02f, -0.1f) * 3f,
				new Vector3(0.15f, 0.085f, 0.1f) * 4.5f, PreordainedMapline.ins.mat_lock_b, "sp_board_lockb");
		sp_board_lockb.SetPivot(0.73f,0.06f);
		
		// Tapping or hovering the board does the same as the play label.
		ButtonCollider bcol_sp_board = ButtonCollider.AddToObject(sp_board.gameObject, Vector3.one * 1.7f, PlaySelected, PlayButtonHover);
        bcol_sp_board.is_onlybutton = false;

        // The scroll covers slots 0 to mlast; the guard keeps the start value at 0 when there are
        // no slots.
        int mlast = Generator.cnt_maps_walls - 1;
        scroll = Scrolll.create(sp_wline.transform, mlast < 0 ? 0 : mlast, mlast);
        scroll.snap_steps = mlast;
        scroll.transform.localPosition = new Vector3(0f, 0f, 0f);
        scroll.exc_top = 0.3f;
        scroll.exc_bottom = 0.3f;
        // Hit box over the line area; watch forwards drags to scroll_move, and UpdateAspect
        // resizes the box.
        scrollBCol = ButtonCollider.AddToObject(scroll.gameObject, new Vector3(4.5f, 20f, 1f), null, null);
        scrollBCol.is_onlybutton = false;
        scrollBCol.watch = scroll_move;
		
		
		
		// MBallWave receives the slot count and a function giving the visible world y extent
		// divided by the slot spacing.
		MBallWave.initialize(mlast+1, delegate { return InterfaceCamera.worldSpace.y / mp_dist; });
		
		Generator.PaywallStruct[] pw = Generator.pwalls;
		int shift = 0;
		
        Debug.Log("plevel: " + plevel + "    pwbound: " + Generator.__paywall_bound);
        
		mredirect = new int[mlast+1];
        map_vpos = new Vector3[mlast + 1];
        map_dump = new float[mlast + 1];
        is_sp_vis = new bool[mlast + 1];
		// Each slot at a paywall position bumps shift and stores -shift; later map slots subtract
		// shift, so map indices stay contiguous.
		for(int i=0; i<mlast+1; i++)
		{
            int val_mred = i - shift;
			bool flag_is_switch = false;
			for(int j=0; j<pw.Length && !flag_is_switch; j++)
				flag_is_switch = pw[j].position == i;
			
			if(flag_is_switch) shift ++;
			
			if(flag_is_switch)
				mredirect[i] = -shift;
			else
				mredirect[i] = val_mred;
            // Slots are parked far below until the intro delay ends.
            map_vpos[i] = new Vector3(0f, -555f, 0f);
            map_dump[i] = 0f;
		}

        // The line appears after a 0.8-second wait.
        tm_anim_coming = sz_map_big;
        is_anim_comed = false;

        FriendlineLayout.UpdateFriendlines();
		UpdateAspect();
		// The board starts at scale 0.001 until the show animation grows it.
		t_board.transform.localScale = Vector3.one * 0.001f;
		lb_wins.transform.localPosition = new Vector3(-555f, -5f, -2f);
		lb_bet.transform.localPosition = new Vector3(-555f, 3f, -2f);
		is_started = true;
    }

    /// <summary>
    /// Plays the exit animation in the toLeft direction before destroying the object, or destroys
    /// it at once when there is no animator; MBallWave is cleared either way.
    /// </summary>
    public override void Clear()
    {
        if(animator != null)
            animator.PlayToEnd(new Receiver(delegate {Destroy(gameObject);}), toLeft);
        else Destroy(gameObject);

        MBallWave.Clear();
    }
    
    /// <summary>
    /// Lays the screen out for its current size. Local units are screen units divided by whk;
    /// labels go at the left edge plus ifc_lbord, and the line and board at the right edge minus
    /// ifc_rbord.
    /// </summary>
    public override void UpdateAspect()
    {
        transform.localScale = Vector3.one * whk;
		
		dposx = ifc_lbord - wX / whk;

		LabelBehaviour.instance.dposx = dposx;
		lb_back.transform.localPosition = new Vector3(dposx, -wY / whk + 6f + 0.5f, -2f);
		LabelBehaviour.instance.mainLabel.transform.localPosition = new Vector3(dposx, 4f, -2f);
        lb_wins.transform.localPosition = new Vector3(dposx, -5f, -2f);
        lb_bet.transform.localPosition = new Vector3(dposx, 3f, -2f);
        if(lifeCounter != null)
            lifeCounter.transform.localPosition = new Vector3(dposx + .4f, wY / whk - 6f - 0.5f, -2f);
		
		// While a wave runs, the board's position belongs to the show/hide animation, so it is not
		// moved here.
		if(!is_wave_went) t_board.transform.localPosition = new Vector3(wX / whk - ifc_rbord, 0f, -0.8f);


		sp_wline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0f, 0f);
		sp_hline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0f, 0.5f);

        // On a reachable paywall, the icon and bet number shift down 1.2 to make room for the
        // or/price pair; otherwise both of those labels are parked.
        float buyw = 0;
        if (lb_or.visible)
        {
            lb_dollar.transform.localPosition = new Vector3(0f, 0f, 0f);
            lb_or.transform.localPosition = new Vector3(0.5f, -0.6f, 0f);
            buyw = -1.2f;
        }
        else
        {
            lb_or.transform.localPosition = Vector3.one * 555f;
            lb_dollar.transform.localPosition = Vector3.one * 555f;
        }

        // The icon and the number sit after the bet text, and an empty text (width up to 0.01)
        // gets no extra gap. For example, width 1.0 gives icon x 1.43 and number x 1.8.
        float betw = lb_bet.renderer.bounds.size.x / whk;
        if (betw > 0.01f) betw += 0.21f;
        sp_checkerIcon.transform.localPosition = new Vector3(betw + 0.22f, buyw + 0.1f, 0f);
        lb_betNum.transform.localPosition = new Vector3(betw + 0.59f, buyw, 0f);

        // Sizes the scroll hit box from the screen width minus the right border.
        scrollBCol.SetSize(new Vector3((wX / whk * 4f / 3f - ifc_rbord) * 2f, 20f, 1f));
    }

    /// <summary>
    /// Per-frame driver, in this order: wave input from scroll changes, settling a selection,
    /// refreshing transpositions, the selection flash, clamping and clustering around the available
    /// level, the availability refresh, blob placement, the level-up and intro steps, then the
    /// blink, board and lock animations and the exit checks.
    /// </summary>
    void Update()
    {
        Color a = ColoredBackground.GetCurrentColor();

        // Friend layouts are constricted while the scroll is moving.
        if (!scroll.is_calm)
        {
            FriendlineLayout.Constrinct();
        }
        else
        {
            FriendlineLayout.is_constricted_once = false;
        }
		/*******
		 * MBallWave main logic
		 **/
		float ss_val = scroll.val;
		// A scroll change either starts a new wave or grows the current one. For example, wsize
		// 0.4 with a diff of +0.2 becomes 0.6, while a diff of -0.1 starts a new wave because the
		// direction reversed.
		if(sh_val != ss_val)
		{
            FriendlineLayout.Constrinct();

			float ss_diff = ss_val - sh_val;
			
			if(crwave == null || crwave.is_finished || (ss_diff < 0f && crwave.wsize > 0f) || (ss_diff > 0f && crwave.wsize < 0f))
			{
				// The old wave is released to finish on its own.
				if(crwave != null) crwave.is_released = true;
				crwave = MBallWave.LetTheWave(ss_diff);

                // The first wave after a settled selection hides the board by starting the
                // negative show timer.
                if (!is_wave_went)
                {
                    is_wave_went = true;
                    if (tm_board_show >= 0f) tm_board_show = -1f;
                }
			}
			else
			{
				crwave.is_released = false;
				crwave.SetSize(crwave.wsize + ss_diff);
			}
			sh_val = ss_val;
		}
		else if(crwave != null)
		{
			// With no scroll change, the current wave is released.
			crwave.is_released = true;
		}



        // A selection settles once a wave has run, no level-up step 1 is pending, no lock
        // animation runs and the wave center has stopped.
        if (is_wave_went && animate_levelup != 1 && anim_lock_tm == 0f && !MBallWave.is_center_moving)
		{
            FriendlineLayout.is_constricted_once = false;
            // State 2 means the level-up scroll has happened, so the player's photo moves to the
            // new level (when Facebook data is present) before the state returns to idle.
            if (animate_levelup == 2)
            {
                if (Settings.FB_id.Length > 3 && FacebookData.userFacebookBaseInfo!=null)
                {
                    FriendlineLayout.MigrateFriend4Layouts(PlatformSocialManager.photo_url, FacebookData.userFacebookBaseInfo.socialId,
                        Mathf.Min(plevel, Generator.__paywall_bound));
                }
                animate_levelup = 0;
            }
            is_wave_went = false;
			// The show timer starts at 1.5; since is_wave_went is now false, UpdateAspect moves
			// the board from x -1 to the right edge.
			tm_board_show = 1.5f;
			t_board.localPosition = new Vector3(-1f, 0f, -0.5f);
			UpdateAspect();
            cval = (int)scroll.val;
			
			// The flash restarts only for map slots; paywall slots keep its current progress.
			if(mredirect[cval] >= 0)
				tm_spselected_anim = 0f;
			p_spselected_anim = PreordainedMapline.blob(cval).transform.position;
			
			UpdateSelectedMap(cval);
		}

        // Keeps cval in step with the scroll whenever no wave is moving.
        if (!MBallWave.is_moving && cval != (int)scroll.val)
        {
            cval = (int)scroll.val;
            UpdateSelectedMap(cval);
        }

		MBallWave.UpdateWaves();
		tpos = MBallWave.GetTransposition(Generator.cnt_maps_walls);

        
		// The flash runs about 0.53 seconds (1 / 1.9). It grows from scale 1.3 to 2.6 and fades
		// from alpha 0.8 to 0 while moving from the blob to the board.
		if(cval > -1 && tm_spselected_anim < 1f)
		{
			tm_spselected_anim += Time.deltaTime * 1.9f;
			
			sp_selected.transform.position = Vector3.Lerp(p_spselected_anim, sp_board.transform.position, tm_spselected_anim) 
				+ new Vector3(0f, 0f, sz_map_big);
            sp_selected.transform.localScale = Vector3.one * (ifc_rbord + tm_spselected_anim * ifc_rbord);
			sp_selected.SetColor(new Color(1f, 1f, 1f, sz_map_big*(1f-tm_spselected_anim)));
		}

        // Slot of the last available level; after the intro, its position is clamped to stay on
        // screen.
        int q_value = Generator.LiftByPaywalls(level_available) - 1;
        
        if(is_anim_comed)
        {
            Vector3 q_position = map_vpos[q_value] 
                + new Vector3(0f, tpos[q_value] * mp_dist, 0f);
            // p_y is worldSpace.y, scaled by height/width in landscape, minus 0.48. For example,
            // worldSpace.y 5 at 1920x1080 gives 5 * 0.5625 - 0.48 = 2.3025.
            float p_y = InterfaceCamera.worldSpace.y * (Screen.width > Screen.height ? (float)Screen.height / (float)Screen.width : 1f) - 0.48f;

            if (q_position.y < -p_y) q_position.y = -p_y;
            if (q_position.y > p_y) q_position.y = p_y;


            // The clamp is stored as a correction in map_dump so Pos4idx returns the clamped y; z
            // -0.2 brings that slot forward.
            map_dump[q_value] =
                q_position.y - map_vpos[q_value].y - tpos[q_value] * mp_dist;
            map_vpos[q_value].z = -0.2f;
        }
		
		float dy = 0.835f; // distance to cluster
        
        float dist_pos = map_vpos[q_value].y + map_dump[q_value];
        // Other slots whose base y lies within 0.835 of the pinned slot are pushed halfway toward
        // that distance each frame; beyond 1.1 times that distance, their offset decays by a
        // factor of 0.7 per frame. For example, a delta of +0.5 with dump 0 gives dump 0.1675.
        for (int q_i = 0; q_i < Generator.cnt_maps_walls; q_i++)
        {
            if (q_i != q_value)
            {
                float q_delta_pos = map_vpos[q_i].y - dist_pos;
                if (Mathf.Abs(q_delta_pos) < dy)
                {
                    map_dump[q_i] += 
                        ( dy * (q_delta_pos < 0 ?-1f: 1f) - q_delta_pos - map_dump[q_i]) * .5f;
                }
                else if (Mathf.Abs(q_delta_pos) > dy * 1.1f)
                {
                    map_dump[q_i] *= .7f;
                }
            }
        }

		bool is_vid_auc = false;
		
		// A change in lives recomputes availability, refreshes the placed blobs this frame and
		// scrolls to the last available level.
		if(life_count != Settings.Lives && is_anim_comed)
		{
            UpdateAvailablity();
			is_vid_auc = true;
			scroll.val = Generator.LiftByPaywalls(level_available) - 1;
		}

		
		int vis_cnt = 0;
		for(int i=0; i<Generator.cnt_maps_walls; i++)
		{
			// Blobs within 9 units of center are placed, and a blob that just left is placed once
			// more before is_sp_vis drops it.
			Vector3 v_iph = Pos4idx(i);
            bool q_is_vis = Mathf.Abs(v_iph.y)< 9f;
            if (q_is_vis || is_sp_vis[i])
            {
                PreordainedMapline.blob(i).transform.localPosition = v_iph;
                if (is_vid_auc)
                    PreordainedMapline.Refresh(i);
                is_sp_vis[i] = q_is_vis;
                vis_cnt ++;
            }
            if (vis_cnt > mx_read)
            {
                mx_read = vis_cnt;
                Debug.Log("Nex mx visible: " + mx_read);
            }
        }

        // Level-up step 1: once the intro has run and the wave center rests, scroll to the newest
        // level and drop the wave so a fresh one starts; the settle block above finishes step 2.
        if(animate_levelup == 1 && is_anim_comed && !MBallWave.is_center_moving)
        {
            scroll.val = Generator.LiftByPaywalls(level_available) - 1;
            crwave = null;
            level_starting = plevel;
            animate_levelup = 2;
        }

        // At the end of the intro, scroll to the starting level during a level-up, or otherwise to
        // the available level. Then lay the slots out at mp_dist spacing, and force sh_val to -10
        // (with gshift 10) so the next frame sees a change and starts a wave.
        if (!is_anim_comed)
        {
            tm_anim_coming -= Time.deltaTime;
            if (tm_anim_coming <= 0f)
            {
                scroll.val = Generator.LiftByPaywalls(animate_levelup > 0 ? level_starting : level_available) - 1;
                is_anim_comed = true;
                is_wave_went = true;
                sh_val = -10f;
                MBallWave.gshift = -sh_val;
                for (int i = 0; i < Generator.cnt_maps_walls; i++)
                {
                    map_vpos[i] = new Vector3(0f, i * mp_dist, -0.1f);
                    map_dump[i] = 0f;
                }
                UpdateSelectedMap(-1);
            }
        }
		
		/****
		 * OUTLINE ANIMATIONS
		 ***/
		if(is_bet_blink)
		{
			tm_bet_blink -= Time.deltaTime;
			if(tm_bet_blink <= 0f)
			{
				tm_bet_blink = 0f;
				is_bet_blink = false;
			}
			// Each pulse lasts 0.7 seconds and scales its target by 1 plus a bump curve times
			// ifc_lbord.
			float akz = 1f + Generator.GetBumpLine(1f-(tm_bet_blink/0.7f), 0.18f, 0.7f, ifc_lbord, 0.34f) * (ifc_lbord);
			lb_bet.transform.localScale = Vector3.one * akz;
		}
		if(tm_dollar_blink > 0f)
		{
			tm_dollar_blink -= Time.deltaTime;
			if(tm_dollar_blink <= 0f)
			{
				tm_dollar_blink = 0f;
			}
			float akz = 1f + Generator.GetBumpLine(1f-(tm_dollar_blink/0.7f), 0.18f, 0.7f, ifc_lbord, 0.34f) * (ifc_lbord);
			lb_betNum.transform.localScale = Vector3.one * akz;
			lb_dollar.transform.localScale = Vector3.one * akz;
		}
		
		if(is_board_blink)
		{
			tm_board_blink -= Time.deltaTime;
			if(tm_board_blink <= 0f)
			{
				tm_board_blink = 0f;
				is_board_blink = false;
			}
			float akz = 1f + Generator.GetBumpLine(1f-(tm_board_blink/0.7f), 0.18f, 0.7f, ifc_lbord, 0.34f) * (ifc_lbord);
			sp_board.transform.localScale = Vector3.one * akz;
			LabelBehaviour.instance.mainLabel.transform.localScale = Vector3.one * akz;
			LabelBehaviour.instance.minorLabel.transform.localScale = Vector3.one * akz;
		}
		
        float so = 2f;
		bool f = false;
		float sz_akz = 1f;
        // Show: the timer falls from 1.5 at 1.5 per second, and the scale (1 - 0.9t) * 2 is capped
        // at 1. For example, t 1.0 gives 0.2, and t below about 0.56 gives 1; meanwhile the labels
        // slide in, staggered by 0.3 and 0.6.
        if(tm_board_show > 0f)
        {
            tm_board_show -= Time.deltaTime*1.5f;
            if(tm_board_show < 0f)
            {
                tm_board_show = 0f;
            }
			
			LabelBehaviour.instance.sh_lbmess1 = 0f;
			LabelBehaviour.instance.sh_lbmess2 = 0f;
			
        	sz_akz = (1f-tm_board_show * 0.9f)*2f;
			if(sz_akz > 1f) sz_akz = 1f;
			LabelBehaviour.instance.mainLabel.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((tm_board_show-0.5f)* so, 0.25f, 0.5f, ifc_lbord), 4f, -2f);
			lb_wins.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((tm_board_show-0.5f)* so-0.3f, 0.25f, 0.5f, ifc_lbord), -5f, -2f);
			lb_bet.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((tm_board_show-0.5f)* so-0.6f, 0.25f, 0.5f, ifc_lbord), 3f, -2f);
			f = true;
        }
        else if(tm_board_show < 0f)
        {
            // Hide: the timer rises from -1 to 0 in about 0.67 seconds. The scale -(2t + 1) is 1
            // at t -1 and reaches the 0.001 floor from t -0.5; at 0 the board is parked
            // off-screen, and messages are cleared throughout.
            tm_board_show += Time.deltaTime*1.5f;
            if(tm_board_show > 0f)
            {
                tm_board_show = 0f;
                t_board.localPosition = new Vector3(-555f, -555f, -555f);
				LabelBehaviour.instance.sh_lbmess1 = 0f;
				LabelBehaviour.instance.sh_lbmess2 = 0f;
            }
			LabelBehaviour.instance.tm_lbmessage = 0f;
            sz_akz = -(tm_board_show * 2f + 1f);
			if(sz_akz < 0.001f)
				sz_akz = 0.001f;
			LabelBehaviour.instance.hideLabel(tm_board_show);
			lb_wins.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((1f+tm_board_show)* so-0.3f, 0.25f, 0.5f, 0.3f), -5f, -2f);
			lb_bet.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((1f+tm_board_show)* so-0.6f, 0.25f, 0.5f, 0.3f), 3f, -2f);
			f = true;
        }
        
		// The board scale is applied only while a show or hide is running.
		if(f)
		{
			t_board.localScale = Vector3.one * sz_akz;
			if(shifted_lvl != cval)
			{
				shifted_lvl = cval;
			}
			int lvl = mredirect[shifted_lvl];
		}
		// A map reached by level but not available shows a half-tinted board.
		if(is_sp_board_HO)
		{
			sp_board.SetColor(Color.Lerp(Color.white, ColoredBackground.GetCurrentColor(), 0.5f));
		}


		// The lock animation waits while the life counter animates; lock b turns from 360 to 320
		// degrees over about 0.63 seconds.
		if(anim_lock_tm > 0f && !lifeCounter.is_wait_checkanimation)
		{
			anim_lock_tm -= Time.deltaTime*1.6f;
			sp_board_lockb.transform.eulerAngles = new Vector3(0f, 0f, 320f + 40f*anim_lock_tm);

			if(anim_lock_tm <= 0.001f)
			{
				// Refreshes the paywall blob and the slot after it, then queues a level-up from
				// plevel - 1 so the screen scrolls forward as it does after a real level change.
				Generator.PaywallStruct pw_t = Generator.pwalls[anim_locki];
				
				PreordainedMapline.Refresh(pw_t.position);
				PreordainedMapline.Refresh(pw_t.position+1);
                level_starting = plevel - 1;
                animate_levelup = 1;
                anim_lock_tm = 0f;
				anim_locki = -1;
			}
		}
        // The mouse wheel adds directly to the scroll value.
        scroll.val += World.GetMouseWheel();
        // Losing the connection or a soft reset drops back to the main menu.
        if (!ConnectionManager.IsConnected || ConnectionManager.isSoftReset)
        {
            toLeft = true;
            fromLeft = false;
            Interface.Create<InterfaceMainMenu>();
        }
        if (World.BackButtonPressed(BackButtonEnabled))
        {
            ReturnToMainMenu();
        }
    }
    
    /// <summary>
    /// Clamps cval into the slot range, keeping the current cval when the argument is negative, and
    /// rewrites the labels and the board for that slot. The labels are reset first: the message is
    /// cleared, the bet scale is set to 1, and the buy and or labels are hidden.
    /// </summary>
    private void UpdateSelectedMap(int n_cval = -1)
    {
        if (n_cval > -1) cval = n_cval;
        if (cval < 0) cval = 0;
        if (cval >= Generator.cnt_maps_walls) cval = Generator.cnt_maps_walls - 1;
        int wlvl = mredirect[cval];
        
		Generator.MapStruct mp;  mp = new Generator.MapStruct();
		Generator.PaywallStruct pw;  pw = new Generator.PaywallStruct();

		LabelBehaviour.instance.tm_lbmessage = 0f;
        LabelBehaviour.instance.mainLabel.SetSize(0.13f);
		lb_bet.transform.localScale = Vector3.one;
        lb_buy.transform.localPosition = Vector3.one * 555f;
        lb_or.visible = false;
        if (wlvl < 0)
        {
			pw = Generator.pwalls[-1 - wlvl];
            
			if (wlvl == -16)
			{
				LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_CLOSED"));
				// Closed and opened paywalls show lb_bet mirrored, with a fixed string.
				lb_bet.transform.localScale = -Vector3.one;
				lb_bet.SetText(" \\        \\ ");
			}
			else if(plevel == pw.order + 1 && !pw.is_opened)
			{
				// A reachable unopened paywall shows its lives price and the store price, with
				// $0.99 as the fallback text.
				LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_OPEN"));
				lb_bet.SetText(string.Empty);
				lb_betNum .SetText(pw.bet.ToString());
				sp_checkerIcon.visible = true;
                lb_or.visible = true;
                lb_dollar.SetText(PurchaseManager.getPrice(World.PurchaseID("pur_unlock_treshold"), "$0.99"));
			}
			else if(pw.is_opened)
			{
				LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_OPENED"));
				lb_bet.transform.localScale = -Vector3.one;
				lb_bet.SetText(" \\        \\ ");
			}
			else
			{
                LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_CLOSED"));
				lb_bet.transform.localScale = -Vector3.one;
				lb_bet.SetText(" \\        \\ ");
			}
        }
        else
        {
			mp = Generator.map(wlvl);
            // Maps with a zero bet hide the bet row.
            if(mp.bet2play > 0)
            {
				sp_checkerIcon.visible = true;
                lb_bet.SetText(Localization.GetString("_BET"));
				lb_betNum.SetText(mp.bet2play.ToString());
            }
            else
            {
				sp_checkerIcon.visible = false;
				lb_bet.SetText(string.Empty);
				lb_betNum.SetText(string.Empty);
            }
			
            // The map shows as closed when it is not available, not yet reached by plevel, or at
            // or beyond the paywall bound.
            if (!IsLevelAvailable(wlvl) || wlvl >= plevel || wlvl >= Generator.__paywall_bound)
            {
				LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_CLOSED"));
			}
			else
			{
				LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_PLAY_GAME"));
			}
        }

        LabelBehaviour.instance.minorLabel.SetText(string.Empty);

		UpdateAspect();
        sp_board.SetColor(Color.white);
        // Map slots show their starting pieces: board coordinates 0 to 7 are centered and scaled,
        // so x 0 gives (0 - 3.5) / 8 * 1.2 = -0.525, and pieces beyond the arrays are parked.
        if (cval > -1 && cval < Generator.cnt_maps_walls && wlvl >= 0)
        {
            sp_board_mapup.gameObject.SetActive(false);
            sp_board_locka.gameObject.SetActive(false);

            Vector2[] p1 = mp.p1_poses;
            Vector2[] p2 = mp.p2_poses;
            for (int j = 0; j < 8; j++)
            {
                sp_checher[j].transform.localPosition = j < p1.Length ?
                    new Vector3(p1[j].x - 3.5f, p1[j].y - 3.5f, -0.1f) / 8f * map_size : new Vector3(-555f, -555f, 0f);
                sp_checher[j + 8].transform.localPosition = j < p2.Length ?
                    new Vector3(p2[j].x - 3.5f, p2[j].y - 3.5f, -0.1f) / 8f * map_size : new Vector3(-555f, -555f, 0f);
            }
            is_sp_board_HO = !IsLevelAvailable(wlvl) && wlvl < plevel;
        }
		else
		{
            // Paywall slots show the lock: the cover and the first materials while the paywall is
            // unreached, the background variants once it is reached.
            sp_board_mapup.gameObject.SetActive(plevel < pw.order + 1);
			sp_board_locka.gameObject.SetActive(true);
			
			sp_board_locka.renderer.material = plevel < pw.order + 1 ? PreordainedMapline.ins.mat_lock_a : PreordainedMapline.ins.mat_lock_abg;
			sp_board_lockb.renderer.material = plevel < pw.order + 1 ? PreordainedMapline.ins.mat_lock_b : PreordainedMapline.ins.mat_lock_bbg;
			// An opened paywall shows lock b already turned to 320 degrees, the end pose of the
			// unlock animation.
			sp_board_lockb.transform.eulerAngles = new Vector3(0f, 0f, pw.is_opened ? 320f : 0f);
			for (int j = 0; j < 8; j++)
            {
                sp_checher[j].transform.localPosition = new Vector3(-555f, -555f, 0f);
                sp_checher[j + 8].transform.localPosition  = new Vector3(-555f, -555f, 0f);
            }
            is_sp_board_HO = false;
		}
    }

    /// <summary>
    /// Finds the highest map index below plevel whose bet the current lives cover; the map at the
    /// paywall bound also needs that paywall's price, and maps beyond the bound need 1e9 lives. A
    /// gap does not stop the search, and the result is stored plus one, so it is 1 when no map
    /// qualifies. For example, plevel 5, bets 0, 0, 5, 10, 20, 12 lives and no paywall in range
    /// give 4.
    /// </summary>
    private void UpdateAvailablity()
    {
        life_count = Settings.Lives;
        level_available = 0;
        int wm = Generator.cnt_maps;
        for (int i = 0; i < wm; i++)
        {
			float vv = 0;
			if(i == Generator.__paywall_bound)
			{
				foreach(Generator.PaywallStruct pw in Generator.pwalls)
				{
					if(i == pw.order)
					{
						vv = pw.bet;
						break;
					}
				}
			}else if(i > Generator.__paywall_bound) vv = 1000000000f;
			if (i < plevel && life_count >= vv)
			{
				if (life_count >= Generator.map(i).bet2play)
				{
					level_available = i;
				}
			}
        }
        level_available++;
    }

	/// <summary>
	/// Hides the map line blobs shown in Start and unregisters this screen from SchemsManager.
	/// </summary>
	void	OnDestroy()
	{
		PreordainedMapline.Hide(t_wline);

        SchemsManager.RemoveBGInterface(this);
	}
}
