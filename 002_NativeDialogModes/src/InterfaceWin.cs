/*
 * Builds and runs the end-of-match results screen. It shows a headline with the winner's name and
 * face, per-round and total scores, an optional prize row, an optional turn-time row, Next/Menu
 * buttons and an optional rewarded-video panel. Start creates every label under the animator's
 * pivots, schedules the row animations with Invoke, and makes the advertisement and ready-status
 * calls. UpdateAspect fits the name lines and the video panel to the board width. Update drives
 * one clock, tm_anim_lbs, through staged grow-in phases, repaints everything to the background
 * color each frame and can auto-advance via nextAction. NextClick and BackToMainMenu share the
 * same teardown steps before handing control on.
 */
using System;
using UnityEngine;

public class InterfaceWin : Interface
{
    /// <summary>
    /// Parameterless callback type; because it is nested here, action_back and onNextClicked use it
    /// rather than System.Action.
    /// </summary>
    public delegate void Action();
    /// <summary>
    /// When set, BackToMainMenu calls it instead of opening the main menu; Clear resets it to null.
    /// </summary>
    public Action action_back = null;
    /// <summary>
    /// Called by NextClick before nextAction; Start resets it to null, so only handlers attached
    /// after Start has run will fire.
    /// </summary>
    public Action onNextClicked = null;
    /// <summary>
    /// winGame and loseGame both show the _WIN_GAME headline followed by the winner's name.
    /// player1Win and player2Win show only a headline, and drawn keeps the default _DRAWN_GAME
    /// text.
    /// </summary>
    public enum WinState
    {
        drawn, winGame,loseGame,player1Win,player2Win
    }

    /// <summary>
    /// playerA feeds the "R" score labels and lb_time_p2, and playerB feeds the "L" labels and
    /// lb_time_p1. Both must be non-null, or every score shows "00" and both times show "0".
    /// </summary>
    public PlayerInfo playerA;
    public PlayerInfo playerB;
    public int playerA_total;
    public int playerB_total;
    /// <summary>
    /// Read for the headline name and face, and compared by reference with playerA to break equal
    /// turn times.
    /// </summary>
    public PlayerInfo winner;
    public WinState winState;
    /// <summary>
    /// A positive value adds the prize row in Start and triggers the life accrual in Update's prize
    /// phase.
    /// </summary>
    public int prize_size;
    public bool is_show_timers;

    /// <summary>
    /// Single clock for Update's staged reveal. While it is negative, all headline parts stay at
    /// zero scale. From 0 to 0.7 the winner line grows, then the name to 1.4, the face to 2.1, the
    /// prize to 2.5 and the Next button to 3. Beyond 3 the Next button pulses.
    /// </summary>
    private float tm_anim_lbs = -1f;
    
    private Sprite panel;
    private Label play;
    private Label backLabe;
    /// <summary>
    /// These hover flags stop Update from overwriting the hover color set by SetButtonColor;
    /// clearing a flag lets the next frame restore the background color.
    /// </summary>
    private bool is_lbplay_hovered;
    private bool is_lbback_hovered;
    /// <summary>
    /// Eased scale with overshoot: k is clamped to 0..1, mapped through half a cosine stretched by
    /// 1.2, and divided by 0.809. At k=0 the result is 0. It peaks near 1.236 at k≈0.833, where the
    /// cosine reaches -1, and ends near 1.118 at k=1, since cos(1.2π)≈-0.809.
    /// </summary>
    float CalcSoftScale(float k)
    {
        float xx = Mathf.Clamp01(k);
        float zz = (0.5f - 0.5f * Mathf.Cos(xx * Mathf.PI * 1.2f)) / 0.809f;
        return zz;
    }
    /// <summary>
    /// Transforms scaled by Update's reveal phases: the headline group, the winner line, the name
    /// group, the prize row and the Next button.
    /// </summary>
    Transform tfm_winner, ta_winner, ta_name,ta_prize, ta_next;
    Label result_line1;
    Label result_line2;
    Label result_line3;
    /// <summary>
    /// Invoked by NextClick and, when tm_gonext runs out, by Update; NextClick sets
    /// Interface.toLeft before calling it.
    /// </summary>
    public Receiver nextAction;
    
    Label LabeResult1;
    Label LabeResult2;
    Label LabeTotal;
    Label pointsLResult1;
    Label pointsLResult2;
    Label pointsLTotal;
    Label pointsBResult1;
    Label pointsBResult2;
    Label pointsBTotal;
    Label pointsRResult1;
    Label pointsRResult2;
    Label pointsRTotal;
    Label lb_time_title;
    Label lb_time_p1;
    Label lb_time_b;
    Label lb_time_p2;

    Label lb_prize;
    Label lb_prize_count;
    Sprite checker;
    Sprite face;

    /// <summary>
    /// When positive, this counts down in Update once the reveal has finished, that is after
    /// tm_anim_lbs passes 4, or 5 with the timer row. At zero it calls nextAction automatically.
    /// </summary>
    public float tm_gonext;
    /// <summary>
    /// Copied to animator.timeToStart and also used for the music delay, so the default -1 gives
    /// -(-1) - 0.2 = 0.8 s.
    /// </summary>
    public float time = -1f;

    /// <summary>
    /// Created only when internet use is on and a connection exists; the prize phase of Update uses
    /// its accrualCheckers.
    /// </summary>
    LifeCounter lifeCounter;
    /// <summary>
    /// Guards the life accrual so it starts once, even though the prize phase spans many frames.
    /// </summary>
    bool is_accrual_started = false;

