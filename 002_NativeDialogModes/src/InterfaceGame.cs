/*
 * The in-game overlay: a menu label, two score badges, a lost-connection notice and, in
 * development builds, two test buttons, all placed from the interface camera's world extents.
 * Start builds these objects, fills in colors and points, then lays them out through UpdateAspect
 * and starts a slide-in. Each frame, Update moves animationTimer up to 0.4 while showing, or down
 * to 0 after Clear, and AnimateGameInterface repositions from that value; at 0 a cleared overlay
 * destroys itself. playerA and playerB must be assigned before Start, which reads their colors and
 * points without null checks.
 */
using UnityEngine;

public class InterfaceGame : Interface
{
    private float aspectScale = 1f;
    /// <summary>
    /// Sets the slide-in length in seconds, but the layout formulas also use it as a 0.4 position
    /// offset, so changing it moves the resting positions as well.
    /// </summary>
    private const float MAX_START_ANIMATION_TIME = 0.4f;
    /// <summary>
    /// Used only as a 0.2 horizontal offset in the badge positions, never as a time.
    /// </summary>
    private const float menu_animation_time = 0.2f;
    public PlayerInfo playerA;
    public PlayerInfo playerB;
    Label playerAPoints;
    Label playerBPoints;
    Sprite playerABack;
    Sprite playerBBack;
    /// <summary>
    /// Counts the leading nonzero entries of playerA.beatedEnemyCheckers; UpdateState recomputes
    /// it.
    /// </summary>
    float filledACheckers;
    float filledBCheckers;
    Label Menulabel;
    /// <summary>
    /// When true, Update raises animationTimer toward its maximum; when false, it lowers it and may
    /// destroy the overlay.
    /// </summary>
    bool showAnimation;
    /// <summary>
    /// Holds the last seen SmileManager.is_layout_constricted; Update resets animationTimer to 0
    /// whenever the live value differs.
    /// </summary>
    bool is_smiles_constricted;
    bool is_destroyOnHide;
    float animationTimer;
    public TimerCounter playerATimer;
    public TimerCounter playerBTimer;
    /// <summary>
    /// Seconds spent waiting so far, accumulated across WaitOpponentTiming calls.
    /// </summary>
    float tm_enemy_wait = 0;
    Label lb_enemy_wait;
    /// <summary>
    /// Must be set before Start to rotate B's label; UpdateState also reads it to mirror that
    /// label's offsets.
    /// </summary>
    bool upSideDown = false;

    /// <summary>
    /// Makes a fresh Material per call so the tint does not change the shared resource, and scales
    /// the sprite to zero so it stays invisible until something enlarges it.
    /// </summary>
    Sprite CreatePointSprite(Transform parent, PlayerInfo player)
    {
        Sprite s = Sprite.Create(parent, new Vector3(0, 0), Vector3.one * 0.1f, new Material((Resources.Load("Materials/checker") as Material)), "sp_points");
        s.SetColor(player.pl_color);
        s.transform.localScale = Vector3.zero;
        return s;
    }

