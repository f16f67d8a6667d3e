using UnityEngine;

public class AnimBGCats : AnimatedBG {
	
/////////////
//Interface buylife
    Transform m1_bird1_flies;
    TransLink m1_bird1_flies_link;
    Transform m1_bird1_sit;

    Transform m1_bird2_flies;
    TransLink m1_bird2_flies_link;
    Transform m1_bird2_sit;

    Transform m1_stick;
    TransLink m1_stick_link;

    Transform m1_cat;
    TransLink m1_cat_link;
    Animator m1_cat_anim;

    AState is_cat_move;
    bool is_bird1_move;
    bool is_bird2_move;

    float repose_t;
    int bird_flyDirection = 1;
    float bird2_altitude;
    
    static Vector3 bplace_pos = new Vector3(-0.22f, 0.68f, 0.5f);
    static float stick_xshift = 0.3f;

/////////////
//Interface decor

    Transform branch_decor;
    TransLink branch_decor_link;

    Transform bird_flies_decor;
    Transform cat_8_1_decor;

    GameObject AnimationAnchor;
    Animator cat_8_1_anim_decor;
    
    float catStartPosY;
    float catEndPosY;
    float catFlyingTimer;

/////////////
//Interface Friends

	Transform m3_cat_sit;
    Animator m3_cat_sit_anim;
	Transform m3_cat_roll;

    bool is_cat_settled;
	bool is_cat_must_go_on;
	float btm_accept_pos;
	float tm_cat_jump;
	float tm_cat_roll;

/////////////
//Interface Game

    Transform m4_cat;
    TransLink m4_cat_link;

    Vector2 m4_cat_size;
    Transform m4_branch;
    TransLink m4_branch_link;

    Transform m4_bird_sit;
    Transform m4_bird_flies;

    float bird_eye_angle;
    float tm_bird_watch;
    Transform bird_eye_target;

    Transform m4_bird_pupil1;
	Transform m4_bird_pupil2;
	Vector2 p_bpupil1;
	Vector2 p_bpupil2;

	float cat_eye_angle;
	Transform cat_eye_target;
    Transform m4_cat_pupil;


/////////////
//Interface Main

	Transform m5_cat_1;
    TransLink m5_cat_1_link;
	Transform m5_cat_2;
    TransLink m5_cat_2_link;
    Animator m5_cat_2_anim;
    AState is_cat_blink;

	Transform m5_cat_3;
    TransLink m5_cat_3_link;
    Animator m5_cat_3_anim;
	AState is_cat_jumped;

    Transform m5_cat_1_pupil;
    Vector3 p_pupil_1;
    Transform m5_cat_2_pupil;
    Vector3 p_pupil_2;
    Transform m5_cat_3_pupil;
    Vector3 p_pupil_3;
    Transform m5_cat_3_cat;

    Transform m5_bird;
    Transform m5_stick;
    TransLink m5_stick_link;

	float hang_timer_main;
    float cat_jump_timer_main;

/////////////
//Interface map

    Transform m6_cat_blink;
    Transform m6_cat_pupil1;
    Transform m6_cat_pupil2;

    Transform m6_stick;
    TransLink m6_stick_link;

    Transform m6_bird_flies;
    Transform m6_bird_blink;

    int m6_cat_mode;
    bool m6_bird_out;

    Vector2 m6_cat_size;
    Vector2 m6_cat_pos;
    Vector2 m6_cat_dir;

/////////////
//Interface Pause

    Transform bird_pause;

    Transform branch_pause;
    TransLink branch_pause_link;

    Transform cat_pause;
    TransLink cat_pause_link;

/////////////
//Interface Profile

    Transform cat_profile;
    TransLink cat_profile_link;

    Transform bird_profile;
    TransLink bird_profile_link;

    float bird_flying_timer;
    float birdProfileStartPosY;


////////////
//Interface Settings
	
    Transform m9_stick1;
    TransLink m9_stick1_link;
	Transform m9_bird1_flies;
	Transform m9_bird1_sing;
    Transform m9_bird1_blink;
    Animator m9_bird1_blink_anim;
	Transform m9_notes1;

    Transform m9_stick2;
    TransLink m9_stick2_link;
    Transform m9_bird2_flies;
    Transform m9_bird2_sing;
    Transform m9_bird2_blink;
    Animator m9_bird2_blink_anim;
    Transform m9_notes2;
	
    int bird1_hover_cnt;
	float tm_bird1_waittosing;
    bool is_value1;

    int bird2_hover_cnt;
	float tm_bird2_waittosing;
    bool is_value2;

/////////////
//Interface Win

    Transform m10_stick;
    TransLink m10_stick_link;
    Transform m10_bird_sit;
    Transform m10_bird_flies;
    Transform m10_cat;
    TransLink m10_cat_link;

    float m10_tm_bird_wait1;
    float m10_k_bird_fly;
    float m10_tm_bird_wait2;


////////////
//Variables
	Vector2 p_bird;
	Vector2 p_bird1;
	Vector2 p_bird2;
	float dy_bird;
	float dy_bird1;
	float dy_bird2;
	float tm_bird1_blink;
	float tm_bird2_blink;
	float tm_bird_wait;
	
	Vector3 p_cat;
	Vector2 p_cat1;
	float tm_cat_blink;
	float tm_cat_rolleyes;
	float tm_cat_watch;
	float k_cat_watch;
	Vector2 p_pupil;
	
	Transform t0_pupil1;
	Transform t0_pupil2;
	
	float tm_anim;

//-----

	void Awake() {
        res_path = "Themes/Cats/prefabs/";
        is_animated_switching = true;
		UpdatePositions();
	}
	