    /// <summary>
    /// Overload that picks the parent from the animator's pivot list by index.
    /// </summary>
    Label CreateLabel(int pivotNum, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter, string objectName = "label")
    {
        return CreateLabel(animator.pivots[pivotNum].transform, position, text, size, anchor, objectName);
    }

    /// <summary>
    /// Every label made here starts black; Update repaints most of them to the background color
    /// every frame.
    /// </summary>
    Label CreateLabel(Transform parent, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter, string objectName = "label")
    {
        Label gt = Label.Create(parent, position, text, size, "label");
        gt.SetAnchor(anchor);
        gt.SetColor(Color.black);
        gt.name = objectName;
        return gt;
    }

    void Start()
    {
        // The animator must exist before any label, since its pivots are the parents for every
        // row.
        animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
        animator.timeToStart = time;

        MainCamera.Adapt();

        // The life counter, and with it the prize accrual animation, appear only when online and
        // connected.
        if (World.useInternet && ConnectionManager.IsConnected)
        {
            lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");

            // Non-tournament games get a button that tears down this screen; GmMaster.Stop is
            // wrapped in the receiver passed to MainCamera.Remove.
            if (GmMaster.tournament_id < 0)
                lifeCounter.MakeButton(true, false, null, () =>
                {
                    if (face != null)
                        UnityEngine.Object.Destroy(face.gameObject);

                    MainCamera.Remove(new Receiver(() =>
                    {
                        GmMaster.Stop();
                    }), false);

                    SchemsManager.MakeupBackground(SchemsManager.user_scheme);
                });
        }

        // Headline group under pivot 0. The headline, name lines and face are all its children, so
        // they move together.
        tfm_winner = new GameObject("t_wline").transform;
        tfm_winner.gameObject.layer = 8;

        tfm_winner.parent = animator.pivots[0].transform;
        tfm_winner.localPosition = new Vector3(0f, -4.7f, 0f);
        
        string text = string.Empty;
        string text2 = string.Empty;

        // Default headline for drawn; the switch overrides it for the other states.
        string winString = Localization.GetString("_DRAWN_GAME"); //Ничья!

        switch (winState)
        {
            case WinState.winGame:
            case WinState.loseGame:
                winString = Localization.GetString("_WIN_GAME").Replace("@", string.Empty); //@Win!
                text = winner.Name;
                break;
            case WinState.player1Win:
                winString = Localization.GetString("_WIN_PLAYER1"); //Player1 win!
                break;
            case WinState.player2Win:
                // In player2Win the headline becomes a literal text when Cyborg.Alive() is true,
                // and otherwise uses the localized player 2 string.
                if (Cyborg.Alive())
                    winString = "Cyborg win"; //Cyborg win!
                else
                    winString = Localization.GetString("_WIN_PLAYER2"); //Player2 win!
                break;
        }

        result_line1 = CreateLabel(tfm_winner, new Vector3(0f, 1.15f, 0f), winString, 0.11f, TextAnchor.MiddleCenter, "result_line1");
        ta_winner = result_line1.transform;

        // Only winGame and loseGame set a name; a long name may be split over two lines.
        if (text.Length > 0)
        {
            // A name over 10 chars is split at its first space into two parts. The split is used
            // only if both parts have more than one char, and any part over 12 chars is cut to 11
            // plus "..". For example, the 20-char "Grandmaster Of Chess" becomes "Grandmaster" and
            // "Of Chess".
            if (text.Length > 10)
            {
                string[] arr_text = text.Split(new char[] { ' ' }, 2);

                if (arr_text.Length > 1 && arr_text[0].Length > 1 && arr_text[1].Length > 1)
                {
                    text = arr_text[0];
                    if (text.Length > 12)
                        text = text.Substring(0, 11) + "..";

                    text2 = arr_text[1];
                    if (text2.Length > 12)
                        text2 = text2.Substring(0, 11) + "..";
                }
            }

            // A second part creates a separate name group with two lines, scaled as one by the
            // name phase. Otherwise the single name line is itself ta_name.
            if (text2.Length > 1)
            {
                result_line1.transform.localPosition = new Vector3(0f, 1.15f, 0f);

                ta_name = new GameObject("t_name_line").transform;
                ta_name.gameObject.layer = 8;
                ta_name.parent = tfm_winner;
                ta_name.localPosition = new Vector3(0f, -0.4f, 0f); 

                result_line2 = CreateLabel(ta_name, new Vector3(0f, 0.7f, 0f), text, 0.10f, TextAnchor.MiddleCenter, "result_line2");
                result_line3 = CreateLabel(ta_name, new Vector3(0f, 0.1f, 0f), text2, 0.10f, TextAnchor.MiddleCenter, "result_line3");
            }
            else
            {
                result_line1.transform.localPosition = new Vector3(0f, 1.2f, 0f);
                result_line2 = CreateLabel(tfm_winner, new Vector3(0f, 0.4f, 0f), text, 0.10f, TextAnchor.MiddleCenter, "result_line2");
                ta_name = result_line2.transform;
            }
        }

        // Face is invoked twice, and the first call only checks for null. A texture named
        // "anonimus" keeps the default texture with a different shader; any other texture replaces
        // it.
        if (winner != null && winner.Face != null && winner.Face.Invoke() != null)
        {
            Texture2D _face = winner.Face.Invoke();
            if (_face.name.Equals("anonimus"))
                face = Sprite.Create(tfm_winner, new Vector3(-2.4f, 0.1f, 0f), Vector2.one * 0.8f, "Textures/anonimus", "Added/ColoredAlpha", "face");
            else
            {
                face = Sprite.Create(tfm_winner, new Vector3(-2.4f, 0.1f, 0f), Vector2.one * 0.8f, "Textures/anonimus", "Added/VertexAlpha", "face");
                face.setTexture(_face);
            }

            face.is_soft_circle = true;
            // Set to one here, but Update's first phase zeroes it until the face phase grows it.
            face.transform.localScale = Vector3.one;
        }

        // The round and total rows sit under pivots 2, 3 and 4. Their score labels are children,
        // so the row animations move the numbers too.
        GameObject gameObject = new GameObject("round_1");
        gameObject.transform.parent = animator.pivots[2].transform;
        gameObject.transform.localPosition = new Vector3(0f, -1.65f, 0f);
        gameObject.layer = 8;

        LabeResult1 = CreateLabel(gameObject.transform, new Vector3(17.7f, -0.6f, 0f), Localization.GetString("_ROUND_1"), 0.10f, TextAnchor.MiddleLeft, "LabeResult1");//_Round 

        GameObject gameObject2 = new GameObject("round_2");
        gameObject2.transform.parent = animator.pivots[3].transform;
        gameObject2.transform.localPosition = new Vector3(0f, -0.35f, 0f);
        gameObject2.layer = 8;

        LabeResult2 = CreateLabel(gameObject2.transform, new Vector3(17.7f, -0.4f, 0f), Localization.GetString("_ROUND_2"), 0.10f, TextAnchor.MiddleLeft, "LabeResult2");//_Round 

        GameObject gameObject3 = new GameObject("total");
        gameObject3.transform.parent = animator.pivots[4].transform;
        gameObject3.transform.localPosition = new Vector3(0f, 0.85f, 0f);
        gameObject3.layer = 8;

        LabeTotal = CreateLabel(gameObject3.transform, new Vector3(17.7f, 0f, 0f), Localization.GetString("_TOTAL"), 0.11f, TextAnchor.MiddleLeft, "LabeTotal");//_Total_

        // Prize row: the label, a heart sprite placed just past the label's right edge, and the
        // formatted count beside the heart.
        if (prize_size > 0)
        {
            ta_prize = new GameObject("prize").transform;
            ta_prize.gameObject.layer = 8;
            ta_prize.parent = animator.pivots[6].transform;
            ta_prize.localPosition = new Vector3(0f, 4.1f, 0f);

            lb_prize = CreateLabel(ta_prize, new Vector3(-1.1f, 0f, 0f), Localization.GetString("_PRIZE"), 0.11f);
            is_accrual_started = false;

            // Uses the label's rendered half-width, so the heart follows the length of the
            // localized text.
            Vector3 checker_pos = new Vector3(lb_prize.GetComponent<Renderer>().bounds.extents.x + 0.6f, 0.2f, -0.1f); 
            
            checker = Sprite.Create(lb_prize.transform, Vector2.one * 0.6f, (Material)(UnityEngine.Object.Instantiate(Resources.Load("Materials/heart"))), "sprite");
            checker.transform.localPosition = checker_pos + new Vector3(0f, -0.1f, 0f);
            checker.SetColor(ColoredBackground.GetCurrentColor());

            GameObject gobj = new GameObject("prize_count");
            gobj.transform.parent = checker.transform;
            gobj.layer = checker.gameObject.layer;
            gobj.transform.localPosition = new Vector3(0.7f, -0.1f, 0f);
                
            lb_prize_count = gobj.AddComponent<Label>();
            lb_prize_count.SetAnchor(TextAnchor.MiddleLeft);
            lb_prize_count.SetSize(0.11f);
            // N0 groups thousands, and a comma separator becomes a space: 12345 → "12,345" → "12
            // 345".
            lb_prize_count.SetText(prize_size.ToString("N0").Replace(",", " "));

            lb_prize_count.GetComponent<Renderer>().material.color = ColoredBackground.GetCurrentColor();
        }


        // Defaults shown when either player is missing.
        string pointsLeft_11 = "00";
        string pointsLeft_12 = "00";
        string pointsLeft_13 = "00";
        string empty = "0";

        string pointsRight_21 = "00";
        string pointsRight_22 = "00";
        string pointsRight_23 = "00";
        string empty2 = "0";

        if (playerA != null && playerB != null)
        {
            // Adding 100 and dropping the first char gives two digits: 7 → "107" → "07", and 42 →
            // "142" → "42". Values outside 0–99 do not keep this form; for example, 100 → "200" →
            // "00".
            pointsRight_21 = (100 + playerA.points[0]).ToString().Remove(0, 1);
            pointsRight_22 = (100 + playerA.points[1]).ToString().Remove(0, 1);
            pointsRight_23 = (100 + playerA_total).ToString().Remove(0, 1);

            pointsLeft_11 = (100 + playerB.points[0]).ToString().Remove(0, 1);
            pointsLeft_12 = (100 + playerB.points[1]).ToString().Remove(0, 1);
            pointsLeft_13 = (100 + playerB_total).ToString().Remove(0, 1);

            int tm_turn_a = (int)playerA.tm_turns;
            int tm_turn_b = (int)playerB.tm_turns;

            // Equal turn times are nudged by one so the two shown numbers differ. If both are 30,
            // A shows 31 when A won and 29 otherwise.
            if (tm_turn_a == tm_turn_b)
            {
                Debug.Log("tm correction: " + tm_turn_a);
                tm_turn_a += playerA == winner ? 1 : -1;
            }

            // "empty" holds B's time and "empty2" holds A's; they feed lb_time_p1 and lb_time_p2.
            empty = tm_turn_b.ToString();
            empty2 = tm_turn_a.ToString();
        }


        //Ход 1 __ PointsLeft
        pointsLResult1 = CreateLabel(LabeResult1.transform, new Vector3(4.6f, 0f, 0f), pointsLeft_11, 0.10f, TextAnchor.MiddleCenter, "LLabe");
        pointsLResult2 = CreateLabel(LabeResult2.transform, new Vector3(4.6f, 0f, 0f), pointsLeft_12, 0.10f, TextAnchor.MiddleCenter, "LLabe"); 
        pointsLTotal = CreateLabel(LabeTotal.transform, new Vector3(4.6f, 0f, 0f), pointsLeft_13, 0.11f, TextAnchor.MiddleCenter, "LLabe"); 
        
        // On each row the colon at x 4.1 sits between playerB's score at 4.6 and playerA's at
        // 3.65, all parented to the row title.
        pointsBResult1 = CreateLabel(LabeResult1.transform, new Vector3(4.1f, 0f, 0f), ":", 0.10f, TextAnchor.MiddleCenter, "BLabe");
        pointsBResult2 = CreateLabel(LabeResult2.transform, new Vector3(4.1f, 0f, 0f), ":", 0.10f, TextAnchor.MiddleCenter, "BLabe"); 
        pointsBTotal = CreateLabel(LabeTotal.transform, new Vector3(4.1f, 0f, 0f), ":", 0.11f, TextAnchor.MiddleCenter, "BLabe"); 

        pointsRResult1 = CreateLabel(LabeResult1.transform, new Vector3(3.65f, 0f, 0f), pointsRight_21, 0.10f, TextAnchor.MiddleCenter, "RLabe");
        pointsRResult2 = CreateLabel(LabeResult2.transform, new Vector3(3.65f, 0f, 0f), pointsRight_22, 0.10f, TextAnchor.MiddleCenter, "RLabe"); 
        pointsRTotal = CreateLabel(LabeTotal.transform, new Vector3(3.65f, 0f, 0f), pointsRight_23, 0.11f, TextAnchor.MiddleCenter, "RLabe"); 
        
        // Timer row under pivot 8. Its times are right- and left-anchored on either side of the
        // colon at 4.1, so numbers of any width stay against it.
        if (is_show_timers)
        {
            GameObject game_obj = new GameObject("timers");
            game_obj.transform.parent = animator.pivots[8].transform;
            game_obj.transform.localPosition = new Vector3(0f, 7.3f, 0f);
            game_obj.layer = 8;

            lb_time_title = CreateLabel(game_obj.transform, new Vector3(17.7f, 0f, 0f), Localization.GetString("_TIME"), 0.11f, TextAnchor.MiddleLeft, "LabeResult3");

            lb_time_p1 = CreateLabel(lb_time_title.transform, new Vector3(3.95f, 0f, 0f), empty, 0.10f, TextAnchor.MiddleRight, "LLabe");
            lb_time_b = CreateLabel(lb_time_title.transform, new Vector3(4.1f, 0f, 0f), ":", 0.10f, TextAnchor.MiddleCenter, "BLabe");
            lb_time_p2 = CreateLabel(lb_time_title.transform, new Vector3(4.25f, 0f, 0f), empty2, 0.10f, TextAnchor.MiddleLeft, "RLabe");
        }//if

        // Local games get Next and Menu side by side on pivot 7; other games get only a centered
        // Next on pivot 8.
        if (GmMaster.isGameLocal)
        {
            play = CreateLabel(7, new Vector3(2.3f, 5.1f, 0f), Localization.GetString("_NEXT"), 0.12f, TextAnchor.MiddleRight); //Далее
            backLabe = CreateLabel(7, new Vector3(-2.3f, 5.1f, 0f), Localization.GetString("_MENU"), 0.12f, TextAnchor.MiddleLeft); //Меню
            // A Menu click plays the sound, calls the optional rating delegate, then runs
            // BackToMainMenu. The hover callback recolors only on enter; leaving clears the flag
            // so Update restores the background color.
            ButtonCollider.AddToObject(backLabe.gameObject, new Vector3(3f, 2f, 2f), delegate
            {
                SoundEffects.menuButton.Play(1f);

                if (World.rateGameDelegate != null) 
                    World.rateGameDelegate();

                BackToMainMenu();
            }, delegate(bool hover)
            {
                is_lbback_hovered = hover;

                if (hover)
                    SetButtonColor(backLabe, hover);
            });
        }
        else
        {
            play = CreateLabel(8, new Vector3(0f, 7.3f, 0f), Localization.GetString("_NEXT"), 0.12f, TextAnchor.MiddleCenter);
        }
        // Cleared before the Next button exists, so callers must assign it after Start for it to
        // take effect.
        onNextClicked = null;
        ButtonCollider.AddToObject(play.gameObject, new Vector3(3f, 2f, 2f), delegate
        {
            NextClick();
        },delegate(bool hover)
        {
            is_lbplay_hovered = hover;

            if (hover)
                SetButtonColor(play, hover);
        });
        ta_next = play.transform;

        // The clips are attached here and played later by ShowResult1, ShowResult2 and ShowTotal.
        LabeResult1.gameObject.AddComponent<Animation>();
        LabeResult1.gameObject.animation.AddClip(Resources.Load("Animations/winAnimation") as AnimationClip, "winAnimation");
        LabeResult2.gameObject.AddComponent<Animation>();
        LabeResult2.gameObject.animation.AddClip(Resources.Load("Animations/winAnimation") as AnimationClip, "winAnimation");
        LabeTotal.gameObject.AddComponent<Animation>();
        LabeTotal.gameObject.animation.AddClip(Resources.Load("Animations/totalWinAnimation") as AnimationClip, "totalWinAnimation");

        // Rows animate 1.3 s apart: round 1 at 1.6 s, round 2 at 2.9 s and total at 4.2 s. The
        // timer row follows at 5.5 s when present.
        Invoke("ShowResult1", 1.6f);
        Invoke("ShowResult2", 2.9f);
        Invoke("ShowTotal", 4.2f);

        if (lb_time_title != null)
        {
            lb_time_title.gameObject.AddComponent<Animation>();
            lb_time_title.gameObject.animation.AddClip(Resources.Load("Animations/winAnimation") as AnimationClip, "winAnimation");

            Invoke("ShowResult3", 5.5f);
        }

        // Advertisements show only in the map room. A win first passes prize_size to
        // AdvertisementManager, and a loss shows one only when match_subscribtion is zero or less.
        // Draws and the player states show none.
        if (GmMaster.groom == GameRoom.map)
        {
            if (winState == WinState.winGame)
            {
                AdvertisementManager.prize = prize_size;
                AdvertisementManager.showAdvertisement(4 /*win: 4 */, 1, "Key1417165830659"); 
            }
            else if (winState == WinState.loseGame && Settings.match_subscribtion <= 0)
            {
                AdvertisementManager.showAdvertisement(-1 /* lose: -1*/, 0, "Key1417165167238");
            }
        }

        //show video advertisement
        showVideoPanel = false;
        // Resets the video panel state. tm_showVideoPanel at exactly 1 means the slide has not
        // started, and Update checks for that before sliding the panel in.
        VideoPanelShowed = false;
        tm_showVideoPanel = 1f;

        // Online non-tournament games tell the server this player is not ready; offline games set
        // the local multiplayer state instead.
        if (World.useInternet)
        {
            if (GmMaster.tournament_id < 0)
                ServerOperations.SendToServerReadyToBattleStatus(false, (string jsonString) =>
                {
                    Debug.Log("Not Ready to Battle " + jsonString);
                });
        }
        else
        {
            ChordComponent.currentMultiplayerState = ChordComponent.GameState.NotReadyToGame;
        }

        // Runs once here, so name sizes and panel placement are set before the first frame.
        UpdateAspect();

        // The delay is derived from time; with the default -1 it is 0.8 s.
        Invoke("PlayWinMusic", -time - 0.2f);

        is_started = true;
    }

