/*
 * A level-select screen that shows a strip of board previews, scrolled sideways, with checker
 * placements on each board. Start builds the labels and back button and a Scrolll with 33 snap
 * steps driven by a ButtonCollider watch callback. It also builds a pool of three boards, each
 * with 16 checker sprites. Each frame, Update moves preview_point against the scroll value. When
 * the snapped value changes, Update rewrites the name label and UpdateBoards moves the three
 * pooled boards to the levels around that value.
 */
using UnityEngine;

public class InterfaceSelectMap : Interface {

    Label			lbl_sname, lbl_level, lbl_back;
    Transform		preview_point;

    MenuAnimator	animator;
    bool			toLeft = false;
    public bool		fromLeft = false;

    /// <summary>
    /// Last snapped level index; -1 is not a level, so Update refreshes whenever val_fixed differs
    /// from it.
    /// </summary>
    int				cval = -1;

    Scrolll scroll;
    ButtonCollider scrollBCol;
    /// <summary>
    /// Horizontal spacing between board previews and the edge length of each board.
    /// </summary>
    public static float maps_distance = 11;
    public static float map_size = 5;

    /// <summary>
    /// Board pool size; board i owns checkers i*16..i*16+15, the first eight orange and the last
    /// eight blue.
    /// </summary>
    int presprited_cnt;
    Sprite[] sp_board;
    Sprite[] sp_checher;
	
	void menu_select (){
	    
	}