    public override bool AnimateInterface(Interface newInterface) {
        if (anim_interface != null && anim_interface.GetType() == newInterface.GetType())
            return false;
        Debug.Log("Current: " + anim_interface + "     to AnimateInterface: " + newInterface);

        foreach (Transform ant in transform)
            Destroy(ant.gameObject);

        anim_interface = newInterface;
        tm_anim = 0;
        is_freezed = false;

        if (anim_interface is InterfaceBuyLife) {
            LoadTransform(ref m1_bird1_sit, "bird_sitting_2", false, true);
            m1_bird1_flies_link = LoadTransform(ref m1_bird1_flies, "bird_flies");
            m1_bird2_flies_link = LoadTransform(ref m1_bird2_flies, "bird_flies");
            LoadTransform(ref m1_bird2_sit, "bird_sitting_2", false, true);
            m1_stick_link = LoadTransform(ref m1_stick, "branch");
            m1_cat_link = LoadTransform(ref m1_cat, "cat_7");
            m1_stick_link.delegateShiftAppers = stickAppearing;
            m1_bird1_flies_link.delegateShiftAppers = birdAppearing;
            m1_bird2_flies_link.delegateShiftAppers = birdAppearing;

            UpdatePositions();

            Transform bird_pos = m1_stick.FindChild("branch").FindChild("bird_pos");
            m1_bird1_sit.parent = bird_pos;
            m1_bird1_sit.localPosition = bplace_pos;
            m1_bird2_sit.parent = m1_cat;
            m1_bird2_sit.localEulerAngles = new Vector3(0, 0, 10);
            
            p_bird1 = new Vector2(0, 0);
            p_bird2 = new Vector2(0, 0);
            dy_bird1 = 0;
            dy_bird2 = 0;
            is_bird1_move = true;
            is_bird2_move = true;

            m1_cat_anim = m1_cat.GetComponent<Animator>();
            m1_cat_anim.SetBool("isHandUp", false);

            repose_t = 4;
            is_cat_move = AState.ready;

            tm_bird1_blink = 0.8f + Random.value * 2.8f;
            tm_bird2_blink = 0.8f + Random.value * 2.8f;
            tm_cat_blink = 0.8f + Random.value * 2.8f;

            m1_bird1_sit.gameObject.SetActive(false);
            m1_bird2_sit.gameObject.SetActive(false);

            bird_flyDirection = 1;
            bird2_altitude = 0;
        }


        if (anim_interface is InterfaceDecorLine) {
            catStartPosY = 7.5f;
            catEndPosY = 0.0f;
            catFlyingTimer = 0;

            is_cat_blink = AState.ready;
            tm_cat_blink = 0.5f + Random.value * 1;

            if(AnimationAnchor == null){
                AnimationAnchor = new GameObject();                
            }
            
            p_bird = new Vector2(-0.4f, 2.75f);

            AnimationAnchor.transform.parent = transform;
            branch_decor_link = LoadTransform(ref branch_decor, "branch");
            branch_decor_link.delegateShiftAppers = stickAppearing;            
            LoadTransform(ref cat_8_1_decor, "cat_8_1",false);
            LoadTransform(ref bird_flies_decor, "bird_flies").delegateShiftAppers = birdAppearing;            
                        
            cat_8_1_anim_decor = cat_8_1_decor.GetComponent<Animator>();

            cat_8_1_decor.parent = bird_flies_decor;
            bird_flies_decor.parent = AnimationAnchor.transform;
            
            tm_bird1_blink = 1.0f + Random.value * 2.6f;
            AnimationAnchor.transform.localPosition = new Vector3(0.5f, catStartPosY, 2);
        }


        if (anim_interface is InterfaceFriends) {
            LoadTransform(ref m3_cat_sit, "cat_start_2", false, true);
            LoadTransform(ref m3_cat_roll, "cat_start_3", false, true);

            is_cat_settled = false;

            m3_cat_sit.position = new Vector3(-555, -555, -555);
            m3_cat_roll.position = new Vector3(-555, -555, -555);

            foreach (Transform ant in m3_cat_sit)
                ant.gameObject.layer = 8;
            foreach (Transform ant in m3_cat_roll)
                ant.gameObject.layer = 8;

            m3_cat_sit_anim = m3_cat_sit.GetComponent<Animator>();

            tm_cat_blink = 0.5f + Random.value * 1;
            is_cat_must_go_on = false;
            InterfaceFriends.inviteFriend_animation = () => {
                bool skip = false;
                if (this != null) {
                    Debug.Log(" >>> inviteFriend_action");
                    if (!is_cat_must_go_on) {
                        is_cat_must_go_on = true;
                        tm_cat_jump = 0;
                        tm_cat_roll = 0;
                        skip = true;

                        Sprite sp = (anim_interface as InterfaceFriends).sp_board;
                        btm_accept_pos = sp.transform.localPosition.y;
                    }
                }
                if (!skip && InterfaceFriends.inviteFriend_anim_final != null)
                    InterfaceFriends.inviteFriend_anim_final();
            };

            m3_cat_roll.gameObject.SetActive(false);
        }


        if (anim_interface is InterfaceGame) {
            m4_cat_link = LoadTransform(ref m4_cat, "cat_1_2");
            m4_branch_link = LoadTransform(ref m4_branch, "branch");
            LoadTransform(ref m4_bird_sit, "bird_sitting_2", false, true);
            TransLink link_bird_flies = LoadTransform(ref m4_bird_flies, "bird_flies");
            m4_branch_link.delegateShiftAppers = stickAppearing;
            link_bird_flies.delegateShiftAppers = birdAppearing;

            Transform bird_pos = m4_branch.FindChild("branch").FindChild("bird_pos");
            m4_bird_sit.parent = bird_pos;
            m4_bird_sit.localPosition = bplace_pos;

            m4_cat_pupil = m4_cat.FindChild("pivot").FindChild("cat_pupil");
            p_pupil = m4_cat_pupil.localPosition;
            m4_cat_size = m4_cat.FindChild("pivot").FindChild("cat_1").renderer.bounds.size;
            cat_eye_angle = 0;
            cat_eye_target = m4_bird_sit;
            tm_cat_watch = 3;

            m4_bird_pupil1 = m4_bird_sit.FindChild("brid_pupil");
            p_bpupil1 = m4_bird_pupil1.localPosition;
			m4_bird_pupil2 = m4_bird_pupil1.FindChild("brid_pupil");
            m4_bird_pupil2.parent = m4_bird_sit;
			p_bpupil2 = m4_bird_pupil2.localPosition;
			tm_bird_wait = 2;
			bird_eye_angle = 0;
			tm_bird_watch = 4;
			bird_eye_target = m4_cat;

            m4_bird_flies.gameObject.SetActive(false);
		}


        if (anim_interface is InterfaceMainMenu) {
            m5_cat_1_link = LoadTransform(ref m5_cat_1, "cat_5");
			m5_cat_2_link = LoadTransform(ref m5_cat_2, "cat_5_2");
			m5_cat_3_link = LoadTransform(ref m5_cat_3, "cat_5_3");
            TransLink link_m5_bird = LoadTransform(ref m5_bird, "bird_flies");
            m5_stick_link = LoadTransform(ref m5_stick, "branch");

            m5_stick_link.delegateShiftAppers = stickAppearing;
            link_m5_bird.delegateShiftAppers = birdAppearing;
			
            m5_bird.localPosition = new Vector3(-555, -555, -555);
			dy_bird = 0;
			tm_bird1_blink = 0.8f + Random.value * 2.8f;
			
			m5_cat_2_anim = m5_cat_2.GetComponent<Animator>();
            m5_cat_3_anim = m5_cat_3.GetComponent<Animator>();
			
            m5_cat_1_pupil = m5_cat_1.FindChild("cat_pupil");
            p_pupil_1 = m5_cat_1_pupil.localPosition;
            m5_cat_2_pupil = m5_cat_2.FindChild("cat_pupil");
            p_pupil_2 = m5_cat_2_pupil.localPosition;
            m5_cat_3_pupil = m5_cat_3.FindChild("cat_pupil");
            p_pupil_3 = m5_cat_3_pupil.localPosition;
            m5_cat_3_cat = m5_cat_3.FindChild("cat_5").transform;
			
			is_cat_jumped = AState.ready;
			is_cat_blink = AState.ready;
			tm_cat_blink = 0.5f + Random.value * 1;
			tm_cat_watch = 11;
			k_cat_watch = 0;
			
            m5_cat_2.gameObject.SetActive(false);
            m5_cat_3.gameObject.SetActive(false);
			
			hang_timer_main = 4;
            cat_jump_timer_main = 6;
		}


        if (anim_interface is InterfaceMapLine) {
			LoadTransform(ref m6_cat_blink, "cat_1_2").delegateShiftAppers = stickAppearing;
            LoadTransform(ref m6_bird_flies, "bird_flies").delegateShiftAppers = birdAppearing;
            LoadTransform(ref m6_bird_blink, "bird_sitting_2", false, true);
            m6_stick_link = LoadTransform(ref m6_stick, "branch");
            m6_stick_link.delegateShiftAppers = stickAppearing;
			
            Transform bird_pos = m6_stick.FindChild("branch").FindChild("bird_pos");
            m6_bird_blink.parent = bird_pos;
            m6_bird_blink.localPosition = bplace_pos;
			
			m6_bird_flies.localPosition = -555 * Vector3.one;
			m6_cat_blink.localPosition = -555 * Vector3.one;
            m6_cat_size = m6_cat_blink.FindChild("pivot").FindChild("cat_1").renderer.bounds.size * 0.5f;
            m6_cat_pupil1 = m6_cat_blink.FindChild("pivot").FindChild("cat_pupil");
            t0_pupil1 = m6_cat_blink.FindChild("pivot").FindChild("cat_0_pupil");
            m6_cat_pupil2 = m6_cat_pupil1.FindChild("cat_pupil");
            t0_pupil2 = m6_cat_blink.FindChild("pivot").FindChild("cat_1_pupil");
			
			tm_cat_blink = 0.5f + Random.value * 1;
			m6_cat_mode = -1;
			p_bird = new Vector2(-3, 0);
			m6_bird_out = false;

            m6_bird_blink.gameObject.SetActive(false);
		}


        if (anim_interface is InterfacePauseMenu) {
            branch_pause_link = LoadTransform(ref branch_pause, "branch");
            cat_pause_link = LoadTransform(ref cat_pause, "cat_6");
            LoadTransform(ref bird_pause, "bird_sitting_2", false, true);
            branch_pause_link.delegateShiftAppers = stickAppearing;
            cat_pause_link.delegateShiftAppers = stickAppearing;

            Transform bird_pos = branch_pause.FindChild("branch").FindChild("bird_pos");
            bird_pause.parent = bird_pos;
            bird_pause.localPosition = bplace_pos;
		}


        if (anim_interface is InterfaceProfile) {
            cat_profile_link = LoadTransform(ref cat_profile, "cat_4");
            bird_profile_link = LoadTransform(ref bird_profile, "bird_flies");
            bird_profile_link.delegateShiftAppers = birdAppearing;
			tm_bird1_blink = 1.2f + Random.value * 3.4f;
		}


        if (anim_interface is InterfaceSettings) {
            m9_stick1_link = LoadTransform(ref m9_stick1, "branch");
            TransLink link1 = LoadTransform(ref m9_bird1_flies, "bird_flies");
            LoadTransform(ref m9_bird1_blink, "bird_sitting_2", false, true);
            LoadTransform(ref m9_bird1_sing, "bird_sings", false, true);
            LoadTransform(ref m9_notes1, "note", false, true);

            m9_stick2_link = LoadTransform(ref m9_stick2, "branch");
            TransLink link2 = LoadTransform(ref  m9_bird2_flies, "bird_flies");
            LoadTransform(ref m9_bird2_blink, "bird_sitting_2", false, true);
            LoadTransform(ref m9_bird2_sing, "bird_sings", false, true);
            LoadTransform(ref m9_notes2, "note", false, true);

            m9_stick1_link.delegateShiftAppers = stickAppearing;
            m9_stick2_link.delegateShiftAppers = stickAppearing;
            link1.delegateShiftAppers = birdAppearing;
            link2.delegateShiftAppers = birdAppearing;

            m9_bird1_blink_anim = m9_bird1_blink.GetComponent<Animator>();
            
            Transform bird_pos = m9_stick1.FindChild("branch").FindChild("bird_pos");
            m9_bird1_blink.parent = bird_pos;
            m9_bird1_blink.localPosition = bplace_pos;
            m9_bird1_sing.parent = bird_pos;
            m9_bird1_sing.localPosition = bplace_pos;

            m9_bird2_blink_anim = m9_bird2_blink.GetComponent<Animator>();
            
			Transform bird_pos2 = m9_stick2.FindChild("branch").FindChild("bird_pos");
            m9_bird2_blink.parent = bird_pos2;
            m9_bird2_blink.localPosition = bplace_pos;
            m9_bird2_sing.parent = bird_pos2;
            m9_bird2_sing.localPosition = bplace_pos;
            
            Transform notePos1 = m9_bird1_sing.FindChild("NotesGizmo");
            m9_notes1.parent = notePos1;
            m9_notes1.localPosition = new Vector3(0.7f, 0.9f, 0);

            Transform notePos2 = m9_bird2_sing.FindChild("NotesGizmo");
            m9_notes2.parent = notePos2;
            m9_notes2.localPosition = new Vector3(0.7f, 0.9f, 0);

            m9_bird1_flies.localPosition = new Vector3(-555, -555, -555);
            m9_bird2_flies.localPosition = new Vector3(-555, -555, -555);
			
			dy_bird1 = 0;
			bird1_hover_cnt = 4;
			tm_bird1_waittosing = 0.5f;
            tm_bird1_blink = 1.6f + Random.value * 2.8f;

			dy_bird2 = 0;
			bird2_hover_cnt = 4;
			tm_bird2_waittosing = 0.5f;
            tm_bird2_blink = 1.6f + Random.value * 2.8f;
			
            m9_bird1_sing.gameObject.SetActive(false);
            m9_bird1_blink.gameObject.SetActive(false);
            m9_bird2_sing.gameObject.SetActive(false);
            m9_bird2_blink.gameObject.SetActive(false);
		}


        if (anim_interface is InterfaceWin) {
            m10_stick_link = LoadTransform(ref m10_stick, "branch");
            LoadTransform(ref m10_bird_sit, "bird_sitting_2", false, true);
            TransLink link_m10_bird_flies = LoadTransform(ref m10_bird_flies, "bird_flies");
            m10_cat_link = LoadTransform(ref m10_cat, "cat_1_2");

            m10_stick_link.delegateShiftAppers = stickAppearing;
            link_m10_bird_flies.delegateShiftAppers = birdAppearing;

            Transform bird_pos = m10_stick.FindChild("branch").FindChild("bird_pos");
            m10_bird_sit.parent = bird_pos;
            m10_bird_sit.localPosition = bplace_pos;

            Transform cat_p = m10_cat.FindChild("pivot").FindChild("cat_pupil");
            cat_p.localPosition = cat_p.localPosition + new Vector3(0, 0.2f, 0);

            p_bird = new Vector2(0, 0);
            dy_bird = 0;

            m10_tm_bird_wait1 = 1.8f;
            m10_k_bird_fly = 0;
            m10_tm_bird_wait2 = 4;

            m10_bird_flies.gameObject.SetActive(false);
		}
		
		UpdatePositions();
        return true;
	}
	