    /// <summary>
    /// Teardown and hand-off run in a fixed order: sound, destroy the face sprite, rating delegate,
    /// remove the main camera with an empty receiver, reset the background, onNextClicked, then
    /// nextAction with toLeft set. The video button calls this too. Unlike BackToMainMenu, it wraps
    /// no GmMaster.Stop.
    /// </summary>
    public void NextClick()
    {
        SoundEffects.menuButton.Play(1f);

        if (face != null)
            UnityEngine.Object.Destroy(face.gameObject);

        if (World.rateGameDelegate != null)
           World.rateGameDelegate();

        MainCamera.Remove(new Receiver(() => { }), false);
        SchemsManager.MakeupBackground(SchemsManager.user_scheme);

        if (onNextClicked != null)
            onNextClicked();

        if (nextAction != null)
        {
            Interface.toLeft = true;
            nextAction();
        }
    }

    /// <summary>
    /// Rewarded-video panel, created only by CreateAdvertisementDialogPanel. UpdateAspect keeps it
    /// at -555 along one axis until VideoPanelShowed.
    /// </summary>
    Transform VideoPanel;
    Sprite sp_panel;
    Label reward;
    Label watch_video;
    Sprite play_video;
    Sprite reward_icon;
    Sprite reward_heart_back;
    bool showVideoPanel;
    bool VideoPanelShowed;
    float tm_showVideoPanel;
    /// <summary>
    /// Board width in this interface's local units. It is computed in UpdateAspect and used for
    /// name fitting and panel placement.
    /// </summary>
    float boardSize;

