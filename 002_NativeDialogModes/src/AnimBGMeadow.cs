/*
 * Runs the animated meadow background behind each menu screen. AnimateInterface clears the
 * previous props, loads the prefabs for the new interface type and gives each one a slide-in/out
 * delegate. UpdatePositions then lays them out from the camera's orthographic size and aspect.
 * Every frame, Update calls the one Animate method that matches anim_interface, unless the
 * background is frozen. Most scenes are small state machines or timelines driven by tm_anim and a
 * few other clocks that AnimateInterface resets. Several scenes hook into their interface by
 * assigning delegates such as afterStart, afterUpdateAspect, inviteFriend_animation and animate,
 * which call back into this object.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds one block of fields per interface. Only the block for the current anim_interface is loaded
/// at a time, because AnimateInterface destroys all children before loading the next set.
/// </summary>
public class AnimBGMeadow : AnimatedBG {
	
	private float gscl;//global scale
	
	//BuyLife
	static private BuyLifeAnimationState buy_state;
	/// <summary>
	/// Buy-life props. The buy_state field above is static, so every instance shares it. It is
	/// reset to coming each time this scene is built.
	/// </summary>
	private Transform buy_leaf1;
	private Transform buy_leaf2;
	private Transform buy_leaf3;
	private Transform buy_ladybug;
	private Transform buy_snail;
	private TransLink buy_leaf1_link;
	private TransLink buy_leaf2_link;
	private TransLink buy_leaf3_link;
	private TransLink buy_ladybug_link;
	private TransLink buy_snail_link;
	/// <summary>
	/// Ground spot at x = -0.5 cam_x where the ladybug picks up the snail. Its y stacks
	/// snail_height and ladybug_height above the bottom edge. The snail is later dropped at the
	/// mirrored x, -meetingPoint.x.
	/// </summary>
	private Vector3 meetingPoint;
	/// <summary>
	/// Spot at 0.2 cam_x, y 0, where the buy-life ladybug hovers before descending. The decor scene
	/// reuses this field as the point above its worm.
	/// </summary>
	private Vector3 ladybug_hoveringPosition;
	
	//DecorLine
	private Transform decor_leaf1;
	private Transform decor_leaf2;
	private Transform decor_leaf3;
	private Transform decor_ladybug;
	private Transform decor_flower1;
	private Transform decor_flower2;
	private Transform decor_worm;
	private TransLink decor_leaf1_link;
	private TransLink decor_leaf2_link;
	private TransLink decor_leaf3_link;
	private TransLink decor_ladybug_link;
	private TransLink decor_worm_link;
	private TransLink decor_flower1_link;
	private TransLink decor_flower2_link;
	/// <summary>
	/// Point at 0.1 cam_x, -0.6 cam_y where the decor worm and ladybug meet. It is only recomputed
	/// while the worm is not yet attached to the ladybug.
	/// </summary>
	private Vector3 decor_meetingPoint;
	private float decor_worm_height;
	
	//Friends
	static private FriendsAnimationState friends_state;
	/// <summary>
	/// Friends props. The friends_state field above is static and is reset to start whenever this
	/// scene is built. accept_button is child 0 of the interface's t_board, found in the afterStart
	/// hook, and is the centre of every loop flight.
	/// </summary>
	private Transform accept_button;
	/// <summary>
	/// Random value drawn at each loop start. set_random_moovement maps it to one of four entry
	/// sides, and set_fly_around_directionAndSpeed uses it to pick the sign of the circling sweep.
	/// </summary>
	private float fr_randomPos;
	/// <summary>
	/// Where the current flight starts. The friends loop and the win scene both overwrite it.
	/// </summary>
	private Vector3 ladybug_fly_from_pos; 
	/// <summary>
	/// Offset from the button centre where the approach flight ends, one fly_around_radius out on
	/// the chosen side. Its z of 2 is added to the button position.
	/// </summary>
	private Vector3 fly_to_destination;
	/// <summary>
	/// Heading in degrees that the loop ladybug turns to near the end of its approach. It is also
	/// added to every circling heading.
	/// </summary>
	private float fly_to_startAngle;
	private Vector3 fly_to_angle;
	/// <summary>
	/// Phase offset in degrees for the circling position. It matches the side where
	/// fly_to_destination ends, so circling starts where the approach finished.
	/// </summary>
	private float fly_around_angle;
	private float fly_around_directionAndSpeed; //0 - antiClockWise; 0.5 - Clockwise; 1 - antiClockWise;
	/// <summary>
	/// Half the accept button's rendered width plus a margin, recomputed every frame by
	/// set_fly_around_radius.
	/// </summary>
	private float fly_around_radius;
	//Friends ladybugs
	private Transform friends_ladybug;
	private TransLink friends_ladybug_link;
	private Transform friends_ladybug_loop;
	private TransLink friends_ladybug_loop_link;
	private Transform fr_flower;
	private TransLink fr_flower_link;
	private Transform fr_leaf1;
	private TransLink fr_leaf1_link;
	private Transform fr_leaf2;
	private TransLink fr_leaf2_link;
	private Transform fr_leaf3;
	private TransLink fr_leaf3_link;
	/// <summary>
	/// Local position under accept_button where the invite ladybug lands during its first second.
	/// </summary>
	private Vector3 ladybug_on_t_board_start;
	/// <summary>
	/// Seconds since the invite animation started. A value of 0 also means no invite is running,
	/// which the fly_away branch checks before clearing is_accept_pressed.
	/// </summary>
	float tm_play_button_clicked;
	bool is_accept_pressed;
	
	//GameMenu
	private Transform gm_leaf;
	private TransLink gm_leaf_link;
	private Transform gm_ladybug_leaf;
	private TransLink gm_ladybug_leaf_link;
	private Transform gm_apple_hide;
	private TransLink gm_apple_hide_link;
	private Transform gm_apple;
	private TransLink gm_apple_link;
	private Transform gm_ladybug_fly;
	private TransLink gm_ladybug_fly_link;
	/// <summary>
	/// World position just above the game-menu leaf's ladybug child, where the flying copy takes
	/// off and lands.
	/// </summary>
	private Vector3 gm_fly_start_pos;
	
	//MainMenu
	private Transform main_flower;
	private Transform main_leaf1;
	private Transform main_leaf2;
	private Transform main_leaf3;
	private Transform main_ladybug;
	private Transform main_apple;
	private Transform main_apple_watch;
	
	private TransLink main_flower_link;
	private TransLink main_leaf1_link;
	private TransLink main_leaf2_link;
	private TransLink main_leaf3_link;
	private TransLink main_ladybug_link;
	private TransLink main_apple_link;
	private TransLink main_apple_watch_link;
	/// <summary>
	/// Left eye of the watching apple. The right eye is created with this one as its partner and is
	/// not stored.
	/// </summary>
	private EyeBehavior main_apple_eye_l;
	
	//MapLine
	static private MapLineAnimationState ml_state;
	/// <summary>
	/// Map-line props. The ml_state field above is static and is reset to Leaf1_fall whenever this
	/// scene is built.
	/// </summary>
	private Transform ml_ladybug;
	private Transform ml_leaf1;
	private Transform ml_leaf2;
	private Transform ml_leaf3;
	private Transform ml_flower1;
	private Transform ml_flower2;
	
	private TransLink ml_ladybug_link;
	private TransLink ml_leaf1_link;
	private TransLink ml_leaf2_link;
	private TransLink ml_leaf3_link;
	
	private Transform ml_worm;
	private TransLink ml_worm_link;
	private TransLink ml_flower1_link;
	private TransLink ml_flower2_link;
	
	/// <summary>
	/// Empty marker objects parented to the sprite children of the leaves and the worm. Their world
	/// positions follow each sprite's animation, and landings are detected by comparing them.
	/// </summary>
	private GameObject leaf1_contact_point;
	private GameObject leaf2_contact_point;
	private GameObject worm_contact_point;
	/// <summary>
	/// Worm position and its two clocks. worm_x_tm keeps accumulating across every crawl phase, and
	/// worm_y_tm across every fall phase, until the ladybug pass resets both.
	/// </summary>
	private float worm_x_pos;
	private float worm_y_pos;
	private float worm_x_tm;
	private float worm_y_tm;
	/// <summary>
	/// Leaf contact x recorded during each fall. The offsets below measure how far the leaf has
	/// swayed since then, plus a margin.
	/// </summary>
	private float previous_leaf1_x;
	private float previous_leaf2_x;
	private float leaf1_offset;
	private float leaf2_offset;
	/// <summary>
	/// Blend weight, clamped to 0..1, applied to animator layer 1 of the second leaf while the worm
	/// crawls on it.
	/// </summary>
	private float weight;
	private Animator ml_leaf2_animator;
	
	//PauseMenu
	private Transform p_leaf1;
	private Transform p_leaf2;
	private Transform p_leaf3;
	private Transform p_flower1;
	private Transform p_flower2;
	private Transform p_ladybug_hover;
	private Transform p_ladybug_fly;
	
	private TransLink p_leaf1_link;	
	private TransLink p_leaf2_link;
	private TransLink p_leaf3_link;
	private TransLink p_flower1_link;
	private TransLink p_flower2_link;
	private TransLink p_ladybug_hover_link;
	private TransLink p_ladybug_fly_link;
	/// <summary>
	/// Length in seconds of the settings lift-off and return transition.
	/// </summary>
	private	float change_state_delay = 0.4f;
	
	/// <summary>
	/// Label passed in by InterfacePauseMenu.animate, with its start position. The label slides off
	/// alongside the flying ladybug.
	/// </summary>
	private Label anim_label;
	private Vector3 anim_labelStartPos;
	private Vector3 p_ladybug_p_animStartPos;
	private EyeBehavior p_ladybug_eye_l;
	private bool is_button_pressed;
	
	//Profile
	private ProfileAnimationState prof_state;
	/// <summary>
	/// Profile props. Unlike the other scene states, prof_state above is an instance field.
	/// </summary>
	private Transform prof_ladybug_sit;
	private Transform prof_ladybug_fly;
	private Transform prof_worm;
	private Transform prof_leaf;
	private Transform prof_flower;
	private Transform prof_catapult;
	
	private TransLink prof_ladybug_sit_link;
	private TransLink prof_ladybug_fly_link;
	private TransLink prof_worm_link;
	private TransLink prof_leaf_link;
	private TransLink prof_flower_link;
	private TransLink prof_catapult_link;
	/// <summary>
	/// Catapult animator. It starts disabled so the first catapult frame enables it and plays
	/// "Catapult" from the start.
	/// </summary>
	private Animator catapult_animator;
	
	//Settings
	private Transform leaf_sound;
	private Transform leaf_music;
	private Transform ladybug_sound_off;
	private Transform ladybug_sound_on;
	private Transform ladybug_music_off;
	private Transform ladybug_music_on;
	private Transform s_flower;
	
	private TransLink leaf_sound_link;
	private TransLink leaf_music_link;
	private TransLink ladybug_sound_off_link;
	private TransLink ladybug_sound_on_link;
	private TransLink ladybug_music_off_link;
	private TransLink ladybug_music_on_link;
	private TransLink s_flower_link;
	
	private Transform notes_sound;
	private Transform notes_music;
	
	/// <summary>
	/// Last seen values of Settings.SoundEnabled and Settings.MusicEnabled. A mismatch starts a
	/// transition.
	/// </summary>
	private bool is_sound_on;
	private bool is_music_on;
	
	//Win
	private Transform win_ladybug_sit;
	private TransLink win_ladybug_sit_link;
	
	private Transform win_ladybug_fly;
	private TransLink win_ladybug_fly_link;
	
	private Transform win_leaf1;
	private TransLink win_leaf1_link;
	/// <summary>
	/// Each win prop keeps a start position computed in UpdatePositions. The scroll loop moves
	/// props away and restores them from these values.
	/// </summary>
	private Vector3 win_leaf1_start_pos;
	
	private Transform win_leaf2;
	private TransLink win_leaf2_link;
	private Vector3 win_leaf2_start_pos;
	
	private Transform win_flower1;
	private TransLink win_flower1_link;
	private Vector3 win_flower1_start_pos;
	
	private Transform win_flower2;
	private TransLink win_flower2_link;
	private Vector3 win_flower2_start_pos;
	
	private Transform win_snail1;
	private TransLink win_snail1_link;
	private Vector3 win_snail1_start_pos;
	
	private Transform win_snail2;
	private TransLink win_snail2_link;
	private Vector3 win_snail2_start_pos;
	
	private Transform win_snail3;
	private TransLink win_snail3_link;
	private Vector3 win_snail3_start_pos;
	
	private Transform win_snail4;
	private TransLink win_snail4_link;
	private Vector3 win_snail4_start_pos;
	
	private Transform win_apple;
	private TransLink win_apple_link;
	private Vector3 win_apple_start_pos;
	
	
	//Global timer
	float tm_anim = 0f;
	
	//Ladybug
	int ladybug_direction;
	/// <summary>
	/// Clock for ladybug flights in buy-life and main menu. ladybug_direction above is the ±1 sign
	/// applied to the ladybug's x scale.
	/// </summary>
	float ladybug_timer = 0f;
	/// <summary>
	/// Vertical offsets accumulated by ladybug_hovering and ladybug_hovering_clone. Keeping two
	/// separate offsets lets the two settings ladybugs hover at different heights.
	/// </summary>
	float ladybug_hover_height = 0.0f;
	float ladybug_hover_height_clone = 0.0f;
	/// <summary>
	/// Measured heights in the parent's local units, used to stack one sprite on another.
	/// </summary>
	float worm_height = 0.0f;
	float ladybug_height = 0.0f;
	float snail_height = 0.0f;
	/// <summary>
	/// True once the decor worm hangs under the ladybug. UpdatePositions then stops repositioning
	/// the worm.
	/// </summary>
	bool is_ladybug_hovering = false;
	
	/// <summary>
	/// Position the buy-life ladybug had when convergence started. It is the fixed start of the
	/// descent slerp.
	/// </summary>
	Vector3 ladybug_convergencePosition;
	float ladybugDistance;
	/// <summary>
	/// Hover direction, +1 up or -1 down. Every hover routine shares it, so a reversal triggered by
	/// one ladybug also reverses any other ladybug hovering in the same scene.
	/// </summary>
	float climb;
	/// <summary>
	/// Callback run when a hover reverses direction. Only the pause scene sets it, and
	/// ladybug_hovering clears it after every call.
	/// </summary>
	System.Action change_hover_direction;
	
	/// <summary>
	/// World position of the catapult's worm child on the last frame it was active. The separate
	/// flying worm is spawned there.
	/// </summary>
	Vector3 catapult_worm_last_position;
	Vector3 prof_worm_start_positon;
	Vector3 prof_leaf_contact_point;
	
	/// <summary>
	/// Position of each settings flying ladybug at the moment its setting was switched off. The
	/// return lerp starts here.
	/// </summary>
	Vector3 on_change_sound_pos;
	Vector3 on_change_music_pos;
	
	float tm_sound_anim;
	float tm_music_anim;
	//General procedure
	private void Awake() {
		// Sets the prefab folder and switching flags, then lays out once. At this point
		// anim_interface is still null, so the layout only refreshes the shared camera values.
		res_path = "Themes/Meadow/prefabs/";
		
		is_animated_switching = true;
		is_delayed_start = false;
		
		UpdatePositions();
	}
	
	/// <summary>
	/// Switches the background to a new interface. It returns false and does nothing when an
	/// interface of the same type is already shown. Otherwise it destroys all current props, resets
	/// the shared clocks, loads the prefabs for the new type, wires their shift delegates and lays
	/// them out. Its true result tells the caller a switch happened.
	/// </summary>
	public override bool AnimateInterface(Interface newInterface) { 
		
		// Comparison is by runtime type, so a new instance of the same interface class keeps the
		// running animation.
		if (this.anim_interface!=null && this.anim_interface.GetType() == newInterface.GetType()) {
			return false;
		}
		
		Debug.Log("Current: "+this.anim_interface+"     to AnimateInterface: "+newInterface);
		
		// Destroy takes effect at the end of the frame, so the old children still exist while the
		// new ones are loaded below.
		foreach(Transform child in this.transform) {
			GameObject.Destroy(child.gameObject);
		}
		
		this.anim_interface = newInterface;
		
		// Every scene's timeline restarts from zero. Unfreezing lets Update animate again.
		this.tm_anim = 0f;
		this.is_freezed = false;		
		
		//Animate Interfaces
		
		ladybug_direction = 1;
		// Shared ladybug defaults. Each scene below may override them.
		ladybug_timer = 0;
		climb = 1;		
		
		// Buy-life: three leaves, a ladybug and a snail. The snail walks in, the ladybug carries
		// it across, and it walks out again.
		if (anim_interface is InterfaceBuyLife) {
			buy_state = BuyLifeAnimationState.coming;		
			ladybug_hover_height = 0;
			// A direction of -1 makes UpdatePositions mirror the ladybug so it faces left.
			ladybug_direction = -1;
			
			// Identical leaf prefabs get different animator speeds, here 1.6, 1.8 and 1.4, so
			// their sway stays out of step.
			buy_leaf1_link = LoadTransform(ref buy_leaf1, "leaf1", true, true, true);
			this.buy_leaf1_link.delegateShiftAppers = leafAppearing;			
			buy_leaf1.GetComponent<Animator>().speed = 1.6f;
			
			buy_leaf2_link = LoadTransform(ref buy_leaf2, "leaf1", true, true, true);
			this.buy_leaf2_link.delegateShiftAppers = leafAppearing;			
			buy_leaf2.GetComponent<Animator>().speed = 1.8f;
			
			buy_leaf3_link = LoadTransform(ref buy_leaf3, "leaf1", true, true, true);
			this.buy_leaf3_link.delegateShiftAppers = leafAppearing;			
			buy_leaf3.GetComponent<Animator>().speed = 1.4f;
			
			// Ladybugs use ladyBugAppearing, which slides them along their facing direction
			// instead of toward their side of the screen.
			buy_ladybug_link = LoadTransform(ref buy_ladybug, "ladybug_flies_1", true, false, true);
			this.buy_ladybug_link.delegateShiftAppers = ladyBugAppearing;
			
			buy_snail_link = LoadTransform(ref buy_snail, "snail", true, true, true);
			this.buy_snail_link.delegateShiftAppers = snailAppearing;
		}
		
		// Decor: a worm drops in with a ladybug, is picked up, and both then hover together.
		if (anim_interface is InterfaceDecorLine) {
			is_ladybug_hovering = false;
			ladybug_hover_height = 0f;
			
			decor_leaf1_link = LoadTransform(ref decor_leaf1, "leaf1", true, true, true);
			this.decor_leaf1_link.delegateShiftAppers = leafAppearing;			
			decor_leaf1.GetComponent<Animator>().speed = 1.8f;
			
			decor_leaf2_link = LoadTransform(ref decor_leaf2, "leaf1", true, true, true);
			this.decor_leaf2_link.delegateShiftAppers = leafAppearing;			
			decor_leaf2.GetComponent<Animator>().speed = 1.4f;
			
			decor_leaf3_link = LoadTransform(ref decor_leaf3, "leaf1", true, true, true);
			this.decor_leaf3_link.delegateShiftAppers = leafAppearing;			
			decor_leaf3.GetComponent<Animator>().speed = 1.6f;
			
			decor_ladybug_link = LoadTransform(ref decor_ladybug, "ladybug_flies_1", true, false, true);
			this.decor_ladybug_link.delegateShiftAppers = ladyBugAppearing;
			
			decor_flower1_link = LoadTransform(ref decor_flower1, "flower", true, true, true);
			this.decor_flower1_link.delegateShiftAppers = leafAppearing;
			decor_flower1.GetComponent<Animator>().speed = 0.8f;
			
			decor_flower2_link = LoadTransform(ref decor_flower2, "flower", true, true, true);
			this.decor_flower2_link.delegateShiftAppers = leafAppearing;			
			
			
			// The worm's own animator is disabled and blinking is handed to AnimBlinker. The
			// sprite is swapped to the second caterpillar image with its child re-offset.
			// AnimateDecorMenu swaps it back to the first image at pickup.
			decor_worm_link = LoadTransform(ref decor_worm, "caterpillar", true, true, true);
			decor_worm.GetComponent<Animator>().enabled = false;
			decor_worm.GetComponent<AnimBlinker>().UseAnimation("caterpillar_blink",true);
			
			decor_worm.GetChild(0).GetComponent<SpriteRenderer>().sprite = Resources.Load<UnityEngine.Sprite>("Themes/Meadow/Textures/2/caterpillar_2");	
			decor_worm.GetChild(0).GetChild(0).localPosition = new Vector3(1.13f,-0.24f,-0.1f);
		}
		
		// Friends: a looping ladybug circles the accept button, and a second ladybug plays the
		// invite animation on demand.
		if (anim_interface is InterfaceFriends) {
			MainCamera.Adapt();
			is_accept_pressed = false;
			tm_play_button_clicked = 0;
			fr_randomPos = 0;
			friends_state = FriendsAnimationState.start;
			
			// The invite ladybug starts hidden. It is shown by inviteFriend_animation and
			// reparented under the accept button in afterStart.
			friends_ladybug_link = LoadTransform(ref friends_ladybug, "ladybug_flies_1", true, true, true);
			layOnInterfaceObject(this.friends_ladybug);
			friends_ladybug.gameObject.SetActive(false);
			
			// The loop ladybug is hidden until the start state activates it on the first animated
			// frame.
			friends_ladybug_loop_link = LoadTransform(ref friends_ladybug_loop, "ladybug_flies_1", true, true, true);
			this.friends_ladybug_loop_link.delegateShiftAppers = ladyBugAppearing;
			layOnInterfaceObject(this.friends_ladybug_loop);
			friends_ladybug_loop.gameObject.SetActive(false);			
			
			fr_flower_link = LoadTransform(ref fr_flower, "flower", true, true, true);
			this.fr_flower_link.delegateShiftAppers = leafAppearing;
			fr_flower.GetComponent<Animator>().speed = 0.7f;
			
			fr_leaf1_link = LoadTransform(ref fr_leaf1, "leaf1", true, true, true);
			this.fr_leaf1_link.delegateShiftAppers = leafAppearing;
			fr_leaf1.GetComponent<Animator>().speed = 1.2f;			
			
			fr_leaf2_link = LoadTransform(ref fr_leaf2, "leaf1", true, true, true);
			this.fr_leaf2_link.delegateShiftAppers = leafAppearing;
			fr_leaf2.GetComponent<Animator>().speed = 1.6f;
			
			fr_leaf3_link = LoadTransform(ref fr_leaf3, "leaf1", true, true, true);
			this.fr_leaf3_link.delegateShiftAppers = leafAppearing;
			fr_leaf3.GetComponent<Animator>().speed = 1.8f;
		}
		
		// Game: a ladybug on a leaf and an apple. CheckerOut swaps each for an animated variant
		// when a checker lands nearby.
		if (anim_interface is InterfaceGame) {
			gm_ladybug_leaf_link = LoadTransform(ref gm_ladybug_leaf, "game_menu_leaf", true, true, true);
			this.gm_ladybug_leaf_link.delegateShiftAppers = leafAppearing;
			
			gm_ladybug_fly_link = LoadTransform(ref gm_ladybug_fly, "ladybug_flies_1", true, true, true);
			this.gm_ladybug_fly_link.delegateShiftAppers = ladyBugAppearing;
			// The flying ladybug and the hiding apple stay hidden until CheckerOut triggers them.
			gm_ladybug_fly.gameObject.SetActive(false);
			
			gm_leaf_link = LoadTransform(ref gm_leaf, "leaf1", true, true, true);
			this.gm_leaf_link.delegateShiftAppers = leafAppearing;
			gm_leaf.GetComponent<Animator>().speed = 1.6f;
			
			gm_apple_hide_link = LoadTransform(ref gm_apple_hide, "caterpillar_apple", true, true, true);
			this.gm_apple_hide_link.delegateShiftAppers = leafAppearing;			
			gm_apple_hide.gameObject.SetActive(false);
			
			gm_apple_link = LoadTransform(ref gm_apple, "caterpillar_apple_2", true, true, true);
			this.gm_apple_link.delegateShiftAppers = leafAppearing;
			
		}

		// Main menu: a ladybug crosses twice per ten-second cycle, and an apple tracks it with its
		// eyes.
		if (anim_interface is InterfaceMainMenu) {
			ladybug_timer = 0;
			ladybug_direction = -1;
			worm_x_tm = 0;
			worm_y_tm = 0;
			
			main_leaf1_link = LoadTransform(ref main_leaf1, "leaf1", true, true, true);
			this.main_leaf1_link.delegateShiftAppers = leafAppearing;					
			main_leaf1.GetComponent<Animator>().speed = 1.8f;
			
			main_leaf2_link = LoadTransform(ref main_leaf2, "leaf1", true, true, true);
			this.main_leaf2_link.delegateShiftAppers = leafAppearing;			
			main_leaf2.GetComponent<Animator>().speed = 1.4f;
			
			main_leaf3_link = LoadTransform(ref main_leaf3, "leaf1", true, true, true);
			this.main_leaf3_link.delegateShiftAppers = leafAppearing;			
			main_leaf3.GetComponent<Animator>().speed = 1.6f;
			
			main_ladybug_link = LoadTransform(ref main_ladybug, "ladybug_flies_1", true, false, true);
			this.main_ladybug_link.delegateShiftAppers = ladyBugAppearing;
			
			main_apple_link = LoadTransform(ref main_apple, "caterpillar_apple_2", true, true, true);
			this.main_apple_link.delegateShiftAppers = leafAppearing;
			
			main_apple_watch_link = LoadTransform(ref main_apple_watch, "AppleCaterpillarWatching", true, true, true);
			this.main_apple_watch_link.delegateShiftAppers = leafAppearing;
			
			// The left eye is created without a partner. The right eye is created with the left
			// eye as its partner and different timing values.
			main_apple_eye_l = EyeBehavior.Specify(main_apple_watch.GetChild(1).GetChild(0).GetChild(0),null,0.16f,6f,10f);
			EyeBehavior main_apple_eye_r = EyeBehavior.Specify(main_apple_watch.GetChild(1).GetChild(1).GetChild(0),main_apple_eye_l,0.16f,2.5f,20f);
			
			// The watching apple starts hidden. AnimateMainMenu swaps it in while the ladybug is
			// on screen.
			main_apple_watch.gameObject.SetActive(false);
			
			main_flower_link = LoadTransform(ref main_flower, "flower", true, true, true);
			this.main_flower_link.delegateShiftAppers = leafAppearing;			
			
		}
		
		// Map line: a worm falls onto one leaf, crawls, falls onto a second leaf, then to the
		// ground, and a ladybug passes before the loop restarts.
		if (anim_interface is InterfaceMapLine) {
			ml_state = MapLineAnimationState.Leaf1_fall;
			
			// Layer weight starts at 0, so the second leaf's extra animation layer has no effect
			// until the worm reaches it.
			weight = 0f;
			
			ml_ladybug_link = LoadTransform(ref ml_ladybug, "ladybug_flies_1", true, true, true);
			this.ml_ladybug_link.delegateShiftAppers = ladyBugAppearing;
			ml_ladybug.gameObject.SetActive(false);
			
			ml_leaf1_link = LoadTransform(ref ml_leaf1, "leaf1", true, true, true);
			this.ml_leaf1_link.delegateShiftAppers = leafAppearing;
			ml_leaf1.GetComponent<Animator>().speed = 1.6f;
			
			ml_leaf2_link = LoadTransform(ref ml_leaf2, "leaf1", true, true, true);
			this.ml_leaf2_link.delegateShiftAppers = leafAppearing;			
			ml_leaf2_animator = ml_leaf2.GetComponent<Animator>();
			ml_leaf2_animator.speed = 1.4f;
			
			ml_leaf3_link = LoadTransform(ref ml_leaf3, "leaf1", true, true, true);
			this.ml_leaf3_link.delegateShiftAppers = leafAppearing;			
			ml_leaf3.GetComponent<Animator>().speed = 1.8f;
			
			ml_flower1_link = LoadTransform(ref ml_flower1, "flower", true, true, true);
			this.ml_flower1_link.delegateShiftAppers = leafAppearing;
			ml_flower1.GetComponent<Animator>().speed = 0.8f;
			
			ml_flower2_link = LoadTransform(ref ml_flower2, "flower", true, true, true);
			this.ml_flower2_link.delegateShiftAppers = leafAppearing;			
			
			ml_worm_link = LoadTransform(ref ml_worm, "caterpillar", true, true, true);
			ml_worm.GetComponent<Animator>().speed = 0.6f;
			
			// Each marker gets zero rotation and unit scale, so its local offset is measured in
			// the sprite child's own space.
			leaf1_contact_point = new GameObject("prof_leaf_contact_point");
			leaf1_contact_point.transform.parent = ml_leaf1.GetChild(0);
			leaf1_contact_point.transform.localEulerAngles = Vector3.zero;
			leaf1_contact_point.transform.localScale = Vector3.one;
			leaf1_contact_point.transform.localPosition = new Vector3(2.5f,1.2f,0);
			
			worm_contact_point = new GameObject("prof_leaf_contact_point");
			worm_contact_point.transform.parent = ml_worm.GetChild(0);
			worm_contact_point.transform.localEulerAngles = Vector3.zero;
			worm_contact_point.transform.localScale = Vector3.one;
			worm_contact_point.transform.localPosition = new Vector3(-0.8f,-0.45f,0);
			
			leaf2_contact_point = new GameObject("prof_leaf_contact_point");
			
			leaf2_contact_point.transform.parent = ml_leaf2.GetChild(0);
			leaf2_contact_point.transform.localEulerAngles = Vector3.zero;
			leaf2_contact_point.transform.localScale = Vector3.one;
			leaf2_contact_point.transform.localPosition = new Vector3(2.6f,1.1f,0);
		}
		
		// Pause menu: a hovering ladybug with eyes watches the labels and flies off with the
		// chosen label.
		if (anim_interface is InterfacePauseMenu) {
			is_button_pressed = false;
			ladybug_hover_height = 0;
			
			p_leaf1_link = LoadTransform(ref p_leaf1, "leaf1", true, true, true);
			this.p_leaf1_link.delegateShiftAppers = leafAppearing;
			p_leaf1.GetComponent<Animator>().speed = 1.4f;
			
			p_leaf2_link = LoadTransform(ref p_leaf2, "leaf1", true, true, true);
			this.p_leaf2_link.delegateShiftAppers = leafAppearing;			
			p_leaf2.GetComponent<Animator>().speed = 1.2f;
			
			p_leaf3_link = LoadTransform(ref p_leaf3, "leaf1", true, true, true);
			this.p_leaf3_link.delegateShiftAppers = leafAppearing;			
			p_leaf3.GetComponent<Animator>().speed = 1.6f;
			
			p_flower1_link = LoadTransform(ref p_flower1, "flower", true, true, true);
			this.p_flower1_link.delegateShiftAppers = leafAppearing;
			p_flower1.GetComponent<Animator>().speed = 0.7f;
			
			p_flower2_link = LoadTransform(ref p_flower2, "flower", true, true, true);
			this.p_flower2_link.delegateShiftAppers = leafAppearing;
			p_flower2.GetComponent<Animator>().speed = 0.8f;
			
			// The hover ladybug uses the second fly prefab, whose children 3 and 4 are eyes. It
			// stays hidden until the pause interface's afterStart runs.
			p_ladybug_hover_link = LoadTransform(ref p_ladybug_hover, "ladybug_flies_2", true, true, true);	
			layOnInterfaceObject(p_ladybug_hover);
			p_ladybug_eye_l = EyeBehavior.Specify(p_ladybug_hover.GetChild(3),null,0.16f,6f,10f);
			EyeBehavior p_ladybug_eye_r = EyeBehavior.Specify(p_ladybug_hover.GetChild(4),p_ladybug_eye_l,0.16f,2.5f,20f);
			p_ladybug_hover.gameObject.SetActive(false);
			
			p_ladybug_fly_link = LoadTransform(ref p_ladybug_fly, "ladybug_flies_1", true, true, true);
			layOnInterfaceObject(p_ladybug_fly);
			p_ladybug_fly.gameObject.SetActive(false);
			
			(Interface.currentInterface as InterfacePauseMenu).afterStart = delegate () {
				p_ladybug_hover.gameObject.SetActive(true);
				p_ladybug_hover.transform.parent = (Interface.currentInterface as InterfacePauseMenu).acceptLabe.transform.parent;
				p_ladybug_fly.transform.parent = (Interface.currentInterface as InterfacePauseMenu).acceptLabe.transform.parent;
				// Divides by the interface scale so the ladybug keeps the gscl size after
				// reparenting. Wide screens get 1.5 times that size.
				this.p_ladybug_hover.localScale = Vector3.one * gscl/Interface.currentInterface.gameObject.transform.localScale.y*(AnimatedBG.is_wide?1.5f:1f);
			};
		}
		
		// Profile: a catapult flings a worm onto a leaf in the top right, and the leaf animation
		// plays before the cycle repeats.
		if (anim_interface is InterfaceProfile) {
			MainCamera.Adapt();
			prof_state = ProfileAnimationState.catapult;			
			
			prof_ladybug_sit_link = LoadTransform(ref prof_ladybug_sit, "ladybug_sit", true, true, true);
			this.prof_ladybug_sit_link.delegateShiftAppers = leafAppearing;
			prof_ladybug_sit.gameObject.SetActive(false);
			
			prof_ladybug_fly_link = LoadTransform(ref prof_ladybug_fly, "ladybug_flies_1", true, true, true);
			this.prof_ladybug_fly_link.delegateShiftAppers = ladyBugAppearing;
			prof_ladybug_fly.gameObject.SetActive(false);
			
			prof_worm_link = LoadTransform(ref prof_worm, "caterpillar", true, true, true);
			prof_worm_link.delegateShiftAppers = wormAppearing;
			prof_worm.gameObject.SetActive(false);
			
			prof_leaf_link = LoadTransform(ref prof_leaf, "leaf2", true, true, true);
			// The leaf animator starts off with child 3 shown. The fly phase swaps child 3 for
			// child 2 and starts the "leaf2" clip.
			prof_leaf.GetComponent<Animator>().enabled = false;
			prof_leaf.GetChild(3).gameObject.SetActive(true);
			this.prof_leaf_link.delegateShiftAppers = leafAppearing;
			
			prof_flower_link = LoadTransform(ref prof_flower, "flower", true, true, true);
			this.prof_flower_link.delegateShiftAppers = leafAppearing;
			
			prof_catapult_link = LoadTransform(ref prof_catapult, "profile_leaf_catapult", true, true, true);
			this.prof_catapult_link.delegateShiftAppers = leafAppearing;
			catapult_animator = prof_catapult.gameObject.GetComponent<Animator>();
			catapult_animator.enabled = false;
		}

		// Settings: each toggle has a leaf with a sitting ladybug for off and a hovering ladybug
		// with notes for on.
		if (anim_interface is InterfaceSettings) {
			MainCamera.Adapt();
			
			ladybug_hover_height = 0;
			ladybug_hover_height_clone = 0;
			
			s_flower_link = LoadTransform(ref s_flower, "flower", true, true, true);
			this.s_flower_link.delegateShiftAppers = leafAppearing;
			
			leaf_sound_link = LoadTransform(ref leaf_sound, "leaf3", true, true, true);
			this.leaf_sound_link.delegateShiftAppers = leafAppearing;
			// The Animator is disabled and the legacy Animation clip settings_leaf_swing drives
			// the leaf at half speed. Child 1 is hidden until that toggle turns on.
			leaf_sound.GetComponent<Animator>().enabled = false;
			leaf_sound.animation["settings_leaf_swing"].speed = 0.5f;
			leaf_sound.GetChild(1).gameObject.SetActive(false);			

			leaf_music_link = LoadTransform(ref leaf_music, "leaf3",true, true, true);
			this.leaf_music_link.delegateShiftAppers = leafAppearing;
			leaf_music.GetComponent<Animator>().enabled = false;
			leaf_music.animation["settings_leaf_swing"].speed = 0.5f;
			leaf_music.GetChild(1).gameObject.SetActive(false);
			
			ladybug_sound_on_link = LoadTransform(ref ladybug_sound_on, "ladybug_flies_1",true, true, true);
			this.ladybug_sound_on_link.delegateShiftAppers = ladyBugAppearing;
			ladybug_sound_on.gameObject.SetActive(false);
			
			ladybug_music_on_link = LoadTransform(ref ladybug_music_on, "ladybug_flies_1",true, true, true);
			this.ladybug_music_on_link.delegateShiftAppers = ladyBugAppearing;
			ladybug_music_on.gameObject.SetActive(false);
			
			// The sitting ladybugs are parented to their leaves at a fixed local offset, so they
			// sway with the leaf.
			ladybug_sound_off_link = LoadTransform(ref ladybug_sound_off, "ladybug_sit", false, true, true);
			this.ladybug_sound_off.parent = leaf_sound;
			ladybug_sound_off.localPosition = new Vector3(2.75f,1.3f,1f);
			
			ladybug_music_off_link = LoadTransform(ref ladybug_music_off, "ladybug_sit", false,true, true);
			this.ladybug_music_off.parent = leaf_music;
			ladybug_music_off.localPosition = new Vector3(2.75f,1.3f,1f);
			
			// The notes ride on the hovering ladybugs at 1.5 units above them.
			LoadTransform(ref notes_sound, "note", true, true, true);
			notes_sound.parent = ladybug_sound_on;
			notes_sound.localPosition = new Vector3(0,1.5f,0);
			
			LoadTransform(ref notes_music, "note", true, true, true);
			notes_music.parent = ladybug_music_on;
			notes_music.localPosition = new Vector3(0,1.5f,0);

			// The values are stored inverted on purpose. The first AnimateSettingsMenu frame then
			// sees a change and plays the transition into the current setting.
			this.is_sound_on = ! Settings.SoundEnabled;
			this.is_music_on = ! Settings.MusicEnabled;
		}
		
		// Win: a ladybug lifts off a leaf and hovers while the scenery scrolls past, then
		// everything resets on a seven-second loop.
		if (anim_interface is InterfaceWin) {
			win_leaf1_link = LoadTransform(ref win_leaf1, "leaf1", true, true, true);
			this.win_leaf1_link.delegateShiftAppers = leafAppearing;
			// Leaf1 carries the sitting ladybug, and its animator is off so the leaf stays still.
			win_leaf1.GetComponent<Animator>().enabled = false;
			
			win_leaf2_link = LoadTransform(ref win_leaf2, "leaf1",true, true, true);
			this.win_leaf2_link.delegateShiftAppers = leafAppearing;
			win_leaf2.GetComponent<Animator>().speed = 1.2f;
			
			win_ladybug_sit_link = LoadTransform(ref win_ladybug_sit, "ladybug_sit",false, true, true);
			this.win_ladybug_sit.parent = win_leaf1;
			
			win_ladybug_fly_link = LoadTransform(ref win_ladybug_fly, "ladybug_flies_1",true, true, true);
			this.win_ladybug_fly_link.delegateShiftAppers = ladyBugAppearing;
			win_ladybug_fly.gameObject.SetActive(false);

			win_apple_link = LoadTransform(ref win_apple, "caterpillar_apple_2",true, true, true);
			this.win_apple_link.delegateShiftAppers = leafAppearing;

			win_flower1_link = LoadTransform(ref win_flower1, "flower",true, true, true);
			this.win_flower1_link.delegateShiftAppers = leafAppearing;
			win_flower1.GetComponent<Animator>().speed = 1.6f;

			win_flower2_link = LoadTransform(ref win_flower2, "flower",true, true, true);
			this.win_flower2_link.delegateShiftAppers = leafAppearing;

			win_snail1_link = LoadTransform(ref win_snail1, "snail",true, true, true);
			this.win_snail1_link.delegateShiftAppers = snailAppearing;

			win_snail2_link = LoadTransform(ref win_snail2, "snail",true, true, true);
			this.win_snail2_link.delegateShiftAppers = snailAppearing;

			win_snail3_link = LoadTransform(ref win_snail3, "snail",true, true, true);
			this.win_snail3_link.delegateShiftAppers = snailAppearing;
			
			win_snail4_link = LoadTransform(ref win_snail4, "snail",true, true, true);
			this.win_snail4_link.delegateShiftAppers = snailAppearing;
		
		}
		
		// Lays out the newly loaded props. If the object is inactive, this only schedules a
		// deferred layout.
		UpdatePositions();

		return true;
	}
	
	/// <summary>
	/// Places every prop of the current scene from the camera size. It runs after each switch, on a
	/// deferred start and when the base class calls it again. All positions are given in local
	/// units of this object. Props whose animation is in progress are partly left alone.
	/// </summary>
	public override void UpdatePositions() {
		if (! gameObject.activeSelf) {	//We can't get bounds of model at inactive state, so wait
			// Update reads this flag and repeats the layout on the first active frame.
			is_delayed_start = true;
		}
		if (gameObject.activeSelf) {
			// Example: orthographicSize 5 with aspect 1.5 gives cam_x 7.5, so is_wide is true and
			// cam_scl is 1. With aspect 0.5, cam_x is 2.5 and cam_scl is 0.5, which shrinks
			// portrait props in proportion to the width.
			AnimatedBG.cam_y = MainCamera.mainCamera.orthographicSize;
			AnimatedBG.cam_x = AnimatedBG.cam_y * MainCamera.mainCamera.aspect;
			AnimatedBG.is_wide = AnimatedBG.cam_x > AnimatedBG.cam_y;
			AnimatedBG.cam_scl = (AnimatedBG.is_wide ? 1f : AnimatedBG.cam_x / AnimatedBG.cam_y);
			
			if (this.anim_interface is InterfaceBuyLife) {
				// Example: wide gives gscl 0.7. The portrait case above gives 0.5.
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
			
				buy_leaf1.localScale = Vector3.one * gscl;
				// Each prop's x is pushed past the screen edge by a share of its measured bounds.
				// Its y is one of two fixed values for wide and narrow screens.
				this.buy_leaf1_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(buy_leaf1.gameObject).extents.x, AnimatedBG.is_wide ? 1.7f : 2.2f,2));
				
				// A negative x scale mirrors the leaf for the right-hand side.
				buy_leaf2.localScale = new Vector3(-1,1,1) * gscl;
				this.buy_leaf2_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(buy_leaf2.gameObject).size.x * 0.3f,AnimatedBG.is_wide ? 1.8f : 2.9f,2));
				
				buy_leaf3.localScale = new Vector3(-1,1,1) * gscl;
				buy_leaf3.localEulerAngles = new Vector3(0,0,330);
				this.buy_leaf3_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(buy_leaf3.gameObject).size.x * 0.1f,AnimatedBG.is_wide ? 2.3f : 3.4f,2));
				
				buy_ladybug.localScale = new Vector3(ladybug_direction,1,1) * gscl;	
				
				// The height is measured on the body child so the snail can be stacked under it at
				// the meeting point.
				ladybug_height = Logic.getBounds(buy_ladybug.GetChild(0).gameObject).size.y;
				
				// The ladybug waits below and to the right of the view until the snail gets far
				// enough.
				this.buy_ladybug_link.SetLPosition(new Vector3(AnimatedBG.cam_x + 1, -AnimatedBG.cam_y  - 2,0));
			
				// During flight the snail is a child of the ladybug, so its scale and place are
				// left as they are.
				if (buy_state != BuyLifeAnimationState.flight) {
					buy_snail.localScale = Vector3.one * gscl;
				}
				
				// Half the snail's height plus a small gap puts it standing on the bottom edge.
				snail_height = Logic.getBounds(buy_snail.gameObject).extents.y + 0.1f*gscl;
				
				if (buy_state != BuyLifeAnimationState.flight) {
					this.buy_snail_link.SetLPosition(new Vector3(-1.4f * AnimatedBG.cam_x, -AnimatedBG.cam_y + snail_height, 2));
				}
							
				// Example with cam_x 7.5 and cam_y 5: the meeting x is -3.75 and its y is -5 plus
				// the two heights minus 0.07.
				meetingPoint = new Vector3(-AnimatedBG.cam_x*0.5f, -AnimatedBG.cam_y + snail_height + ladybug_height - 0.1f*gscl,2);
				ladybug_hoveringPosition = new Vector3(0.2f*AnimatedBG.cam_x, 0, 2);				
			}
			
			if (this.anim_interface is InterfaceDecorLine) {
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				
				decor_leaf1.localScale = Vector3.one * gscl;				
				this.decor_leaf1_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(decor_leaf1.gameObject).extents.x, AnimatedBG.is_wide ? 1.7f : 2.2f,2));
				
				decor_leaf2.localScale = Vector3.one * gscl;				
				this.decor_leaf2_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(decor_leaf2.gameObject).size.x * 0.3f,AnimatedBG.is_wide ? -2.4f : -5.5f,2));
				
				decor_leaf3.localScale = Vector3.one * gscl;
				decor_leaf3.localEulerAngles = new Vector3(0,0,30);
				this.decor_leaf3_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(decor_leaf3.gameObject).size.x * 0.1f,AnimatedBG.is_wide ? -1.9f : -5.0f,2));
				
				decor_flower1.localScale = Vector3.one * gscl;
				decor_flower1_link.SetLPosition(AnimatedBG.is_wide ? new Vector3(AnimatedBG.cam_x * 0.6f, -AnimatedBG.cam_y - 1.2f, 2) : new Vector3(AnimatedBG.cam_x * 0.45f, -AnimatedBG.cam_y - 1.2f*gscl, 2));
				
				decor_flower2.localScale = Vector3.one * gscl;
				decor_flower2_link.SetLPosition(AnimatedBG.is_wide ? new Vector3(AnimatedBG.cam_x * 0.9f, -AnimatedBG.cam_y - 2, 1) : new Vector3(AnimatedBG.cam_x * 0.9f, -AnimatedBG.cam_y - 2.3f*gscl, 1));
				
				decor_ladybug.localScale = new Vector3(ladybug_direction,1,1) * gscl;	
				
				ladybug_height = Logic.getBounds(decor_ladybug.GetChild(0).gameObject).size.y;
				// The ladybug starts far above the top-left corner, at 4 cam_y, and comes down
				// with the worm.
				this.decor_ladybug_link.SetLPosition(new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*4f,2));
				
				// Once the worm hangs from the ladybug, it is positioned relative to the ladybug
				// and must not be reset here.
				if (! is_ladybug_hovering) {
					decor_worm.localScale = Vector3.one * gscl;
					decor_worm_link.SetLPosition(new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*1.8f,2));
					// World half-height times localScale over lossyScale converts the renderer
					// bounds into the parent's local units, assuming uniform scale.
					worm_height = decor_worm.GetChild(0).renderer.bounds.extents.y * decor_worm.localScale.x/decor_worm.lossyScale.x;
					
					decor_meetingPoint =new Vector3(AnimatedBG.cam_x * 0.1f, AnimatedBG.cam_y*-0.6f,2);
				}
			}
			
			if (this.anim_interface is InterfaceFriends) {
				gscl = gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				
				fr_leaf1.localScale = new Vector3(-1,1,1) * gscl;				
				fr_leaf1_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(fr_leaf1.gameObject).size.x * 0.3f,AnimatedBG.is_wide ? -0.2f : 0.9f,2));
				
				fr_leaf2.localScale = new Vector3(-1,1,1) * gscl;	
				fr_leaf2.localEulerAngles = new Vector3(0,0,330);
				fr_leaf2_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(fr_leaf2.gameObject).size.x * 0.1f,AnimatedBG.is_wide ? 0.3f : 1.4f,2));
				
				fr_flower.localScale = Vector3.one * gscl;
				fr_flower_link.SetLPosition(new Vector3(0.2f*AnimatedBG.cam_x,-AnimatedBG.cam_y,2));
				
				fr_leaf3.localScale = Vector3.one * gscl;
				fr_leaf3_link.SetLPosition(new Vector3(-AnimatedBG.cam_x - Logic.getBounds(fr_leaf3.gameObject).extents.x,AnimatedBG.is_wide ? 1.25f : -0.3f,2));
				
				
				// The invite ladybug gets a fixed scale and offset in the accept button's space.
				// The same values are reapplied after it is reparented in afterStart.
				friends_ladybug.localScale = new Vector3(-1,1,1) * (AnimatedBG.is_wide ? 0.6f:0.7f);
				friends_ladybug.transform.localPosition = new Vector3(3,-2,0);
				
				// The scale is refreshed but its current x sign is kept, because
				// set_random_moovement flips the ladybug per entry side.
				if (friends_ladybug_loop.localScale.x<0)
				friends_ladybug_loop.localScale = new Vector3(-1,1,1) * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
				else
				friends_ladybug_loop.localScale = Vector3.one * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
				// Rotation is zeroed while measuring because axis-aligned bounds of a rotated
				// sprite would overstate its height. The rotation is then restored.
				Vector3 tmp = friends_ladybug_loop.localEulerAngles;
				friends_ladybug_loop.localEulerAngles = Vector3.zero;
				ladybug_height = Logic.getBounds(friends_ladybug_loop.GetChild(0).gameObject).size.y;
				friends_ladybug_loop.localEulerAngles = tmp;
				
				ladybug_on_t_board_start = AnimatedBG.is_wide?new Vector3(0.7f, 0.65f, 0):new Vector3(0.8f, 0.7f, 0); 
				
				// Runs after the friends interface starts. Only then does t_board exist to supply
				// the accept button that the invite ladybug rides on.
				Interface.currentInterface.afterStart = delegate() { 
					accept_button = (Interface.currentInterface as InterfaceFriends).t_board.GetChild(0);
					friends_ladybug.parent = accept_button;
					friends_ladybug.localScale = new Vector3(-1,1,1) * (AnimatedBG.is_wide?0.6f:0.7f);
					friends_ladybug.localPosition = new Vector3(3,-2,0);
				};
			}
			
			if (this.anim_interface is InterfaceGame) {
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				gm_ladybug_leaf.localScale = Vector3.one * gscl;
				// Wide screens push the leaf further out, by 0.45 of its width, and lower it to
				// 0.2 cam_y.
				gm_ladybug_leaf_link.SetLPosition(AnimatedBG.is_wide ? 
				                                  new Vector3(- AnimatedBG.cam_x - Logic.getBounds(gm_ladybug_leaf.gameObject).size.x * 0.45f, 0.2f * AnimatedBG.cam_y, 2) :
				                                  new Vector3(- AnimatedBG.cam_x - Logic.getBounds(gm_ladybug_leaf.gameObject).size.x * 0.33f, 0.5f * AnimatedBG.cam_y, 2));
				
				gm_leaf.localScale = Vector3.one * gscl;
				gm_leaf.localEulerAngles = new Vector3(0,0,33);
				gm_leaf_link.SetLPosition(AnimatedBG.is_wide ? 
				                          new Vector3(- AnimatedBG.cam_x - Logic.getBounds(gm_ladybug_leaf.gameObject).size.x * 0.4f, 0.1f * AnimatedBG.cam_y, 2) :
				                          new Vector3(- AnimatedBG.cam_x - Logic.getBounds(gm_leaf.gameObject).size.x * 0.4f, 0.37f * AnimatedBG.cam_y, 2));
				
				gm_apple_hide.localScale = Vector3.one * gscl;
				gm_apple_hide_link.SetLPosition(new Vector3(AnimatedBG.cam_x * 0.85f, -AnimatedBG.cam_y + Logic.getBounds(gm_apple_hide.gameObject).extents.y - 0.3f*gscl, 2));
				
				gm_apple.localScale = Vector3.one * gscl;
				gm_apple_link.SetLPosition(new Vector3(AnimatedBG.cam_x * 0.85f, -AnimatedBG.cam_y + Logic.getBounds(gm_apple.gameObject).extents.y - 0.3f*gscl, 2));
			
				// The take-off point sits 0.1 cam_y above the sitting ladybug's world position.
				gm_fly_start_pos = new Vector3(gm_ladybug_leaf.GetChild(0).position.x,gm_ladybug_leaf.GetChild(0).position.y + AnimatedBG.cam_y*0.1f,2);
			}
			
			if (this.anim_interface is InterfaceMainMenu) {
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				
				main_flower.localScale = Vector3.one * gscl;
				main_flower_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(main_flower.gameObject).extents.x*0.3f,AnimatedBG.is_wide ? AnimatedBG.cam_y * 2 : -2,2));
				
				main_apple.localScale = Vector3.one * gscl;
				main_apple_link.SetLPosition(new Vector3(AnimatedBG.cam_x * (AnimatedBG.is_wide ? 0.6f : 0.7f), -AnimatedBG.cam_y + Logic.getBounds(main_apple.gameObject).extents.y- 0.3f*gscl,2));
				
				// Only the visible apple variant is placed here, since bounds cannot be read while
				// inactive. AnimateMainMenu copies the position across when it swaps variants.
				if(main_apple_watch.gameObject.activeSelf){ 
					main_apple_watch.localScale = Vector3.one * gscl;
					main_apple_watch_link.SetLPosition(new Vector3(AnimatedBG.cam_x * (AnimatedBG.is_wide ? 0.6f : 0.7f), -AnimatedBG.cam_y + Logic.getBounds(main_apple_watch.gameObject).extents.y - 0.3f*gscl,2));
				}
				
				main_leaf1.localScale = Vector3.one * gscl;				
				main_leaf1_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(main_leaf1.gameObject).extents.x,AnimatedBG.is_wide ? 1.25f : -0.3f,2));
				
				main_leaf2.localScale = new Vector3(-1,1,1) * gscl;	
				main_leaf2_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(main_leaf2.gameObject).size.x * 0.3f,AnimatedBG.is_wide ? 0.2f : 1f,2));
				
				main_leaf3.localScale = new Vector3(-1,1,1) * gscl;
				main_leaf3.localEulerAngles = new Vector3(0,0,330);
				main_leaf3_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(main_leaf3.gameObject).size.x * 0.1f,AnimatedBG.is_wide ? 0.7f : 1.5f,2));
				
				main_ladybug.localScale = new Vector3(ladybug_direction,1,1) * gscl;				
				// The ladybug is parked just beyond the right edge. AnimateMainMenu then takes
				// over its position.
				main_ladybug_link.SetLPosition(new Vector3(AnimatedBG.cam_x+1,0,0));
			}
			
			if(this.anim_interface is InterfaceMapLine) {
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				
				ml_leaf1.localScale = Vector3.one * gscl;
				ml_leaf1_link.SetLPosition(new Vector3(-AnimatedBG.cam_x - Logic.getBounds(ml_leaf1.gameObject).extents.x, AnimatedBG.is_wide ? 1f : 2.2f, 2));
				
				ml_leaf2.localScale = Vector3.one * gscl;				
				ml_leaf2_link.SetLPosition(new Vector3(-AnimatedBG.cam_x - Logic.getBounds(ml_leaf2.gameObject).size.x * 0.1f, AnimatedBG.is_wide ? -2.6f : -4.1f, 2));
				
				ml_leaf3.localScale = Vector3.one * gscl;
				ml_leaf3.localEulerAngles = new Vector3(0,0,37);
				ml_leaf3_link.SetLPosition(new Vector3(-AnimatedBG.cam_x - Logic.getBounds(ml_leaf3.gameObject).size.x * 0.1f, AnimatedBG.is_wide ? -2.1f : -3.6f, 2));
				
				// Portrait flower scale grows with the cube of the gap between the top of the view
				// and leaf3's y. Example: a gap of 13.6 gives 2515.5 / 1400, about 1.8. Wide
				// screens use a fixed 0.8.
				float h = (AnimatedBG.is_wide ? 0.8f : Mathf.Pow(AnimatedBG.cam_y - ml_leaf3.localPosition.y,3)/1400);
				
				ml_flower1.localScale = Vector3.one * gscl * h;
				ml_flower1_link.SetLPosition(AnimatedBG.is_wide ?  new Vector3(AnimatedBG.cam_x * -0.6f, -AnimatedBG.cam_y + 0.2f, 2) :
				                                                   new Vector3(AnimatedBG.cam_x * -0.5f, ml_leaf3.localPosition.y -2.7f*h, 2));
				
				ml_flower2.localScale = new Vector3(-1,1,1) * gscl * h;
				ml_flower2_link.SetLPosition(AnimatedBG.is_wide ?  new Vector3(AnimatedBG.cam_x * 0.4f, -AnimatedBG.cam_y + 0.7f, 1) : 
				                                                   new Vector3(AnimatedBG.cam_x * 0.4f, ml_leaf3.localPosition.y -2.2f*h, 1));
				
				ml_worm.localScale = Vector3.one * gscl;
				ml_worm_link.SetLPosition(new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*1.8f,2));

				// Seeds the sway reference so the first leaf offset is measured from this layout.
				previous_leaf1_x = leaf1_contact_point.transform.position.x;
				
				// Vertical distance from the worm's contact marker to its sprite, plus 0.15. It is
				// added to a leaf contact y to seat the worm on the leaf.
				worm_height = Mathf.Abs(worm_contact_point.transform.position.y - ml_worm.GetChild(0).position.y) + 0.15f;

			}
			if (this.anim_interface is InterfacePauseMenu) {
				gscl = AnimatedBG.cam_scl*(AnimatedBG.is_wide?0.7f:1f);
				
				p_leaf1.localScale = Vector3.one * gscl;				
				p_leaf1_link.SetLPosition(new Vector3(- AnimatedBG.cam_x - Logic.getBounds(p_leaf1.gameObject).extents.x,AnimatedBG.is_wide ? 1.25f : 3f,2));
				
				p_leaf2.localScale = new Vector3(-1,1,1) * gscl;				
				p_leaf2_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(p_leaf2.gameObject).size.x * 0.3f,AnimatedBG.is_wide ? 1.1f : 2f,2));
				
				p_leaf3.localScale = new Vector3(-1,1,1) * gscl;
				p_leaf3.localEulerAngles = new Vector3(0,0,330);				
				p_leaf3_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(p_leaf3.gameObject).size.x * 0.1f,AnimatedBG.is_wide ? 1.6f : 2.5f,2));
				
				p_flower1.localScale = new Vector3(-1,1,1) * gscl;
				p_flower1_link.SetLPosition( AnimatedBG.is_wide ? new Vector3(AnimatedBG.cam_x * -0.6f, -AnimatedBG.cam_y + 0.2f, 2) :
				                                                  new Vector3(AnimatedBG.cam_x * -0.55f, -AnimatedBG.cam_y, 2));
				
				p_flower2.localScale = Vector3.one * gscl;
				p_flower2_link.SetLPosition( AnimatedBG.is_wide ? new Vector3(AnimatedBG.cam_x * 0.7f, -AnimatedBG.cam_y + 0.7f, 1) : 
				                                                  new Vector3(AnimatedBG.cam_x * 0.65f, -AnimatedBG.cam_y * 0.8f, 1));
				
				// Re-applies the same interface-compensated scale to the hover ladybug whenever
				// the interface adapts to a new aspect.
				Interface.currentInterface.afterUpdateAspect = delegate() {
					this.p_ladybug_hover.localScale = Vector3.one * gscl/Interface.currentInterface.gameObject.transform.localScale.y*(AnimatedBG.is_wide?1.5f:1f);
				};
				
				// Resets the hover ladybug to its rest point in the label parent's space.
				p_ladybug_hover.transform.localPosition = new Vector3(-0.3f,1.4f,0);
				
			}
			if (this.anim_interface is InterfaceProfile) {
				gscl = AnimatedBG.cam_scl*(AnimatedBG.is_wide?0.7f:1f);
				
				prof_catapult.localScale = Vector3.one * gscl;
				Transform catapult_fl = prof_catapult.GetChild(4);
				// Puts catapult child 4 at x = -cam_x - 0.5 gscl and y = -cam_y. The parent's
				// position subtracts the child's scaled offset, which anchors that point at the
				// bottom-left corner.
				prof_catapult_link.SetLPosition(new Vector3((-AnimatedBG.cam_x) - catapult_fl.localPosition.x * prof_catapult.localScale.x - (0.5f*gscl), -AnimatedBG.cam_y - catapult_fl.localPosition.y  * prof_catapult.localScale.y, 2));			
				
				prof_flower.localScale = Vector3.one * gscl;
				prof_flower_link.SetLPosition(new Vector3(AnimatedBG.cam_x + Logic.getBounds(prof_flower.gameObject).extents.x*0.3f,AnimatedBG.is_wide ? -1f : -2,2));
				
				prof_leaf.localScale = new Vector3(-1,1,1) * gscl;
				Transform leaf_fl = prof_leaf.GetChild(4);
				// Mirrored version of the same anchoring: with x scale -gscl, leaf child 4 lands
				// at cam_x + 0.5 gscl and y = 0.5 cam_y.
				prof_leaf_link.SetLPosition(new Vector3(AnimatedBG.cam_x - leaf_fl.localPosition.x * prof_leaf.localScale.x + (0.5f*gscl), AnimatedBG.is_wide ? AnimatedBG.cam_y * 0.5f : AnimatedBG.cam_y * 0.5f, 2));

				worm_height = prof_worm.GetChild(0).renderer.bounds.extents.y * prof_worm.localScale.x/prof_worm.lossyScale.x;
				// Landing target for the flung worm: leaf child 5 raised by the worm's
				// half-height.
				prof_leaf_contact_point = new Vector3(prof_leaf.GetChild(5).position.x, prof_leaf.GetChild(5).position.y + worm_height,2);
			}
			
			if (this.anim_interface is InterfaceSettings) {
				gscl = AnimatedBG.cam_scl*(AnimatedBG.is_wide?0.7f:1f);
				
				s_flower.localScale = Vector3.one * gscl;
				s_flower_link.SetLPosition( AnimatedBG.is_wide ? new Vector3(AnimatedBG.cam_x * 0.6f, -AnimatedBG.cam_y -1.2f, 2) :
				                                                 new Vector3(AnimatedBG.cam_x * 0.75f, -AnimatedBG.cam_y -1.2f*gscl, 2));
				
				leaf_sound.localScale = new Vector3(-1,1,1) * gscl;
				// The sound leaf sits mirrored at the right edge, and the music leaf sits at the
				// lower left.
				leaf_sound_link.SetLPosition( new Vector3(AnimatedBG.cam_x + 0.5f*gscl, 0.28f * AnimatedBG.cam_y,2));
				
				leaf_music.localScale = Vector3.one * gscl;
				leaf_music_link.SetLPosition( new Vector3(-AnimatedBG.cam_x - 0.5f*gscl,-0.65f * AnimatedBG.cam_y,2));
				
				ladybug_sound_on.localScale = new Vector3(-1,1,1) * gscl;
				// Each hovering ladybug takes its sitting counterpart's world position as its own
				// local position.
				ladybug_sound_on.localPosition = ladybug_sound_off.position;
				
				ladybug_music_on.localScale = Vector3.one * gscl;
				ladybug_music_on.localPosition =ladybug_music_off.position;
			}
			
			if (this.anim_interface is InterfaceWin) {    
				
				gscl = AnimatedBG.cam_scl * (AnimatedBG.is_wide ? 0.7f : 1f);
				
				win_leaf1.localScale = Vector3.one * gscl;
				// Start positions are computed every time. Whether props jump to them depends on
				// whether the scroll phase is running.
				win_leaf1_start_pos = new Vector3((- AnimatedBG.cam_x - Logic.getBounds(win_leaf1.gameObject).size.x / (AnimatedBG.is_wide ?2.4f:4f)), AnimatedBG.is_wide ? -0.1f : AnimatedBG.cam_y * 0.5f, 15);								
				
				win_leaf2.localScale = Vector3.one * gscl;
				win_leaf2.localEulerAngles = new Vector3(0,0,AnimatedBG.is_wide?15:0);
				win_leaf2_start_pos = new Vector3((- AnimatedBG.cam_x - Logic.getBounds(win_leaf2.gameObject).size.x / (AnimatedBG.is_wide ?2f:2.5f)), AnimatedBG.is_wide ? 0.5f : AnimatedBG.cam_y * 2, 15);								
				
				win_ladybug_sit.localPosition = new Vector3(5,2.5f,0);
				
				win_apple.localScale = Vector3.one*gscl;
				win_apple_start_pos = new Vector3(AnimatedBG.cam_x * (AnimatedBG.is_wide ? 0.9f : 0.8f), -AnimatedBG.cam_y + Logic.getBounds(win_apple.gameObject).extents.y - 0.3f*gscl, 15);								
				
				win_flower1.localScale = Vector3.one *gscl * (AnimatedBG.is_wide?0.7f:1f);
				// The flowers start 2.5 cam_x or more to the right of their resting x, off screen,
				// and scroll in during the loop.
				win_flower1_start_pos = new Vector3(AnimatedBG.cam_x * (AnimatedBG.is_wide ? 0.6f : 0.7f) + AnimatedBG.cam_x * 2.5f, -AnimatedBG.cam_y + 0.2f, 15);								
				
				win_flower2.localScale = new Vector3(-1,1,1) * gscl * (AnimatedBG.is_wide?0.7f:1f);
				win_flower2_start_pos = new Vector3(AnimatedBG.cam_x * (AnimatedBG.is_wide ? 0.6f : 0.7f) + AnimatedBG.cam_x * 2.5f * (AnimatedBG.is_wide?1.2f:1.4f), -AnimatedBG.cam_y + 0.7f,15);								
				
				win_snail1.localScale = Vector3.one * gscl;
				// Snail1 starts 3 cam_x beyond flower2. Each following smaller snail trails two of
				// its own widths behind the previous one.
				win_snail1_start_pos = new Vector3(win_flower2_start_pos.x + AnimatedBG.cam_x * 3f, -AnimatedBG.cam_y + Logic.getBounds(win_snail1.gameObject).extents.y+0.1f*gscl, 15);								
				
				win_snail2.localScale = Vector3.one * gscl * 0.8f;
				win_snail2_start_pos = new Vector3(win_snail1_start_pos.x - Logic.getBounds(win_snail2.gameObject).size.x * 2, -AnimatedBG.cam_y + Logic.getBounds(win_snail2.gameObject).extents.y+0.1f*gscl, 15);		
				
				win_snail3.localScale = Vector3.one *gscl * 0.7f;
				win_snail3_start_pos = new Vector3(win_snail2_start_pos.x - Logic.getBounds(win_snail3.gameObject).size.x * 2, -AnimatedBG.cam_y + Logic.getBounds(win_snail3.gameObject).extents.y+0.1f*gscl, 15);								
				
				win_snail4.localScale = Vector3.one *gscl * 0.5f;
				win_snail4_start_pos = new Vector3(win_snail3_start_pos.x - Logic.getBounds(win_snail4.gameObject).size.x * 2, -AnimatedBG.cam_y + Logic.getBounds(win_snail4.gameObject).extents.y+0.1f*gscl, 15);
				
				// While the ladybug sits, all props snap to their start positions. During the
				// scroll phase, only y and z are refreshed, so the scroll is not undone.
				if (!win_ladybug_fly.gameObject.activeSelf) {
					win_leaf1_link.SetLPosition(win_leaf1_start_pos);
					win_leaf2_link.SetLPosition(win_leaf2_start_pos);
					win_apple_link.SetLPosition(win_apple_start_pos);
					win_flower1_link.SetLPosition(win_flower1_start_pos); 
					win_flower2_link.SetLPosition(win_flower2_start_pos);
					win_snail1_link.SetLPosition(win_snail1_start_pos);
					win_snail2_link.SetLPosition(win_snail2_start_pos);
					win_snail3_link.SetLPosition(win_snail3_start_pos);
					win_snail4_link.SetLPosition(win_snail4_start_pos);
				}
				else {
					win_leaf1_link.SetLPosition(new Vector3(win_leaf1.localPosition.x, win_leaf1_start_pos.y, win_leaf1_start_pos.z));
					win_leaf2_link.SetLPosition(new Vector3(win_leaf2.localPosition.x, win_leaf2_start_pos.y, win_leaf2_start_pos.z));
					win_apple_link.SetLPosition(new Vector3(win_apple.localPosition.x, win_apple_start_pos.y, win_apple_start_pos.z));
					win_flower1_link.SetLPosition(new Vector3(win_flower1.localPosition.x, win_flower1_start_pos.y, win_flower1_start_pos.z)); 
					win_flower2_link.SetLPosition(new Vector3(win_flower2.localPosition.x, win_flower2_start_pos.y, win_flower2_start_pos.z));
					win_snail1_link.SetLPosition(new Vector3(win_snail1.localPosition.x, win_snail1_start_pos.y, win_snail1_start_pos.z));
					win_snail2_link.SetLPosition(new Vector3(win_snail2.localPosition.x, win_snail2_start_pos.y, win_snail2_start_pos.z));
					win_snail3_link.SetLPosition(new Vector3(win_snail3.localPosition.x, win_snail3_start_pos.y, win_snail3_start_pos.z));
					win_snail4_link.SetLPosition(new Vector3(win_snail4.localPosition.x, win_snail4_start_pos.y, win_snail4_start_pos.z));
				}
			}
		}
	}
	
	/// <summary>
	/// Reacts to a checker leaving the board in the game scene. A checker landing high on the left
	/// makes the ladybug fly off its leaf, and one landing low on the right makes the apple hide.
	/// Each trigger restarts the shared tm_anim, so a second trigger also restarts the first one's
	/// timing.
	/// </summary>
	public override void CheckerOut(Checker chk) {
		if (this.anim_interface is InterfaceGame) {
			Vector2 checkerPosition = chk.transform.position;
			// Left zone: x below -4 on wide screens or -1 on narrow ones, and y above 1.6 or 3.6
			// (4 times 0.4 or 0.9). An active flying ladybug blocks a retrigger.
			if (checkerPosition.x < (AnimatedBG.is_wide ? -4f : -1f)) {
				if (checkerPosition.y > 4f*((AnimatedBG.is_wide ? 0.4f : 0.9f)) && ! gm_ladybug_fly.gameObject.activeSelf) {
					// Hides the sitting ladybug child, shows the flying copy at the same spot
					// raised by 0.1 cam_y, and freezes the leaf animator until the ladybug
					// returns.
					gm_ladybug_leaf.GetChild(0).gameObject.SetActive(false);
					gm_ladybug_fly.gameObject.SetActive(true);
					gm_ladybug_fly.localScale = Vector3.one * gscl;
					gm_fly_start_pos = new Vector3(gm_ladybug_leaf.GetChild(0).position.x,gm_ladybug_leaf.GetChild(0).position.y + AnimatedBG.cam_y*0.1f,2);
					gm_ladybug_fly.localPosition = gm_fly_start_pos;	
					gm_ladybug_leaf.GetComponent<Animator>().enabled = false;
					tm_anim = 0;
				} 
			}
			
			// Right zone: x above 0.4 and y below -1.6. The apple is swapped for its hiding
			// variant at the same anchored spot for four seconds.
			if (checkerPosition.x>0.4f && checkerPosition.y < -1.6f && ! gm_apple_hide.gameObject.activeSelf) {
				gm_apple_hide.gameObject.SetActive(true);
				gm_apple_hide_link.SetLPosition(new Vector3(AnimatedBG.cam_x * 0.85f, -AnimatedBG.cam_y + Logic.getBounds(gm_apple_hide.gameObject).extents.y - 0.3f*gscl, 2));
				
				gm_apple.gameObject.SetActive(false);
				tm_anim = 0;
			}
		} 
	}
	
	/// <summary>
	/// Runs the deferred layout once the object is active, then advances only the current scene's
	/// animation. A frozen background is laid out but not animated.
	/// </summary>
	private void Update () {
		if (is_delayed_start && gameObject.activeSelf) { 
			UpdatePositions();
			is_delayed_start = false;
		}
		
		if (is_freezed) {
			return;
		}
		
		if (anim_interface is InterfaceBuyLife) 	AnimateBuyLifeMenu();
		if (anim_interface is InterfaceDecorLine)	AnimateDecorMenu();
		if (anim_interface is InterfaceFriends) 	AnimateFriendsMenu();
		if (anim_interface is InterfaceGame) 		AnimateGameMenu();
		if (anim_interface is InterfaceMainMenu) 	AnimateMainMenu();
		if (anim_interface is InterfaceMapLine) 	AnimateMapMenu();
		if (anim_interface is InterfacePauseMenu) 	AnimatePauseMenu();
		if (anim_interface is InterfaceProfile) 	AnimateProfileMenu();
		if (anim_interface is InterfaceSettings) 	AnimateSettingsMenu();
		if (anim_interface is InterfaceWin) 		AnimateWinMenu();
	}
	
	//Handling animation	
	private void AnimateBuyLifeMenu() {
		// Snail-carry timeline. The snail walks right, and its progress toward the meeting point
		// steers the ladybug in through four bands: approach, hover, descent and pickup. The
		// ladybug then flies across carrying the snail, which walks off to the right while the
		// ladybug climbs away. When the snail leaves the screen, everything resets to coming.
		Vector3 startPos = new Vector3(AnimatedBG.cam_x+1, -AnimatedBG.cam_y -2,2);
		
		if (buy_state != BuyLifeAnimationState.flight) {			
			// The snail's clock advances one screen half-width per 20 seconds on wide screens and
			// per 12 seconds on narrow ones.
			tm_anim += Time.deltaTime/(AnimatedBG.is_wide?20f:12f);
			
			// After a carry, the walk restarts from the drop point -meetingPoint.x instead of from
			// -1.4 cam_x.
			buy_snail.localPosition = new Vector3((buy_state == BuyLifeAnimationState.leaving? -meetingPoint.x : -1.4f * AnimatedBG.cam_x) + tm_anim * AnimatedBG.cam_x, -AnimatedBG.cam_y + snail_height,2);
			
			// Reset example with cam_x 7.5: from -1.4 cam_x, the walk ends when tm_anim exceeds
			// 2.4 + 1.2/7.5 = 2.56, about 51 seconds wide. After a carry, it ends at 0.66, about
			// 13 seconds.
			if (buy_snail.localPosition.x > AnimatedBG.cam_x + 1.2f) {
				tm_anim = 0;
				ladybug_hover_height = 0;
				ladybug_timer = 0;
				buy_snail.localPosition = new Vector3(-AnimatedBG.cam_x -1, -AnimatedBG.cam_y + snail_height,2);
				buy_ladybug.localPosition = new Vector3(AnimatedBG.cam_x+1, -AnimatedBG.cam_y -2,0);
				buy_state = BuyLifeAnimationState.coming;
			}
		}
		
		if (buy_state == BuyLifeAnimationState.leaving) {
			// While leaving, the ladybug's climb to 3 cam_y is tied to the snail's x, so both
			// finish as the snail reaches cam_x + 1.
			buy_ladybug.localPosition = Vector3.Lerp(new Vector3(-meetingPoint.x, meetingPoint.y, meetingPoint.z),new Vector3(0,AnimatedBG.cam_y * 3, 2), Mathf.InverseLerp(-meetingPoint.x,AnimatedBG.cam_x + 1,buy_snail.localPosition.x));
			
		}
		else {
			// Progress of the snail from -cam_x - 1 to the meeting x, clamped to 0..1. Example
			// with cam_x 7.5: 0 at -8.5, 1 at -3.75 and 0.4 near -6.6.
			float tm = Mathf.InverseLerp(-AnimatedBG.cam_x - 1, meetingPoint.x,buy_snail.localPosition.x);
						
			// Once the snail reaches the meeting point, the ladybug turns right and the snail is
			// parented to its body so it is carried.
			if (tm == 1) {
				buy_state = BuyLifeAnimationState.flight;
				ladybug_direction = 1;
				buy_ladybug.localScale = new Vector3(ladybug_direction,1,1) * gscl;
				
				buy_snail.parent = buy_ladybug.GetChild(0);
			}
			else if (tm > 0.8f){
				// The starting point is captured only on the first convergence frame, so the slerp
				// has a fixed origin.
				if (buy_state != BuyLifeAnimationState.convergence) {
					ladybug_convergencePosition = buy_ladybug.localPosition;
				}
				
				buy_state = BuyLifeAnimationState.convergence;
				// Maps progress 0.8..1 to 0..1, so the ladybug touches down exactly as the snail
				// arrives.
				ladybugDistance = Mathf.InverseLerp(0.8f,1f,tm);				
				buy_ladybug.localPosition = Vector3.Slerp(ladybug_convergencePosition, meetingPoint, ladybugDistance);
			}
			else if(tm > 0.6f) {		
				
				// Between 0.6 and 0.8, the ladybug bobs between 0.1 and 0.2 cam_y at 0.2 units per
				// second.
				if (buy_ladybug.localPosition.y > AnimatedBG.cam_y * 0.2f) climb = -1f;
				if (buy_ladybug.localPosition.y < AnimatedBG.cam_y * 0.1f) climb = 1f;
				
				ladybug_hover_height += Time.deltaTime * climb/5f;
				
				buy_ladybug.localPosition = new Vector3(ladybug_hoveringPosition.x, 0.0f + ladybug_hover_height,2);
			}
			else if(tm > 0.4f) {
				// Between 0.4 and 0.6, the ladybug flies from below the right edge to its hover
				// spot. Below 0.4 it stays parked.
				ladybugDistance = Mathf.InverseLerp(0.4f,0.6f,tm);
				buy_ladybug.localPosition = Vector3.Lerp(startPos, ladybug_hoveringPosition, ladybugDistance);
			}
			
			if (buy_state == BuyLifeAnimationState.flight) {
				// The flight takes 3 seconds from meetingPoint.x to its mirror -meetingPoint.x.
				ladybug_timer += Time.deltaTime/3;
				
				// Flight progress measured by the ladybug's x. The height is eased toward a peak
				// in the first half and back to meetingPoint.y in the second.
				float anim_leaving = Mathf.InverseLerp(meetingPoint.x, -meetingPoint.x, buy_ladybug.localPosition.x);
				
				if (anim_leaving < 0.5f) {
					// The peak is 0.3 on wide screens and -0.1 cam_y otherwise. The multiplication
					// belongs only to the narrow case.
					ladybug_hover_height = Mathf.Lerp(meetingPoint.y, AnimatedBG.is_wide ? 0.3f : -0.1f * AnimatedBG.cam_y, anim_leaving);
				}
				if (anim_leaving > 0.5f) {
					ladybug_hover_height = Mathf.Lerp(AnimatedBG.is_wide ? 0.3f : -0.1f * AnimatedBG.cam_y, meetingPoint.y, anim_leaving);
				}
				
				buy_ladybug.localPosition = new Vector3(Mathf.Lerp(meetingPoint.x, -meetingPoint.x, ladybug_timer), ladybug_hover_height,2);
				
				// At the mirror point the snail is set back on the ground under this object, the
				// ladybug turns left, and the walk resumes from there.
				if (anim_leaving == 1) {
					tm_anim = 0;
					
					buy_snail.parent = transform;
					buy_snail.localPosition = new Vector3(-meetingPoint.x, -AnimatedBG.cam_y + snail_height,2);
					
					ladybug_direction = -1;
					buy_ladybug.localScale = new Vector3(ladybug_direction,1,1) * gscl;
					
					buy_state = BuyLifeAnimationState.leaving;
				}

			}
		}
	}
	
	/// <summary>
	/// Decor timeline. For 2 seconds the worm and ladybug descend together from above the top-left.
	/// Then the worm is attached under the ladybug once, and the pair bobs between -0.4 and 0.6
	/// cam_y indefinitely.
	/// </summary>
	private void AnimateDecorMenu() {
		tm_anim += Time.deltaTime;
		
		if (tm_anim <= 2) {
			decor_worm.localPosition = Vector3.Lerp(new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*1.8f,2), decor_meetingPoint, tm_anim/2f);
			
			// The hover spot sits worm_height plus a gap above the meeting point, so the ladybug
			// arrives directly above the worm.
			ladybug_hoveringPosition = decor_meetingPoint + new Vector3(0,worm_height + 0.1f*gscl,0);
			
			decor_ladybug.localPosition = Vector3.Lerp(new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*4f,2), ladybug_hoveringPosition, tm_anim/2f);
		}
		else {
			// Runs once, on the first frame after 2 seconds, because is_ladybug_hovering is set
			// right after.
			if (! is_ladybug_hovering) {
				decor_worm.GetChild(0).GetComponent<SpriteRenderer>().sprite = Resources.Load<UnityEngine.Sprite>("Themes/Meadow/Textures/2/caterpillar_1");	
				decor_worm.GetChild(0).GetChild(0).localPosition = new Vector3(0.77f,-0.24f,-0.1f);
				
				// canOut is cleared on the worm's link, and the worm becomes the ladybug's child
				// at unit scale so it moves with it.
				decor_worm_link.canOut = false;
				decor_worm.parent = decor_ladybug;
				decor_worm.localScale = Vector3.one;
				// The height is recomputed in the ladybug's local units, using the full height
				// this time, so the worm hangs its whole length below.
				worm_height = decor_worm.GetChild(0).renderer.bounds.size.y * decor_worm.localScale.x/decor_worm.lossyScale.x;
				
				ladybug_hoveringPosition = decor_meetingPoint + new Vector3(0,worm_height + 0.1f*gscl,0);
				
				decor_worm.localPosition = new Vector3(-0.3f, -worm_height, 0);
				
				climb = 1;
			}
			is_ladybug_hovering = true;
			
			// The bob reverses above 0.6 cam_y and below -0.4 cam_y, moving 1 unit per second.
			if (decor_ladybug.localPosition.y > AnimatedBG.cam_y * 0.6f) climb = -1;			
			if (decor_ladybug.localPosition.y < AnimatedBG.cam_y * -0.4f) climb = 1;
			
			ladybug_hover_height += Time.deltaTime * climb;
			
			decor_ladybug.localPosition = new Vector3(ladybug_hoveringPosition.x, ladybug_hoveringPosition.y + ladybug_hover_height,2);			
		}
	}
	
	/// <summary>
	/// Friends scene. It reinstalls the static invite hook every frame, then runs either the invite
	/// animation or the looping ladybug. The loop cycles start, fly_to_button, fly_around_button
	/// and fly_away. Starting an invite also sends the loop ladybug away.
	/// </summary>
	private void AnimateFriendsMenu() {
		// Reassigned every frame so the static hook always points at the current background
		// instance.
		InterfaceFriends.inviteFriend_animation = delegate() {
			bool returner = false;
			// Unity's overloaded equality makes a destroyed component compare equal to null. In
			// that case the hook skips the animation and calls the final callback directly, so the
			// invite still completes.
			if(this !=  null) {
				if (! friends_ladybug.gameObject.activeSelf) {
					friends_ladybug.gameObject.SetActive(true);
					friends_ladybug.localScale = new Vector3(-1,1,1) * (AnimatedBG.is_wide?0.6f:0.7f);
					friends_ladybug.transform.localPosition = new Vector3(3,-2,0);
				}
				is_accept_pressed = true;
				tm_play_button_clicked = 0f;
				returner = true;
			}
			if( returner == false && InterfaceFriends.inviteFriend_anim_final != null ) InterfaceFriends.inviteFriend_anim_final(); 
		};
		
		// Invite running: the ladybug lands on the accept button for 1 second, tips the button
		// over, and after 3 seconds calls inviteFriend_anim_final and resets.
		if (is_accept_pressed) {
			tm_anim += Time.deltaTime;
			
			// Pushes the loop ladybug toward fly_away, so it leaves while the invite plays.
			set_fly_away_tangent();
				
			if (InterfaceFriends.inviteFriend_anim_final != null) {
				
				tm_play_button_clicked += Time.deltaTime;
				if (tm_play_button_clicked < 1) { 
					friends_ladybug.localPosition = Vector3.Lerp(new Vector3(3,-2,0), ladybug_on_t_board_start, tm_play_button_clicked);
				}
				if (tm_play_button_clicked >= 1f) {

					// The tilt grows at 120 degrees per second and stops at 80, reached at 1.67
					// seconds.
					float angle = (tm_play_button_clicked -1)*120;
					if (angle < 80) {
						float radius = Logic.getBounds(friends_ladybug.GetChild(0).gameObject).extents.y;
						accept_button.localEulerAngles = new Vector3(0,0,angle);
						
						friends_ladybug.GetChild(0).localEulerAngles = new Vector3(0,0,angle);
						// cos(a + 90°) equals -sin(a), so both offsets scale with sin(a). At 0
						// degrees the body sits at the origin, and at 80 degrees it sits about
						// 0.98 radius left and up, in the ladybug's scale.
						friends_ladybug.GetChild(0).localPosition = new Vector3(Mathf.Cos(angle*Mathf.Deg2Rad + Mathf.PI * 0.5f)*radius*friends_ladybug.localScale.y, Mathf.Sin(angle*Mathf.Deg2Rad)*radius*friends_ladybug.localScale.y,0);
					}
					// Each frame the button moves a share (t - 1)/50 of its remaining distance
					// toward the top-left. That is 2% at 2 seconds and 4% at 3 seconds.
					accept_button.position = Vector3.Lerp(accept_button.position, new Vector3(-AnimatedBG.cam_x, AnimatedBG.cam_y * 1.4f,0), (tm_play_button_clicked-1f)/50);
				}
				
				if (tm_play_button_clicked > 3f) {
					if (InterfaceFriends.inviteFriend_anim_final != null) {
						InterfaceFriends.inviteFriend_anim_final();
						tm_play_button_clicked = 0;
						accept_button.localEulerAngles = Vector3.zero;
						friends_ladybug.GetChild(0).localEulerAngles = Vector3.zero;
						friends_ladybug.localPosition = new Vector3(3,-2,0);
						friends_ladybug.gameObject.SetActive(false);
						is_accept_pressed = false;
					}
				}
				
			}
			else {
				// With no final callback set, the invite is cancelled at once and the button and
				// ladybug are restored.
				tm_play_button_clicked = 0f;
				accept_button.localEulerAngles = Vector3.zero;
				friends_ladybug.GetChild(0).localEulerAngles = Vector3.zero;
				friends_ladybug.localPosition = new Vector3(3,-2,0);
				friends_ladybug.gameObject.SetActive(false);
				is_accept_pressed = false;
			}
			
		}
		else {
			// Start state: activates the loop ladybug, draws a new entry side and points the
			// ladybug at the button from its start position.
			if (friends_state == FriendsAnimationState.start) {
				if (! friends_ladybug_loop.gameObject.activeSelf) {
					friends_ladybug_loop.gameObject.SetActive(true);
				}
				tm_anim = 0;
				fr_randomPos = UnityEngine.Random.value;
				set_random_moovement();
				
				friends_ladybug_loop.localPosition = ladybug_fly_from_pos;
					
				// Atan2 of the offset to the button gives the initial heading in degrees.
				float yLen = this.accept_button.position.y - friends_ladybug_loop.localPosition.y;
				float xLen = this.accept_button.position.x - friends_ladybug_loop.localPosition.x;

				fly_to_angle = new Vector3(0f,0f,Mathf.Atan2(yLen,xLen)*Mathf.Rad2Deg);					
				
				friends_ladybug_loop.localEulerAngles = fly_to_angle;				
				
				friends_state = FriendsAnimationState.fly_to_button;
			}
			
			// The approach lasts 2 seconds. From 0.5 to 1.5 seconds, the heading turns from the
			// aim angle to fly_to_startAngle. set_random_moovement is rerun each frame so the
			// endpoints follow the current radius.
			if (friends_state == FriendsAnimationState.fly_to_button) {
				tm_anim += Time.deltaTime;
					
				set_random_moovement();
				friends_ladybug_loop.localPosition = Vector3.Lerp(ladybug_fly_from_pos, this.accept_button.position + fly_to_destination, tm_anim/2);
				
				if (tm_anim > 0.5f) {
					friends_ladybug_loop.localEulerAngles = new Vector3(0,0,Mathf.Lerp(fly_to_angle.z, fly_to_startAngle, tm_anim - 0.5f));
				}
				
				if (tm_anim >= 2) {
					friends_state = FriendsAnimationState.fly_around_button;
				}
			}
			
			// Until 3.5 seconds the ladybug circles the button. The sweep is π times (tm_anim -
			// 2), so 1.5 seconds give 270 degrees. Afterwards, set_fly_away_tangent keeps it
			// circling until its heading allows leaving.
			if (friends_state == FriendsAnimationState.fly_around_button) {		
				tm_anim += Time.deltaTime;
				
				if (tm_anim > 3.5f) {		
					set_fly_away_tangent();
				}
				else {
					set_fly_around_directionAndSpeed();		
					friends_ladybug_loop.localPosition = this.accept_button.position 
															+ new Vector3(
																Mathf.Cos(Mathf.PI * fly_around_directionAndSpeed + fly_around_angle*Mathf.Deg2Rad)*fly_around_radius,
																Mathf.Sin(Mathf.PI * fly_around_directionAndSpeed + fly_around_angle*Mathf.Deg2Rad)*fly_around_radius,
															 0);
					
					// The heading is the sweep angle in degrees (180 per unit of the sweep value)
					// plus fly_to_startAngle.
					friends_ladybug_loop.localEulerAngles = new Vector3(0,0,Mathf.PI * fly_around_directionAndSpeed * Mathf.Rad2Deg + fly_to_startAngle);
				}
			}
			if(friends_ladybug_loop.localPosition.z < 2)
			friends_ladybug_loop.localPosition += new Vector3(0,0,2-friends_ladybug_loop.localPosition.z); //ladybug isn't drowing under buttonTutorial
			
			// Refreshed every frame, so the next start and approach use the button's current size.
			set_fly_around_radius();
		}
		
		// Flies straight along the body's right axis, reversed when mirrored. The step is 1/8 unit
		// per frame, so the speed depends on frame rate. After 6.5 seconds on the shared clock,
		// the loop restarts.
		if (friends_state == FriendsAnimationState.fly_away) {
			tm_anim += Time.deltaTime;
			
			if (friends_ladybug_loop.localScale.x > 0)
				friends_ladybug_loop.localPosition += friends_ladybug_loop.right/8;
			else
				friends_ladybug_loop.localPosition -= friends_ladybug_loop.right/8;
			
			if (tm_anim > 6.5f) {		
				friends_state = FriendsAnimationState.start;
				// is_accept_pressed is cleared here only when no invite timing is running.
				if (tm_play_button_clicked == 0 )
					is_accept_pressed = false;
			}
		}
	}
	
	/// <summary>
	/// The sign of the sweep comes from fr_randomPos. Values in (0.4, 0.6], the top entry, make the
	/// angle grow with time, and all others make it shrink. Both start at 0 when tm_anim is 2.
	/// </summary>
	private void set_fly_around_directionAndSpeed() {
		
		if (fr_randomPos > 0.4f && fr_randomPos <= 0.6f) {//clockwise movement			
			fly_around_directionAndSpeed = tm_anim-2;
		}
		else {//antiClockWise movement
			fly_around_directionAndSpeed = -tm_anim+2;
		}
	}
	
	/// <summary>
	/// Moves the loop ladybug toward fly_away. While circling, it only leaves once its heading is
	/// within 0 to 10 degrees, or 330 to 340 degrees when mirrored, and keeps circling until then.
	/// From fly_to_button it leaves at once. In start it does nothing.
	/// </summary>
	private void set_fly_away_tangent() {		
		if (friends_state == FriendsAnimationState.fly_around_button) {
			
			// eulerAngles.z is reported in 0..360, so the mirrored window is expressed near 360
			// rather than as a negative angle.
			if ((friends_ladybug_loop.localScale.x > 0 && friends_ladybug_loop.localEulerAngles.z <= 10)
			   ||
			    (friends_ladybug_loop.localScale.x < 0 && friends_ladybug_loop.localEulerAngles.z >= 330 && friends_ladybug_loop.localEulerAngles.z <= 340)) {
				friends_state = FriendsAnimationState.fly_away;
			} else {
				set_fly_around_directionAndSpeed();	
				Vector3 currentPosition = this.accept_button.position;
				friends_ladybug_loop.localPosition = 
					new Vector3(currentPosition.x, currentPosition.y, 2) + 
					new Vector3(
							Mathf.Cos(Mathf.PI * fly_around_directionAndSpeed + fly_around_angle*Mathf.Deg2Rad)*fly_around_radius,
							Mathf.Sin(Mathf.PI * fly_around_directionAndSpeed + fly_around_angle*Mathf.Deg2Rad)*fly_around_radius,
						0);
					
				friends_ladybug_loop.localEulerAngles = new Vector3(0,0,Mathf.PI * fly_around_directionAndSpeed * Mathf.Rad2Deg + fly_to_startAngle);
			}
		}
		else {
			if (friends_state != FriendsAnimationState.start) {
				friends_state = FriendsAnimationState.fly_away;	
		    }
		}
	}
	
	/// <summary>
	/// Maps fr_randomPos to an entry side. Above 0.6 the ladybug enters from the right, mirrored,
	/// and ends below the button. Above 0.4 it enters from the top and ends to the left. Above 0.2
	/// it enters from the left and ends above. Otherwise it enters from the bottom and ends to the
	/// left. Each side also sets the end heading and circling phase.
	/// </summary>
	private void set_random_moovement() {
		if (fr_randomPos > 0.6f) { //from right to bottom	
			ladybug_fly_from_pos = new Vector3(2.5f*AnimatedBG.cam_x,0,2);
			fly_to_destination = new Vector3(0, -fly_around_radius,2);	
			friends_ladybug_loop.localScale = new Vector3(-1,1,1) * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
			// Only the right entry resets the aim angle. Because this runs every frame of the
			// approach, that entry turns from 0 degrees instead of the Atan2 aim.
			fly_to_angle = Vector3.zero;
			fly_to_startAngle = 0f;
			fly_around_angle = 270f;
		}
		else if (fr_randomPos > 0.4f) { //from top to left			
			ladybug_fly_from_pos = new Vector3(0,AnimatedBG.cam_y * 1.5f,2);
			fly_to_destination = new Vector3(-fly_around_radius,0,2);
			friends_ladybug_loop.localScale = Vector3.one * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
			fly_to_startAngle = -90f;
			fly_around_angle = 180f;
		}
		else if (fr_randomPos > 0.2f) { //from left to top			
			ladybug_fly_from_pos = new Vector3(-1.5f*AnimatedBG.cam_x,0,2);
			fly_to_destination = new Vector3(0,fly_around_radius,2);
			friends_ladybug_loop.localScale = Vector3.one * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
			fly_to_startAngle = 0f;
			fly_around_angle = 90f;
		}
		else if (fr_randomPos >= 0f) { //from bottom to right
			ladybug_fly_from_pos = new Vector3(0,-1.5f*AnimatedBG.cam_y,2);
			fly_to_destination = new Vector3(-fly_around_radius,0,2);
			friends_ladybug_loop.localScale = Vector3.one * AnimatedBG.cam_scl*(AnimatedBG.is_wide?1f:0.9f);
			fly_to_startAngle = 80f;
			fly_around_angle = 180f;
		}
	}
	
	/// <summary>
	/// The radius is half the button's rendered width plus 0.7 times the friends interface's x
	/// scale, so the orbit clears the button at any interface size.
	/// </summary>
	private void set_fly_around_radius() {
		Vector3 lscale = (Interface.currentInterface as InterfaceFriends).transform.localScale;
		fly_around_radius = this.accept_button.renderer.bounds.extents.x + 0.7f*lscale.x;
	}
	
	/// <summary>
	/// Game scene timelines, both on tm_anim that CheckerOut resets. The flying ladybug leaves
	/// toward the top-right in 3 seconds and returns from the top-left during the fourth. The
	/// hiding apple shows for 4 seconds.
	/// </summary>
	private void AnimateGameMenu() {
		tm_anim +=  Time.deltaTime;
		
		if (gm_ladybug_fly.gameObject.activeSelf)  {
			// Lerp clamps its factor, so after 3 seconds this line holds the far point and the
			// next line overrides it.
			gm_ladybug_fly.localPosition = Vector3.Lerp(gm_fly_start_pos, new Vector3(AnimatedBG.cam_x *1.5f, AnimatedBG.cam_y * 3,2), tm_anim/3);
			if (tm_anim > 3f) {
				// The return starts off screen at the top-left and reaches the take-off point at 4
				// seconds. The sitting ladybug and leaf animation then come back.
				gm_ladybug_fly.localPosition = Vector3.Lerp(new Vector3(-AnimatedBG.cam_x *1.5f, AnimatedBG.cam_y * 1.5f,2), gm_fly_start_pos, tm_anim - 3);
				if (tm_anim > 4) {
					gm_ladybug_fly.gameObject.SetActive(false);
					gm_ladybug_leaf.GetChild(0).gameObject.SetActive(true);
					gm_ladybug_leaf.GetComponent<Animator>().enabled = true;
				}
			}
		}
		
		// After 4 seconds the normal apple replaces the hiding one at the same anchored spot.
		if (gm_apple_hide.gameObject.activeSelf) {
			if (tm_anim > 4f) {
				gm_apple_hide.gameObject.SetActive(false);
				gm_apple.gameObject.SetActive(true);
				gm_apple_link.SetLPosition(new Vector3(AnimatedBG.cam_x * 0.85f, -AnimatedBG.cam_y + Logic.getBounds(gm_apple.gameObject).extents.y - 0.3f*gscl, 2));
			}
		}
	}
	
	/// <summary>
	/// Ten-second main-menu cycle. From 0 to 4 seconds the ladybug crosses right to left low on
	/// screen. From 4 to 6 it waits off the left edge. From 6 to 10 it crosses back higher. The
	/// apple switches to its watching variant while the ladybug is on screen.
	/// </summary>
	private void AnimateMainMenu() {
		float temp = 0;
		climb = 1;
		ladybug_timer += Time.deltaTime;
		
		if (ladybug_timer < 4) {
			climb = ladybug_timer < 2 ? 1 : -1;
			// The low pass rises by t/3 for 2 seconds, up to 2/3, then stays at that offset until
			// it leaves.
			temp = ladybug_timer < 2 ? (ladybug_timer*climb)/3 : 2f/3;
			
			main_ladybug.localPosition = new Vector3(Mathf.Lerp(AnimatedBG.cam_x+1, -AnimatedBG.cam_x-1, ladybug_timer/4), -AnimatedBG.cam_y * (AnimatedBG.is_wide ? 0.6f : 0.5f) + temp,2);	
		}
		else if(ladybug_timer > 6) {
			// The return pass faces right. Its offset rises from 0 to 2 between 6 and 8 seconds,
			// holds at 2 until 9, then rises to 3 at 10.
			ladybug_direction = 1;
			main_ladybug.localScale = Vector3.one * AnimatedBG.cam_scl*(AnimatedBG.is_wide?0.7f:1f);
			temp = ladybug_timer < 8 ? ladybug_timer-6 : ladybug_timer < 9 ? 2 : ladybug_timer-6 - 1;
			
			main_ladybug.localPosition = new Vector3(Mathf.Lerp(-AnimatedBG.cam_x-1, AnimatedBG.cam_x+1, (ladybug_timer-6)/4), AnimatedBG.cam_y * (AnimatedBG.is_wide ? 0.2f : 0.4f)  + temp,2);
		}
		
		// Wraps the cycle: the ladybug faces left again, its legacy animation stops, and both it
		// and its body child are reset to the right edge.
		if(ladybug_timer > 10) {
			ladybug_direction = -1;
			main_ladybug.animation.Stop();
			ladybug_timer = 0;
			
			main_ladybug.localScale = new Vector3(ladybug_direction,1,1) * AnimatedBG.cam_scl*(AnimatedBG.is_wide?0.7f:1f);
			main_ladybug.transform.localPosition = new Vector3(AnimatedBG.cam_x+1,0,0);
			main_ladybug.GetChild(0).localPosition = Vector3.zero;
		}
		
		// Near the screen edges the eye is pointed straight ahead, so it stops following before
		// the apple swaps back.
		if (main_ladybug.localPosition.x < -0.9f*AnimatedBG.cam_x || main_ladybug.localPosition.x > 0.9f*AnimatedBG.cam_x) {
			main_apple_eye_l.MakeDirection(new Vector2(0,0));			
		}
		
		// Off screen, the plain apple is shown. On screen, the watching apple is shown at the same
		// spot, and on later frames its eye targets the ladybug.
		if (main_ladybug.localPosition.x < -AnimatedBG.cam_x || main_ladybug.localPosition.x > AnimatedBG.cam_x) {
			if (! main_apple.gameObject.activeSelf) {
				main_apple.gameObject.SetActive(true);
				main_apple.localScale = Vector3.one * gscl;
				main_apple.localPosition = main_apple_watch.localPosition;
				main_apple_watch.gameObject.SetActive(false);
			}
		}
		else {
			if (! main_apple_watch.gameObject.activeSelf) {
				main_apple_watch.gameObject.SetActive(true);
				main_apple_watch.localScale = Vector3.one * gscl;
				main_apple_watch.localPosition = main_apple.localPosition;
				main_apple.gameObject.SetActive(false);
			}
			else {
				main_apple_eye_l.MakeTarget(main_ladybug);
			}
		}
	}
	
	/// <summary>
	/// Worm journey through six states: fall, crawl on leaf1, fall, crawl on leaf2, fall to the
	/// ground, crawl on the ground. Once the worm is past 1.7 cam_x, a ladybug crosses from a
	/// random side, and when it exits, everything restarts from the top-left.
	/// </summary>
	private void AnimateMapMenu() {
		tm_anim += Time.deltaTime;
		
		if (ml_state == MapLineAnimationState.Leaf1_fall) {			
			worm_y_tm +=  Time.deltaTime;
			// Falls 2 cam_y per second from 1.8 cam_y. Landing compares world positions of the two
			// markers, so it follows the leaf's sway.
			worm_y_pos = AnimatedBG.cam_y*1.8f - AnimatedBG.cam_y * worm_y_tm*2;
			worm_x_pos = ml_worm.localPosition.x;

			previous_leaf1_x = leaf1_contact_point.transform.position.x;
			
			// On contact the worm is seated on the leaf marker, raised by worm_height.
			if (worm_contact_point.transform.position.y <= leaf1_contact_point.transform.position.y) {
				ml_state = MapLineAnimationState.Leaf1_moove;
				worm_y_pos = leaf1_contact_point.transform.position.y + worm_height;
			}
		}		
		if (ml_state == MapLineAnimationState.Leaf1_moove) {
			worm_x_tm += Time.deltaTime;
			// The crawl moves cam_x/4 per second. worm_x_tm continues across every crawl, so x
			// stays continuous between phases.
			worm_x_pos = -AnimatedBG.cam_x * 1.2f + AnimatedBG.cam_x * worm_x_tm/4;
			worm_y_pos = leaf1_contact_point.transform.position.y + worm_height;
			ml_worm.localPosition = new Vector3(worm_x_pos, worm_y_pos, 1.9f);
			
			// When the worm's marker passes the leaf marker's x, it drops off. leaf1_offset
			// records how far the leaf swayed since the fall, plus 0.2, and is added to the next
			// crawl.
			if (worm_contact_point.transform.position.x >= leaf1_contact_point.transform.position.x) {
				ml_state = MapLineAnimationState.leaf2_fall;
				leaf1_offset = Mathf.Abs(previous_leaf1_x - leaf1_contact_point.transform.position.x) + 0.2f;
			}
		}
		if (ml_state == MapLineAnimationState.leaf2_fall) {
			worm_y_tm +=  Time.deltaTime;
			// worm_y_tm resumes from its value at the first landing, so this fall continues from
			// about the landing height. x drifts 0.03 per frame.
			worm_y_pos = AnimatedBG.cam_y*1.8f - AnimatedBG.cam_y * worm_y_tm*2;
			worm_x_pos = ml_worm.localPosition.x + 0.03f;
			previous_leaf2_x = leaf2_contact_point.transform.position.x;
			
			if (worm_contact_point.transform.position.y <= leaf2_contact_point.transform.position.y) {
				ml_state = MapLineAnimationState.leaf2_moove;
				worm_y_pos = leaf2_contact_point.transform.position.y + worm_height;
			}
		}
		if (ml_state == MapLineAnimationState.leaf2_moove) {

			// The second leaf's layer 1 fades in over 1 second while the worm is on it.
			if (weight < 1) {
				weight +=  Time.deltaTime;
			} else {
				weight = 1;
			}
			
			ml_leaf2_animator.SetLayerWeight(1, weight);
			
			worm_x_tm += Time.deltaTime;
			worm_x_pos = -AnimatedBG.cam_x * 1.2f + AnimatedBG.cam_x * worm_x_tm/4 + leaf1_offset;
			worm_y_pos = leaf2_contact_point.transform.position.y + worm_height;
			
			if (worm_contact_point.transform.position.x >= leaf2_contact_point.transform.position.x) {
				ml_state = MapLineAnimationState.floor_fall;
			}
		}
		// Applies the phase results before the floor phases run. The final assignment below
		// applies them again.
		ml_worm.localPosition = new Vector3(worm_x_pos, worm_y_pos, 1.9f);
		
		if (ml_state == MapLineAnimationState.floor_fall) {
			worm_y_tm +=  Time.deltaTime;
			worm_y_pos = AnimatedBG.cam_y*1.8f - AnimatedBG.cam_y * worm_y_tm*2;
			worm_x_pos = ml_worm.localPosition.x + 0.03f;
			
			// The floor is the bottom edge, -cam_y, and the worm is seated on it by worm_height.
			if (worm_contact_point.transform.position.y < - AnimatedBG.cam_y) {
				ml_state = MapLineAnimationState.floor_moove;
				worm_y_pos = -AnimatedBG.cam_y + worm_height;
			}
		}
		// On the ground, the second leaf's layer fades out over 1 second, and its sway offset is
		// refreshed every frame.
		if (ml_state == MapLineAnimationState.floor_moove) {
			leaf2_offset = Mathf.Abs(previous_leaf2_x - leaf2_contact_point.transform.position.x) + 0.3f;
			
			if (weight > 0) {
				weight -=  Time.deltaTime;
			} else {
				weight = 0;
			}
			
			ml_leaf2_animator.SetLayerWeight(1, weight);
		}
		
		if (ml_state == MapLineAnimationState.floor_moove) {
			worm_x_tm += Time.deltaTime;
			worm_x_pos = -AnimatedBG.cam_x * 1.2f + AnimatedBG.cam_x * worm_x_tm/4 + leaf2_offset;
			worm_y_pos = -AnimatedBG.cam_y + worm_height;
		}
	ml_worm.localPosition = new Vector3(worm_x_pos, worm_y_pos, 1.9f);
		
		// The ladybug pass starts once the worm has crawled 1.7 cam_x to the right.
		if (ml_worm.localPosition.x > AnimatedBG.cam_x*1.7f) {
			if (! ml_ladybug.gameObject.activeSelf) {
				tm_anim = 0;
				ml_ladybug.gameObject.SetActive(true);
				// Picks a random side of ±1.2 cam_x at -0.6 cam_y. The x scale sign is set
				// opposite to that side.
				ladybug_direction = UnityEngine.Random.value > 0.5f ? 1 : -1;
				ml_ladybug.localScale = new Vector3(-ladybug_direction, 1, 1) * gscl;
				ml_ladybug.localPosition = new Vector3(ladybug_direction * 1.2f * AnimatedBG.cam_x, -AnimatedBG.cam_y * 0.6f, 1);
			} else {
				// tm_anim was already advanced at the top of the method, so during the pass it
				// grows twice per frame.
				tm_anim += Time.deltaTime;

				// Example with cam_x 7.5 and cam_y 5: the ladybug moves inward at 2 units per
				// second at the doubled rate and rises 0.67 per second. It covers the 18.75 units
				// to the far exit in about 9.4 seconds.
				ml_ladybug.localPosition = new Vector3(ladybug_direction * 1.2f * AnimatedBG.cam_x - tm_anim * ladybug_direction * AnimatedBG.cam_y/5, -AnimatedBG.cam_y * 0.6f + (tm_anim/15) * AnimatedBG.cam_y,1);
				
				// Leaving past 1.3 cam_x hides the ladybug, clears both worm clocks and puts the
				// worm back at its drop point.
				if(Mathf.Abs(ml_ladybug.localPosition.x) > AnimatedBG.cam_x*1.3f) {
					ml_ladybug.gameObject.SetActive(false);
					tm_anim = 0;
					worm_x_tm = 0;
					worm_y_tm = 0;
					ml_state = MapLineAnimationState.Leaf1_fall;
					ml_worm.localPosition = new Vector3(-AnimatedBG.cam_x*1.2f, AnimatedBG.cam_y*1.8f,1.9f);
				}
			}
		}
	}
	
	/// <summary>
	/// Pause scene. It reinstalls the static label hook every frame. While no label is chosen, the
	/// hover ladybug bobs and looks at the labels. After a choice, it returns to rest in 0.5
	/// seconds, then swaps to the flying ladybug, which carries the label off screen and calls
	/// anim_finished.
	/// </summary>
	private void AnimatePauseMenu() {
		InterfacePauseMenu.animate = delegate(Label label) {
			bool returner = false;
			// Unity's overloaded equality makes a destroyed component compare equal to null. The
			// hook then calls anim_finished directly, so the menu action still runs without
			// animation.
			if(this !=  null) {
				tm_anim = 0;
				
				anim_label = label;
				anim_labelStartPos = anim_label.gameObject.transform.localPosition;
				
				// The return lerp starts from the current hover height at x = -0.3.
				p_ladybug_p_animStartPos = new Vector3(-0.3f,p_ladybug_hover.localPosition.y,0);
				
				is_button_pressed = true;
				returner = true;
			}
			if( returner == false && InterfacePauseMenu.anim_finished != null ) InterfacePauseMenu.anim_finished(); 
		};
		
		if (is_button_pressed) {			
			// With no finish callback, the press is dropped and hovering resumes.
			if (InterfacePauseMenu.anim_finished != null) {
				tm_anim += Time.deltaTime;
				if (tm_anim < 0.5f) {
					p_ladybug_hover.localPosition = Vector3.Lerp(  p_ladybug_p_animStartPos, 
					                                               new Vector3(-0.3f,1.4f,0),
					                                               tm_anim/0.5f);
				}
				else {
					// A label to the right of centre flies right with toLeft false, and any other
					// flies left with toLeft true. The swap to the flying ladybug happens on the
					// first frame only.
					if(anim_labelStartPos.x > 0f) {
						if (p_ladybug_hover.gameObject.activeSelf) {
							p_ladybug_hover.gameObject.SetActive(false);
							p_ladybug_fly.gameObject.SetActive(true);
							p_ladybug_fly.localScale = Vector3.one * gscl /Interface.currentInterface.gameObject.transform.localScale.y * (AnimatedBG.is_wide?1.5f:1);
							Interface.toLeft = false;
						}
						// Both ladybug and label move 2 worldSpace.x per second. The ladybug
						// starts at 0.4 to the right or -1 to the left.
						p_ladybug_fly.localPosition = new Vector3(0.4f + (InterfaceCamera.worldSpace.x*(tm_anim-0.5f)*2),
						                                           1.4f,
						                                           p_ladybug_p_animStartPos.z);
						anim_label.gameObject.transform.localPosition = new Vector3(anim_labelStartPos.x + (InterfaceCamera.worldSpace.x*(tm_anim-0.5f)*2),
						                                                            anim_labelStartPos.y,
						                                                            anim_labelStartPos.z);
					} else {
						if (p_ladybug_hover.gameObject.activeSelf) {
							p_ladybug_hover.gameObject.SetActive(false);
							p_ladybug_fly.gameObject.SetActive(true);
							p_ladybug_fly.localScale = new Vector3(-1, 1, 1) * gscl /Interface.currentInterface.gameObject.transform.localScale.y* (AnimatedBG.is_wide?1.5f:1);
							Interface.toLeft = true;
						}
						p_ladybug_fly.localPosition = new Vector3(-1f - (InterfaceCamera.worldSpace.x*(tm_anim-0.5f)*2),
						                                           1.4f,
						                                           p_ladybug_p_animStartPos.z);
						anim_label.gameObject.transform.localPosition = new Vector3(anim_labelStartPos.x - (InterfaceCamera.worldSpace.x*(tm_anim-0.5f)*2),
						                                                            anim_labelStartPos.y,
						                                                            anim_labelStartPos.z);
					}
					// Finishes once the ladybug is past 1.5 worldSpace.x on wide screens or 2.5 on
					// narrow ones. It is checked every frame until the press ends.
					if(p_ladybug_fly.localPosition.x > InterfaceCamera.worldSpace.x*(AnimatedBG.is_wide?1.5f:2.5f) || p_ladybug_fly.localPosition.x < -InterfaceCamera.worldSpace.x*(AnimatedBG.is_wide?1.5f:2.5f)) InterfacePauseMenu.anim_finished();
				}

			}
			else {
				is_button_pressed = false;
			}
		}
		else {
			// Rebuilt before each hover call because ladybug_hovering clears it. When the ladybug
			// starts climbing it looks at the back label, and when it starts falling it looks at
			// the accept label.
			if (change_hover_direction == null) {
				change_hover_direction = delegate() {
					if( climb > 0 ) { 
						p_ladybug_eye_l.MakeTarget( (Interface.currentInterface as InterfacePauseMenu).backLabe.transform);
					} else { 
						p_ladybug_eye_l.MakeTarget( (Interface.currentInterface as InterfacePauseMenu).acceptLabe.transform);
					}
				};
			}
			// Bobs between 0.4 and 2.4 around 1.4, in the label parent's space, at 1 unit per
			// second.
			ladybug_hovering(p_ladybug_hover, 2.4f, 0.4f, 1.4f); 
		}
	
	}
	
	/// <summary>
	/// Profile cycle. The catapult animation runs until its worm child has gone and is above 6. A
	/// separate worm then arcs onto the leaf in 2 seconds. The leaf plays "leaf2" until its "end"
	/// state. A short pause follows, then the catapult restarts.
	/// </summary>
	private void AnimateProfileMenu() {
		tm_anim += Time.deltaTime;
		
		if (prof_state == ProfileAnimationState.catapult) {
			if (! catapult_animator.enabled) {
				catapult_animator.enabled = true;
				catapult_animator.Play("Catapult");
			}
			
			// The flying worm appears only after the catapult hides its own worm child and that
			// child's local y is at least 6.
			if (! prof_worm.gameObject.activeSelf) {
				if (! prof_catapult.GetChild(3).gameObject.activeSelf) {
					if (prof_catapult.GetChild(3).localPosition.y >= 6f) {
						prof_worm.gameObject.SetActive(true);
						prof_worm.localScale = Vector3.one*gscl;
						prof_worm.gameObject.GetComponent<Animator>().enabled = false;
						// The worm spawns at the last tracked position of the catapult's worm,
						// raised 0.2, with its animator off so the code controls it.
						prof_worm.localPosition = new Vector3(catapult_worm_last_position.x, catapult_worm_last_position.y+0.2f, 2);
				
						prof_worm_start_positon = prof_worm.localPosition;
						worm_height = prof_worm.GetChild(0).renderer.bounds.extents.y * prof_worm.localScale.x/prof_worm.lossyScale.x;
						prof_leaf_contact_point = new Vector3(prof_leaf.GetChild(5).position.x, prof_leaf.GetChild(5).position.y + worm_height,2);
						worm_y_tm = 0;
						worm_y_pos = 0;
						worm_x_pos = 0;
				
						prof_state = ProfileAnimationState.fly;
					}
				}
			}
			
			// Tracks the catapult worm's world position every frame it is visible, so the spawn
			// point matches where it vanished.
			if (prof_catapult.GetChild(3).gameObject.activeSelf) {
				catapult_worm_last_position = prof_catapult.GetChild(3).position;
			}
		}
		
		if (prof_state == ProfileAnimationState.fly) {
			worm_y_tm += Time.deltaTime;
			
			if (worm_y_tm > 2) {//worm is teleported to contact_point
				prof_leaf.GetChild(3).gameObject.SetActive(false);
				prof_worm.gameObject.SetActive(false);
				prof_leaf.GetChild(2).gameObject.SetActive(true);
				prof_leaf.GetComponent<Animator>().enabled = true;
				prof_leaf.GetComponent<Animator>().Play("leaf2");
			
				prof_state = ProfileAnimationState.top_leaf;
			}
			else {
				// The start point drifts left 2 units per second and up cam_y per second while the
				// lerp factor grows as t/2. This bends the path into an arc that lands on the
				// contact point at 2 seconds.
				prof_worm.localPosition = Vector3.Lerp(new Vector3(prof_worm_start_positon.x - (worm_y_tm*2), prof_worm_start_positon.y + AnimatedBG.cam_y * worm_y_tm, 2),
				                                       prof_leaf_contact_point,
				                                       worm_y_tm/2);
			}
		}
		
		if (prof_state == ProfileAnimationState.top_leaf) {
			worm_y_tm += Time.deltaTime;
			// worm_y_tm continues from just over 2, so the leaf animation gets at least 1 more
			// second, and then waits for its "end" state.
			if (worm_y_tm > 3) {//worm is teleported to end of leaf2
				if (prof_leaf.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("end")) {
					worm_y_tm = 0;
					tm_anim = 0;
				
					prof_leaf.GetComponent<Animator>().enabled = false;
					catapult_animator.enabled = false;
				
					prof_state = ProfileAnimationState.leaving;
				}
			}
		}
		
		// tm_anim also advances at the top of the method, so the 3-unit pause lasts about 1.5
		// seconds.
		if (prof_state == ProfileAnimationState.leaving) {
			
			tm_anim += Time.deltaTime;
			
			if (tm_anim > 3) {
				prof_state = ProfileAnimationState.catapult;
			}
		}
	}

	/// <summary>
	/// Polls both settings every frame. A change restarts that toggle's transition clock and
	/// records where its flying ladybug was. The toggle is then animated as a transition during the
	/// delay and as a steady state afterwards.
	/// </summary>
	private void AnimateSettingsMenu() {		
		
		tm_sound_anim += Time.deltaTime;
		tm_music_anim += Time.deltaTime;

		if (is_sound_on != Settings.SoundEnabled) {
			is_sound_on = Settings.SoundEnabled;
			
			on_change_sound_pos = ladybug_sound_on.localPosition;
			tm_sound_anim = 0;
		}		
		
		if (is_music_on != Settings.MusicEnabled) {
			is_music_on = Settings.MusicEnabled;
			
			on_change_music_pos = ladybug_music_on.localPosition;
			tm_music_anim = 0;
		}
	
		animate_sound(tm_sound_anim);		
		animate_music(tm_music_anim);
		
	}
	
	/// <summary>
	/// During the first 0.4 seconds the transition runs with progress 0..1. After that the steady
	/// state is applied.
	/// </summary>
	private	void animate_sound(float timer) {
		if (timer < change_state_delay) {
			change_state_anim(is_sound_on, ladybug_sound_off, ladybug_sound_on, leaf_sound, on_change_sound_pos, timer/change_state_delay);
		} else {
			state_changed_anim(is_sound_on, ladybug_sound_off, ladybug_sound_on, leaf_sound);		
		}
	}
	
	/// <summary>
	/// Same as animate_sound for the music toggle. Its literal 0.4 threshold equals
	/// change_state_delay.
	/// </summary>
	private void animate_music(float timer) {
		if (timer < 0.4f) {
			change_state_anim(is_music_on, ladybug_music_off, ladybug_music_on, leaf_music, on_change_music_pos ,timer/change_state_delay);
		} else {
			state_changed_anim(is_music_on, ladybug_music_off, ladybug_music_on, leaf_music);		
		}
	}
	
	/// <summary>
	/// Transition for one toggle. Turning on swaps to the flying ladybug and lifts it from just
	/// above the seat to ±0.7 cam_x, staying on its leaf's side. Turning off resets that side's
	/// hover offset and lerps the flyer back above the seat.
	/// </summary>
	private void change_state_anim(bool state, Transform off, Transform on, Transform leaf, Vector3 on_change_pos, float timer) {
		if (state == true) {
			if (! on.gameObject.activeSelf) {
				on.gameObject.SetActive(true);
				// The flyer faces away from its leaf's side. Its leaf slows its swing to 0.2 and
				// swaps child 0 for child 1.
				on.localScale = new Vector3(leaf.localPosition.x<0?1:-1, 1, 1) * gscl;
				off.gameObject.SetActive(false);
				leaf.animation["settings_leaf_swing"].speed = 0.2f;
				leaf.GetChild(0).gameObject.SetActive(false);
				leaf.GetChild(1).gameObject.SetActive(true);
			} 
			if (! off.gameObject.activeSelf) {
				on.localPosition = Vector3.Lerp(new Vector3(off.position.x,off.position.y + 0.1f*AnimatedBG.cam_y,2),
				                                new Vector3((leaf.localPosition.x<0 ? -0.7f : 0.7f)*AnimatedBG.cam_x, off.position.y + 0.2f*AnimatedBG.cam_y,2), 
				                                timer );
			}
		} else {
			// The left leaf, music, uses ladybug_hover_height and the right leaf, sound, uses the
			// clone. Zeroing the offset makes the next hover start from its base height.
			if (leaf.localPosition.x < 0) {
				ladybug_hover_height = 0;
			} else {
				ladybug_hover_height_clone = 0;
			}
			
			if (on.gameObject.activeSelf) {
				on.localPosition = Vector3.Lerp(on_change_pos,
				                                new Vector3(off.position.x,off.position.y + 0.1f*AnimatedBG.cam_y,2), 
				                                timer );
			}
		}
	}

	
	/// <summary>
	/// Steady state for one toggle. When on, the flyer bobs between 0.15 and 0.25 cam_y above the
	/// seat at half speed. When off, the sitting ladybug, leaf child 0 and the 0.5 swing speed are
	/// restored once.
	/// </summary>
	private void state_changed_anim(bool state, Transform off, Transform on, Transform leaf) {
		if (state == true) {
			if (on.gameObject.activeSelf) {
				if (leaf.localPosition.x < 0) {
					ladybug_hovering(on, off.position.y + 0.25f*AnimatedBG.cam_y, off.position.y + 0.15f  * AnimatedBG.cam_y, off.position.y + 0.2f*AnimatedBG.cam_y, 2f);
				} else { 
					ladybug_hovering_clone(on, off.position.y + 0.25f*AnimatedBG.cam_y, off.position.y + 0.15f  * AnimatedBG.cam_y, off.position.y + 0.2f*AnimatedBG.cam_y, 2f);
				}
			}
		} else {
			if (on.gameObject.activeSelf) {
				on.gameObject.SetActive(false);
				off.gameObject.SetActive(true);
				leaf.GetChild(1).gameObject.SetActive(false);
				leaf.GetChild(0).gameObject.SetActive(true);
				leaf.animation["settings_leaf_swing"].speed = 0.5f;
			}
		}
		
	}
	
	/// <summary>
	/// Seven-second win loop. At 1 to 2 seconds the ladybug lifts off leaf1. From 2 to 6 it hovers
	/// while all scenery scrolls left. From 5 seconds on it is also pushed right. From 6 to 7 it
	/// sits again while the leaves and apple slide back into place.
	/// </summary>
	private void AnimateWinMenu() {		
		tm_anim += Time.deltaTime;
		
		// Only resets the clock. The frame's other work resumes on the next frame.
		if (tm_anim > 7) {//Restart animation			
			tm_anim = 0;
		}
		else if (tm_anim > 6) {  
			// Restores the sitting ladybug, slides leaf1 and leaf2 in from -3 cam_x and the apple
			// in from 2 cam_x over 1 second, and snaps the rest to their starts.
			if (win_ladybug_fly.gameObject.activeSelf) {
				win_ladybug_fly.gameObject.SetActive(false);
				win_ladybug_sit.gameObject.SetActive(true);
			}
			win_leaf1.localPosition = Vector3.Lerp(new Vector3(3f*-AnimatedBG.cam_x, AnimatedBG.is_wide ? -0.1f : AnimatedBG.cam_y * 0.5f, 15),    
			                                       win_leaf1_start_pos , 
			                                       (tm_anim - 6));
			win_leaf2.localPosition = Vector3.Lerp(new Vector3(3f*-AnimatedBG.cam_x, AnimatedBG.is_wide ? 0.5f : AnimatedBG.cam_y * 2, 2),  win_leaf2_start_pos ,(tm_anim - 6));
			win_apple.localPosition = Vector3.Lerp(new Vector3(AnimatedBG.cam_x*2, -AnimatedBG.cam_y+Logic.getBounds(win_apple.gameObject).extents.y-0.3f*gscl, 2),  win_apple_start_pos ,(tm_anim - 6));
			win_flower1.localPosition = win_flower1_start_pos;
			win_flower2.localPosition = win_flower2_start_pos;
			win_snail1.localPosition = win_snail1_start_pos;
			win_snail2.localPosition = win_snail2_start_pos;
			win_snail3.localPosition = win_snail3_start_pos;
			win_snail4.localPosition = win_snail4_start_pos;
			
		}
		else if (tm_anim > 2) {
			// Bobs between 0.8 and 0.9 cam_y around 0.85 cam_y.
			ladybug_hovering(win_ladybug_fly, AnimatedBG.cam_y * 0.9f, AnimatedBG.cam_y * 0.8f, AnimatedBG.cam_y * 0.85f);
			
			// Scroll step per frame, so speed depends on frame rate. At 60 frames per second, 4
			// seconds move every prop 9.6 cam_x.
			float addPast = 0.04f; 
			
			win_leaf1.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_leaf2.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_apple.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_flower1.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_flower2.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_snail1.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_snail2.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_snail3.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			win_snail4.localPosition -= new Vector3(AnimatedBG.cam_x*addPast,0,0);
			
		}
		else if (tm_anim > 1) {
			// Runs once: swaps in the flying ladybug at the seat's world position, zeroes the
			// hover offset and plays the leaf's eye clip.
			if (win_ladybug_sit.gameObject.activeSelf) {
				win_ladybug_sit.gameObject.SetActive(false);
				win_ladybug_fly.gameObject.SetActive(true);
				win_ladybug_fly.localScale = Vector3.one * gscl;
				ladybug_fly_from_pos = win_ladybug_sit.position; 
				ladybug_hover_height = 0;
				win_leaf1.GetChild(0).animation.Play("leaf1_flew");//animate watching eyes
				
			}
			win_ladybug_fly.localPosition = Vector3.Lerp(ladybug_fly_from_pos, new Vector3(0, AnimatedBG.cam_y * 0.85f, 2), tm_anim - 1);
		}
		
		// Adds a growing step each frame, from 0 up to 1.5 cam_x at 7 seconds, so the ladybug
		// accelerates off to the right.
		if (tm_anim > 5) {
			win_ladybug_fly.localPosition += new Vector3(Mathf.Lerp(0, AnimatedBG.cam_x * 1.5f, (tm_anim - 5)/2), 0, 0);
		}		
	}
	
	//animations
	private void ladybug_hovering(Transform ladybug, float max_height, float min_height, float start_height, float deceleration = 1) {
		// Bobs a transform vertically. It reverses climb when y leaves the min..max range,
		// accumulates the shared offset at 1/deceleration units per second, and sets y to
		// start_height plus that offset with z 2. The reversal comes one frame late, so y can
		// overshoot slightly. The callback is cleared at the end, so a caller must set it again
		// before every call.
		if (ladybug.localPosition.y > max_height) {
			climb = -1f;
			if(change_hover_direction != null) change_hover_direction();
		}
		if (ladybug.localPosition.y < min_height) {
			climb = 1f;
			if(change_hover_direction != null) change_hover_direction();
		}

		ladybug_hover_height += Time.deltaTime * climb / deceleration;
		
		ladybug.localPosition = new Vector3(ladybug.localPosition.x, start_height + ladybug_hover_height,2);
		
		// Clearing here means change_hover_direction only fires for the caller that set it just
		// before this call.
		change_hover_direction = null;
	}
	
	/// <summary>
	/// Same as ladybug_hovering but accumulates ladybug_hover_height_clone. A second ladybug can
	/// then hover with its own offset, though climb is still shared.
	/// </summary>
	private void ladybug_hovering_clone(Transform ladybug, float max_height, float min_height, float start_height, float deceleration = 1) {
		if (ladybug.localPosition.y > max_height) {
			climb = -1f;
			if(change_hover_direction != null) change_hover_direction();
		}
		if (ladybug.localPosition.y < min_height) {
			climb = 1f;
			if(change_hover_direction != null) change_hover_direction();
		}
		
		ladybug_hover_height_clone += Time.deltaTime * climb / deceleration;
		
		ladybug.localPosition = new Vector3(ladybug.localPosition.x, start_height + ladybug_hover_height_clone, 2);
		
		change_hover_direction = null;
	}
	
	//Delegates
	public float ladyBugAppearing(AnimatedBG.TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK ){
		// The incoming dirK is ignored and taken from the ladybug's facing, the sign of its x
		// scale. It is negated when leaving, and the shift uses 1.2 times the camera width with
		// curve parameter 0.5.
		dirK = lnk.obj.localScale.x < 0 ? -1 : 1;
		
		if (directionOut) {
			dirK = -dirK;
		}
		
		float returner = AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.5f) * cam_2x * 1.2f * dirK;
		
		return returner;
	}
	
	/// <summary>
	/// Shifts a prop out toward the side of the screen it sits on, from the sign of f_pos.x. The
	/// curve parameter is 0.3 + 0.09 k2, where k2 is cam_y/cam_x on wide screens and 1 otherwise.
	/// Example: 7.5 by 5 gives 0.36, and portrait gives 0.39.
	/// </summary>
	public float leafAppearing(AnimatedBG.TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK) {
		dirK = lnk.f_pos.x < 0 ? -1 : 1;
		float k2 = AnimatedBG.is_wide ? AnimatedBG.cam_y/AnimatedBG.cam_x : 1;
		
		float returner = AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.3f + 0.09f * k2) * cam_2x * dirK;
		
		return returner;
	}
	
	/// <summary>
	/// Same side-based shift and curve as leafAppearing, used for the snails.
	/// </summary>
	public float snailAppearing(AnimatedBG.TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK) {
		dirK = lnk.f_pos.x < 0 ? -1 : 1;
		float k2 = AnimatedBG.is_wide ? AnimatedBG.cam_y/AnimatedBG.cam_x : 1;
		
		float returner = AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.3f + 0.09f * k2) * cam_2x * dirK;
		
		return returner;
	}
	
	/// <summary>
	/// Same side-based shift and curve as leafAppearing, used for the profile worm.
	/// </summary>
	public float wormAppearing(AnimatedBG.TransLink lnk,float yk, float tk, bool directionOut, float cam_2x, float dirK) {
		dirK = lnk.f_pos.x < 0 ? -1 : 1;
		float k2 = AnimatedBG.is_wide ? AnimatedBG.cam_y/AnimatedBG.cam_x : 1;
		
		float returner = AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.3f + 0.09f * k2) * cam_2x * dirK;
		
		return returner;
	}
	
	void OnGUI() {
	}
	
	/// <summary>
	/// Buy-life phases. They run coming, convergence, flight and leaving, then return to coming
	/// when the snail leaves the screen.
	/// </summary>
	private enum BuyLifeAnimationState {
		coming = 0,
		convergence = 1,
		flight = 2,
		leaving = 3,
	}
	
	/// <summary>
	/// Friends loop phases, cycling from start through fly_to_button and fly_around_button to
	/// fly_away, then back to start.
	/// </summary>
	private enum FriendsAnimationState {
		start = 0,
		fly_to_button = 1,
		fly_around_button = 2,
		fly_away = 3,
	}
	
	/// <summary>
	/// Map-line worm phases, in order. After floor_moove and the ladybug pass, the cycle returns to
	/// Leaf1_fall.
	/// </summary>
	private enum MapLineAnimationState {
		Leaf1_fall = 0,
		Leaf1_moove = 1,
		leaf2_fall = 2,
		leaf2_moove = 3,
		floor_fall = 4,
		floor_moove = 5,
	}
	
	/// <summary>
	/// Profile phases, cycling catapult, fly, top_leaf and leaving, then back to catapult.
	/// </summary>
	private enum ProfileAnimationState {
		catapult = 0,
		fly = 1,
		top_leaf = 2,
		leaving = 3,
	}
}
