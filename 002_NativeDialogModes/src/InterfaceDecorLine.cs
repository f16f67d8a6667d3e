/*
 * Shows the decor schemes from SchemsManager as a vertical column of preview sprites that the
 * player scrolls through, and lets them select an owned scheme or buy a locked one with lives.
 * Start builds the labels, buttons, scroll and one preview per scheme, and hands the scheme count
 * to MBallWave. Each Update turns changes of scroll.val into MBallWave waves and places every
 * preview from the wave transposition plus a per-preview offset. Once the wave centre stops, the
 * scheme under the scroll becomes the candidate cval, and ApplySelected commits it as
 * current_scheme_idx.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class InterfaceDecorLine : Interface {

	/// <summary>
	/// Offset from the local origin to the left screen edge plus a margin, recomputed by
	/// UpdateAspect and used as the x base of the labels.
	/// </summary>
	private float dposx = 0;
	private Label lb_select;
	private Label lb_cost;
	private Sprite sp_checker;
	private Label lb_back;

	private const float map_size = 1.2f;
	private Transform preview_point;
	private Sprite sp_wline;
	private Transform t_wline;

	private const float infc_shift = 1f;
	public const float sz_map_ltl = 0.8f;
	public const float sz_map_big = 1.1f;
	/// <summary>
	/// Vertical spacing between neighbouring previews; wave transposition values are multiplied by
	/// it and ValGet divides by it.
	/// </summary>
	private static float mp_dist = 1.8f;
	private Sprite[] sp_map;

	private GameObject[] go_makeup1;
	private GameObject[] go_makeup2;
	/// <summary>
	/// Blink phase of each scheme: true means the second makeup variant is shown, and objects are
	/// only toggled when this flag flips.
	/// </summary>
	private bool[] ch_switched;

	/// <summary>
	/// Material of the plain preview of scheme 0; Update recolours it every frame to the current
	/// background colour.
	/// </summary>
	private Material mat_map_un;
	
	/// <summary>
	/// Position within the 6-second blink cycle of the makeup variants.
	/// </summary>
	private float tm_switch_checker = 0f;

	private Sprite sp_hline;
	private Sprite sp_selected;
	private int id_spselected = -1;
	private float tm_spselected_anim = 0f;
	private Vector3 p_spselected_anim;

	private Scrolll scroll;
	private ButtonCollider scrollBCol;

	/// <summary>
	/// Resting position of each preview: y is index times mp_dist once the intro finishes, and -555
	/// keeps previews off screen before that.
	/// </summary>
	private Vector3[] map_vpos;
	/// <summary>
	/// Extra y offset per preview on top of its wave position, used to clamp the current preview to
	/// the screen and to push the others away from it.
	/// </summary>
	private float[] map_dump;

	/// <summary>
	/// Touch handler of the scroll collider; input is ignored until the intro delay ends, and a
	/// drag adds its vertical delta straight to scroll.val, which Update then turns into waves.
	/// </summary>
	private void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase) {
		if (!is_anim_comed) return;
		if (_phase == TouchPhase.Began) scroll.is_control = true;
		if (_is_moved) {
			float v = _dpos.y;
			scroll.val += v;
		}
		if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) scroll.is_control = false;
	}

	/// <summary>
	/// scroll.val seen on the previous Update; any difference from it is fed to the wave.
	/// </summary>
	private float sh_val;

	private const float ifc_lbord = 0.3f;
	private const float ifc_rbord = 1.3f;

	private float tm_anim_coming = 0f;
	private bool is_anim_comed = false;
	private float tm_bet_blink = 0.5f;
	/// <summary>
	/// Label slide state: positive counts down to 0 while the Select and cost labels slide in,
	/// negative counts up while they slide out.
	/// </summary>
	private float tm_switch_scheme = 0f;

	/// <summary>
	/// Scheme under the scroll, which differs from current_scheme_idx until ApplySelected commits
	/// it.
	/// </summary>
	private int cval = -1;

	/// <summary>
	/// Select button handler; does nothing when the candidate is already current. An owned scheme
	/// is just selected; a locked one shows the server notice when offline, opens the life shop
	/// when lives fall short, and is otherwise bought.
	/// </summary>
	private void ApplySelected() {
		if (cval > -1 && cval != current_scheme_idx) {
			SchemsManager.Scheme s = SchemsManager.schemes[cval];
			tm_switch_scheme = -1f;
			if (s.is_available) {
				SchemsManager.Select(s.name);
				current_scheme_idx = cval;
				UpdateSelectedMap();
			} else {
				if (!ConnectionManager.IsConnected) {
					MakeBlink(ServerNotResponds.ins.gameObject);
				} else {
					int i = s.price;
					if (Settings.Lives < i) {
						InterfaceBuyLife.scrollType = 1;
						fromLeft = true;
						Interface.Create<InterfaceBuyLife>(true);
						// Both closing paths of the life shop reopen this screen, sliding in from
						// the left.
						InterfaceBuyLife.action_back = () => {
							toLeft = true;
							Interface.Create<InterfaceDecorLine>(true);
						};
						InterfaceBuyLife.action_complete = InterfaceBuyLife.action_back;
					} else {
						if (!s.is_available) {
							Debug.Log("Buy Decor: " + s.name);
							Settings.Lives -= i;
							SchemsManager.OpenScheme(s.name);
							// Owned scheme names are kept as one semicolon-separated string with
							// None meaning empty; for example None plus A gives A, then adding B
							// gives A;B.
							string tm = PlayerPrefs.GetString("available_schemes", "None");
							PlayerPrefs.SetString("available_schemes", (!tm.Equals("None"))?(tm + ";" + s.name):s.name);
							SchemsManager.Select(s.name);
							current_scheme_idx = cval;
							UpdateSelectedMap();
						}
					}
				}
			}
		}
	}

	private void ReturnToMainMenu() {
		toLeft = false;
		fromLeft = true;
		// Restores the background of the scheme the user actually has selected, since browsing
		// previews changes it.
		SchemsManager.MakeupBackground(SchemsManager.user_scheme);
		SoundEffects.menuButton.Play();
		InterfaceMainMenu.OpenMainMenu();
	}

	/// <summary>
	/// Click handler of preview btag: jumps the scroll to that index so Update launches a wave
	/// toward it; if a wave is already moving, is_wave_went is set so the choice is still picked up
	/// when it stops.
	/// </summary>
	private void ScrollToMap(int btag) {
		float cval = MBallWave.pos_final();
		scroll.val = btag;
		if (MBallWave.is_moving) is_wave_went = true;
	}

	/// <summary>
	/// Gives MBallWave the camera's worldSpace.y measured in preview slots, for example 5.4 / 1.8 =
	/// 3.
	/// </summary>
	private MBallWave.ValGetter ValGet() {
		return () => {
			return (InterfaceCamera.worldSpace.y)/mp_dist;
		};
	}

	void Start() {
		// Starts opposite to the real connection state so that, with World.useInternet set, the
		// first Update refreshes the server notice and life counter.
		isConnected = !ConnectionManager.IsConnected;
		fromLeft = false; toLeft = false;
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = fromLeft;
		if (World.useInternet) {
			lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
			lifeCounter.is_show_mining = true;
			lifeCounter.MakeButton(false, false, () => {
				toLeft = false;
				Interface.Create<InterfaceDecorLine>(true);
			});
		}
		ServerNotResponds.Attach(animator.pivots[0].transform);
		ServerNotResponds.centerPos = 0.227f;
		ServerNotResponds.textBounds = 1.4f;

		transform.localScale = Vector3.one;
		
		scheme_cnt = SchemsManager.schemes.Count;
		// Falls back to index 0 when the user's scheme name matches no scheme.
		current_scheme_idx = 0;
		for (int i = 0; i < scheme_cnt; ++i) {
			if (SchemsManager.schemes[i].name == SchemsManager.user_scheme_name) {
				current_scheme_idx = i;
				break;
			}
		}
		cval = current_scheme_idx;

		lb_select = CreateLabel(5, new Vector3(-1, 0, 0), "Select", 0.1f, TextAnchor.MiddleLeft, "label");
		lb_cost = CreateLabel(6, new Vector3(0, 0, 0), " ", 0.1f, TextAnchor.MiddleLeft, "label");
		sp_checker = Sprite.Create(lb_cost.transform, Vector2.one*0.4f, Resources.Load("Materials/heart") as Material, "sprite");

		lb_back = CreateLabel(8, new Vector3(-1, 1, 0), Localization.GetString("_MENU"), 0.1f,
                 		                       TextAnchor.MiddleLeft, "label");

		preview_point = new GameObject("preview").transform;
		preview_point.gameObject.layer = 8;
		preview_point.parent = animator.pivots[4].transform;
		preview_point.localPosition = new Vector3(0, 2f, map_size);

		GameObject obj;

		obj = Utils.CreateGameObject(lb_select.transform, new Vector3(0, 0, 0), "lb_play");
		ButtonCollider.AddToObject(obj, new Vector3(5, 1, 1), ApplySelected, (bool hover) => {
			SetButtonColor(lb_select, hover);
		});

		obj = Utils.CreateGameObject(lb_back.transform, new Vector3(0, 0, 0), "lb_back");
		ButtonCollider.AddToObject(obj, new Vector3(3, 1, 1), ReturnToMainMenu, (bool hover) => {
			SetButtonColor(lb_back, hover);
		});

		sp_wline = Sprite.Create(preview_point, new Vector3(2.5f, 0, 0), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_wline.SetColor(new Color(1f, 1f, 1f, 0.999f));

		t_wline = new GameObject("t_wline").transform;
		t_wline.gameObject.layer = 8;
		t_wline.parent = sp_wline.transform;
		t_wline.localPosition = new Vector3(0, 0, -0.2f);

		sp_hline = Sprite.Create(preview_point, new Vector3(2.5f, 0, map_size), new Vector2(5.5f, 0.05f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_hline.SetPivot(new Vector2(0f, 0.5f));
		sp_hline.SetColor(new Color(1f, 1f, 1f, 0.999f));
		sp_selected = Sprite.Create(t_wline, new Vector3(555, 0, map_size), new Vector2(1f, 1f), new Material(Resources.Load("Materials/checker") as Material), "sprite");
		sp_selected.SetColor(new Color(1f, 1f, 1f, 1));

		// Snap steps match the gaps between schemes, so each snapped value lands on a scheme index
		// that Update casts into cval.
		scroll = Scrolll.create(sp_wline.transform, scheme_cnt - 1, 0.0f, 0.0f);
		scroll.snap_steps = scheme_cnt - 1;
		scroll.transform.localPosition = new Vector3(0, 0, 0);
		scroll.exc_top = ifc_lbord;
		scroll.exc_bottom = ifc_lbord;
		scrollBCol = ButtonCollider.AddToObject(scroll.gameObject, new Vector3(4.5f, 20f, 1f));
		scrollBCol.is_onlybutton = false;
		scrollBCol.watch = scroll_move;

		MBallWave.initialize(scheme_cnt, ValGet());
		
		sp_map = new Sprite[scheme_cnt];

		go_makeup1 = new GameObject[scheme_cnt];
		go_makeup2 = new GameObject[scheme_cnt];
		ch_switched = new bool[scheme_cnt];

		map_vpos = new Vector3[scheme_cnt];
		map_dump = new float[scheme_cnt];

		for (int i = 0; i < scheme_cnt; ++i) {
			// Previews start far below the view at y -555 and stay there until the intro delay
			// ends.
			sp_map[i] = Sprite.Create(t_wline, new Vector3(0, -555, -0.1f), Vector3.one*sz_map_ltl, new Material(Resources.Load("Materials/checker") as Material), "sprite");
			sp_map[i].SetColor(new Color(1f, 1f, 1f, 1));
			ButtonCollider.AddToObject(sp_map[i].gameObject, Vector3.one, ScrollToMap, i);

			// Scheme 0 gets a plain square whose colour Update keeps equal to the background; the
			// other schemes get two makeup variants, the second hidden at first, which Update
			// swaps in turn.
			if (i == 0) {
				mat_map_un = new Material(Resources.Load("Materials/checker") as Material);
				Sprite sp = Sprite.Create(sp_map[i].transform, new Vector3(0, 0, -0.1f), Vector3.one*(sz_map_ltl-0.09f), mat_map_un, "sprite");
				sp.SetColor(Color.red);
			} else {
				Sprite f = SchemsManager.MakeupChecker(sp_map[i].transform, SchemsManager.schemes[i], 0, Vector3.one*(sz_map_ltl-0.09f));
				if (f != null) go_makeup1[i] = f.gameObject;

				Sprite ff = SchemsManager.MakeupChecker(sp_map[i].transform, SchemsManager.schemes[i], 0, Vector3.one*(sz_map_ltl-0.09f), true);
				if (ff != null) {
					go_makeup2[i] = ff.gameObject;
					go_makeup2[i].SetActive(false);
				}
			}

			map_vpos[i] = new Vector3(0f, -555f, 0f);
			map_dump[i] = 0f;
		}
		// The intro delay reuses sz_map_ltl, so previews are laid out after 0.8 seconds.
		tm_anim_coming = sz_map_ltl;
		is_anim_comed = false;
		UpdateAspect();
		// Labels are parked far to the left until their first slide-in.
		lb_select.transform.localPosition = new Vector3(-555, 4f, 0);
		lb_cost.transform.localPosition = new Vector3(-555, 4f, 0);
		is_started = true;
	}

	public override void Clear() {
		if (animator != null) {
			animator.PlayToEnd(new Receiver(() => {
				UnityEngine.Object.Destroy(gameObject);
			}), toLeft);
		} else {
			UnityEngine.Object.Destroy(gameObject);
		}
		// Wave state is cleared at once, while destruction of the object waits for the exit
		// animation.
		MBallWave.Clear();
	}

	public override void UpdateAspect() {
		transform.localScale = Vector3.one * whk;
		// For example with wX 9 and whk 1.5 the left edge is at -6 in local units, so dposx is
		// -5.7.
		dposx = ifc_lbord - wX / whk;
		if (lifeCounter != null) {
			lifeCounter.transform.localPosition = new Vector3(dposx + ifc_lbord/whk, wY / whk - 6f - 0.5f, 0);
		}

		lb_back.transform.localPosition = new Vector3(dposx, 10.4f-wY/whk, 0);
		lb_select.transform.localPosition = new Vector3(dposx, 4f, 0);
		lb_cost.transform.localPosition = new Vector3(dposx, 4f + 1.2f, 0);
		sp_wline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0, 0);
		sp_hline.transform.localPosition = new Vector3(wX/whk - ifc_rbord, 0, 0.5f);
		// The touch area widens with the screen as (wX/whk*4/3 - 1.3)*2, for example 13.4 when
		// wX/whk is 6.
		scrollBCol.SetSize (new Vector3((wX/whk*4f/3f - ifc_rbord)*2f, 20, 1));
		ServerNotResponds.UpdateAspect();
	}

	private bool is_wave_went = false;
	private MBallWave crwave;
	private int current_scheme_idx;
	private int scheme_cnt;
	private LifeCounter lifeCounter;

	void Update () {
		if (World.useInternet && isConnected != ConnectionManager.IsConnected) {
			isConnected = ConnectionManager.IsConnected;
			ServerNotResponds.ins.Update();
			lifeCounter.gameObject.SetActive(!ServerNotResponds.is_shown);
		}

		Color col = ColoredBackground.GetCurrentColor();
		if (mat_map_un != null) mat_map_un.color = col;

		float v = scroll.val;
		if (sh_val != v) {
			float dsh = v - sh_val;
			// A new wave starts when there is none, the last has finished, or the scroll moved
			// against the wave's sign; otherwise the running wave grows by the delta. A replaced
			// wave is released, not dropped.
			if (crwave == null || crwave.is_finished || (dsh < 0 && crwave.wsize > 0) || (dsh > 0 && crwave.wsize < 0)) {
				if (crwave != null) crwave.is_released = true;
				crwave = MBallWave.LetTheWave(dsh);
				// Only the first wave of a scroll gesture slides the labels out.
				if (!is_wave_went) {
					tm_switch_scheme = -1f;
					is_wave_went = true;
				}
			} else {
				crwave.is_released = false;
				crwave.SetSize(crwave.wsize + dsh);
			}
			sh_val = v;
		} else {
			// A frame without scroll movement lets the running wave play out.
			if (crwave != null) crwave.is_released = true;
		}

		// When the wave centre stops, the scheme under the scroll becomes the candidate and the
		// labels slide back in.
		if (is_wave_went && !MBallWave.is_center_moving) {
			is_wave_went = false;
			tm_switch_scheme = 1f;
			UpdateAspect();
			tm_spselected_anim = 0f;
			cval = (int)scroll.val;
			p_spselected_anim = sp_map[cval].transform.position;
			UpdateSelectedMap(cval);
		}

		MBallWave.UpdateWaves();
		float[] cp = MBallWave.GetTransposition(SchemsManager.schemes.Count);
		if (is_anim_comed) {
			Vector3 pos = map_vpos[current_scheme_idx] + new Vector3(0, cp[current_scheme_idx]*mp_dist, 0);
			// Clamp bound for the current preview: worldSpace.y, scaled by height over width on
			// landscape screens, less a 0.66 margin.
			float fs = InterfaceCamera.worldSpace.y*((Screen.width > Screen.height)?Screen.height/(float)Screen.width:1)-0.66f;
			if (pos.y < -fs) pos.y = -fs;
			if (pos.y > fs) pos.y = fs;
			// The clamp is stored in map_dump so the current preview stays on screen however far
			// the wave moves it.
			map_dump[current_scheme_idx] = pos.y - map_vpos[current_scheme_idx].y - cp[current_scheme_idx]*mp_dist;
			map_vpos[current_scheme_idx].z = -0.2f;
		}

		// Minimum gap, 1.07, between the current preview and any other.
		float es = 107f/100f;
		float p = map_vpos[current_scheme_idx].y + map_dump[current_scheme_idx];

		for (int i = 0; i < sp_map.Length; ++i) {
			if (i != current_scheme_idx) {
				float d = map_vpos[i].y - p;
				if (Mathf.Abs(d) < es) {
					// Neighbours closer than es move halfway each frame toward sitting exactly es
					// away; for example d 0.5 with no offset gets 0.285, then 0.4275, approaching
					// 0.57 for a total gap of 1.07. Those farther than es*sz_map_big let their
					// offset decay by 0.7 per frame.
					map_dump[i] += (((es)*((d < 0)?-1:1))-d - map_dump[i])*0.5f;
				} else if (Mathf.Abs(d) > es*sz_map_big) {
					map_dump[i] *= 0.7f;
				}
			}
			sp_map[i].transform.localPosition = map_vpos[i] + new Vector3(0f, cp[i]*mp_dist + map_dump[i], 0f);
		}
		
		// After the intro delay, previews are laid out at index times mp_dist and sh_val is set to
		// -10, so the next Update sees a scroll change and starts the first wave.
		if (!is_anim_comed) {
			tm_anim_coming -= Time.deltaTime;
			if (tm_anim_coming <= 0) {
				is_anim_comed = true;
				scroll.val = current_scheme_idx;
				sh_val = -10f;
				MBallWave.gshift = -sh_val;
				for (int i = 0; i < sp_map.Length; ++i) {
					map_vpos[i] = new Vector3(0f, i*mp_dist, -0.1f);
					map_dump[i] = 0f;
				}
				UpdateSelectedMap();
			}
		}

		float ej = 1f;
		if (tm_switch_scheme > 0) {
			tm_switch_scheme -= Time.deltaTime*1.5f;
			if (tm_switch_scheme < 0) tm_switch_scheme = 0f;
			float p0 = tm_switch_scheme*ifc_rbord*ej;
			lb_select.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(p0-ifc_lbord, 0.25f, 0.5f, 0.2f), 4f, 0f);
			lb_cost.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(p0, 0.25f, 0.5f, 0.2f), 4f + 1.2f, -2f);
		} else if (tm_switch_scheme < 0) {
			tm_switch_scheme += Time.deltaTime*1.5f;
			// Once the slide-out passes zero it jumps to 1, so the slide-in branch runs from the
			// next frame.
			if (tm_switch_scheme > 0) tm_switch_scheme = 1f;
			float p0 = (1f+tm_switch_scheme)*ifc_rbord*ej;
			lb_select.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(p0, 0.25f, 0.5f, ifc_lbord), 4f, 0f);
			lb_cost.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(p0-ifc_lbord, 0.25f, 0.5f, 0.2f), 4f + 1.2f, -2f);
		}

		float per = 6f;
		tm_switch_checker += Time.deltaTime;
		if (tm_switch_checker > per) tm_switch_checker -= per;
		// Each scheme runs 0.2 seconds later in the 6-second cycle and shows its second makeup
		// during the latter half; scheme 0 has no makeups, so only its flag changes.
		for (int i = 0; i < ch_switched.Length; ++i) {
			float tm = tm_switch_checker + (0+i)*0.2f;
			if (tm > per) tm -= per;
			bool sw = tm > per*0.5f;
			if (ch_switched[i] != sw) {
				ch_switched[i] = sw;
				if (go_makeup1[i] != null && go_makeup2[i] != null) {
					go_makeup1[i].SetActive(!sw);
					go_makeup2[i].SetActive(sw);
				}
			}
		}

		scroll.val += World.GetMouseWheel();

		if (World.BackButtonPressed(BackButtonEnabled)) {
			ReturnToMainMenu();
		}
		ConnectionManager.CheckReconnect();
	}

	/// <summary>
	/// Moves the candidate to n_cval when given, clamps it into the scheme range, shows that
	/// scheme's background and sets the labels for one of three states: already selected, owned, or
	/// to be bought. Without internet a locked scheme shows no action text.
	/// </summary>
	private void UpdateSelectedMap(int n_cval = -1) {
		if (n_cval > -1) cval = n_cval;
		if (cval < 0) cval = 0;
		if (cval >= scheme_cnt) cval = scheme_cnt - 1;
		SchemsManager.Scheme m = SchemsManager.schemes[cval];
		SchemsManager.MakeupBackground(m);

		if (cval == current_scheme_idx) {
			lb_select.SetText(Localization.GetString("_DECOR_SELECTED"));
			sp_checker.visible = false;
			lb_cost.SetText(string.Empty);
		} else if (m.is_available) {
			lb_select.SetText(Localization.GetString("_DECOR_SELECT"));
			sp_checker.visible = false;
			lb_cost.SetText(string.Empty);
		} else {
			if (World.useInternet) {
				lb_select.SetText(Localization.GetString("_DECOR_BUY"));
				sp_checker.visible = true;
				sp_checker.transform.localPosition = new Vector3(0.2f, 0.08f, 0);
				lb_cost.transform.localPosition = new Vector3(0.5f, -0.8f, 0);
				// The price uses N0 grouping with commas turned into spaces, for example 12500 as
				// 12 500 where the culture groups with commas.
				lb_cost.SetText("\\    " + m.price.ToString("N0").Replace(",", " "));
			} else {
				lb_select.SetText(string.Empty);
			}
		}

		// Only the committed scheme is enlarged, by 1.375, not the browsed candidate.
		for (int i = 0; i < scheme_cnt; ++ i) sp_map[i].transform.localScale = Vector3.one*((i == current_scheme_idx)?1.375f:1f);
	}
	
}