    public override void UpdatePositions() {
        cam_y = MainCamera.mainCamera.orthographicSize;
        cam_x = cam_y * MainCamera.mainCamera.aspect;
        is_wide = cam_x > cam_y;
        cam_scl = is_wide ? 1 : cam_x / cam_y;

        if (anim_interface is InterfaceBuyLife) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            m1_stick.localScale = new Vector3(-1, 1, 1) * scl;
            m1_cat.localScale = Vector3.one * scl;
            m1_bird1_flies.localScale = new Vector3(-bird_flyDirection, 1, 1) * scl;
            m1_bird2_flies.localScale  = Vector3.one * scl;

            Vector2 sstick_size = m1_stick.GetChild(0).renderer.bounds.size;
            m1_stick_link.SetLPosition(new Vector3(cam_x - sstick_size.x * 0.5f + stick_xshift, cam_y - 1.8f, 1));

            Vector2 cat_size = m1_cat.FindChild("cat_7").renderer.bounds.size;
            m1_cat_link.SetLPosition(new Vector3(is_wide? cam_x * 0.5f : cam_x * 0.65f, -cam_y + cat_size.y * 0.5f, 1.5f));

            Vector3 bird_pos = new Vector3(-1.35f, 1.05f, 2);
            m1_bird2_sit.localPosition = bird_pos;

            if (p_bird1.x == 0) {
                m1_bird1_flies_link.SetLPosition(new Vector3(cam_x * 1.2f, 5f, -1));
                m1_bird2_flies_link.SetLPosition(new Vector3(-cam_x * 1.2f, 3f, -1));
            }

            m1_bird1_sit.localScale = Vector3.one;
            m1_bird2_sit.localScale = Vector3.one;
        }

        if (anim_interface is InterfaceDecorLine) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            branch_decor.localScale = Vector3.one * scl;
            AnimationAnchor.transform.localScale = Vector3.one * scl;

            AnimationAnchor.transform.localPosition = new Vector3(0, 555, 2);
            bird_flies_decor.transform.localPosition = new Vector3(-0.4f, 2.75f, 0);
            cat_8_1_decor.transform.localPosition = new Vector3(-p_bird.x, -p_bird.y, 0);