    /// <summary>
    /// Builds the panel's board, reward text, icon, watch text and play button. The reward key
    /// selects the text and icon, and the lose key adds two checker discs behind the heart. Text
    /// and icon are rotated 90°, and Update places the icon past the end of the reward text each
    /// frame.
    /// </summary>
    public void CreateAdvertisementDialogPanel(string reward_key)
    {
        VideoPanel = new GameObject("VideoPanel").transform;
        VideoPanel.parent = transform;
        VideoPanel.gameObject.layer = 8;

        sp_panel = Sprite.Create(VideoPanel, Vector2.one * 1f, new Material(Resources.Load<Material>("Materials/board")), "sp_panel");

        string strReward = string.Empty;
        if (reward_key.Equals("Key1417165830659"))
        {
            strReward = Localization.GetString("_REWARD_WIN"); // "Look and try once again for FREE!";
            reward_icon = Sprite.Create(VideoPanel, Vector2.one * 0.6f, new Material(Resources.Load<Material>("Materials/heart")), "reward_icon");
        }
        else if (reward_key.Equals("Key1417165167238"))
        {
            strReward = Localization.GetString("_REWARD_LOSE"); //"Just watching a video you will receive REWARD lives during the day.";
            reward_icon = Sprite.Create(VideoPanel, Vector2.one * 0.36f, new Material(Resources.Load<Material>("Materials/match_heart")), "reward_icon");

            reward_heart_back = Sprite.Create(reward_icon.transform, Vector2.one * 0.6f, new Material(Resources.Load<Material>("Materials/checker")), "reward_heart_back");
            reward_heart_back.transform.localPosition = new Vector3(0f, 0.03f, 0.5f);

            Sprite.Create(reward_icon.transform, Vector2.one * 0.5f, new Material(Resources.Load<Material>("Materials/checker")), "reward_heart_hole").transform.localPosition = new Vector3(0f, 0.03f, 0.4f);
        }
        reward_icon.transform.localEulerAngles = new Vector3(0f, 0f, 90f);

        reward = Label.Create(VideoPanel, new Vector3(-.21f, -3.2f, -1f), strReward, 0.12f, "reward");
        reward.SetAnchor(TextAnchor.MiddleLeft);
        reward.transform.localEulerAngles = new Vector3(0f, 0f, 90f);

        watch_video = Label.Create(VideoPanel, new Vector3(0.45f, -3.2f, -1f), Localization.GetString("_REWARD_2"), Localization.GetSize("_REWARD_2"), "watch_video");
        watch_video.SetAnchor(TextAnchor.MiddleLeft);
        watch_video.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        

        play_video = Sprite.Create(VideoPanel, Vector3.one * 1.2f, new Material(Resources.Load<Material>("Materials/play_video")), "play_video");
        play_video.transform.localPosition = new Vector3(0f, 2.6f, -1f);
        // A click shows the video with a callback that forwards its result to
        // AdvertisementManager.get_reward. NextClick then runs right away, without waiting for
        // that callback.
        ButtonCollider.AddToObject(play_video.gameObject, 2f, delegate
        {
            UnityAdsComponent.showVideo(reward_key, delegate(string arg_0, bool arg_1)
            {
                AdvertisementManager.get_reward(arg_0, arg_1);
            });
            NextClick();
        },delegate(bool hover)
        {
        });

        
    }