    public override void UpdateAspect()
    {
        float aspect = InterfaceCamera.worldSpace.x;
        float vertical = InterfaceCamera.worldSpace.y;

        // Landscape keeps scale 1; portrait uses aspect/vertical, e.g. worldSpace (3, 5) gives
        // 0.6, and positions divided by it land at the camera edges once the whole transform is
        // scaled.
        float tmp_aspectScale = Screen.width > Screen.height ? 1 : aspect / vertical;

        transform.localScale = Vector3.one * tmp_aspectScale;
        // With +1 (layout constricted) the menu label's slide term runs from 0 at timer 0 to -2 at
        // timer 0.4, the opposite of the -1 case.
        float filterMultiplayer = SmileManager.is_layout_constricted ? 1 : -1;
        Menulabel.labelMesh.characterSize = 0.1f;
        // The last term is the slide-in offset. With filterMultiplayer at -1 it is 2 -
        // 2*animationTimer/MAX_START_ANIMATION_TIME, which gives 2 at timer 0 and 0 at timer 0.4.
        Menulabel.transform.localPosition = new Vector3(-aspect / tmp_aspectScale + 0.3f, vertical / tmp_aspectScale - MAX_START_ANIMATION_TIME + ((filterMultiplayer < 0 ? 2 : 0) - 2f * animationTimer / MAX_START_ANIMATION_TIME * -filterMultiplayer) , 0f);
        // The term (2 - 2*timer/0.4) is 2 at timer 0 and 0 at 0.4, so A's badge starts 2 units
        // below its rest spot and B's 2 units above. is_wide shifts A by 1 in x, otherwise by 1 in
        // y.
        playerABack.transform.localPosition = new Vector3(-aspect / tmp_aspectScale + 0.6f + menu_animation_time + (is_wide ? 1 : 0), -vertical / tmp_aspectScale + MAX_START_ANIMATION_TIME + 0.45f + (is_wide ? 0 : 1) - (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
        playerBBack.transform.localPosition = new Vector3(aspect / tmp_aspectScale - 0.6f - menu_animation_time, vertical / tmp_aspectScale - MAX_START_ANIMATION_TIME - 0.45f + (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
        Vector3 cl_left, cl_right;
        // Timer slots sit midway between the camera edge and a 5.2-wide board edge, e.g. wide with
        // aspect 8 gives x = -8 + 1.4 = -6.6.
        if(is_wide)
        {
            cl_left = new Vector3(-aspect + (aspect - 5.2f) * 0.5f, 0f, -2f);
            cl_right = new Vector3(aspect - (aspect - 5.2f) * 0.5f, 0f, -2f);
        }
        else
        {
            cl_left = new Vector3(0, -vertical + (vertical - 5.2f * aspect / vertical) * 0.5f, -2f);
            cl_right = new Vector3(0, vertical - (vertical - 5.2f * aspect / vertical) * 0.5f, -2f);
        }
        if(playerATimer!= null)
        {
            playerATimer.transform.localPosition = cl_left;
            playerATimer.transform.localScale = Vector3.one * tmp_aspectScale;
        }
        if(playerBTimer!= null)
        {
            playerBTimer.transform.localPosition = cl_right;
            playerBTimer.transform.localScale = Vector3.one * tmp_aspectScale;
        }
        // Uses world position, not local, and turns the notice 90 degrees in landscape.
        lb_enemy_wait.transform.position = cl_right;
        lb_enemy_wait.transform.localEulerAngles = new Vector3(0, 0, Screen.width > Screen.height ? 90 : 0);

        // Online games only: SmileManager gets anchor points 1.2 scaled units from each badge plus
        // the two timer slots.
        if(!GmMaster.isGameLocal)
            SmileManager.ins.ShowLayout(true ,2.0f, 
                is_wide ? 
                new Vector3(playerBBack.transform.position.x, playerBBack.transform.position.y - 1.2f * transform.localScale.y, -0.7f)
                :
                new Vector3(playerBBack.transform.position.x - 1.2f * transform.localScale.x, playerBBack.transform.position.y, -1f),
                cl_right,
                cl_left,
                is_wide ? 
                new Vector3(playerABack.transform.position.x - 1.2f * transform.localScale.x, playerABack.transform.position.y, -0.7f)
                :
                new Vector3(playerABack.transform.position.x, playerABack.transform.position.y - 1.2f * transform.localScale.y, -1f),
                 is_wide);
        // Undoes the is_wide shift applied to A's badge above when no smiles are shown.
        if(!SmileManager.is_visible)
        {
            playerABack.transform.localPosition -= new Vector3(is_wide ? 1 : 0, is_wide ? 0 : 1, 0f);
        }

    }
    /// <summary>
    /// Restores the music volume that Start lowered to 0.3 and reverses the slide; Update then
    /// counts down and destroys the object at zero.
    /// </summary>
    public override void Clear()
    {
        if (Settings.MusicEnabled)
            Music.game.needVolume = 1.0f;
        showAnimation = false;
        is_destroyOnHide = true;
    }
    /// <summary>
    /// Passes the same player and timer references to the pause menu, so both overlays share them.
    /// </summary>
    private void MenuPause()
    {
        Interface.toLeft = false;
        InterfacePauseMenu tmp_pause = Interface.Create<InterfacePauseMenu>(true);
        tmp_pause.playerA = playerA;
        tmp_pause.playerB = playerB;
        tmp_pause.playerATimer = playerATimer;
        tmp_pause.playerBTimer = playerBTimer;
        SoundEffects.menuButton.Play(1.0f);
    }
    /// <summary>
    /// The labels are null-checked because this may run before Start creates them, but UpdateState
    /// dereferences both players, so neither may be null.
    /// </summary>
    public void SetPlayer(PlayerInfo newPlayerA, PlayerInfo newPlayerB, TimerCounter aTimer, TimerCounter bTimer)
    {
        playerA = newPlayerA;
        playerB = newPlayerB;
        if(playerBPoints!= null)
            playerBPoints.SetColor(playerB.pl_color);
        if(playerAPoints!= null)
            playerAPoints.SetColor(playerA.pl_color);
        playerATimer = aTimer;
        playerBTimer = bTimer;
        UpdateState();
    }

    /// <summary>
    /// Meant to be called once per frame: with is_wait true it accumulates deltaTime and shows the
    /// notice once more than wtime seconds (default 20) have built up. A single false call resets
    /// the count and hides the notice.
    /// </summary>
    public void WaitOpponentTiming(bool is_wait, float wtime = 20)
    {
        if(is_wait)
            tm_enemy_wait += Time.deltaTime;
        else
            tm_enemy_wait = 0;
        if(lb_enemy_wait!=null)
        {
            lb_enemy_wait.visible = tm_enemy_wait > wtime;
        }
    }
    
    /// <summary>
    /// Affects the label rotation only if called before Start.
    /// </summary>
    public void SetUpSideDown()
    {
        upSideDown = true;
    }

    void Start()
    {
        // The slide-in direction is taken as the opposite of the shared toLeft flag.
        fromLeft = !toLeft;
        MainCamera.Adapt();

        Debug.Log("INS GAME STARTED");
        // Set menu button
        Menulabel = Label.Create(transform, new Vector3(0, 0, 0f), Localization.GetString("_MENU"), 0.14f, "Menu");
        Menulabel.SetColor(Settings.buttonColor);
        Menulabel.SetAnchor(TextAnchor.LowerLeft);
        ButtonCollider.AddToObject(Menulabel.gameObject, 1.6f, MenuPause, null);

        // The "win" button pushes each opponent checker of a human current player with a fixed
        // impulse, and "drawn" pushes every checker; both call WaitTurnEnding even when the turn
        // checks fail.
        if(Settings.is_develop && Cyborg.Alive())
        {
            Label cl_win = Label.Create(transform, new Vector3(4.2f, 7f, 0f), "win", 0.14f, "label");
            ButtonCollider.AddToObject(cl_win.gameObject, 1.6f, delegate{
                PlayerInfo player = GmMaster.ins.currentPlayer;
                if(player.type == PlayerType.player && GmMaster.State == GameState.readyToMove)
                {
                    foreach(Checker ch in CheckManager.checkers)
                    {
                        if(ch!=null && ch.player!= player)
                            ch.Push(new Vector2(1, -2.5f));
                    }
                }
                GmMaster.WaitTurnEnding();
            }, null);
            
            Label cl_drawn = Label.Create(transform, new Vector3(2.2f, 7f, 0f), "drawn", 0.14f, "label");
            ButtonCollider.AddToObject(cl_drawn.gameObject, 1.6f, delegate{
                PlayerInfo player = GmMaster.ins.currentPlayer;
                if(player.type == PlayerType.player && GmMaster.State == GameState.readyToMove)
                {
                    foreach(Checker ch in CheckManager.checkers)
                    {
                        if(ch!=null)
                            ch.Push(new Vector2(1, -2.5f));
                    }
                }
                GmMaster.WaitTurnEnding();
            }, null);
        }
            

        // Created far off screen at 555 and hidden; UpdateAspect moves it into place.
        lb_enemy_wait = Label.Create(transform, Vector3.one * 555, "Opponent connection lost", 0.14f, "label");
        lb_enemy_wait.SetColor(Settings.buttonColor);
        lb_enemy_wait.visible = false;

        // One white material instance is shared by both badges.
        Material mt = new Material((Resources.Load("Materials/checker") as Material));

        mt.color = Color.white;
        playerABack = Sprite.Create(transform, new Vector3(0f, 0f, 0.1f), new Vector2(0.9f, 0.9f), mt, "playerABack");
        playerBBack = Sprite.Create(transform, new Vector3(0f, 0f, 0.1f), new Vector2(0.9f, 0.9f), mt, "playerBBack");
        playerAPoints = Label.Create(playerABack.transform, new Vector3(0, -0.13f, -0.1f), "0", 0.14f, "playerAPoints");
        playerBPoints = Label.Create(playerBBack.transform, new Vector3(0, -0.13f ,-0.1f), "0", 0.14f, "playerBPoints");

        playerAPoints.SetAnchor(TextAnchor.MiddleCenter);
        playerBPoints.SetAnchor(TextAnchor.MiddleCenter);
        playerBPoints.SetColor(playerB.pl_color);
        playerAPoints.SetColor(playerA.pl_color);
        // Rotates B's label 180 degrees and mirrors its y offset so it reads from the opposite
        // side.
        if(upSideDown)
        {
            playerBPoints.transform.localEulerAngles = new Vector3(0, 0, 180);
            playerBPoints.transform.localPosition = new Vector3(0, 0.13f ,-0.1f);
        }

        playerAPoints.SetText(playerA.Points.ToString());
        playerBPoints.SetText(playerB.Points.ToString());

        if (Settings.MusicEnabled)
            Music.game.needVolume = 0.3f;

        // showAnimation is set before UpdateAspect so timer 0 yields the starting offsets;
        // is_started is set only after layout.
        showAnimation = true;
        UpdateAspect();
        is_started = true;
    }
    /// <summary>
    /// Counting stops at the first zero, e.g. {3, 5, 0, 2} gives 2.
    /// </summary>
    public override void UpdateState()
    {
        filledACheckers = 0;
        for (int i = 0; i < playerA.beatedEnemyCheckers.Length; i++)
        {
            if (playerA.beatedEnemyCheckers[i] == 0)
                break;
            filledACheckers += 1;
        }

        filledBCheckers = 0;
        for (int i = 0; i < playerB.beatedEnemyCheckers.Length; i++)
        {
            if (playerB.beatedEnemyCheckers[i] == 0)
                break;
            filledBCheckers += 1;
        }

        if(playerAPoints!=null)
        {
            playerAPoints.SetText(playerA.Points.ToString());
            // Scores 10 to 19 nudge the label 0.04 left; every other score, including 20 and
            // above, stays centered.
            if(playerA.Points > 9 && playerA.Points < 20)
                playerAPoints.transform.localPosition =  new Vector3(-0.04f, -0.13f, -0.1f);
            else
                playerAPoints.transform.localPosition = new Vector3(0, -0.13f, -0.1f);

        }
        if(playerBPoints!=null)
        {
            playerBPoints.SetText(playerB.Points.ToString());
            float tmp_modifier = 1;
            // -1 mirrors both offsets to match the 180-degree rotation from Start.
            if(upSideDown)
                tmp_modifier = -1;
            if(playerB.Points > 9 && playerB.Points < 20)
                playerBPoints.transform.localPosition = new Vector3(-0.04f * tmp_modifier, -0.13f * tmp_modifier, -0.1f);
            else
                playerBPoints.transform.localPosition = new Vector3(0, -0.13f * tmp_modifier, -0.1f);
        }

    }

    void Update()
    {
        if (World.BackButtonPressed(BackButtonEnabled))
        {
            MenuPause();
        }
        if(ConnectionManager.isUntouchable && Settings.is_clergy_enabled && Input.GetKeyDown("u"))
        {
            PlayerInfo player = GmMaster.ins.currentPlayer;

            foreach(Checker ch in CheckManager.checkers)
            {
                if(ch!=null && ch.player!= player)
                    ch.Push(-ch.transform.position * 0.3f);
            }
        }  

        if(ConnectionManager.isUntouchable && Settings.is_clergy_enabled && Input.GetKeyDown("i"))
        {
            SmileManager.ShowByName("smile");
        }

        // In an online game that has lost its connection, the game stops and the main menu
        // replaces this screen.
        if(World.useInternet && !ConnectionManager.IsConnected && !GmMaster.isGameLocal)
        {
            toLeft = true;
            fromLeft = false;
            GmMaster.Stop();
            Interface.Create<InterfaceMainMenu>(true);
        }

        if (showAnimation)
        {
            if (animationTimer < MAX_START_ANIMATION_TIME)
            {
                animationTimer += Time.deltaTime;
                // Clamps overshoot, e.g. 0.39 plus a 0.02 frame gives 0.4 rather than 0.41.
                if (animationTimer > MAX_START_ANIMATION_TIME)
                    animationTimer = MAX_START_ANIMATION_TIME;
                AnimateGameInterface();
            }
        }
        else
        {
            animationTimer -= Time.deltaTime;
            if (animationTimer <= 0f)
            {
                animationTimer = 0f;
                // Destruction happens only after Clear has set the flag; otherwise the timer
                // simply rests at 0.
                if (is_destroyOnHide)
                    Destroy(gameObject);
            }
            else
            {
                AnimateGameInterface();
            }
        }

        // Only while SmileManager is constricting: storing the new flag and zeroing the timer
        // replays the slide with the menu label's direction flipped.
        if(SmileManager.ins != null && SmileManager.ins.constricting && is_smiles_constricted != SmileManager.is_layout_constricted)
        {
            is_smiles_constricted = SmileManager.is_layout_constricted;    
            animationTimer = 0;        
        }

    }

    /// <summary>
    /// A per-frame layout like UpdateAspect, but it reads the cached is_smiles_constricted rather
    /// than the live flag. During constricting it leaves the badges where they are, then re-anchors
    /// the smile Layout and Appearing objects 1.2 scaled units from them.
    /// </summary>
    void AnimateGameInterface()
    {
        float aspect = InterfaceCamera.worldSpace.x;
        float vertical = InterfaceCamera.worldSpace.y;

        float tmp_aspectScale = Screen.width > Screen.height ? 1 : aspect / vertical;

        transform.localScale = Vector3.one * tmp_aspectScale;
        float filterMultiplayer = is_smiles_constricted ? 1 : -1;
        Menulabel.transform.localPosition = new Vector3(-aspect / tmp_aspectScale + 0.3f, vertical / tmp_aspectScale - MAX_START_ANIMATION_TIME  + ((filterMultiplayer < 0 ? 2 : 0) - 2f * animationTimer / MAX_START_ANIMATION_TIME * -filterMultiplayer), 0f);
        if(SmileManager.ins!= null && SmileManager.ins.Layout!= null && !GmMaster.isGameLocal)
        {
            if(!SmileManager.ins.constricting)
            {
                playerABack.transform.localPosition = new Vector3(-aspect / tmp_aspectScale + 0.6f + menu_animation_time + (is_wide ? 1 : 0), -vertical / tmp_aspectScale + MAX_START_ANIMATION_TIME + 0.45f + (is_wide ? 0 : 1) - (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
                playerBBack.transform.localPosition = new Vector3(aspect / tmp_aspectScale - 0.6f - menu_animation_time, vertical / tmp_aspectScale - MAX_START_ANIMATION_TIME - 0.45f + (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
            }

            SmileManager.ins.Layout.transform.localPosition = is_wide ? 
            new Vector3(playerABack.transform.position.x - 1.2f * transform.localScale.x, playerABack.transform.position.y, -0.7f)
            :
            new Vector3(playerABack.transform.position.x, playerABack.transform.position.y - 1.2f * transform.localScale.y, -1f);
            
            SmileManager.ins.Appearing.transform.localPosition = is_wide ? 
            new Vector3(playerBBack.transform.position.x , playerBBack.transform.position.y - 1.2f * transform.localScale.y, -0.7f)
            :
            new Vector3(playerBBack.transform.position.x - 1.2f * transform.localScale.x, playerBBack.transform.position.y, -1f);
        }
        else
        {
            // Without a smile layout, or in a local game, the badges get no is_wide shift.
            playerABack.transform.localPosition = new Vector3(-aspect / tmp_aspectScale + 0.6f + menu_animation_time, -vertical / tmp_aspectScale + MAX_START_ANIMATION_TIME + 0.45f - (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
            playerBBack.transform.localPosition = new Vector3(aspect / tmp_aspectScale - 0.6f - menu_animation_time, vertical / tmp_aspectScale - MAX_START_ANIMATION_TIME - 0.45f + (2f - 2f * animationTimer / MAX_START_ANIMATION_TIME), -0.6f);
        }
            
    }
    /// <summary>
    /// Hides the smile layout and unregisters this overlay from SchemsManager.
    /// </summary>
    void OnDestroy()
    {
        if(SmileManager.ins!=null)
            SmileManager.ins.ShowLayout(false);
        SchemsManager.RemoveBGInterface(this);
    } 
}