            // Set the bottom stick position to be left of the screen
            branch_decor_link.SetLPosition(new Vector3(-cam_x + branch_decor.GetChild(0).renderer.bounds.extents.x - stick_xshift, is_wide ? -2.2f : -4.8f, 2));
        }  

        if (anim_interface is InterfaceFriends) {
            is_cat_settled = false;
        }


        if (anim_interface is InterfaceGame) {
            float scl = cam_scl * (is_wide ? 0.3f * (MainCamera.mainCamera.aspect + 0.4f) : 0.8f);

            m4_cat.localScale = Vector3.one * scl;
            m4_branch.localScale = Vector3.one * scl;
            m4_bird_flies.localScale = Vector3.one * scl;
			
			m4_cat_link.SetLPosition(new Vector3(cam_x - m4_cat_size.x * 0.5f * scl - 0.1f, -cam_y + m4_cat_size.y * 0.5f * scl, 2));
			
            Vector2 size = m4_branch.GetChild(0).renderer.bounds.size;
            Vector3 pos = new Vector3(-cam_x + size.x * 0.5f - (is_wide ? 0.8f : stick_xshift), cam_y - size.y * 0.5f - (is_wide ? 1.4f: 1f), 1);
			m4_branch_link.SetLPosition(pos);
			
            m4_bird_sit.localScale = Vector3.one;
        }

		
        if (anim_interface is InterfaceMainMenu) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            m5_cat_1.localScale = Vector3.one * scl;
            m5_cat_2.localScale = Vector3.one * scl;
            m5_cat_3.localScale = Vector3.one * scl;
            m5_bird.localScale = Vector3.one * scl;
            m5_stick.localScale = Vector3.one * scl;
			
            Vector2 size = m5_stick.GetChild(0).renderer.bounds.size;
            m5_stick_link.SetLPosition(new Vector3(-cam_x + size.x * 0.5f - stick_xshift, is_wide ? 1.8f : 3f, 1));
			
            Vector2 size2 = m5_cat_1.GetChild(0).renderer.bounds.size;
            p_cat = new Vector3(cam_x - size2.x * 0.5f - 0.3f, -cam_y + size2.y*0.5f, 1);
            m5_cat_1_link.SetLPosition(new Vector3(p_cat.x, p_cat.y, 2));
            m5_cat_2_link.SetLPosition(new Vector3(p_cat.x, p_cat.y, 2));
            m5_cat_3_link.SetLPosition(new Vector3(p_cat.x, p_cat.y, 2));
			
			if (m5_bird.localPosition.x < -500)
				p_bird = new Vector2(-cam_x - 1, 0);
        }


        if (anim_interface is InterfaceMapLine) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            m6_cat_blink.localScale = Vector3.one * scl;
            m6_stick.localScale = Vector3.one * scl;
            m6_bird_flies.localScale = Vector3.one * scl;

            Transform c_pivot = m6_cat_blink.FindChild("pivot");
            Vector2 cat_size = c_pivot.FindChild("cat_1").renderer.bounds.size;
			Vector2 size = m6_stick.GetChild(0).renderer.bounds.size;

            m6_stick_link.SetLPosition(new Vector3(-cam_x + size.x * 0.5f - stick_xshift, cam_y - 2.8f, 2));
        }


        if (anim_interface is InterfacePauseMenu) {
            float scl = cam_scl * (is_wide ? 0.4f * MainCamera.mainCamera.aspect : 0.8f / MainCamera.mainCamera.aspect);

            branch_pause.localScale = new Vector3(-1, 1, 1) * scl * (is_wide ? 1.2f : 1);
            cat_pause.localScale = Vector3.one * scl;

            cat_pause_link.SetLPosition(is_wide ? new Vector3(-cam_x - 0.3f, -0.5f, 2) : new Vector3(-cam_x - 0.8f, -2, 2));
            branch_pause_link.SetLPosition(new Vector3(cam_x - branch_pause.GetChild(0).renderer.bounds.extents.x + stick_xshift / scl, 2.7f, 2));
        }


        if (anim_interface is InterfaceProfile) {
            float scl = cam_scl * (is_wide ? 0.8f : 1.2f);

            bird_profile.localScale = Vector3.one * scl * 0.9f;
            cat_profile.localScale = Vector3.one * scl * 0.8f;

            Vector3 cat_scale = cat_profile.GetChild(0).renderer.bounds.extents;

            cat_profile_link.SetLPosition(new Vector3(cam_x - cat_scale.x - 0.7f * cam_scl * (is_wide ? 1: 1.5f), -cam_y + cat_scale.y + 0.05f, 2));

            Vector3 bird_pos = is_wide ? new Vector3(-4.2f, 2, 2) : new Vector3(-3.5f * cam_scl, 2.8f / cam_scl, 2);
            bird_profile_link.SetLPosition(bird_pos);
            birdProfileStartPosY = bird_pos.y;
        }


        if (anim_interface is InterfaceSettings) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            m9_stick1.localScale = Vector3.one * scl;
            m9_bird1_flies.localScale = Vector3.one * scl;
            m9_stick2.localScale = new Vector3( -1, 1, 1) * scl;
            m9_bird2_flies.localScale = new Vector3( -1, 1, 1) * scl;
			
            Vector2 sstick_size = m9_stick1.GetChild(0).renderer.bounds.size;
            m9_stick1_link.SetLPosition(new Vector3(-cam_x + sstick_size.x*0.5f - stick_xshift, is_wide ? -1.8f : -3f, 2));
            m9_stick2_link.SetLPosition(new Vector3(cam_x - sstick_size.x * 0.5f + stick_xshift, is_wide ? 1.8f : 3f, 2));

            if (m9_bird1_flies.localPosition.x < -500) {
                p_bird1 = new Vector2(-cam_x - 1, 0.3f);
                p_bird2 = new Vector2(cam_x + 1, 0.3f);
            }
        }


        if (anim_interface is InterfaceWin) {
            float scl = cam_scl * (is_wide ? 0.8f : 1);

            m10_stick.localScale = Vector3.one * scl;
            m10_bird_flies.localScale = Vector3.one * scl;
            m10_cat.localScale = Vector3.one * scl;

            Transform c_pivot = m10_cat.FindChild("pivot");
            Vector2 size = m10_stick.GetChild(0).renderer.bounds.size;
            Vector3 link_stick_pos = new Vector3(-cam_x + size.x * 0.5f - stick_xshift, cam_y - 1.5f, 1);
            m10_stick_link.SetLPosition(link_stick_pos);

            if (m10_tm_bird_wait1 > 0) {
                m10_bird_flies.localPosition = m10_bird_sit.position - transform.position;
            }

            Vector2 cat_scale = c_pivot.FindChild("cat_1").renderer.bounds.size;
            p_cat = new Vector2(cam_x - cat_scale.x * 0.5f - 0.6f, -cam_y + cat_scale.y * 0.5f - 0.01f);
            m10_cat_link.SetLPosition(new Vector3(p_cat.x, p_cat.y, 1));
        }


	}


    public override void CheckerOut(Checker chk) {
        if (anim_interface is InterfaceGame) {
            Vector2 pos = chk.transform.position;
            if (pos.x < -1 && pos.y > 3.2f && m4_branch != null)
                m4_branch.GetComponent<Animator>().Play("branch_sway");
            if (pos.x > 0.4f && pos.y < -1.6f && m4_cat != null)
                m4_cat.GetComponent<Animator>().Play("cat_1_shake");
        }
    }
    /////////////
    //Update

	void Update () {
        if (is_freezed)
            return;
        if (anim_interface is InterfaceBuyLife)
            AnimateBuyLifeMenu();
        if (anim_interface is InterfaceDecorLine)
            AnimateDecorMenu();
        if (anim_interface is InterfaceFriends)
            AnimateFriendsMenu();
        if (anim_interface is InterfaceGame)
            AnimateGameMenu();
        if (anim_interface is InterfaceMainMenu)
            AnimateMainMenu();
        if (anim_interface is InterfaceMapLine)
            AnimateMapMenu();
        if (anim_interface is InterfacePauseMenu)
            AnimatePauseMenu();
        if (anim_interface is InterfaceProfile)
            AnimateProfileMenu();
        if (anim_interface is InterfaceSettings)
            AnimateSettingsMenu();
        if (anim_interface is InterfaceWin)
            AnimateWinMenu();
	}


    // ------------
    // Buy life interface
    void AnimateBuyLifeMenu() {
        float dt = Time.deltaTime;
        float c1 = 0.2f;
        float v2 = 0.7f;
        float v1 = 0.7f;
        float v3 = 0.8f;
        float v4 = 0.9f;
        float cat_camx = 2.7f;

        if (is_bird1_move) {
            float x0 = m1_bird1_flies.position.x - m1_bird1_sit.position.x;
            x0 += dt * v1 * -bird_flyDirection;
            float dy = dt * v4;
            if (x0 / v1 < (dy_bird1 + c1) / v4) {
                p_bird1.y -= dy;
                if (p_bird1.y <= -c1)
                    p_bird1.y = -c1;
            } else if (dy_bird1 > 0) {
                p_bird1.y += dy;
                dy_bird1 -= dy;
                if (dy_bird1 < 0)
                    dy_bird1 = (-c1 - p_bird1.y) * (Random.value * (1 - v2) + v2);
            } else {
                p_bird1.y -= dy;
                dy_bird1 += dy;
                if (dy_bird1 > 0)
                    dy_bird1 = (c1 - p_bird1.y) * (Random.value * (1 - v2) + v2);
            }

            if (x0 <= 0) {
                x0 = 0;
                if (p_bird1.y <= -c1) {
                    is_bird1_move = false;
                    m1_bird1_flies.gameObject.SetActive(false);
                    m1_bird1_sit.gameObject.SetActive(true);
                    m1_stick.GetComponent<Animator>().Play("branch_sway");
                }
            }

            m1_bird1_flies.position = m1_bird1_sit.position + new Vector3(x0, p_bird1.y + c1, 0);
        }

        if (is_bird2_move) {
            float x0 = m1_bird2_flies.position.x - m1_bird2_sit.position.x;
            x0 += dt * v3;
            float dy = dt * v4;
            if (-x0 / v3 < (dy_bird2 + c1) / v4 && bird_flyDirection > 0) {
                p_bird2.y -= dy;
                if (p_bird2.y <= -c1)
                    p_bird2.y = -c1;
            } else if (dy_bird2 > 0) {
                p_bird2.y += dy;
                dy_bird2 -= dy;
                if (dy_bird2 < 0)
                    dy_bird2 = (-c1 - p_bird2.y) * (Random.value * (1 - v2) + v2);
            } else {
                p_bird2.y -= dy;
                dy_bird2 += dy;
                if (dy_bird2 > 0)
                    dy_bird2 = (c1 - p_bird2.y) * (Random.value * (1 - v2) + v2);
            }

            if (bird_flyDirection > 0) {
                if (x0 >= 0) {
                    x0 = 0;
                    if (p_bird2.y <= -c1) {
                        is_bird2_move = false;
                        m1_bird2_flies.gameObject.SetActive(false);
                        m1_bird2_sit.gameObject.SetActive(true);
                    }
                }
            } else {
                bird2_altitude += dt/1.4f;
                if (bird2_altitude > 1)
                    bird2_altitude = 1;
            }

            m1_bird2_flies.position = m1_bird2_sit.position + new Vector3(x0, p_bird2.y + c1 + bird2_altitude, 0);

            if (bird_flyDirection > 0) {
                if (is_cat_move == AState.ready && x0 > -cat_camx * v3) {
                    m1_cat_anim.Play("cat_7_play");
                    is_cat_move = AState.plaing;
                }
                if (is_cat_move == AState.plaing && m1_cat_anim.GetCurrentAnimatorStateInfo(0).IsName("cat_7_final") || !is_bird2_move) {
                    m1_cat_anim.Play("cat_7_final");
                    is_cat_move = AState.finished;
                    m1_cat_anim.SetBool("isHandUp", true);
                }
            }
        } else {
            if (tm_cat_blink >= 0) {
                tm_cat_blink -= dt;
                if (tm_cat_blink <= 0) {
                    m1_cat_anim.Play("cat_7_blink");
                    tm_cat_blink = 1.2f + Random.value * 4.2f;
                }
            }

            if (tm_bird2_blink >= 0) {
                tm_bird2_blink -= dt;
                if (tm_bird2_blink <= 0) {
                    m1_bird2_sit.GetComponent<Animator>().Play("bird_sitting");
                    tm_bird2_blink = 1.2f + Random.value * 4.2f;
                }
            }
        }

        if (tm_bird1_blink >= 0) {
            tm_bird1_blink -= dt;
            if (tm_bird1_blink <= 0) {
                m1_bird1_sit.GetComponent<Animator>().Play("bird_sitting");
                tm_bird1_blink = 1.2f + Random.value * 5.8f;
            }
        }

        if (is_cat_move == AState.finished) {
            repose_t -= dt;
            if (repose_t <= 0) {
                is_cat_move = AState.ready;
                m1_bird1_sit.gameObject.SetActive(false);
                m1_bird2_sit.gameObject.SetActive(false);
                m1_bird1_flies.gameObject.SetActive(true);
                m1_bird2_flies.gameObject.SetActive(true);

                m1_bird1_flies.position = m1_bird1_sit.position;
                repose_t = 4;
                bird_flyDirection = -bird_flyDirection;
                m1_bird1_flies.localScale = new Vector3(-bird_flyDirection, 1, 1) * cam_scl * (is_wide ? 0.8f : 1);

                is_bird1_move = true;
                is_bird2_move = true;
                m1_cat_anim.SetBool("isHandUp", false);
                m1_stick.GetComponent<Animator>().Play("branch_sway");
            }
        }

        if (m1_bird2_flies.position.x >= cam_x * 1.2f) {
            bird_flyDirection = -bird_flyDirection;
            m1_bird1_flies.localScale = new Vector3(-bird_flyDirection, 1, 1) * cam_scl * (is_wide ? 0.8f : 1);
            m1_bird2_flies.localPosition = new Vector3(-cam_x * 1.2f, 3, -1);
            bird2_altitude = 0;
        }
    } // AnimateBuyLifeMenu()


    // ------------
    // Decor line interface

    void AnimateDecorMenu() {
         float dt = Time.deltaTime;

        catFlyingTimer += dt;

        tm_cat_blink -= dt;
        if (tm_cat_blink <= 0) {
            tm_cat_blink = 1.2f + Random.value * 2.4f;
            cat_8_1_anim_decor.Play("begin");
        }

        // Descend for two seconds, then bob up and down
        if (catFlyingTimer < 2.0f) {
            AnimationAnchor.transform.localPosition = new Vector3(0.5f, Mathf.Lerp(catStartPosY, catEndPosY, catFlyingTimer / 2.0f), 2);
        } else {
            AnimationAnchor.transform.localPosition = is_wide ? 
                new Vector3(0.5f, Mathf.PingPong((catFlyingTimer - 2.0f) / 1.5f, 1.0f), 2.5f) : 
                new Vector3(0.5f, Mathf.PingPong((catFlyingTimer - 2.0f) / 1.5f, 0.5f * cam_y), 2);
        }
        
        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1.0f + Random.value * 2.6f;
            bird_flies_decor.GetComponent<Animator>().Play("bird_fly_blink");
        }
    } //AnimateDecorMenu()



    // ------------
    // Friends Board animation

    void AnimateFriendsMenu() {
        float dt = Time.deltaTime;

		if(!is_cat_settled){
			Transform stm = (anim_interface as InterfaceFriends).sp_board.transform;
	        if(stm != null){
				float k = cam_scl * (is_wide ? 0.8f : 1);
				Sprite sp = (anim_interface as InterfaceFriends).sp_board;
				p_cat = new Vector2(-1*k, 0.9f + 0.82f*k);
				p_cat1 = new Vector2(-0.02f*k, 0.9f +  0.6f*k);
				
				m3_cat_sit.parent = stm;
				m3_cat_sit.localScale =  new Vector3(-1,1,1)*k;
				m3_cat_sit.localPosition = new Vector3(p_cat.x, p_cat.y, -0.5f);
				m3_cat_roll.parent = stm;
				m3_cat_roll.localScale = Vector3.one * k;
				m3_cat_roll.localPosition = new Vector3(p_cat1.x, p_cat1.y, -0.5f);
				is_cat_settled = true;
			}
		}

        tm_cat_blink -= dt;
        if (tm_cat_blink <= 0) {
            tm_cat_blink = 1.6f + Random.value * 2.6f;
            m3_cat_sit_anim.Play("cat_start_2");
        }

        if (is_cat_must_go_on) {
            float jump_time = 0.2f;
            float roll_time = 2.9f;

            if (tm_cat_jump < jump_time) {
                tm_cat_jump += dt;
                if (tm_cat_jump >= jump_time) {
                    tm_cat_jump = jump_time;
                    if (InterfaceFriends.inviteFriend_anim_final != null) {
                        m3_cat_sit.gameObject.SetActive(false);
                        m3_cat_roll.gameObject.SetActive(true);
                        m3_cat_roll.GetComponent<Animator>().Play("cat_start_3");
                    } else {
                        tm_cat_roll = roll_time;
                    }
                }
                float k = tm_cat_jump / jump_time;
                m3_cat_sit.localPosition = new Vector3(p_cat.x, p_cat.y + Mathf.Sin(k * Mathf.PI) * 0.3f, -0.5f);
            } else if (tm_cat_roll < roll_time) {
                tm_cat_roll += dt;

                float v1 = 1.5f;
                if (tm_cat_roll >= roll_time) {
                    tm_cat_roll = roll_time;
                }
                Sprite sp = (anim_interface as InterfaceFriends).sp_board;
                Vector3 scl = sp.transform.localScale;
                Vector3 pos = new Vector3(p_cat1.x * scl.x + tm_cat_roll * v1, p_cat1.y *scl.y + btm_accept_pos, -0.5f);
                pos = (anim_interface as InterfaceFriends).t_board.TransformPoint(pos);
                m3_cat_roll.position = pos;
                if (sp != null) {                    
                    sp.transform.localPosition = new Vector3(tm_cat_roll * v1, btm_accept_pos, -0.1f);
                    sp.transform.localEulerAngles = new Vector3(0, 0, -tm_cat_roll * v1 * 180);
                    m3_cat_roll.eulerAngles = Vector3.zero;
                }
            } else {
                is_cat_must_go_on = false;
                if (InterfaceFriends.inviteFriend_anim_final != null) {
                    InterfaceFriends.inviteFriend_anim_final();
                    InterfaceFriends.inviteFriend_anim_final = null;
                }
                m3_cat_roll.gameObject.SetActive(false);
                Sprite sp = (anim_interface as InterfaceFriends).sp_board;
                sp.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }
    } 



    // ------------
    // Game menu animation

    void AnimateGameMenu() {
        float dt = Time.deltaTime;

        if (tm_cat_watch >= 0 || cat_eye_target == null) {
            tm_cat_watch -= dt;
            if (tm_cat_watch < 0 && CheckManager.checkers != null) {
                tm_cat_watch = 0.8f + Random.value * 1.6f;
                int num = CheckManager.checkers.Length;
                int rnd = (int)(Random.value * num);
                for (int ic = 0; ic < num; ic++) {
                    int i = (ic + rnd) % num;
                    if (CheckManager.checkers[i] != null) {
                        cat_eye_target = CheckManager.checkers[i].transform;
                        break;
                    }
                }
            }
        }
        if (cat_eye_target != null) {
            Vector2 v = (Vector2)cat_eye_target.position - ((Vector2)m4_cat.position + p_pupil);
            
            float angle = Mathf.Atan2(v.y, v.x);

            while (cat_eye_angle < angle - Mathf.PI)
                cat_eye_angle += Mathf.PI * 2;
            while (cat_eye_angle > angle + Mathf.PI)
                cat_eye_angle -= Mathf.PI * 2;

            if (cat_eye_angle < angle) {
                cat_eye_angle += dt * 6;
                if (cat_eye_angle >= angle) {
                    cat_eye_angle = angle;
                }
            }
            else if (cat_eye_angle > angle) {
                cat_eye_angle -= dt * 6;
                if (cat_eye_angle <= angle) {
                    cat_eye_angle = angle;
                }
            }
        }

        float rad = 0.2f;
        m4_cat_pupil.localPosition = new Vector3(p_pupil.x + Mathf.Cos(cat_eye_angle) * rad, p_pupil.y + Mathf.Sin(cat_eye_angle) * rad, -0.7f);

        tm_cat_blink -= dt;
        if (tm_cat_blink <= 0) {
            tm_cat_blink = 2.1f + Random.value * 3.6f;
            m4_cat.GetComponent<Animator>().Play("cat_1");
        }



        if (tm_bird_watch >= 0 || bird_eye_target == null) {
            tm_bird_watch -= dt;
            if (tm_bird_watch < 0 && CheckManager.checkers != null) {
                tm_bird_watch = 1 + Random.value * 3.6f;
                int num = CheckManager.checkers.Length;
                int rnd = (int)(Random.value * num);
                for (int ic = 0; ic < num; ic++) {
                    int i = (ic + rnd) % num;
                    if (CheckManager.checkers[i] != null) {
                        bird_eye_target = CheckManager.checkers[i].transform;
                        break;
                    }
                }
            }
        }
        if (bird_eye_target != null) {
            Vector2 v = (Vector2)bird_eye_target.position - ((Vector2)m4_bird_sit.position + p_bpupil1);
            
            float angle = Mathf.Atan2(v.y, v.x);

            while (bird_eye_angle < angle - Mathf.PI)
                bird_eye_angle += Mathf.PI * 2;
            while (bird_eye_angle > angle + Mathf.PI)
                bird_eye_angle -= Mathf.PI * 2;

            if (bird_eye_angle < angle) {
                bird_eye_angle += dt * 3;
                if (bird_eye_angle >= angle) {
                    bird_eye_angle = angle;
                }
            }
            else if (bird_eye_angle > angle) {
                bird_eye_angle -= dt * 3;
                if (bird_eye_angle <= angle) {
                    bird_eye_angle = angle;
                }
            }
        }

        rad = 0.12f;
		float bsin = Mathf.Sin(bird_eye_angle) * rad;
        m4_bird_pupil1.localPosition = new Vector3(p_bpupil1.x + Mathf.Cos(bird_eye_angle) * rad, p_bpupil1.y + bsin, -0.7f);
        m4_bird_pupil2.localPosition = new Vector3(p_bpupil2.x - bsin * 0.25f, p_bpupil2.y + bsin * 0.8f, -0.7f);

        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1.6f + Random.value * 2.6f;
            if (m4_bird_sit.gameObject.activeInHierarchy)
                m4_bird_sit.GetComponent<Animator>().Play("bird_sitting");
            if (m4_bird_flies.gameObject.activeInHierarchy)
                m4_bird_flies.GetComponent<Animator>().Play("bird_fly_blink");
        }

        if (tm_bird_wait > 0) {
            tm_bird_wait -= dt;
        } else {
     
        }
    }    


    // ------------
    // Main menu

	void AnimateMainMenu() {
        float dt = Time.deltaTime;

        float c1 = 0.7f;

        float v1 = 0.7f;

        p_bird.x += dt * 0.8f;
		if (p_bird.x > p_cat.x) {
			hang_timer_main -= Time.deltaTime;
            if (hang_timer_main > 0)
				p_bird.x = p_cat.x;
        }

        if (p_bird.x > cam_x + 3) {
            p_bird.x = -cam_x - 1;
            hang_timer_main = 4;
            k_cat_watch = 0;
            tm_cat_watch = 11;
        }

        float dy = dt * 0.9f;
        if (dy_bird > 0) {
            p_bird.y += dy;
            dy_bird -= dy;
            if (dy_bird < 0)
                dy_bird = (-c1 - p_bird.y) * (Random.value * (1 - v1) + v1);
        } else {
            p_bird.y -= dy;
            dy_bird += dy;
            if (dy_bird > 0)
                dy_bird = (c1 - p_bird.y) * (Random.value * (1 - v1) + v1);
        }

		m5_bird.localPosition = new Vector3(p_bird.x, (is_wide ? 2.5f : 4.2f) + p_bird.y, 2);
        
        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1f + Random.value * 2.6f;
            m5_bird.GetComponent<Animator>().Play("bird_fly_blink");
        }
		
        if (is_cat_jumped == AState.ready && cat_jump_timer_main > 0 && tm_cat_watch > 0) {
            m5_cat_1.gameObject.SetActive(false);
			m5_cat_2.gameObject.SetActive(false);
			m5_cat_3.gameObject.SetActive(true);
            m5_cat_3_anim.Play("cat_5_3");
			is_cat_jumped = AState.plaing;
			is_cat_blink = AState.finished;
		}
        m5_cat_3_pupil.localPosition = p_pupil_3 + new Vector3(m5_cat_3_cat.localPosition.x, m5_cat_3_cat.localPosition.y, 0);
		
        if (is_cat_jumped == AState.plaing) {
			if (m5_cat_3_anim.GetCurrentAnimatorStateInfo(0).IsName("idle")) {
				is_cat_jumped = AState.finished;
				m5_cat_1.gameObject.SetActive(true);
				m5_cat_3.gameObject.SetActive(false);
			}			
		}
        if (is_cat_jumped == AState.finished) {
            cat_jump_timer_main -= dt;
            if (cat_jump_timer_main <= 0) {
                is_cat_jumped = AState.ready;
                cat_jump_timer_main = 3;
			}
		}
		
        if (tm_cat_blink > 0) {
            tm_cat_blink -= dt;
            if (tm_cat_blink <= 0) {
                tm_cat_blink = 1.2f + Random.value * 2.4f;
				if (is_cat_jumped != AState.plaing) {
                    m5_cat_1.gameObject.SetActive(false);
					m5_cat_2.gameObject.SetActive(true);
                    m5_cat_3_anim.Play("cat_5_2");
					is_cat_blink = AState.plaing;
				}
			}
		}
        if (is_cat_blink == AState.plaing) {
			if (m5_cat_2_anim.GetCurrentAnimatorStateInfo(0).IsName("idle")) {
				is_cat_blink = AState.finished;
				m5_cat_1.gameObject.SetActive(true);
				m5_cat_2.gameObject.SetActive(false);
			}			
		}
		
        if (p_bird.x > 0.6f - cam_x) {
			if (tm_cat_watch > 0 || k_cat_watch > 0) {
                tm_cat_watch -= dt;
                k_cat_watch += (tm_cat_watch > 0 ? 1:-1) * dt * 1.9f;
				if (k_cat_watch < 0)
					k_cat_watch = 0;
				if (k_cat_watch > 1)
					k_cat_watch = 1;
				
				Vector2 lpos = ((Vector2)m5_bird.position - (Vector2)m5_cat_1_pupil.position).normalized * k_cat_watch * 0.22f;				
                m5_cat_1_pupil.localPosition = p_pupil_1 + (Vector3)lpos;
                m5_cat_2_pupil.localPosition = p_pupil_2 +  (Vector3)lpos;
                m5_cat_3_pupil.localPosition = p_pupil_3 + (Vector3)lpos + new Vector3(m5_cat_3_cat.localPosition.x, m5_cat_3_cat.localPosition.y, 0);
			}
		}
	}
	
    void AnimateMapMenu() {
        float dt = Time.deltaTime;
        tm_bird1_blink -= dt;

        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1.6f + Random.value * 2.6f;
            if (m6_bird_blink.gameObject.activeInHierarchy)
                m6_bird_blink.GetComponent<Animator>().Play("bird_sitting");
            if (m6_bird_flies.gameObject.activeInHierarchy)
                m6_bird_flies.GetComponent<Animator>().Play("bird_fly_blink");
        }


        bool next_mode = false;
        if (m6_cat_mode < 0) {
			Vector3 bc = m6_bird_blink.position - transform.position;
            p_bird.x += dt;
            if (p_bird.x >= 0) {
                p_bird = Vector2.zero;
                m6_bird_blink.gameObject.SetActive(true);
                m6_bird_flies.gameObject.SetActive(false);
                m6_stick.GetComponent<Animator>().Play("branch_sway");
                next_mode = true;
            }

            m6_bird_flies.localPosition = bc + new Vector3(1.2f, -0.8f, 0) * p_bird.x;
        } else if (m6_cat_mode < 5) {
            float tb1 = 0.8f;

            if (tm_cat_watch < tb1 && tm_cat_blink > 0) {
                tm_cat_watch += dt;
                if (tm_cat_watch > tb1 * 0.5f && !m6_bird_out && m6_cat_mode == 4) {
                    m6_bird_out = true;
                    m6_bird_blink.gameObject.SetActive(false);
                    m6_bird_flies.gameObject.SetActive(true);
                    m6_stick.GetComponent<Animator>().Play("branch_sway");
                }
            } else if (tm_cat_blink > 0) {
                tm_cat_blink -= dt;
                if (tm_cat_blink <= 0) {
                    m6_cat_blink.GetComponent<Animator>().Play("cat_1");
                    tm_cat_watch = tb1 + 0.5f + Random.value * 1;
                }
            } else {
                tm_cat_watch -= dt;
                next_mode = tm_cat_watch <= 0;
            }

			float xw = tm_cat_watch / tb1;
			if (xw < 0)
				xw = 0;
			if (xw > 1)
				xw = 1;
            m6_cat_blink.localPosition = new Vector3(m6_cat_pos.x * (cam_x + m6_cat_size.x), m6_cat_pos.y * (cam_y + m6_cat_size.y), 4) + (Vector3)m6_cat_dir * 2 * xw;
            float tr = 0.13f;
            if (tm_cat_rolleyes > 0  && tm_cat_blink > 0) {
                Vector3 rpos = new Vector3(Mathf.Cos(tm_cat_rolleyes), Mathf.Sin(tm_cat_rolleyes), 0) * tr;
                m6_cat_pupil1.position = t0_pupil1.position + rpos;
                m6_cat_pupil2.position = t0_pupil2.position - rpos;
                tm_cat_blink = 0.8f + Random.value * 1.2f;
                tm_cat_rolleyes -= dt * 11;
                if (tm_cat_rolleyes <= 0) {
                    m6_cat_pupil1.position = t0_pupil1.position;
                    m6_cat_pupil2.position = t0_pupil2.position;
                }
            } else {
                Vector2 v1 = (m6_bird_blink.position - t0_pupil1.position).normalized;
                m6_cat_pupil1.position = t0_pupil1.position + (Vector3)v1 * tr;
            }

            if ((anim_interface as InterfaceMapLine).scroll.is_moving && tm_cat_rolleyes < Mathf.PI * 2)
                tm_cat_rolleyes += Mathf.PI * 2;
        }

        if (m6_bird_out) {
			Vector3 fbp = m6_bird_flies.localPosition;
            fbp += new Vector3(1.2f, 0.2f + 0.1f * Random.value, 0) * dt;
            m6_bird_flies.localPosition = fbp;
            next_mode = fbp.x > cam_x * 2;
        }

        if (next_mode) {
            m6_cat_mode++;
            switch (m6_cat_mode) {
                case 0:
                    m6_cat_pos = new Vector2(1.01f, 0.3f);
                    m6_cat_dir = new Vector2(-0.88f, 0);
                    m6_cat_blink.localEulerAngles = new Vector3(0, 0, 50);
                    break;
                case 1:
                    m6_cat_pos = new Vector2(1.0f, -0.4f);
                    m6_cat_dir = new Vector2(-0.83f, 0);
                    m6_cat_blink.localEulerAngles = new Vector3(0, 0, 30);
                    break;
                case 2:
                    m6_cat_pos = new Vector2(-0.1f, -1);
                    m6_cat_dir = new Vector2(0, 0.65f);
                    m6_cat_blink.localEulerAngles = new Vector3(0, 0, -37);
                    break;
                case 3:
                    m6_cat_pos = new Vector2(-1, -0.5f);
                    m6_cat_dir = new Vector2(0.8f, 0);
                    m6_cat_blink.localEulerAngles = new Vector3(0, 0, -130);
                    break;
                case 4:
                    m6_cat_pos = new Vector2(-1, 0.2f);
                    m6_cat_dir = new Vector2(0.9f, 0);
                    m6_cat_blink.localEulerAngles = new Vector3(0, 0, -140);
                    break;
            }
            tm_cat_watch = -1.5f - Random.value * 1.5f;
            tm_cat_blink = 1.2f + Random.value * 2.4f;
            if (m6_cat_mode == 5) {
                if (!m6_bird_out) {
                    m6_bird_out = true;
                    m6_bird_blink.gameObject.SetActive(false);
                    m6_bird_flies.gameObject.SetActive(true);
                    m6_stick.GetComponent<Animator>().Play("branch_sway");
                }
            } else if (m6_cat_mode == 6) {
                m6_cat_mode = -1;
                p_bird = new Vector2(-4, 0);
                m6_bird_out = false;
            }
        }
    }


    // ------------
    // Pause menu animation

    void AnimatePauseMenu() {
        float dt = Time.deltaTime;

        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1 + Random.value * 2.6f; 
            bird_pause.GetComponent<Animator>().Play("bird_sitting");
        }
    }


    // ------------
    // Profile menu moves a bird

    void AnimateProfileMenu() {
        float dt = Time.deltaTime;

        bird_flying_timer += dt;

        bird_profile.transform.localPosition = new Vector3(
            bird_profile.transform.localPosition.x,
            birdProfileStartPosY + Mathf.PingPong(bird_flying_timer / 2.0f, 0.5f), 2
        );

        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1 + Random.value * 2.6f; 
            bird_profile.GetComponent<Animator>().Play("bird_fly_blink");
        }
    }


    // ------------
    // Settings menu

    void AnimateSettingsMenu() {
        float dt = Time.deltaTime;

		Vector3 bc1 = m9_bird1_blink.position - transform.position;
		Vector3 bc2 = m9_bird2_blink.position - transform.position;

		float c1 = 0.6f;
		float v2 = 0.7f;

		p_bird1.x += dt * (0.82f + 0.08f * Random.value);
        if (p_bird1.x > bc1.x)
            p_bird1.x = bc1.x;

		if (bird1_hover_cnt > 0) {
			float dy = dt * 0.8f;
			if (dy_bird1 > 0) {
                p_bird1.y += dy;
				dy_bird1 -= dy;
                if (dy_bird1 < 0) {
                    if (bird1_hover_cnt == 1)
                        v2 = 1;
                    dy_bird1 = (-c1 - p_bird1.y) * (Random.value * (1 - v2) + v2);
                }
			}
			else {
                p_bird1.y -= dy;
				dy_bird1 += dy;
                if (dy_bird1 > 0) {
                    bird1_hover_cnt--;
					if (bird1_hover_cnt == 0) {
                        m9_bird1_flies.gameObject.SetActive(false);
                        m9_bird1_blink.gameObject.SetActive(true);
                        m9_stick1.GetComponent<Animator>().Play("branch_sway");
                    }
                    else
                        dy_bird1 = (c1 - p_bird1.y) * (Random.value * (1 - v2) + v2);
                }
			}
            m9_bird1_flies.localPosition = new Vector3(p_bird1.x, bc1.y + p_bird1.y + c1, 3);

		} else if (tm_bird1_waittosing > 0) {
            tm_bird1_waittosing -= dt;
			is_value1 = false;
		} else {

            if (is_value1 != Settings.MusicEnabled) {
                is_value1 = Settings.MusicEnabled;
                if (is_value1) {
                    m9_bird1_blink.gameObject.SetActive(false);
                    m9_bird1_sing.gameObject.SetActive(true);
                    m9_bird1_sing.GetComponent<Animator>().Play("bird_sings");
                } else {
                    m9_bird1_blink.gameObject.SetActive(true);
                    m9_bird1_sing.gameObject.SetActive(false);
                    tm_bird1_blink = 0.9f + Random.value * 1.8f;
                }
                #if UNITY_EDITOR
                    Debug.Log("=====Music Sound: " + is_value1);
                #endif
			}
			
            if (!is_value1) {
                tm_bird1_blink -= dt;
                if (tm_bird1_blink <= 0) {
                    tm_bird1_blink = 1.6f + Random.value * 2.8f;
                    m9_bird1_blink_anim.Play("bird_sitting");
				}
			}
		}
		
		
		
		p_bird2.x -= dt * (0.82f + 0.08f * Random.value);
        if (p_bird2.x < bc2.x)
            p_bird2.x = bc2.x;

		if (bird2_hover_cnt > 0) {
			float dy = dt * 0.8f;
			if (dy_bird2 > 0) {
				p_bird2.y += dy;
				dy_bird2 -= dy;
				if (dy_bird2 < 0) {
                    if (bird2_hover_cnt == 1)
                        v2 = 1;
                    dy_bird2 = (-c1 - p_bird2.y) * (Random.value * (1 - v2) + v2);
				}
			}
			else {
				p_bird2.y -= dy;
				dy_bird2 += dy;
				if (dy_bird2 > 0) {
                    bird2_hover_cnt--;
					if (bird2_hover_cnt == 0) {
                        m9_bird2_flies.gameObject.SetActive(false);
                        m9_bird2_blink.gameObject.SetActive(true);
                        m9_stick2.GetComponent<Animator>().Play("branch_sway");
                    }
                    else
						dy_bird2 = (c1 - p_bird2.y) * (Random.value * (1 - v2) + v2);
				}
			}
            m9_bird2_flies.localPosition = new Vector3(p_bird2.x, bc2.y + p_bird2.y + c1, 3);
		} else if (tm_bird2_waittosing > 0) {
            tm_bird2_waittosing -= dt;
            is_value2 = false;
		} else {
            if (is_value2 != Settings.SoundEnabled) {
                is_value2 = Settings.SoundEnabled;
                if (is_value2) {
                    m9_bird2_blink.gameObject.SetActive(false);
                    m9_bird2_sing.gameObject.SetActive(true);
                    m9_bird2_sing.GetComponent<Animator>().Play("bird_sings");
                } else {
                    m9_bird2_blink.gameObject.SetActive(true);
                    m9_bird2_sing.gameObject.SetActive(false);
                    tm_bird2_blink = 0.9f + Random.value * 1.8f;
                }
                #if UNITY_EDITOR
                    Debug.Log("=====Sound Effects: " + is_value2);
                #endif
            }
            
            if (!is_value2) {
                tm_bird2_blink -= dt;
                if (tm_bird2_blink <= 0) {
                    tm_bird2_blink = 1.6f + Random.value * 2.8f;
                    m9_bird2_blink_anim.Play("bird_sitting");
                }
            }
		}
	}
	
	// ------------
	// Win menu
	void AnimateWinMenu() {
        float dt = Time.deltaTime;
		
		float c1 = 0.4f;
		float v2 = 0.8f;
		float v1 = 0.8f;

		Vector3 bird_pos = m10_bird_sit.position - transform.position;
		Vector3 bird_fly_pos = new Vector3(cam_x - bird_pos.x - 1.9f, 0, 0);
        float bird_disp = bird_fly_pos.x;

        if (m10_tm_bird_wait1 <= 0) {
            float dy = dt * 0.8f;
            if (dy_bird > 0) {
                p_bird.y += dy;
                dy_bird -= dy;
                if (dy_bird < 0)
                    dy_bird = (-c1 - p_bird.y) * (Random.value * (1 - v2) + v2);
            } else {
                p_bird.y -= dy;
                dy_bird += dy;
                if (dy_bird > 0)
                    dy_bird = (c1 - p_bird.y) * (Random.value * (1 - v2) + v2);
            }
        }
        
        tm_bird1_blink -= dt;
        if (tm_bird1_blink < 0) {
            tm_bird1_blink = 1 + Random.value * 2.6f; 
            if (m10_bird_sit.gameObject.activeInHierarchy)
                m10_bird_sit.GetComponent<Animator>().Play("bird_sitting");
            if (m10_bird_flies.gameObject.activeInHierarchy)
                m10_bird_flies.GetComponent<Animator>().Play("bird_fly_blink");
        }

        tm_cat_blink -= dt;
        if (tm_cat_blink <= 0) {
            tm_cat_blink = 1.8f + Random.value * 2.8f;
            m10_cat.GetComponent<Animator>().Play("cat_1");
        }



        if (m10_tm_bird_wait1 > 0) {
            m10_tm_bird_wait1 -= dt;
            if (m10_tm_bird_wait1 <= 0) {
                m10_stick.GetComponent<Animator>().Play("branch");
                m10_bird_sit.gameObject.SetActive(false);
                m10_bird_flies.gameObject.SetActive(true);
            }
        } else if (m10_k_bird_fly < 1) {
            m10_k_bird_fly += dt * v1 / bird_disp;
        } else if (m10_tm_bird_wait2 > 0) {
            m10_tm_bird_wait2 -= dt;
        } else {
            p_bird.x += dt * v1;
        }

        m10_bird_flies.localPosition = new Vector3(bird_pos.x + p_bird.x + m10_k_bird_fly * bird_disp, bird_pos.y + p_bird.y, 1);
        m10_cat.localPosition = new Vector3(p_cat.x - m10_k_bird_fly * bird_disp * 1.1f, p_cat.y, 1);
    }
    
    public float stickAppearing(TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK) {
        dirK = lnk.f_pos.x < 0 ? -1 : 1;
        float is_hk = is_wide ? cam_y/cam_x : 1;
        return AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.3f + 0.09f*is_hk) * cam_2x * dirK;
    }

    public float birdAppearing(TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK) {
        dirK = lnk.obj.localScale.x < 0 ? -1 : 1;
        if (directionOut)
            dirK = -dirK;
        return AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.5f) * cam_2x * 1.2f * dirK;
    }

    void OnDestroy() {
        InterfaceFriends.inviteFriend_animation = null;
    }

}
