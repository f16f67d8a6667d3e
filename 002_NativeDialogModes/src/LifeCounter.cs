/*
 * Drives a corner panel that shows a chip count with ring and star icons and a match count with a
 * heart icon, plus a restore timer, a lazily built collect button and two buy buttons. Awake
 * creates two AccrualLabel pop-ups, which need the static instance already set; Start builds
 * sprites and labels and then attaches the pop-ups, which read those labels' positions. Each
 * Update pulls the targets from Settings. When the static rem_lives lags the target, Update counts
 * it toward the target in steps, spinning the ring and blinking, then fires any callback left by
 * waitUntilUpdateLife. Label text is written only on frames that set need_lbupdate.
 */
using System;
using UnityEngine;

public class LifeCounter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; AccrualLabel reaches the counter's labels, scale and moving flag through it.
    /// </summary>
    public static LifeCounter instance;
    public float osize = 0.7f;

    private Vector2 sscl;

    private float s_hei;
    private Sprite sp_chipRing;
    private Sprite sp_chipStar;
    private Sprite sp_matchIcon;
    private Material mat_map_un;

    private int lives;
    /// <summary>
    /// When not -1, replaces Settings.Lives as the count target.
    /// </summary>
    public int fake_lives = -1;
    private Label lb_lives;
    private Label lb_matches;
    private Label timerLabel;
    private float timerLabel_extents;
    private Label lb_mine;
    private float lb_mine_extents = 0.0f;
    private Label lb_time;
    private float lb_time_extents = 0.0f;
    private float tm_mine_blink = 0.0f;

    /// <summary>
    /// Displayed chip count, static so it outlives a single counter; -1 means not yet set.
    /// </summary>
    public static int rem_lives = -1;
    public static float tm_inc_live = 0;
    /// <summary>
    /// Seconds between count steps; at most one step happens per frame.
    /// </summary>
    public static float tm0_inc_live = 0.023f;
    private int matches = -1;
    private int days = -1;
    /// <summary>
    /// Restore time last written to the timer label; forced to 999 while counting so the timer text
    /// is rebuilt.
    /// </summary>
    private int tm_restore = -1;

    private float inf_scl;
    private float wscl;

    public AccrualLabel accrualCheckers;
    public AccrualLabel accrualMatches;

    void OnGUI()
    {
    }

    private Sprite sp_blink;
    private float tm_blink = 0;
    private int eul;

    /// <summary>
    /// Counting waits until the panel has stopped moving, then runs while the shown count differs
    /// from the target.
    /// </summary>
    public bool is_wait_checkanimation
    {
        get
        {
            return (rem_lives != lives) && (!is_on_moving);
        }
    }

    /// <summary>
    /// Labels are placed at x = -0.4 * fside and anchored by is_allLeft in Start, so is_allLeft
    /// must be set before Start runs.
    /// </summary>
    public float fside
    {
        get { return is_allLeft ? 1 : -1; }
    }

    void Awake()
    {
        instance = this;
        accrualCheckers = AccrualLabel.Init();
        accrualMatches = AccrualLabel.Init();
    }

    void Start()
    {
        // Only an unset static takes the target directly; a counter created later starts from the
        // value left earlier and visibly counts any change.
        if (rem_lives < 0) rem_lives = Settings.Lives;

        wscl = Interface.whk * osize;
        inf_scl = 0.7f;

        sscl = Vector2.one * wscl * inf_scl;
        s_hei = 0.1f;

        float hstep = 0.55f;

        sp_chipRing = Sprite.Create(transform,	sscl,
                                    Resources.Load("Materials/chipRing") as Material, "chipRing");
        sp_chipRing.transform.localPosition = new Vector3(0, s_hei, 0);

        sp_chipStar = Sprite.Create(transform, sscl / 1.8f,
                                    Resources.Load("Materials/chipStar") as Material, "chipStar");
        sp_chipStar.transform.localPosition = new Vector3(0, s_hei + 0.023f * sscl.y, -0.1f);

        sp_matchIcon = Sprite.Create(transform, sscl * 0.6f,
                                    Resources.Load("Materials/match_heart") as Material, "match");
        // With s_hei 0.1 and hstep 0.55 the heart sits at y -0.47, one row below the chip icons.
        sp_matchIcon.transform.localPosition = new Vector3(0, s_hei - hstep - 0.020f, 0);

        // Own material copy, so the per-frame colour change in Update affects only sp_hole.
        mat_map_un = new Material(Resources.Load("Materials/checker") as Material);

        Sprite sp_hole = Sprite.Create(transform, 	Vector2.one * wscl * (inf_scl - 0.08f),
                                        mat_map_un, "sp_hole");
        sp_hole.transform.localPosition = new Vector3(0, s_hei - hstep, 0.1f);

        Sprite sp_ring = Sprite.Create(transform, sscl,
                                        Resources.Load("Materials/checker") as Material, "sp_ring");
        sp_ring.transform.localPosition = new Vector3(0, s_hei - hstep, 0.2f);

        Transform pr = transform;

        lb_lives = Label.Create(pr, new Vector3(-0.40f * fside, 0.03f, -0.1f),
                                 "" + rem_lives, 0.14f * inf_scl, "livesLabel");
        lb_lives.SetAnchor(is_allLeft ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
        lb_lives.transform.localScale = Vector3.one;

        lb_matches = Label.Create(pr, new Vector3(-0.40f * fside, 0.03f - hstep, -0.1f),
                               "", 0.14f * inf_scl, "matchesLabel");
        lb_matches.SetAnchor(is_allLeft ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
        lb_matches.transform.localScale = Vector3.one;

        timerLabel = Label.Create(lb_matches.transform, new Vector3(-0.35f * fside, 0.03f, 0),
                                  "", 0.1f * inf_scl, "timerLabel");
        timerLabel.SetAnchor(is_allLeft ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
        timerLabel.transform.localScale = Vector3.one;

        timerLabel.SetAnchor(TextAnchor.MiddleCenter);
        timerLabel.transform.localScale = Vector3.one;

        lb_time = Label.Create (pr, new Vector3 (0, - 0.1f, -0.1f),
                               "00:00", 0.11f * wscl, "lb_time");
        lb_time.SetColor (Settings.buttonColor);
        lb_time.SetAnchor (TextAnchor.MiddleCenter);
        lb_time_extents = lb_time.renderer.bounds.extents.x;

        lb_lives.SetColor(Settings.buttonColor);
        lb_matches.SetColor(Settings.buttonColor);
        timerLabel.SetColor(Settings.buttonColor);
        if (lb_mine != null) {
            lb_mine.transform.localScale = Vector3.zero;
        }
        if (lb_time != null) {
            lb_time.transform.localScale = Vector3.zero;
        }

        // Parked far away and brought in only while a blink runs.
        sp_blink = Sprite.Create(transform, new Vector3(555, 555, 555),
                                  Vector2.one,
                                 new Material(Resources.Load("Materials/checker") as Material), "sp_blink");
        sp_blink.SetColor(new Color(1, 1, 1, 1));

        // Base scale for the bump in Update, applied to all three icons.
        bsScale = sp_chipStar.transform.localScale;

        tm_label_appear = 0f;

        // Attach reads lb_lives and lb_matches, so it must come after they are created.
        accrualCheckers.Attach ("checkers");
        accrualMatches.Attach ("matches");
    }

    public void Update()
    {
        if (mat_map_un != null) {
            mat_map_un.color = ColoredBackground.GetCurrentColor ();
        }

        if (is_show_mining) {
            // The collect label and its press area are built once and afterwards only toggled
            // active. A press calls Settings.MineLives and hides the timer label by zeroing its
            // scale.
            if (lb_mine == null) {
                lb_mine = Label.Create (sp_chipStar.transform, new Vector3 (555, - 0.1f, -0.1f),
                    Localization.GetString ("_LB_TAKE"), 0.11f * wscl, "label");
                lb_mine.SetColor (Settings.buttonColor);
                lb_mine.SetAnchor (TextAnchor.MiddleCenter);
                lb_mine_extents = lb_mine.renderer.bounds.extents.x;

                GameObject bt_lb_mine = Utils.CreateGameObject (lb_mine.transform, new Vector3 (0,0,0),"lb_mineButton");
                ButtonCollider btc = ButtonCollider.AddToObject (bt_lb_mine, new Vector3 (3, 1, 1),
                    () => {
                        Settings.MineLives();
                        tm_label_appear = -1f;
                        timerLabel.transform.localScale = Vector3.zero;
                    },
                
                    (hover) => {
                        lb_mine.SetSharedColor (hover ? Settings.touchedButtonColor : Settings.buttonColor);
                    }
                );
                btc.prevent_overlay = true;
            } else
            if (!lb_mine.gameObject.activeSelf) {
                lb_mine.gameObject.SetActive (true);
            }

            if (!lb_time.gameObject.activeSelf) {
                lb_time.gameObject.SetActive (true);
            }
        }
        else {
            if (lb_mine != null) {
                lb_mine.gameObject.SetActive(false);
            }
            
            if (lb_time != null) {
                lb_time.gameObject.SetActive(false);
            }                
        }

        string str_lb_mine = "";
        string str_lb_time = "";
        bool need_lbupdate = false;

        if (fake_lives > -1) {
            if (lives != fake_lives) {
                lives = fake_lives;
            }
        }
        else
        if (Settings.Lives != lives) {
            lives = Settings.Lives;
        }

        string lb_lives_str = "" + lives;
        

        // A changed match count forces all labels to be rewritten this frame.
        if (matches != Settings.Matches) {
            matches = Settings.Matches;
            need_lbupdate = true;
        }

        string lb_matches_str = matches + " ";

        if (Settings.match_subscribtion > 0) {
            if (days != Settings.match_subscr_days) {
                days = Settings.match_subscr_days;
                need_lbupdate = true;
            }

            // Days of 0 or less pick _DAYS_1, 1 to 3 pick _DAYS_2-4, more pick _DAYS. The number
            // shown is days+1, so match_subscr_days 2 shows "3" with _DAYS_2-4.
            string mow = (days > 0) ? (days > 3 ? Localization.GetString ("_DAYS") : Localization.GetString ("_DAYS_2-4")) : Localization.GetString ("_DAYS_1");
            lb_matches_str = (days + 1) +" " + mow;
        }
        
        if (is_wait_checkanimation) {
            tm_inc_live += Time.deltaTime;

            if (tm_inc_live > tm0_inc_live) {
                if (!SoundEffects.chips_recounting.audioSource.isPlaying) {
                    SoundEffects.chips_recounting.PlayThread ();
                }

                // Five degrees of ring rotation per step, wrapping to 0 once 360 is reached.
                eul=(eul<360)?eul+5:0;
                tm_inc_live=0;
                // The step is a tenth of the gap, at least 1, so counting slows near the target.
                // From 100 to 150 the steps are 5, 4, 4, 3, …, and once the gap is under 20 it
                // moves by 1.
                int inv_lv = (Math.Abs(rem_lives - lives) / 10);
                if (inv_lv == 0) inv_lv = 1;
                rem_lives += (rem_lives < lives) ? inv_lv : - inv_lv ;
                sp_chipRing.transform.localRotation = Quaternion.Euler(0, 0, eul);
            }

            // Fired once and cleared. It is checked only while counting, so waitUntilUpdateLife
            // calls the callback directly when no count is pending.
            if ((rem_lives == lives) && (callBackOnUpdateLivesComplete!=null)) {
                callBackOnUpdateLivesComplete();
                callBackOnUpdateLivesComplete=null;
            }

            lb_lives_str = rem_lives.ToString();
            need_lbupdate = true;

            // Starts a blink only if none is running.
            if (tm_blink == 0) {
                tm_blink = 1;
            }

            // Every label is rewritten this frame, and str_lb_mine would otherwise be empty.
            // Forcing 999 makes the zero-matches branch below rebuild the timer, unless
            // TimeToRestore is itself 999.
            tm_restore = 999;

            if (lb_mine!=null) {
                // Moves the collect and time labels off-screen while counting. The time label comes
                // back when the labels are rebuilt with a positive restore time.
                lb_mine.transform.localPosition = new Vector3(-555,-555,-555);
            }

            if (lb_time!=null) {
                lb_time.transform.localPosition = new Vector3(-555,-555,-555);
            }
        }

        if (matches == 0) {
            if (tm_restore != Settings.TimeToRestore) {
                tm_restore = Settings.TimeToRestore;
                // Seconds become "(MM:SS)": 125 gives "(02:05)". The match text is cleared so only
                // the timer shows.
                str_lb_mine = "(" + (tm_restore / 60).ToString ("00") + ":" + (tm_restore % 60).ToString ("00") + ")";
                lb_matches_str = "";
                need_lbupdate=true;
            }
        }

        // All strings are built above even on frames that change nothing; they reach the labels
        // only when flagged.
        if (need_lbupdate) {
            lb_lives.SetText(lb_lives_str);
            lb_matches.SetText(lb_matches_str);

            timerLabel.SetText(str_lb_mine);
            lb_time.SetText(str_lb_time);

            if (tm_restore > 0) {
                lb_time.transform.localPosition = Vector3.zero;
            }
        }

        if (tm_blink > 0) {
            // The blink lasts 1/1.6 = 0.625 s. The sprite grows from 0.3 to 1.2 while its alpha
            // falls from 0.7 to 0, and the lives label swells by up to 5% midway. At the end the
            // sprite is parked and the label scale restored.
            tm_blink -= Time.deltaTime * 1.6f;
            if (tm_blink < 0) {
                tm_blink = 0;
                sp_blink.transform.localPosition = new Vector3(555, 555, 555);
                lb_lives.transform.localScale = Vector3.one;
            }
            else {
                sp_blink.transform.localPosition = new Vector3(0, 0.1f, 0.2f);
                sp_blink.transform.localScale = Vector3.one * (1.2f - 0.9f * tm_blink);
                sp_blink.SetColor(new Color(1, 1, 1, tm_blink * 0.7f));
                lb_lives.transform.localScale = Vector3.one * (1 + Mathf.Sin(tm_blink * Mathf.PI) * 0.05f);
            }

        }

        if (is_on_moving) {
            // Polled only while true, so once the current interface's animator stops, this stays
            // false unless set again from outside.
            is_on_moving=(Interface.currentInterface!=null)
                            && (Interface.currentInterface.animator!=null)
                            && (Interface.currentInterface.animator.IsPlaying());

        }

        if (tm_scl > 0) {
            tm_scl -= Time.deltaTime;
            // Progress runs 0 to 1 over the 0.7 s set by MakeBlink, and the icon scale is 1 + 0.2
            // times the bump value.
            float target_scl = 1 + Generator.GetBumpLine (1 - tm_scl / 0.7f, 0.18f, 0.7f, 0.2f, 0.34f) * 0.2f;
            sp_chipRing.transform.localScale = bsScale * target_scl;
            sp_chipStar.transform.localScale = bsScale * target_scl;
            sp_matchIcon.transform.localScale = bsScale * target_scl;
        }
    }

    public void MakeBlink() {
        tm_scl = 0.7f;
    }

    public bool is_allLeft;
    public bool is_show_mining;
    public bool is_on_moving = true;

    /// <summary>
    /// Creates two 6.5 by 0.65 press areas: the upper one at y 0.15 covers the chip row and opens
    /// the buy screen with scrollType 1; the lower one at y -0.5 covers the match row and opens it
    /// with scrollType 2. Each sets the transition sides before Create and uses _back_call for both
    /// back and completion. It then runs _on_touch if given and plays the menu sound.
    /// </summary>
    public void MakeButton(bool _from_left, bool _to_left, InterfaceBuyLife.Action _back_call, System.Action _on_touch=null)
	{		
        ButtonCollider btc;
        GameObject close_game_button = Utils.CreateGameObject(transform, new Vector3(0,  0.15f, 0), "button_buylife_a");
        btc = ButtonCollider.AddToObject(close_game_button, new Vector3(5, 0.5f, 1) * 1.3f,
            () => {
                Interface.fromLeft = _from_left;
                Interface.toLeft = _to_left;
                Interface.Create<InterfaceBuyLife>(true);
                InterfaceBuyLife.scrollType=1;

                InterfaceBuyLife.action_back = _back_call;
                InterfaceBuyLife.action_complete = _back_call;

                if (_on_touch!=null) _on_touch();
                SoundEffects.menuButton.Play ();
            },
            (hover) => {});

        btc.prevent_overlay = true;

        close_game_button = Utils.CreateGameObject(transform, new Vector3(0,  -0.5f, 0), "button_buylife_b");
        btc = ButtonCollider.AddToObject(close_game_button, new Vector3(5, 0.5f, 1) * 1.3f,
            () => {
                Interface.fromLeft = _from_left;
                Interface.toLeft = _to_left;
                Interface.Create<InterfaceBuyLife>(true);
                InterfaceBuyLife.scrollType=2;

                InterfaceBuyLife.action_back = _back_call;
                InterfaceBuyLife.action_complete = _back_call;

                if (_on_touch!=null) _on_touch();
                SoundEffects.menuButton.Play ();
            },
            (hover) => {});

        btc.prevent_overlay = true;
    }

    private Vector3 bsScale;
    float tm_scl = 0;

    public float getWidth()
    {
        return 0.77f;
    }

    /// <summary>
    /// Rendered height of the chip ring, or 0 before Start has created it.
    /// </summary>
    public float getHeight() {
        float curh = 0;
        if (sp_chipRing!=null) {
            curh = sp_chipRing.renderer.bounds.size.y;
        }
        return curh;
    }

    System.Action callBackOnUpdateLivesComplete=null;
    /// <summary>
    /// Defers the callback while the shown count or the fake count differs from Settings.Lives.
    /// Only one callback is held, so a second deferred call replaces the first.
    /// </summary>
    public void waitUntilUpdateLife(System.Action callBack)
    {
        if (((rem_lives != Settings.Lives) && (rem_lives != -1))              ||
            ((fake_lives != Settings.Lives) && (fake_lives != -1))){
            callBackOnUpdateLivesComplete=callBack;
        }
        else
            callBack ();
    }

    private float tm_label_appear = 0.0f;
    /// <summary>
    /// Rises linearly to 1 at t≈0.37, then wobbles: 1.1 at xxx 1.5, back to 1 at 2.0, 1.07 at 2.35,
    /// 1 at 2.7 (t=1). For example, t=0.5 gives xxx 1.35, hence 1.07.
    /// </summary>
    private float calculate_label_scale(float tm_label_appear) {
        float xxx = tm_label_appear * 2.7f;
        if (xxx > 1.0f && xxx <= 1.5f) xxx = 1.0f + (xxx - 1.0f) * 0.2f;
        if (xxx > 1.5f && xxx <= 2.0f) xxx = 1.0f + (2.0f - xxx) * 0.2f;
        if (xxx > 2.0f && xxx <= 2.35f) xxx = 1.0f + (xxx - 2.0f) * 0.2f;
        if (xxx > 2.35f) xxx = 1.0f + (2.7f - xxx) * 0.2f;
        return xxx;
    }

    /// <summary>
    /// Pop-up reading "count, icon, cause" beside the chip or match row. Init creates it, Attach
    /// builds its parts once, Animate queues texts, and Update starts the queued animation once
    /// attached and the panel is still. Update then runs a 3 s scale timeline, re-anchoring the
    /// pop-up each frame.
    /// </summary>
    public class AccrualLabel : MonoBehaviour {
        private bool isAttached;
        private bool isNeedAnimate;

        private Transform AccrualLabelTransform;

        private string parent_name;
        private string count_text;
        private string cause_text;
        private Vector3 zeroPoint;
        private Vector3 scale;

        private float label_extents;

        private Label lb_cause;
        private float cause_size;
        private Label lb_count;
        private float count_size;

        private GameObject accrual_icon;
        private Sprite sp_accrualRing;
        private Sprite sp_accrualStar;
        private Sprite sp_accrualHeart;
        private float icon_size;

        private float tm_accrual = 0;

        void Awake()
        {
            tm_accrual = 0;

            AccrualLabelTransform = transform;
        }

        void Start () {

        }

        void Update()
        {
            if (isAttached && !instance.is_on_moving && isNeedAnimate) {
                start_animation (count_text, cause_text);
                isNeedAnimate = false;
            }

            if (tm_accrual > 0) {
                // The pop-up is re-anchored every frame to the right of its counter text, because
                // that text width can change while the pop-up is shown.
                if (parent_name.Equals ("checkers")) {
                    zeroPoint = instance.lb_lives.transform.localPosition + new Vector3 (instance.lb_lives.renderer.bounds.size.x + 0.2f, 0, 0);
                } else {
                    zeroPoint = instance.lb_matches.transform.localPosition + new Vector3 (instance.lb_matches.renderer.bounds.size.x / Interface.whk + 0.2f, 0, 0);
                }
                AccrualLabelTransform.localPosition = zeroPoint + new Vector3 (label_extents + 0.15f, 0.02f * Interface.whk, 0);
                tm_accrual -= Time.deltaTime;
                // From 3 to 2 s left, the scale grows with overshoot: at 2.5 it is 0.5 + 0.55 =
                // 1.05. From 2 to 1 it holds at 1. In the last second it shrinks linearly to zero
                // from the stored scale.
                if (tm_accrual >= 2) {
                    AccrualLabelTransform.localScale = Vector3.one * (3 - tm_accrual + Mathf.Sin ((3 - tm_accrual) * Mathf.PI) * 0.55f);
                } else if (tm_accrual >= 1) {
                    AccrualLabelTransform.localScale = Vector3.one;
                    scale = AccrualLabelTransform.localScale;
                } else {
                    AccrualLabelTransform.localScale = Vector3.Lerp (scale, Vector3.zero, 1 - tm_accrual);
                }
            }
        }

        public static AccrualLabel Init() {
            // Needs LifeCounter.instance for the parent. Creating the object with the component
            // runs Awake, so AccrualLabelTransform is already set when Attach runs.
            GameObject accrual_lb = new GameObject ("Accrual", new System.Type[] { typeof(AccrualLabel) });
            accrual_lb.transform.parent = instance.transform;
            AccrualLabel al = accrual_lb.GetComponent<AccrualLabel> ();
            al.isAttached = false;
            return al;
        }

        public void Attach(string item) {
            gameObject.name = "Accrual:" + item;
            AccrualLabelTransform.parent = instance.transform;
            gameObject.layer = 8;
            AccrualLabelTransform.localPosition = Vector3.zero;
            AccrualLabelTransform.localScale = Vector3.one;
            parent_name=item;

            lb_count = Label.Create (transform, Vector3.zero, "", 0.1f * instance.inf_scl, "lb_count");
            lb_count.SetColor (Settings.buttonColor);
            lb_count.SetAnchor (TextAnchor.MiddleCenter);
            // count_size is still 0 here until start_animation measures the text.
            lb_count.transform.localPosition = new Vector3 (count_size * 0.5f, 0, 0);

            accrual_icon = new GameObject ("accrual_icon");
            accrual_icon.transform.parent = transform;
            accrual_icon.layer = 8;
            accrual_icon.transform.localPosition = Vector3.zero;

            // Only "checkers" and "matches" get an icon. Any other item leaves icon_size at 0 and
            // keeps the previous zeroPoint.
            if (item.Equals ("checkers")) {
                sp_accrualRing = Sprite.Create (accrual_icon.transform,
                                            instance.sscl * 0.7f,
                                            Resources.Load ("Materials/chipRing") as Material, "sp_accrualRing");
                sp_accrualRing.transform.localPosition = new Vector3 (0, 0.07f * Interface.whk, 0);
                icon_size = sp_accrualRing.scale.x / Interface.whk;
                sp_accrualStar = Sprite.Create (accrual_icon.transform, instance.sscl / 1.8f,
                                            Resources.Load ("Materials/chipStar") as Material, "sp_accrualStar");
                sp_accrualStar.transform.localPosition = new Vector3 (0, 0.07f * Interface.whk + 0.023f * instance.sscl.y, -0.1f);

                sp_accrualRing.transform.localScale = Vector3.one;
                sp_accrualStar.transform.localScale = Vector3.one;

                zeroPoint = instance.lb_lives.transform.localPosition + new Vector3 (instance.lb_lives.renderer.bounds.size.x + 0.2f, 0, 0);
            } else

            if (item.Equals ("matches")) {
                sp_accrualHeart = Sprite.Create (accrual_icon.transform, instance.sscl / 1.8f,
                                        Resources.Load ("Materials/match_heart") as Material, "sp_accrualHeart");
                icon_size = sp_accrualHeart.scale.x / Interface.whk;
                sp_accrualHeart.transform.localPosition = new Vector3 (0, 0.06f * Interface.whk, -0.1f);
                zeroPoint = instance.lb_matches.transform.localPosition + new Vector3 (instance.lb_matches.renderer.bounds.size.x / Interface.whk + 0.2f, 0, 0);
            }

            lb_cause = Label.Create (transform, Vector3.zero, "", 0.1f * instance.inf_scl, "lb_cause");
            lb_cause.SetColor (Settings.buttonColor);
            lb_cause.SetAnchor (TextAnchor.MiddleCenter);
            lb_cause.transform.localPosition = Vector3.zero;

            lb_count.transform.localScale = Vector3.one;
            lb_cause.transform.localScale = Vector3.one;
            // The icon is scaled by 1/whk, the same factor that divides every measured width used
            // in the layout.
            accrual_icon.transform.localScale = Vector3.one / Interface.whk;

            // Zero scale keeps the pop-up invisible until its first animation.
            scale = Vector3.zero;
            AccrualLabelTransform.localScale = scale;

            isAttached = true;
        }

        public void Animate(string count, string cause) {
            // Requests made while a pop-up is showing are dropped; repeated requests before it
            // starts overwrite each other.
            if (tm_accrual <= 0) {
                count_text = count;
                cause_text = cause;
                isNeedAnimate = true;
            }
        }

        private void start_animation(string count, string cause) {
            AccrualLabelTransform.localScale = Vector3.one;
            lb_count.SetText (count);
            count_size = lb_count.renderer.bounds.size.x / Interface.whk;
            lb_cause.SetText (cause);
            cause_size = lb_cause.renderer.bounds.size.x / Interface.whk;
            // The row is laid out left to right and centred on 0. With count 0.3, icon 0.2 and
            // cause 0.6, the width is 1.1 and the extents are 0.55. Count sits at -0.4, the icon
            // at -0.05 and the cause at 0.45. The pop-up is placed so its left edge is 0.15 right
            // of zeroPoint.
            label_extents = (count_size + 0.1f + icon_size + 0.1f + cause_size * 0.5f + 0.1f) * 0.5f;
            lb_count.transform.localPosition = new Vector3 (count_size * 0.5f - label_extents, 0, 0);
            accrual_icon.transform.localPosition = new Vector3 (count_size + 0.1f + icon_size * 0.5f - label_extents, 0, 0);
            lb_cause.transform.localPosition = new Vector3 (count_size + 0.1f + icon_size + 0.1f + cause_size * 0.5f - label_extents, 0, 0);
            AccrualLabelTransform.localPosition = zeroPoint + new Vector3 (label_extents + 0.15f, 0.02f * Interface.whk, 0);
            tm_accrual = 3f;
        }
    }
}