    /// <summary>
    /// drawn plays no sound, loseGame plays the lose sound, and every other state plays the win
    /// sound.
    /// </summary>
    private void PlayWinMusic()
    {
        switch (winState)
        {
            case WinState.loseGame:
                SoundEffects.lose.Play(1f);
                break;
            case WinState.winGame:
            case WinState.player1Win:
            case WinState.player2Win:
                SoundEffects.win.Play(1f);
                break;
        }
    }

    /// <summary>
    /// Invoked by name from Start, so renaming this method also requires changing the Invoke
    /// string.
    /// </summary>
    private void ShowResult1()
    {
        LabeResult1.gameObject.animation.Play("winAnimation");
    }

    private void ShowResult2()
    {
        LabeResult2.gameObject.animation.Play("winAnimation");
    }

    private void ShowTotal()
    {
        LabeTotal.gameObject.animation.Play("totalWinAnimation");
    }

    /// <summary>
    /// Scheduled only when the timer row exists, so lb_time_title is set when this runs.
    /// </summary>
    private void ShowResult3()
    {
        lb_time_title.gameObject.animation.Play("winAnimation");
    }

    /// <summary>
    /// Unlike NextClick, this wraps GmMaster.Stop in the camera-removal receiver. It then calls
    /// action_back, or opens the main menu when none is set.
    /// </summary>
    void BackToMainMenu()
    {
        if (face != null)
            UnityEngine.Object.Destroy(face.gameObject);

        SchemsManager.MakeupBackground(SchemsManager.user_scheme);

        MainCamera.Remove(new Receiver(() =>
        {
            GmMaster.Stop();
        }), false);

        if (action_back != null)
        {
            action_back();
        }
        else
        {
            InterfaceMainMenu.OpenMainMenu();
        }
    }