    /// <summary>
    /// Watch callback: takes control of the scroll on Began, adds drag distance while moving, and
    /// releases control on Ended or Canceled.
    /// </summary>
    void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase) {

        if (_phase == TouchPhase.Began) {
            scroll.is_control = true;
        }

        if (_is_moved) {
            // A drag of 10 units moves val by 2 levels.
            float ratio = _dpos.x / 5f;

            scroll.val += ratio;
        }

        if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) {
            scroll.is_control = false;
        }
    }

    void ReturnToMainMenu()
	{
		StyleScheme.MakeupBack(StyleScheme.current);
		Interface.Create<InterfaceMainMenu>(true);
		SoundEffects.menuButton.Play(1);
	}

    Label CreateLabel (int pivotNum, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter){
        Label label = Label.Create(animator.pivots[pivotNum].transform, position, text, size);
        label.SetAnchor(anchor);
        label.SetColor(Settings.buttonColor);
        return label;
    }
	void SetButtonColor (Label label, bool hover = false){
        if (!hover)
            label.SetSharedColor(Settings.buttonColor);
        else
            label.SetSharedColor(Settings.touchedButtonColor);
    }
    
    	
	void Start () {
        animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
        animator.startFromLeft = fromLeft;   
        
        MainCamera.Adapt ();


        lbl_level   = CreateLabel( 0, new Vector3( -3, 1, 0 ), "Level: "+Settings.PLevel, .2f );
        lbl_sname   = CreateLabel( 1, new Vector3( 0, 2, 0 ), "name", .2f );
        lbl_back    = CreateLabel( 8, new Vector3( 0, 2+2, 0 ), Localization.GetString("_BACK_GAME"), .16f );

        preview_point = new GameObject("preview").transform;
        preview_point.parent = animator.pivots[4].transform;
        preview_point.localPosition = new Vector3(0, 0 , 1.2f);
        preview_point.gameObject.layer = 8;

        GameObject back_box = Utils.CreateGameObject(lbl_back.transform, Vector3.zero, "lbl_back");
        ButtonCollider.AddToObject(back_box, new Vector3(6, 1, 1)*1.6f , ReturnToMainMenu, (result) => SetButtonColor (lbl_back, result));

        // Same orientation scaling as the decor screen: in portrait the back label's y is divided
        // by the scale ratio.
        if (Screen.width > Screen.height) {
			transform.localScale = Vector3.one;
            lbl_back.transform.localPosition = new Vector3(0, -InterfaceCamera.worldSpace.y + 1  + 10, 0);
        } else {
			transform.localScale = Vector3.one * InterfaceCamera.worldSpace.x / InterfaceCamera.worldSpace.y;
            lbl_back.transform.localPosition = new Vector3(0, (-InterfaceCamera.worldSpace.y + 1  + 10*InterfaceCamera.worldSpace.x/InterfaceCamera.worldSpace.y)*InterfaceCamera.worldSpace.y/InterfaceCamera.worldSpace.x, 0);
        }

        // Step count for the scroll; UpdateBoards shows levels 0..33.
        float scroll_snap = 33;

		scroll = Scrolll.create(this.transform, (scroll_snap < 0) ? 0 : scroll_snap , 0, 0);
		scroll.snap_steps = scroll_snap;
        scroll.transform.localPosition = new Vector3(0, 0, 0);
        scroll.exc_top = 0.7f;
        scroll.exc_bottom = 0.7f;

		// Tap and hover callbacks are null; only watch receives the touch motion over this 10 x 7
		// area.
		scrollBCol = ButtonCollider.AddToObject(scroll.gameObject, new Vector3(10, 7, 1) , null, null);
        scrollBCol.watch = scroll_move;

        presprited_cnt = 3;
        sp_board = new Sprite[presprited_cnt];
        sp_checher = new Sprite[presprited_cnt*16];

        for (int i = 0; i < presprited_cnt; i ++){
            
            sp_board[i] = Sprite.Create (preview_point, new Vector3 (   i*maps_distance, 0 , 0), 
                                                        Vector2.one * (map_size), 
                                                        new Material (Resources.Load("Materials/board") as Material));
            sp_board[i].SetColor(new Color(1, 1, 1, 0.9f));
            for (int j = 0; j < 16; j ++){
                // Starting 4 x 4 layout with 0.8 spacing, e.g. j=5 goes to (0.8, 0.8);
                // UpdateBoards replaces it.
                sp_checher[i*16 + j] = Sprite.Create (sp_board[i].transform, new Vector3 (   (j % 4 *0.8f),  (j / 4 * 0.8f) , -0.1f ), 
                                                            new Vector2 (0.5f, 0.5f), 
                                                            new Material (Resources.Load("Materials/checker") as Material));
                // Checkers 0-7 are orange and get positions from reds; 8-15 are blue and get them
                // from blus.
                sp_checher[i*16 + j].SetColor(j < 8 ? new Color(1, 0.5f, 0, 0.93f) : new Color(0, 0.5f, 1, 0.93f));

            }
            
        }

        UpdateLabels();
	}


    public void UpdateLabels(){
    }
    public void UpdateBoards (){

        // Eight checkers of each colour per board.
        int rol = 8;
        var reds = new Vector2[rol];
        var blus = new Vector2[rol];

        
        for (int i = 0; i < presprited_cnt; i++) {

            // Slot i shows level cval + i - 1, so the three slots cover cval-1, cval and cval+1;
            // with cval=0, slot 0 gets -1 and is parked.
            int sctual_cur = cval + i - presprited_cnt/2;
            if (sctual_cur > -1 && sctual_cur < 34) {
                sp_board[i].transform.localPosition = new Vector3(sctual_cur*(maps_distance), 0, 0);

                for (int r = 0; r < rol; r++) {
                    // Pre-fills with -555 so any entry ReadDisposition leaves unset puts its
                    // checker far off the board.
                    reds[r] = new Vector2(-555, -555);
                    blus[r] = new Vector2(-555, -555);
                }

                Generator.ReadDisposition(sctual_cur, ref reds, ref blus);

                for (int j = 0; j < 8; j ++){
                    var _xy0 = reds[j];
                    // Cell (x,y) maps to ((x-3.5)/8*map_size, ...): x=0 gives -2.1875 and x=7
                    // gives 2.1875, so 8 x 8 cells sit centred on the board.
                    sp_checher[i*16 + j].transform.localPosition    = new Vector3 (   _xy0.x - 3.5f, _xy0.y - 3.5f, -0.5f)/8f * (map_size);
                }
                for (int j = 0; j < 8; j ++){
                    var _xy1 = blus[j];
                    sp_checher[i*16 + j + 8].transform.localPosition    =    new Vector3(_xy1.x - 3.5f, _xy1.y - 3.5f, -0.5f)/8f * (map_size);
                }
            } else {
                // A slot outside 0..33 is moved far off-screen instead of being hidden.
                sp_board[i].transform.localPosition = new Vector3(-555, -555, -555);
            }


        }
        
    }

    public override void Clear () {
        if (animator != null){
            animator.PlayToEnd(new Receiver(()=>{
                Destroy (this.gameObject);
            }), toLeft);
        }else{
            Destroy (this.gameObject);
        }
    }
	
	void Update () {
        // Moving by -val*maps_distance brings the board for level val to x=0, e.g. val=2 shifts
        // -22, so the board at 22 is centred.
        preview_point.localPosition = new Vector3(-scroll.val * maps_distance, 0, 1.2f);
        if (cval  != scroll.val_fixed){
            cval = (int) scroll.val_fixed; 
            // Shows the 1-based place and, for this level, the stored wins over
            // Generator.levelPassWins.
            lbl_sname.SetText("place " + (cval + 1) + ";   wins: "+Settings.GetLSWin(cval) + "/" + Generator.levelPassWins[cval]);
            UpdateBoards ();
        }
        if (Input.GetKeyUp(KeyCode.Escape)){ 
            toLeft = false;
            // Escape opens the main menu directly.
            Interface.Create<InterfaceMainMenu>(true);
        }
	}
}
