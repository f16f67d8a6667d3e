/*
 * Builds a purchase screen that shows catalog items as a vertical column of icons with price
 * labels, lets the user scroll or tap to pick one, and sends the chosen item to the purchase call.
 * Start builds the back button and guide lines, then waits for the catalogs to load before
 * StartOnCatalogsLoad builds the item column and sets is_started. Each frame, Update turns changes
 * in the scroll value into MBallWave waves and offsets every item by the wave transposition. Once
 * the centre stops moving, it sets cval from the scroll value and refreshes the label and price
 * through UpdateSelectedBlob. Back navigation waits for the life counter to update before running
 * action_back or opening the main menu.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using WinPlugin;

/// <summary>
/// Uses inherited state such as whk, wX, wY, is_wide, animator, toLeft/fromLeft and is_started; whk
/// converts screen units into this object's local scale.
/// </summary>
public class InterfaceBuyLife : Interface {
	const float map_size = 1.2f;
	const float infc_shift = 1.0f;
	public const float sz_map_ltl = 0.8f;
	public const float sz_map_big = 1.1f;
	const float ifc_lbord = 0.3f;
	const float ifc_rbord = 1.3f;
	/// <summary>
	/// Local x of the left text column, recomputed in UpdateAspect from the screen width.
	/// </summary>
	float dposx = 0;

	Label lb_buy;
	Label lb_cost;
	bool show_subscribtion = false;
	string already_purchased;

	Sprite checkerIcon;
	GameObject heartIcon;

	Label lb_back;

	Transform preview_point;

	Sprite sp_wline;
	Transform t_wline;
	/// <summary>
	/// map, lb_price, map_vpos and map_dump are parallel arrays indexed by purchase index and sized
	/// to purch_cnt in StartOnCatalogsLoad.
	/// </summary>
	GameObject [] map;
	Label [] lb_price;
	/// <summary>
	/// Base positions before the wave offset: y is -555 (off screen) until the intro countdown
	/// ends, then k*mp_dist.
	/// </summary>
	Vector3 [] map_vpos;
	float [] map_dump;
	Material mat_map_un;
	Material mat_buy_heart;
	Sprite sp_hline;
	Sprite sp_selected;
	float tm_spselected_anim = 0;
	Vector3 p_spselected_anim;


	Scrolll scroll;
	ButtonCollider scrollBCol;
  
	/// <summary>
	/// Last scroll value handled by Update; the difference from scroll.val drives the waves.
	/// </summary>
	float sh_val = 0;
	/// <summary>
	/// Intro countdown in seconds; items stay parked off screen until it reaches zero.
	/// </summary>
	float tm_anim_coming = 0;
	bool is_anim_comed;
	bool hide_buy_label = false;
	float tm_bet_blink;
	/// <summary>
	/// A positive value counts down from 1 to 0 to slide the labels in; a negative value counts up,
	/// then jumps to 1 to restart the slide-in.
	/// </summary>
	float tm_switch_label = 0;
	MBallWave crwave;
	bool is_wave_went = false;

	/// <summary>
	/// Read once in Start to pick the back label text, then cleared.
	/// </summary>
	public static bool is_back2main_menu = false;

	public delegate void Action();

	public static Action action_back;
	public static Action action_complete;

	/// <summary>
	/// Chooses the initial item: 0 selects index 4, 1 selects 5 and 2 selects 6; Start resets it to
	/// 0, so it affects one opening only.
	/// </summary>
	public static int scrollType = 0;

	LifeCounter lifeCounter;

	/// <summary>
	/// Selected purchase index, -1 until the catalogs load, so ApplySelected skips the purchase
	/// before then.
	/// </summary>
	int cval = -1;
	int purch_cnt;

	int id_spselected = -1;
	/// <summary>
	/// Vertical spacing between items in world units; it also divides the camera height passed to
	/// MBallWave.initialize.
	/// </summary>
	static float mp_dist = 1.8f;

	public static int scrollIndex = 5;

	/// <summary>
	/// Drag handler assigned to scrollBCol.watch. It is ignored until the intro ends, keeps
	/// scroll.is_control true from Began until Ended/Canceled, and adds the raw vertical drag delta
	/// to scroll.val.
	/// </summary>
	void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase) {
		
		if (!is_anim_comed) return;
		
		if (_phase == TouchPhase.Began) {
			scroll.is_control = true;
		}
		if (_is_moved) {
			float py = _dpos.y;
			scroll.val += py;
		}
		if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) {
			scroll.is_control = false;
		}
	}

	/// <summary>
	/// Items whose name contains "matches" are refused while a match subscription is active, or
	/// when Matches equals 10 and the item is not a subscription. Both refusals return before the
	/// button sound plays.
	/// </summary>
	void ApplySelected() {
		if(cval > -1)
		{
			if(Catalogs.Purchases.name[cval].Contains("matches"))
			{
				if(Settings.match_subscribtion > 0)
				{
					// The message is only restarted once its timer has run out, so repeated taps
					// don't keep resetting it.
					if(LabelBehaviour.instance.tm_lbmessage <= 0)
					{
						LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
						LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_ALREADY_SUBSCRIBED_2");
						LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_ALREADY_SUBSCRIBED_1");
					}
					return;
				}
				else if(Settings.Matches == 10 && !(Catalogs.Purchases.name[cval].Contains("subscr")))
				{
					if(LabelBehaviour.instance.tm_lbmessage <= 0)
					{
						LabelBehaviour.instance.tm_lbmessage = LabelBehaviour.instance.tm0_lbmessage;
						LabelBehaviour.instance.str_lbmessage1 = Localization.GetString("_LIVES_MAX_2");
						LabelBehaviour.instance.str_lbmessage2 = Localization.GetString("_LIVES_MAX_1");
					}
					return;
				}
			}

			Debug.Log("Buy "+Catalogs.Purchases.name[cval]);
			World.TryToPurchase(Catalogs.Purchases.name[cval]);
		}
		SoundEffects.menuButton.Play();
	}

	/// <summary>
	/// Does nothing unless action_complete is set; otherwise it sends the completion callback
	/// through the normal back path so it also waits for the life counter.
	/// </summary>
	public static void ReturnToMainMenuWithComplete()
	{
		if (action_complete != null) {
			action_back = action_complete;
			ReturnToMainMenuBack();
		}
	}

	/// <summary>
	/// Needs the current interface to be this screen, because it reaches lifeCounter through a cast
	/// of currentInterface.
	/// </summary>
	public static void ReturnToMainMenuBack()
	{
		SoundEffects.menuButton.Play();

			(Interface.currentInterface as InterfaceBuyLife).lifeCounter.waitUntilUpdateLife(() => {
				if (action_back != null) {
					action_back(); 
				} else {
					// Sets the transition direction so the main menu comes in from the left.
					toLeft = false;
					fromLeft = true;
					InterfaceMainMenu.OpenMainMenu();
				}
			});
	}

	/// <summary>
	/// Tap handler for an item, where btag is the item index. Setting scroll.val lets Update start
	/// a wave toward that item; if a wave is already moving, the selection is settled when it
	/// stops.
	/// </summary>
	void ScrollToMap(int btag) {
		float dpos = MBallWave.pos_final();
		scroll.val = btag;

		if(MBallWave.is_moving) {
			is_wave_went = true;
		}
	}

	void Start() {
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = fromLeft;

		// Maps scrollType to the item selected when the intro ends.
		switch (scrollType) {
			case 0:
				scrollIndex = 4;
				scrollType = 0;
				break;
			case 1:
				scrollIndex = 5;
				scrollType = 0;
				break;
			case 2:
				scrollIndex = 6;
				scrollType = 0;
				break;
		}

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;

		string s;
		
		if(is_back2main_menu) {
			s = Localization.GetString("_MENU");
		} else {
			s = Localization.GetString("_OUT_BACK");
		}
		
		is_back2main_menu = false;
		lb_back = CreateLabel(8, new Vector3(-1f, 1.0f, 0), s, 0.1f, TextAnchor.MiddleLeft, "label");
		GameObject gcb = Utils.CreateGameObject(lb_back.transform, new Vector3(0, 0, 0), "lb_back");
		// The wide collider on the back label calls ReturnToMainMenuBack and tints the label on
		// hover.
		ButtonCollider.AddToObject(gcb, new Vector3(3, 1f, 1f), ReturnToMainMenuBack, 
		                           (bool hover) => { SetButtonColor(lb_back, hover); });
		
		// Anchor on pivot 4 that holds the vertical line sp_wline and the horizontal line;
		// t_wline, a child of sp_wline, holds every item.
		preview_point = new GameObject("preview").transform;
		preview_point.gameObject.layer = 8;
		preview_point.parent = animator.pivots[4].transform;
		preview_point.localPosition = new Vector3(0, 2f, map_size);
		
		sp_wline = Sprite.Create(preview_point, new Vector3(2.5f, 0, 0), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_wline.SetColor(new Color(1f, 1f, 1f, .999f));
		
		t_wline = new GameObject("t_wline").transform; t_wline.gameObject.layer = 8;
		t_wline.parent = sp_wline.transform;
		t_wline.localPosition = new Vector3(0, 0, -0.2f);
		
		sp_hline = Sprite.Create(preview_point, new Vector3(2.5f, 0, map_size), new Vector2(5.5f, 0.05f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_hline.SetPivot(new Vector2(0, 0.5f));
		sp_hline.SetColor(new Color(1f, 1f, 1f, .999f));
		
		// Placed at x 555, far outside the view.
		sp_selected = Sprite.Create(t_wline, new Vector3(555f, 0, map_size), Vector2.one, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		sp_selected.SetColor(new Color(1f, 1f, 1f, 1f));

		// Item building is deferred until the catalogs exist; the hover overlay covers the wait
		// and is hidden again in StartOnCatalogsLoad.
		Catalogs.CallOnLoad(StartOnCatalogsLoad);

		if(!Catalogs.is_loaded)
			HoverInterface.Showing(true);
	}

	void StartOnCatalogsLoad() {
		// Catalogs may finish loading after another screen has replaced this one, so building
		// stops in that case.
		if(currentInterface == null || !(currentInterface is InterfaceBuyLife)) { Debug.Log("current Interface is not Interface Buy Life!"); return; }
		HoverInterface.Showing(false);
		float t_size = 0.11f;

		purch_cnt = Catalogs.Purchases.cnt;
		cval = 0;

		// The main label triggers ApplySelected; hover tinting is suppressed while the message
		// timer is between 1 and 4.
		LabelBehaviour.SetLabel("Select", "", ApplySelected, (bool hover) => { 
			if(LabelBehaviour.instance.tm_lbmessage < 1 || LabelBehaviour.instance.tm_lbmessage > 4)
				SetButtonColor(LabelBehaviour.instance.mainLabel, hover);
		}, this);

		LabelBehaviour.instance.dposx = dposx;//shift label
		LabelBehaviour.instance.need_control_text_size = true;

		lb_buy = CreateLabel(5, new Vector3(0, -1f, 0), "bet", 0.1f, TextAnchor.MiddleLeft, "lb_buy");
		lb_cost = CreateLabel(6, new Vector3(0, -1.8f, 0), "cost", 0.1f, TextAnchor.MiddleLeft, "lb_cost");
		

		// Both icons are children of the main label; Update enables one of them depending on
		// whether the selected item is "matches" or "checkers".
		checkerIcon = Sprite.Create(LabelBehaviour.instance.mainLabel.transform, Vector2.one * 0.4f, Resources.Load("Materials/heart") as Material, "checkerIcon");
		heartIcon = new GameObject("heartIcon");
		heartIcon.transform.parent = LabelBehaviour.instance.mainLabel.transform;
		heartIcon.layer = 8;
		mat_buy_heart = new Material(Resources.Load<Material>("Materials/checker"));
		Sprite sp_hole = Sprite.Create(heartIcon.transform, 0.71000004f * 0.65f * Vector3.one, mat_buy_heart, "sp_hole");
		Sprite sp_ring = Sprite.Create(heartIcon.transform, sz_map_ltl * 0.65f * Vector3.one, Resources.Load("Materials/checker") as Material, "sp_ring");
		Sprite sp_icon = Sprite.Create(heartIcon.transform, sz_map_ltl * 0.6f * 0.65f * Vector3.one, Resources.Load<Material>("Materials/match_heart"), "sp_icon");
		sp_hole.transform.localPosition = new Vector3(0, 0, -0.1f);
		sp_ring.transform.localPosition = new Vector3(0, 0, 0);
		sp_icon.transform.localPosition = new Vector3(0, -0.015f, -0.1f);
		checkerIcon.transform.localPosition = new Vector3(sz_map_big, 0.1f, 0);
		heartIcon.transform.localPosition = new Vector3(sz_map_big, 0.1f, 0);

		// Update casts scroll.val to int as an item index, so the scroll gets purch_cnt-1 snap
		// steps; for example, 6 purchases give 5 steps, for indexes 0 to 5.
		scroll = Scrolll.create(sp_wline.transform, purch_cnt-1, 0, 0);
		scroll.snap_steps = purch_cnt-1;
		scroll.transform.localPosition = new Vector3(0,0,0);
		scroll.exc_top = ifc_lbord; scroll.exc_bottom = ifc_lbord;

		// Tall collider over the column; is_onlybutton is false and scroll_move watches it, so
		// drags reach the scroll.
		scrollBCol = ButtonCollider.AddToObject(scroll.gameObject, new Vector3(4.5f, 20f, 1), null, null);
		scrollBCol.is_onlybutton = false;
		scrollBCol.watch = scroll_move;

		MBallWave.initialize(purch_cnt, () => InterfaceCamera.worldSpace.y / mp_dist);

		map = new GameObject[purch_cnt];
		lb_price = new Label[purch_cnt];
		map_vpos = new Vector3[purch_cnt];
		map_dump = new float[purch_cnt];
		
		if(mat_map_un == null) {
			mat_map_un = new Material(Resources.Load("Materials/checker") as Material);
		}

		// Each item starts parked at y -555 and gets a tap collider that passes k to ScrollToMap.
		for(int k = 0; k < purch_cnt; k++) {
			map[k] = new GameObject("map");
			map[k].transform.parent = t_wline;
			map[k].layer = 8;
			map[k].transform.localPosition = new Vector3(0, -555f, -0.1f);
			ButtonCollider.AddToObject(map[k], Vector3.one, ScrollToMap,k,null);
				string typetext = string.Empty;
			// "subscr" is checked first, so a name containing both words is labelled in days.
			if(Catalogs.Purchases.name[k].Contains("subscr"))
			{
				typetext = " " + Localization.GetString("_DAYS");
			}
			else if(Catalogs.Purchases.name[k].Contains("matches"))
			{
				typetext = " " + Localization.GetString("_LIFES");
			}
			lb_price[k] = Label.Create(map[k].transform, new Vector3(-0.5f, -0.08f, 0), string.Empty + Catalogs.Purchases.amount[k] + typetext, 0.09f, "lb_prize");
			lb_price[k].SetAnchor(TextAnchor.MiddleRight);
			lb_price[k].SetColor(Settings.buttonColor);
 
			// Every hole shares mat_map_un, which Update tints with the background colour each
			// frame. "matches" items get a ring and heart, "checkers" items get a chip ring and
			// star, and any other item keeps only the hole.
			sp_hole = Sprite.Create(map[k].transform, Vector2.one * 0.71000004f, mat_map_un, "sp_hole");
			
			if(Catalogs.Purchases.name[k].Contains("matches")) {
				sp_ring = Sprite.Create(map[k].transform, Vector2.one * sz_map_ltl, Resources.Load("Materials/checker") as Material, "sp_ring");
				sp_ring.transform.localPosition = new Vector3(0, 0, 0);

				sp_icon = Sprite.Create(map[k].transform, sz_map_ltl * 0.6f * Vector3.one, Resources.Load<Material>("Materials/match_heart"), "sp_icon");
				sp_icon.transform.localPosition = new Vector3(0, -0.04f, -0.1f);
				sp_hole.transform.localPosition = new Vector3(0, 0, -0.1f);
			} else if(Catalogs.Purchases.name[k].Contains("checkers")) {
				sp_ring = Sprite.Create(map[k].transform, 0.71000004f * Vector3.one, Resources.Load("Materials/chipRing") as Material, "sp_ring");
				sp_ring.transform.localPosition = new Vector3(0, 0, 0);
				
				sp_icon = Sprite.Create(map[k].transform, (0.71000004f / 1.8f) * Vector3.one, Resources.Load<Material>("Materials/chipStar"), "sp_icon");
				sp_icon.transform.localPosition = new Vector3(0, 0.01633f, -0.1f);
				sp_hole.transform.localPosition = new Vector3(0, 0, 0.1f);
			}
			map_vpos[k] = new Vector3(0, -555f, 0);
			map_dump[k] = 0;
		}

		// The intro lasts sz_map_ltl seconds, which is 0.8.
		tm_anim_coming = sz_map_ltl;
		is_anim_comed = false;

		UpdateAspect();

		// Moves the cost label far off screen after UpdateAspect placed it; the slide-in in Update
		// brings it back.
		lb_cost.transform.localPosition = 555f * Vector3.one;

		// Enables Update, which depends on everything built above.
		is_started = true;
	}
	
	/// <summary>
	/// Static callbacks are cleared so the next opening doesn't reuse them. The object is destroyed
	/// only after the exit animation finishes, and the shared wave state is reset.
	/// </summary>
	public override void Clear() {
		action_back = null;
		action_complete = null;

		HoverInterface.Showing(false);

		animator.PlayToEnd(delegate() {
			Destroy(gameObject);
		}, toLeft);

		MBallWave.Clear();
	}
	
	/// <summary>
	/// Needs lb_buy, lb_back and scrollBCol to exist. dposx = ifc_lbord - wX/whk, so for wX/whk = 3
	/// the text column sits at x -2.7.
	/// </summary>
	public override void UpdateAspect() {
		transform.localScale = Vector3.one * whk;
		
		dposx = ifc_lbord - wX/whk;
		
		lb_buy.transform.localPosition = new Vector3(dposx, 4.0f, 0);
		lb_cost.transform.localPosition = new Vector3(dposx, 5.2f, 0);

		if(LabelBehaviour.instance != null) LabelBehaviour.instance.dposx = dposx;

		if(lifeCounter != null) {
			lifeCounter.transform.localPosition = new Vector3(dposx+ifc_lbord/whk, wY/whk-6-0.5f, 0);
		}
		
		lb_back.transform.localPosition = new Vector3(dposx, 10.4f - wY/whk, 0);
		if(LabelBehaviour.instance != null) {
			if(is_wide) {
				LabelBehaviour.instance.text_size_message = 0.1f;
				LabelBehaviour.instance.text_size_button = 0.13f;
			} else {
				LabelBehaviour.instance.text_size_button = 0.13f;
			}

			LabelBehaviour.instance.mainLabel.transform.localPosition = new Vector3(dposx, 4.0f, 0);
		}

		sp_wline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0, 0);
		sp_hline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0, 0.5f);

		// The width is (wX/whk*4/3 - 1.3)*2; for wX/whk = 3 that gives (4 - 1.3)*2 = 5.4.
		scrollBCol.SetSize(new Vector3((wX/whk * 4f/3f - ifc_rbord)*2, 20f, 1));
	}
	
	void Update() {
		// Materials are tinted before the is_started check, so the colour also follows the
		// background while loading.
		Color mat_col = ColoredBackground.GetCurrentColor();
		if(mat_map_un != null) mat_map_un.color = mat_col;
		if(mat_buy_heart != null) mat_buy_heart.color = mat_col;

		if(!is_started) return;
		
		if(LabelBehaviour.instance != null && LabelBehaviour.instance.tm_lbmessage > 0)
		{
			// While the message timer is strictly between 1 and 4, the price, cost and icons are
			// hidden; below 0.5 they are shown again.
			if(LabelBehaviour.instance.tm_lbmessage > 1 && LabelBehaviour.instance.tm_lbmessage < 4)
			{
				if(lb_buy.visible)
					lb_buy.visible = false;
				if(lb_cost.visible)
					lb_cost.visible = false;
				if(checkerIcon.visible)
					checkerIcon.visible = false;
				if(heartIcon.activeSelf)
					heartIcon.SetActive(false);
			}

			if(LabelBehaviour.instance.tm_lbmessage < 0.5)
			{
				if(!lb_buy.visible)
					lb_buy.visible = true;
				if(!lb_cost.visible)
					lb_cost.visible = true;
				if(!checkerIcon.visible)
					checkerIcon.visible = true;
				if(!heartIcon.activeSelf)
					heartIcon.SetActive(true);
			}
		}
		else {
			// With no message showing, the icon matches the selected item's type.
			if(Catalogs.Purchases.name[cval].Contains("matches"))
			{
				if(checkerIcon.enabled)
					checkerIcon.enabled = false;
				if(!heartIcon.activeSelf)
					heartIcon.SetActive(true);
			}
			else if(Catalogs.Purchases.name[cval].Contains("checkers"))
			{
				if(!checkerIcon.enabled)
					checkerIcon.enabled = true;
				if(heartIcon.activeSelf)
					heartIcon.SetActive(false);
			}
		}

		if(checkerIcon != null)
		{
			// Puts the icon just right of the main label's rendered width plus a margin, divided
			// by whk to turn it into local units.
			checkerIcon.transform.localPosition = new Vector3(LabelBehaviour.instance.mainLabel.renderer.bounds.size.x+ifc_lbord*whk, 0.1f, 0) / whk;
		}

		if(heartIcon != null)
		{
			heartIcon.transform.localPosition = new Vector3(LabelBehaviour.instance.mainLabel.renderer.bounds.size.x+ifc_lbord*whk, 0.1f, 0) / whk;
		}

		float _mv = scroll.val;

		if(sh_val != _mv) {
			float distance = _mv - sh_val;
			// A new wave starts when there is none, the last one has finished, or the direction
			// reverses; otherwise the current wave grows. For example, sh_val 2 to val 3 gives
			// distance 1, which adds 1 to a positive wsize.
			if(crwave == null || crwave.is_finished || (distance < 0 && crwave.wsize > 0 || distance > 0 && crwave.wsize < 0)) {
				if(crwave != null) crwave.is_released = true;

				crwave = MBallWave.LetTheWave(distance);

				// Only the first wave of a move switches the label: the first time it just sets
				// hide_buy_label, and later moves start the slide-out with -1.
				if(!is_wave_went) {
					if(is_anim_comed) {
						if(hide_buy_label) {
							tm_switch_label = -1;
						} else {
							hide_buy_label = true;
						}
					}
					is_wave_went = true;
				}
			} else {
				crwave.is_released = false;
				crwave.SetSize(crwave.wsize + distance);
			}

			sh_val = _mv;
		} else {
			if(crwave != null) crwave.is_released = true;
		}

		// When the centre stops, the selection is taken from the whole-number part of scroll.val,
		// and the price and label are refreshed.
		if(is_wave_went && !MBallWave.is_center_moving) {
			is_wave_went = false;
			UpdateAspect();

			tm_spselected_anim = 0;

			cval = (int)scroll.val;
			p_spselected_anim = map[cval].transform.position;
			UpdateSelectedBlob(cval);
		}

		MBallWave.UpdateWaves();
		// Final position is the base position plus the wave transposition scaled by mp_dist.
		float[] transp = MBallWave.GetTransposition(purch_cnt);
		for(int m = 0; m < purch_cnt; m++) {
			map[m].transform.localPosition = map_vpos[m] + new Vector3(0f, transp[m] * mp_dist, 0);
		}
		
			// When the countdown ends, items move to k*mp_dist and scrollIndex is selected. sh_val
			// = -10 makes the next frame see a jump and start a wave, with gshift set to 10.
			if(!is_anim_comed) {
				tm_anim_coming -= Time.deltaTime;
				if(tm_anim_coming <= 0) {
					is_anim_comed = true;
					cval = scrollIndex;
					scroll.val = scrollIndex;
					sh_val = -10;
		
					MBallWave.gshift = -sh_val;
					
					tm_switch_label = 1;

					for(int tmp_i = 0; tmp_i < map.Length; tmp_i++) {
						map_vpos[tmp_i] = new Vector3(0f, tmp_i * mp_dist, -.1f);
						map_dump[tmp_i] = 0;
					}

					UpdateSelectedBlob();
				}
			}

		float distsx = 1f;
		// Slide-in runs from 1 to 0 at 1.5 per second, about 0.67 s. With zt = t*1.3, the main
		// label uses zt - 0.3 and the cost uses zt, so the cost trails.
		if(tm_switch_label > 0 && is_anim_comed) {
			tm_switch_label -= Time.deltaTime*1.5f;
			if(tm_switch_label < 0) tm_switch_label = 0;
			float zt = tm_switch_label * ifc_rbord*distsx;
			LabelBehaviour.instance.mainLabel.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(zt-ifc_lbord, 0.25f, 0.5f, 0.2f), 4.0f, 0);
			if(LabelBehaviour.instance.tm_lbmessage > 1.5f) LabelBehaviour.instance.tm_lbmessage = 1.5f;
			lb_cost.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(zt, 0.25f, 0.5f, 0.2f), 5.2f, -2);
		}
			
		// Slide-out rises from -1 toward 0 with zt going from 0 to 1.3; once past 0 it sets 1 so
		// the slide-in follows.
		if(tm_switch_label < 0 && is_anim_comed) {
			tm_switch_label += Time.deltaTime*1.5f;
			if(tm_switch_label > 0) {
				tm_switch_label = 1;
			}
			float zt = (1f+tm_switch_label) * ifc_rbord*distsx;
			LabelBehaviour.instance.mainLabel.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(zt, 0.25f, 0.5f, ifc_lbord), 4.0f, 0);
			if(LabelBehaviour.instance.tm_lbmessage > 1.5f) LabelBehaviour.instance.tm_lbmessage = 1.5f;
			lb_cost.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(zt-ifc_lbord, 0.25f, 0.5f, 0.2f), 5.2f, -2);
		}

		// BACK
		scroll.val += World.GetMouseWheel();
		// The hardware or escape back button takes the same path as the back label.
		if (World.BackButtonPressed(BackButtonEnabled))
		{
			ReturnToMainMenuBack();
		}

		// Checked every frame: a lost connection or a soft reset sends the user straight to the
		// main menu.
		if(!ConnectionManager.IsConnected || ConnectionManager.isSoftReset) {
			toLeft = false;
			fromLeft = true;
			Create<InterfaceMainMenu>(true);
		}
	}

	/// <summary>
	/// The default -1 keeps the current cval; the result is clamped to 0..purch_cnt-1.
	/// </summary>
	void UpdateSelectedBlob(int n_cval = -1) {
		if(n_cval > -1)
			cval = n_cval;
		if(cval < 0)
			cval = 0;
		if(cval >= purch_cnt)
			cval = purch_cnt-1;


		LabelBehaviour.instance.mainLabel.SetText(Localization.GetString("_DECOR_BUY"));
		LabelBehaviour.instance.label_text = LabelBehaviour.instance.mainLabel.Text;
		lb_buy.SetText("");

		// The store price is preferred, with a fallback of "$" plus the catalog price formatted
		// "0.##"; for example, 4.5 gives "$4.5" and 3.00 gives "$3".
		string _pr = PurchaseManager.getPrice(World.PurchaseID(Catalogs.Purchases.name[cval]), "$" + Catalogs.Purchases.price[cval].ToString("0.##",CultureInfo.InvariantCulture));
		// Ruble prices are reformatted: "RUB 149.00" becomes " 149" and then " 149 р.".
		if(_pr.Contains("RUB"))
		{
			_pr = _pr.Replace("RUB","");
			_pr = _pr.Replace(".00","");
			_pr = _pr.Replace(","," ").Replace("."," ");
			_pr += " р.";
		}
		lb_cost.SetText(_pr);
	}
}