    /// <summary>
    /// When the animator has a non-negative start time, destruction waits for its end animation in
    /// the toLeft direction. Otherwise the object is destroyed at once.
    /// </summary>
    public override void Clear()
    {
        if (animator != null && animator.timeToStart >= 0)
        {
            animator.PlayToEnd(new Receiver(() =>
            {
                UnityEngine.Object.Destroy(gameObject);
            }), toLeft);
        }
        else
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        action_back = null;
    }

    /// <summary>
    /// Scales the screen by whk, hides life-counter mining on wide layouts, fits the name lines to
    /// the board, and places the video panel and the life counter.
    /// </summary>
    public override void UpdateAspect()
    {
        transform.localScale =  Vector3.one * whk;

        if (lifeCounter != null)
            lifeCounter.is_show_mining = !is_wide;

        // Takes the board width in main-camera units, divides it by whk, and scales it by the
        // ratio of the two cameras' orthographic sizes. For example, width 8, whk 1 and sizes 5
        // and 10 give 8 × 5 / 10 = 4.
        boardSize = GmMaster.ins.board.GetComponent<Renderer>().bounds.size.x / whk * InterfaceCamera.instance.camera.orthographicSize / MainCamera.instance.camera.orthographicSize;

        if (result_line2 != null)
        {
            if (result_line2.GetComponent<Renderer>().bounds.size.x / whk > boardSize * 0.7f)
            {
                if (result_line2.Text.Length > 8)
                    result_line2.SetText(result_line2.Text.Substring(0, 8) + "...");

                result_line2.SetSize(result_line2.labelMesh.characterSize * (boardSize * 0.7f) / (result_line2.GetComponent<Renderer>().bounds.size.x / whk));
                result_line2.transform.localPosition = new Vector3(0f, 0.7f, 0f);
            }
        }

        if (result_line3 != null)
        {
            if (result_line3.GetComponent<Renderer>().bounds.size.x / whk > boardSize * 0.7f)
            {
                if (result_line3.Text.Length > 8)
                    result_line3.SetText(result_line3.Text.Substring(0, 8) + "...");

                result_line3.SetSize(result_line3.labelMesh.characterSize * (boardSize * 0.7f) / (result_line3.GetComponent<Renderer>().bounds.size.x / whk));
            }
        } if (VideoPanel != null)
        {
            // Panel height follows boardSize. Wide layouts put its x at (wX/whk + boardSize/2)/2,
            // halfway between the board edge and wX/whk. Narrow layouts place it the same way
            // along y and rotate it 270°.
            sp_panel.transform.localScale = new Vector3(1.5f, boardSize, 1);
            VideoPanel.transform.localPosition = is_wide 
                ? new Vector3((wX / whk) - ((wX / whk) - (boardSize * 0.5f))/2f, (VideoPanelShowed ? 0 : -555), 0)
                : new Vector3((VideoPanelShowed ? 0 : -555) , -wY / whk + ((wY / whk) - (boardSize * 0.5f))/2f, 0);

            VideoPanel.transform.localEulerAngles = is_wide ? new Vector3(0f, 0f, 0) : new Vector3(0f, 0f, 270);
            play_video.transform.localEulerAngles = new Vector3(0f, 0f, is_wide ? 0 : 90);
        }

        if (lifeCounter != null)
        {
            // Places the life counter at x = 0.6 - wX/whk and y = wY/whk - 6.5.
            float step_x = 0.2f - wX / whk;

            lifeCounter.transform.localPosition = new Vector3(step_x + 0.4f, wY / whk - 6f - 0.5f, -2f);
        }
    }

    

    private void Update()
    {
        // The hardware back button leaves through the same path as the Menu label.
        if (World.BackButtonPressed(BackButtonEnabled))
        {
            BackToMainMenu();
        }

        // The face sits left of the widest name line by that line's half-width plus 0.6 of the
        // face scale, and drops 0.65 when there is a third line.
        if (face != null && result_line2 != null)
        {
            float tx = -555f;
            if (result_line3 != null)
                tx = Mathf.Max(result_line2.GetComponent<Renderer>().bounds.extents.x, result_line3.GetComponent<Renderer>().bounds.extents.x) / whk;
            else if (result_line2 != null)
                tx = result_line2.GetComponent<Renderer>().bounds.extents.x / whk;

            face.transform.localPosition = new Vector3(
                (result_line2.transform.localPosition.x - tx) - 0.6f * face.GetComponent<Sprite>().scale.x,
                result_line2.transform.localPosition.y + 0.1f - (result_line3 != null ? 0.65f : 0f),
                0f);
            face.SetColor(ColoredBackground.GetCurrentColor());
        }

        // If the connection is lost during an online, non-local game, the screen returns to the
        // main menu, with GmMaster.Stop wrapped in the camera receiver.
        if (World.useInternet && !GmMaster.isGameLocal && ConnectionManager.IsConnected == false)
        {
            SchemsManager.MakeupBackground(SchemsManager.user_scheme);

            MainCamera.Remove(new Receiver(() =>
            {
                GmMaster.Stop();
            }), false);

            Interface.Create<InterfaceMainMenu>(true);
        }

        // Every label and sprite follows the background's current color each frame; hovered
        // buttons are skipped so their hover color stays.
        Color currentColor = ColoredBackground.GetCurrentColor();

        if (result_line1 != null) { result_line1.SetSharedColor(currentColor); }
        if (result_line2 != null) { result_line2.SetSharedColor(currentColor); }
        if (result_line3 != null) { result_line3.SetSharedColor(currentColor); }

        if (backLabe != null && !is_lbback_hovered)
            backLabe.SetSharedColor(currentColor);
        if (play != null && !is_lbplay_hovered)
            play.SetSharedColor(currentColor);

        LabeResult1.SetSharedColor(currentColor);
        LabeResult2.SetSharedColor(currentColor);
        LabeTotal.SetSharedColor(currentColor);

        // The nine score labels are created together in Start, so checking one covers all of them.
        if (pointsLResult1 != null)
        {
            pointsLResult1.SetSharedColor(currentColor);
            pointsLResult2.SetSharedColor(currentColor);
            pointsLTotal.SetSharedColor(currentColor);
            pointsBResult1.SetSharedColor(currentColor);
            pointsBResult2.SetSharedColor(currentColor);
            pointsBTotal.SetSharedColor(currentColor);
            pointsRResult1.SetSharedColor(currentColor);
            pointsRResult2.SetSharedColor(currentColor);
            pointsRTotal.SetSharedColor(currentColor);

            if (lb_prize != null)
            {
                lb_prize.SetSharedColor(currentColor);
                checker.SpriteMaterial.color = currentColor;
                lb_prize_count.GetComponent<Renderer>().material.color = currentColor;
            }

            if (lb_time_title != null)
            {
                lb_time_title.SetSharedColor(currentColor);
                lb_time_p1.SetSharedColor(currentColor);
                lb_time_b.SetSharedColor(currentColor);
                lb_time_p2.SetSharedColor(currentColor);
            }

        }

        if (sp_panel != null)
        {
            reward.SetSharedColor(currentColor);
            watch_video.SetSharedColor(currentColor);
            play_video.SpriteMaterial.color = currentColor;

            // The icon sits past the reward text's far end by the icon's half-size plus 0.2. Wide
            // layouts measure height and narrow ones width, because the panel is rotated.
            reward_icon.transform.localPosition = reward.transform.localPosition + (is_wide 
                ? new Vector3(-0.09f, reward.GetComponent<Renderer>().bounds.size.y / whk + reward_icon.GetComponent<Renderer>().bounds.extents.y / whk + 0.2f, 0f) 
                : new Vector3(-0.09f, reward.GetComponent<Renderer>().bounds.size.x / whk + reward_icon.GetComponent<Renderer>().bounds.extents.x / whk + .2f, 0f));
            reward_icon.SpriteMaterial.color = currentColor;
            if (reward_heart_back != null)
                reward_heart_back.SpriteMaterial.color = currentColor;
        }


        // Becomes false once the final phase has run long enough; this gates the tm_gonext
        // countdown.
        bool lbShowed = true;
        if (tm_anim_lbs < 0f)
        {
            if (ta_winner != null)
                ta_winner.localScale = Vector3.zero;
            if (ta_name != null)
                ta_name.localScale = Vector3.zero;
            if (ta_prize != null)
                ta_prize.localScale = Vector3.zero;
            if (ta_next != null)
                ta_next.localScale = Vector3.zero;
            if (face != null)
                face.transform.localScale = Vector3.zero;

            // The reveal starts only after the menu animator stops. At 2.8 per second, the -1
            // lasts about 0.36 s.
            if (!animator.IsPlaying())
                tm_anim_lbs += Time.deltaTime * 2.8f;
        }
        else if (tm_anim_lbs < 0.7f)
        {
            if (ta_winner != null)
            {
                // At 0.8 per second, each phase 0.7 wide takes about 0.875 s.
                tm_anim_lbs += Time.deltaTime * 0.8f;

                float kx = tm_anim_lbs / 0.7f;

                ta_winner.localScale = Vector3.one * CalcSoftScale(kx);
            }
            else
                tm_anim_lbs = 0.7f;

        }
        else if (tm_anim_lbs < 1.4f)
        {
            // With no name group the clock jumps to 2, inside the face range, so the face phase
            // starts at kx = (2 - 1.4)/0.7 ≈ 0.86 instead of 0.
            if (ta_name != null)
            {
                tm_anim_lbs += Time.deltaTime * 0.8f;
                float kx = (tm_anim_lbs - 0.7f) / 0.7f;

                ta_name.localScale = Vector3.one * CalcSoftScale(kx);
            }
            else
                tm_anim_lbs = 2f;
        }
        else if (tm_anim_lbs < 2.1f)
        {
            // The clock advances before the face check, so without a face this phase ends at once.
            tm_anim_lbs += Time.deltaTime * 0.8f;
            if (face != null)
            {
                float kx = (tm_anim_lbs - 1.4f) / 0.7f;

                face.transform.localScale = Vector3.one * CalcSoftScale(kx);
            }
            else
                tm_anim_lbs = 2.1f;
        }
        else if (tm_anim_lbs < 2.5f)
        {
            if (ta_prize != null)
            {
                // Runs once per screen: it stores the remaining lives as Settings.Lives minus the
                // prize and starts the accrual animation on the life counter.
                if (prize_size > 0 && !is_accrual_started)
                {
                    is_accrual_started = true;
                    LifeCounter.rem_lives = Settings.Lives - prize_size;
                    lifeCounter.accrualCheckers.Animate("+ " + Localization.GetString("_PRIZE") + prize_size, string.Empty);
                }

                tm_anim_lbs += Time.deltaTime * 0.6f;
                // A 0.4-wide range at 0.6 per second lasts about 0.67 s.
                float kx = (tm_anim_lbs - 2.1f) / 0.4f;

                ta_prize.localScale = Vector3.one * CalcSoftScale(kx);
            }
            else
                tm_anim_lbs = 2.5f;
        }
        else if (tm_anim_lbs < 3f)
        {
            // The panel slide starts once, when this phase is reached and the panel exists;
            // tm_showVideoPanel still at 1 shows it has not yet run.
            if (VideoPanel != null && tm_showVideoPanel == 1f)
            {
                showVideoPanel = true;
            }
            if (ta_next != null)
            {
                tm_anim_lbs += Time.deltaTime * 0.7f;
                // Scaling kx by 0.59 stops the curve before its overshoot. At kx 0.59 the scale is
                // about 0.99, so the pulse that follows starts near 1.
                float kx = (tm_anim_lbs - 2.5f) / 0.5f * 0.59f;

                ta_next.localScale = Vector3.one * CalcSoftScale(kx);
            }
            else
                tm_anim_lbs = 3f;
        }
        else
        {
            if (ta_next != null)
            {
                // Pulses by ±8% at 5 radians per second, starting at exactly 1 when tm_anim_lbs is
                // 3.
                ta_next.localScale = Vector3.one * (1f - Mathf.Sin((tm_anim_lbs - 3f) * 5f) * 0.08f);
            }

            if ((lb_time_title == null && tm_anim_lbs > 4f) || (lb_time_title != null && tm_anim_lbs > 5f))
                lbShowed = false;

            tm_anim_lbs += Time.deltaTime;
        }

        // Auto-advance runs only after the reveal finishes and only when tm_gonext was set
        // positive.
        if (!lbShowed && tm_gonext > 0f)
        {
            tm_gonext -= Time.deltaTime;
            if (tm_gonext <= 0f)
                nextAction();
        }


        if (showVideoPanel)
        {
            // Counts down from 1 to 0 over about one second, clamped so the check for 0 below can
            // end the slide.
            tm_showVideoPanel -= Time.deltaTime;
            if (tm_showVideoPanel < 0f)
                tm_showVideoPanel = 0;

            Transform act = VideoPanel.transform;
            // Slides along y on wide layouts and along negated x on narrow ones, matching the
            // panel's rotation. The fixed axis uses the same offset as UpdateAspect.
            Vector3 pos = is_wide ? new Vector3((wX / whk) - ((wX / whk) - (boardSize * 0.5f))/2f, Generator.GetOutLine(tm_showVideoPanel, 0.25f, 0.5f, 0.3f), 0f):
                                new Vector3(-Generator.GetOutLine(tm_showVideoPanel, 0.25f, 0.5f, 0.3f), -wY / whk + ((wY / whk) - (boardSize * 0.5f))/2f, 0);
            VideoPanel.transform.localPosition = pos;
            act.localPosition = pos;

            if (tm_showVideoPanel == 0f)
            {
                VideoPanelShowed = true;
                showVideoPanel = false;
            }
        }
    }


}
