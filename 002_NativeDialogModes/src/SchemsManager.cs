/*
 * Keeps the decor schemes (board, background and checker art per theme), remembers the player's
 * choice, and drives the background swap and the sliding of interface elements between screens.
 * initiate builds the four schemes, the singleton and its two background sprites, then selects the
 * stored scheme. Select calls MakeupBackground, which loads textures and starts a 0.8 s fade;
 * Update counts it down and calls ApplyBG at the midpoint to replace the animated background
 * object and size the sprites. RemoveBGInterface and AnimateInterface arm the tm_ifc_out and
 * tm_ifc_come timers that Update uses to move AnimatedBG.links along splines. Most static methods
 * read ins, so initiate must run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SchemsManager : MonoBehaviour
{
	/// <summary>
	/// Full fade length in seconds; Update swaps the background once less than 0.4 s, half of it,
	/// remains.
	/// </summary>
	private const float tm0_back_switch = 0.8f;

	/// <summary>
	/// One theme's settings; the path properties build Resources paths under
	/// Textures/_makeups/&lt;name&gt;/.
	/// </summary>
	public class Scheme
	{
		public string name;
		public string local_sname;
		public int price;
		public bool is_solidcolor_checker;
		public bool is_2sided_back;
		public bool is_single_back;
		public bool is_tiled;
		public bool is_available;
		public string hi_check_prefab;
		public string low_check_prefab;
		public string blink_animation;
		public string roll_animation;

		/// <summary>
		/// Number of checker texture variants; path_checker_n wraps its index by this count.
		/// </summary>
		public int checker_cnt = 1;
		public Color low_color = Color.black;
		public Color low_color_inv = Color.blue;
		/// <summary>
		/// Selects the inverted checker art and the low prefab in MakeupChecker and
		/// MakeupPrefChecker.
		/// </summary>
		public bool is_inv;

		public string path { get { return "Textures/_makeups/" + name + "/"; }}
		public string path_board { get { return path + "board"; } }
		/// <summary>
		/// Only single-back tiled schemes choose between back_wide and back_tall; every other
		/// scheme uses back.
		/// </summary>
		public string path_back_top
		{
			get {
				string layer_name = "back";
				if (is_single_back)
				{
					if (is_tiled)
					{
						// The ratio is folded to short side over long side, so 1080x1920 and
						// 1920x1080 both give 0.5625 and pick the same layer.
						float cLogicalAspect = ((float)Screen.width) / ((float)Screen.height);
						if (cLogicalAspect > 1) cLogicalAspect = 1 / cLogicalAspect;
						
						// Screens from 2:3 (0.66) toward square take "back_wide"; longer ones,
						// such as 16:9 (0.5625), take "back_tall".
						if (cLogicalAspect >= 0.66f)
						{
							layer_name = "back_wide";
						} else
						{
							layer_name = "back_tall";
						}
					}
					else layer_name = "back"; }
				return path + layer_name; } }
		/// <summary>
		/// Single-back schemes return the literal "null" rather than a scheme path; two-sided ones
		/// use back_bottom, and the rest reuse the top image.
		/// </summary>
		public string path_back_bottom { get { 
				if (is_single_back) return "null";
				return is_2sided_back ? path + "back_bottom" : path_back_top; } }
		/// <summary>
		/// The letter is 'a' (97) plus _cn modulo checker_cnt: with checker_cnt 3 and _cn 5 it is
		/// 'c', giving ".../checker_c", plus "_inv" only for solid-color schemes asked for the
		/// inverted art; with checker_cnt 1 every index gives checker_a.
		/// </summary>
		public string path_checker_n(int _cn, bool _is_inv)
		{
			char letter = (char)(97 + _cn % checker_cnt);
			return path + "checker_" + letter + ((is_solidcolor_checker && _is_inv) ? "_inv" : string.Empty);
		}
		/// <summary>
		/// A random index from 0 to 1000, reduced by checker_cnt inside path_checker_n.
		/// </summary>
		public string path_checker { get { return path_checker_n((int)(UnityEngine.Random.value * 1000), false); } }
		public string path_checker_inv { get { return path_checker_n((int)(UnityEngine.Random.value * 1000), true); } }
	}
	
	/// <summary>
	/// Singleton created by initiate.
	/// </summary>
	public static SchemsManager ins;
	/// <summary>
	/// Gives "non" while no scheme has been selected.
	/// </summary>
	public static string user_scheme_name { get { return user_scheme != null ? user_scheme.name : SCHEME_NONE; } }
	public static List<Scheme> schemes;
	public static Scheme user_scheme;

	public AnimatedBG bg_object;
	public Sprite back_top;
	public Sprite back_bottom;

	/// <summary>
	/// Scheme whose background is loaded or pending; the initial "empty" differs from every scheme
	/// name, so the first MakeupBackground call always loads.
	/// </summary>
	public string bg_scheme_name = "empty";
	/// <summary>
	/// Remaining fade time; a positive value means a fade is running.
	/// </summary>
	private float tm_back_switch;
	/// <summary>
	/// Set once ApplyBG has run for the current fade, so Update calls it only once.
	/// </summary>
	private bool is_switched;

	private Texture2D tx_top;
	private Texture2D tx_bottom;
	/// <summary>
	/// Copied from is_single_back; makes ApplyBG stretch the top sprite to at least full height.
	/// </summary>
	private bool is_heistretch;
	
	/// <summary>
	/// Remaining slide-out time, armed by RemoveBGInterface.
	/// </summary>
	public float tm_ifc_out;
	/// <summary>
	/// Remaining slide-in time, armed by AnimateInterface.
	/// </summary>
	public float tm_ifc_come;
	/// <summary>
	/// Holds the slide-in back until the new interface has started and its animator has stopped.
	/// </summary>
	public bool is_wait_ifc_animation = false;
	public static float tm0_ifc_move = 1.1f;
	
	public const string SCHEME_NONE = "non";
	public const string SCHEME_CAT = "cat";
	public const string SCHEME_SEA = "sea";
	public const string SCHEME_MEADOW = "meadow";
	
	/// <summary>
	/// Set by OpenScheme when a scheme is unlocked without is_silently.
	/// </summary>
	public static bool __is_schemes_availablity_modified = false;

	/// <summary>
	/// False when there is no singleton or no background object.
	/// </summary>
	public static bool is_animated_switching
	{
		get
		{
			bool ret = false;
			if (ins != null && ins.bg_object != null) ret = ins.bg_object.is_animated_switching;
			return ret;
		}
	}

	/// <summary>
	/// Returns at once if the list already exists. The singleton and sprites must exist before
	/// Select, because Select reaches MakeupBackground, which writes to ins.
	/// </summary>
	public static void initiate()
	{
		if (schemes != null) return;

		schemes = new List<Scheme>();
		schemes.Add(ByName(SCHEME_NONE));
		schemes.Add(ByName(SCHEME_CAT));
		schemes.Add(ByName(SCHEME_SEA));
		schemes.Add(ByName(SCHEME_MEADOW));
		
		// создать середний фон экрана (задний, замещаемый)
		ins = Utils.Create<SchemsManager>(MainCamera.instance.transform, string.Empty);
		ins.transform.localPosition = new Vector3(0, 0, 13);
		
		// Both sprites start at -555,-555 and hidden; ApplyBG places and shows them.
		ins.back_top = Sprite.Create(ins.transform, new Vector3(-555, -555, -0.2f), Vector3.one, new Material(Shader.Find ("Added/TexturedAlpha")), "sprite");
		ins.back_top.visible = false;
		// Pivot y of 1 here and 0 for the bottom sprite lets UpdateBSize anchor them at +cam_y and
		// -cam_y.
		ins.back_top.SetPivot(0.5f, 1);
		
		ins.back_bottom = Sprite.Create(ins.transform, new Vector3(-555, -555, -0.2f), Vector3.one, new Material(Shader.Find ("Added/TexturedAlpha")), "sprite");
		ins.back_bottom.SetPivot(0.5f, 0);
		ins.back_bottom.visible = false;

		Settings.openLoadedSchemes(string.Empty);
		// The saved choice defaults to "non"; an unknown stored name falls back to schemes[0] in
		// Select.
		Select(PlayerPrefs.GetString("decor_scheme", SCHEME_NONE));
	}

	/// <summary>
	/// Marks every scheme with this name available; an unknown name changes nothing.
	/// </summary>
	public static void OpenScheme(string _sname, bool is_silently = false)
	{
		foreach (Scheme scm in schemes)
		if (scm.name.Equals(_sname))
		{
			scm.is_available = true;
			if (!is_silently) __is_schemes_availablity_modified = true;
		}
	}
	/// <summary>
	/// Builds a fresh Scheme for the four known names and returns null for any other; only "non"
	/// starts available and free.
	/// </summary>
	public static Scheme ByName(string _sname)
	{
		Scheme result = null;
		switch (_sname)
		{
			case SCHEME_NONE:
			result = new Scheme();
			result.name = _sname;
			result.local_sname = Localization.GetString("_SCH_NO_SCH");
			result.is_available = true;
			result.price = 0;
			break;

			case SCHEME_CAT:
			result = new Scheme();
			result.name = _sname;
			result.local_sname = Localization.GetString("_SCH_CATS");
			result.is_solidcolor_checker = true;
			result.low_color = Logic.HexToColor("37c3df", 0xff);
			result.low_color_inv = Logic.HexToColor("636363", 0xff);
			result.is_single_back = true;
			result.hi_check_prefab = "Themes/Cats/prefabs/check_cat";
			result.low_check_prefab = "Themes/Cats/prefabs/check_bird";
			result.blink_animation = "blink";
			result.roll_animation = "roll";
			result.price = 2000;
			break;

			case SCHEME_SEA:
			result = new Scheme();
			result.name = _sname;
			result.local_sname = Localization.GetString("_SCH_SEA");
			result.is_solidcolor_checker = true;
			result.low_color = Logic.HexToColor("1a01a1", 0xff);
			result.low_color_inv = Logic.HexToColor("d27700", 0xff);
			result.is_single_back = true;
			result.hi_check_prefab = "Themes/Sea/prefabs/check_fish";
			result.low_check_prefab = "Themes/Sea/prefabs/check_crab";
			result.blink_animation = "blink";
			result.roll_animation = "roll";
			result.price = 5000;
			break;

			case SCHEME_MEADOW:
			result = new Scheme();
			result.name = _sname;
			result.local_sname = Localization.GetString("_SCH_MEADOW");
			result.is_solidcolor_checker = true;
			result.low_color = Logic.HexToColor("ffba00", 0xff);
			result.low_color_inv = Logic.HexToColor("8600ac", 0xff);
			result.is_single_back = true;
			result.hi_check_prefab = "Themes/Meadow/prefabs/check_ladybug";
			result.low_check_prefab = "Themes/Meadow/prefabs/check_flower";
			result.blink_animation = "blink";
			result.roll_animation = "roll";
			result.price = 3000;
			break;
		}
		return result;
	}
	/// <summary>
	/// Unknown names fall back to schemes[0]. An unchanged choice returns early, so the background
	/// reload, the saved preference and the server update happen only on a real change.
	/// </summary>
	public static void Select(string _sname)
	{
		Scheme scm = schemes[0];
		foreach (Scheme s in schemes)
		{
			if (s.name.Equals(_sname))
			{
				scm = s;
				break;
			}
		}

		if (user_scheme != null && isSame(user_scheme, scm)) return;
		user_scheme = scm;
		MakeupBackground(user_scheme);
		PlayerPrefs.SetString("decor_scheme", user_scheme.name);
		ServerOperations.SendCharacterInfo();
	}

	/// <summary>
	/// Compares by name with null counted as "non", so null and the "non" scheme count as the same.
	/// </summary>
	public static bool isSame(Scheme _s1, Scheme _s2)
	{
		string n1 = _s1 != null ? _s1.name : SCHEME_NONE;
		string n2 = _s2 != null ? _s2.name : SCHEME_NONE;
		return string.Compare(n1, n2) == 0;
	}
	
	/// <summary>
	/// _2invert flips the scheme's is_inv. Returns null when no texture is found at the computed
	/// path; otherwise a sprite child of _person at z -0.1 with size _size.
	/// </summary>
	public static Sprite MakeupChecker(Transform _person, Scheme _schm, int _t_idx, Vector2 _size, bool _2invert = false)
	{
		Shader sh = Shader.Find("Added/TexturedAlpha");
		Color clr = Color.white;
		bool is_inv = _schm.is_inv;
		if (_2invert) is_inv = !is_inv;
		Texture2D tx = Resources.Load(_schm.path_checker_n(_t_idx, is_inv)) as Texture2D;
		Sprite chk = null;
		if (tx != null)
		{
			Vector3 pscale = _person.renderer.bounds.size;
			Material mt = new Material(sh);
			mt.mainTexture = tx;
			mt.color = clr;
			
			chk = Sprite.Create(_person, new Vector3(0, 0, -0.1f), _size, mt, "sprite");
			chk.transform.localScale = Vector3.one;
		}
		return chk;
	}
	/// <summary>
	/// Prefers a prefab (low when is_inv, hi otherwise) whose name is longer than one character,
	/// scaled by _size.x / 1.5, so a size of 1.5 gives scale 1. Otherwise it falls back to a
	/// textured sprite.
	/// </summary>
	public static Transform MakeupPrefChecker(Transform _person, Scheme _schm, int _t_idx, Vector2 _size)
	{
		string chk_pref = _schm.is_inv ? _schm.low_check_prefab : _schm.hi_check_prefab;
		Transform chk = null;
		if (chk_pref != null && chk_pref.Length > 1)
		{
			GameObject obj = Instantiate(Resources.Load(chk_pref)) as GameObject;
			chk = obj.transform;
			
			chk.parent = _person;
			chk.localPosition = Vector3.zero;
			chk.localScale = Vector3.one * _size.x / 1.5f;
		} else
		{
			Sprite s_chk = MakeupChecker(_person, _schm, _t_idx, _size, false);
			if (s_chk != null) chk = s_chk.transform;
		}
		return chk;
	}

	/// <summary>
	/// Null means "non". Textures load and the fade restarts only when the name differs from
	/// bg_scheme_name, so repeating the same scheme leaves a running fade alone.
	/// </summary>
	public static void MakeupBackground(Scheme _schm)
	{
		if (_schm == null) _schm = schemes[0];

		if (string.Compare(ins.bg_scheme_name, _schm.name) != 0)
		{
			ins.is_switched = false;
			ins.bg_scheme_name = _schm.name;
			ins.tm_back_switch = tm0_back_switch;
			
			ins.tx_top = Resources.Load(_schm.path_back_top) as Texture2D;
			ins.tx_bottom = Resources.Load(_schm.path_back_bottom) as Texture2D;
			ins.is_heistretch = _schm.is_single_back;
		}
	}

	public static void PrepareChangeInterface(Interface newInterface)
	{
		if (ins.bg_object != null) ins.bg_object.PrepareRemoving(newInterface);
	}
	/// <summary>
	/// Runs only if the background object accepts the interface. Links of that interface record
	/// their final position in f_pos; links that neither scale in nor can come are placed cam_x*2
	/// to the side. The background is then frozen and hidden until Update sees the interface
	/// animation end.
	/// </summary>
	public static void AnimateInterface(Interface newInterface)
	{
		if (ins.bg_object != null && ins.bg_object.AnimateInterface(newInterface))
		{
			ins.tm_ifc_come = tm0_ifc_move;
			foreach (AnimatedBG.TransLink l in AnimatedBG.links)
			{
				if (l.face == newInterface)
				{
					l.is_coming = true;
					l.f_pos = l.obj.localPosition;
					if (!l.is_scaling_appear && !l.canCome)
						l.obj.localPosition = l.f_pos + new Vector3(AnimatedBG.cam_x * 2, 0, 0);
				}
			}

			ins.bg_object.is_freezed = true;
			ins.is_wait_ifc_animation = true;
			ins.bg_object.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (tm_back_switch > 0)
		{
			tm_back_switch -= Time.deltaTime;
			// Alpha is |0.8 - 2t| / 0.8: 1 at t = 0.8, 0 at t = 0.4 and 1 again at t = 0. The
			// sprites fade out and back in, and the textures are swapped at the invisible
			// midpoint.
			float cl = Mathf.Abs(tm0_back_switch - tm_back_switch * 2) / tm0_back_switch;;
			if (tm_back_switch < 0.4f && !ins.is_switched) ins.ApplyBG();
			ins.back_top.SetColor(new Color(1, 1, 1, cl));
			ins.back_bottom.SetColor(new Color(1, 1, 1, cl));
		}

		// Slide-out: theta runs from 0 to 1 as the timer falls from 1.1 s to 0.
		if (bg_object != null && tm_ifc_out > 0)
		{
			float dt = Time.deltaTime;
			tm_ifc_out -= dt;
			float theta = 1 - tm_ifc_out / tm0_ifc_move;
			float camx_2 = AnimatedBG.cam_x * 2;
			float camy_2 = AnimatedBG.cam_y * 2;
			float dirn = Interface.out_toLeft ? -1 : 1;
			foreach (AnimatedBG.TransLink l in AnimatedBG.links)
			{
				if (l.is_removing && l.canOut) l.SplineShiftApper(theta, false, camx_2, camy_2, dirn);
			}

			// After the slide-out the interface is switched, then removing links and links whose
			// object is gone are purged. The scan restarts after each Remove because changing a
			// List during foreach throws.
			if (tm_ifc_out <= 0)
			{
				Interface.SwitchInterface();
				bool cycl = true;
				while (cycl)
				{
					cycl = false;
					foreach (AnimatedBG.TransLink l in AnimatedBG.links)
					if (l != null)
					{
						if (l.is_removing || l.obj == null)
						{
							AnimatedBG.links.Remove(l);
							cycl = true;
							break;
						}
					}
				}
			}
			
		}

		// The background object stays hidden while the new interface has not started or its
		// animation is still playing.
		if (is_wait_ifc_animation && Interface.currentInterface.is_started)
		{
			if (Interface.currentInterface.animator == null ||
			    !Interface.currentInterface.animator.animation.isPlaying)
			{
				is_wait_ifc_animation = false;
				if (bg_object != null) bg_object.gameObject.SetActive(true);
			}
		}

		// Slide-in; the timer is clamped at 0 so the last frame uses theta exactly 1. The
		// animator's startFromLeft, when present, overrides Interface.fromLeft.
		if (!is_wait_ifc_animation && tm_ifc_come > 0)
		{
			tm_ifc_come -= Time.deltaTime;
			if (tm_ifc_come <= 0) tm_ifc_come = 0;
			float theta = 1 - tm_ifc_come / tm0_ifc_move;
			float camx_2 = AnimatedBG.cam_x * 2;
			float camy_2 = AnimatedBG.cam_y * 2;
			bool fromLeft = Interface.fromLeft;
			if (Interface.currentInterface.animator != null) fromLeft = Interface.currentInterface.animator.startFromLeft;
			float dirn = fromLeft ? -1 : 1;
			foreach (AnimatedBG.TransLink l in AnimatedBG.links)
			if (l.is_coming && l.canCome) l.SplineShiftApper(theta, true, camx_2, camy_2, dirn);

			// At the end the background is unfrozen and no link stays marked as coming.
			if (tm_ifc_come <= 0)
			{
				if (bg_object != null) bg_object.is_freezed = false;
				foreach (AnimatedBG.TransLink l in AnimatedBG.links)
					if (l.is_coming) l.is_coming = false;
			}			
		}
	}
	
	/// <summary>
	/// is_switched is set first so Update cannot call again. If the background object already
	/// belongs to this scheme, nothing else runs and the textures are not reapplied.
	/// </summary>
	public void ApplyBG()
	{
		is_switched = true;
		if (bg_object != null && bg_object.scheme_name.Equals(bg_scheme_name)) return;

		float coef = ((float)Screen.width) / ((float)Screen.height);
		if (coef > 1) coef = 1 / coef;

		if (bg_object != null)
		{
			Destroy(bg_object.gameObject);
			bg_object = null;
		}

		// "non" leaves no background object; then, as for objects without animated switching, the
		// interface is switched at once.
		switch (bg_scheme_name)
		{
			case SCHEME_NONE:
			break;
			case SCHEME_CAT:
			bg_object = Utils.Create<AnimBGCats>(MainCamera.instance.transform, string.Empty);
			break;
			case SCHEME_SEA:
			bg_object = Utils.Create<AnimBGSea>(MainCamera.instance.transform, string.Empty);
			break;
			case SCHEME_MEADOW:
			bg_object = Utils.Create<AnimBGMeadow>(MainCamera.instance.transform, string.Empty);
			break;
		}
		if (bg_object != null) bg_object.scheme_name = bg_scheme_name;
		if (bg_object == null || !bg_object.is_animated_switching) Interface.SwitchInterface();
		AnimatedBG.links.Clear();
		
		if (tx_top != null)
		{
			back_top.visible = true;
			back_top.transform.localPosition = Vector3.zero;
			back_top.spTexture = tx_top;
			back_top.renderer.material.mainTexture = tx_top;
			
			Vector2 tsize = new Vector2(tx_top.width, tx_top.height);
			// Width becomes 2*coef and height keeps the texture aspect: a 1024x2048 texture with
			// coef 0.5625 gives (1.125, 2.25). When heights below 2 are stretched, a 1024x1024
			// texture goes from (1.125, 1.125) to (2, 2).
			Vector2 renew = tsize / tsize.x * coef * 2;
			if (is_heistretch && renew.y < 2) renew = renew / renew.y * 2;
			back_top.SetScale(renew);
		} else
		{
			back_top.visible = false;
		}

		if (tx_bottom != null)
		{
			back_bottom.visible = true;
			back_bottom.transform.localPosition = Vector3.zero;
			back_bottom.spTexture = tx_bottom;
			back_bottom.renderer.material.mainTexture = tx_bottom;
			
			Vector2 tsize = new Vector2(tx_bottom.width, tx_bottom.height);
			back_bottom.SetScale(tsize / tsize.x * coef * 2);
		} else
		{
			back_bottom.visible = false;
		}

		AnimateInterface(Interface.currentInterface);
		UpdateBSize();
	}

	/// <summary>
	/// Landscape screens turn the holder -90 degrees and scale it by the aspect; portrait screens
	/// use no rotation and unit scale. The sprites sit at ±orthographicSize and scale with it.
	/// Under "non" only the background object positions are refreshed.
	/// </summary>
	public static void UpdateBSize()
	{
		if (ins != null && ins.bg_scheme_name != SCHEME_NONE)
		{
			float cam_y = MainCamera.mainCamera.orthographicSize;
			float coef = ((float)Screen.width) / ((float)Screen.height);
			if (coef < 1)
			{
				ins.transform.localEulerAngles = new Vector3(0, 0, 0);
				ins.transform.localScale = Vector3.one;
			} else
			{
				ins.transform.localEulerAngles = new Vector3(0, 0, -90);
				ins.transform.localScale = Vector3.one * coef;
			}
			ins.back_top.transform.localPosition = new Vector3(0, cam_y, 0.2f);
			ins.back_top.transform.localScale = Vector3.one * cam_y;
			ins.back_bottom.transform.localPosition = new Vector3(0, -cam_y, 0.2f);
			ins.back_bottom.transform.localScale = Vector3.one * cam_y;
		}

		if (ins != null && ins.bg_object != null) ins.bg_object.UpdatePositions();
	}

	/// <summary>
	/// Acts only under the meadow scheme and only when the interface being removed is the friends,
	/// settings or profile screen.
	/// </summary>
	private static void ResetMainCamera(Interface rem_interface)
	{
		if (ins.bg_scheme_name.Equals(SCHEME_MEADOW))
		{
			if (rem_interface is InterfaceFriends || rem_interface is InterfaceSettings || rem_interface is InterfaceProfile)
				MainCamera.Remove(new Receiver(delegate() { return; }), false);
		}
	}

	/// <summary>
	/// Starts the slide-out: arms tm_ifc_out and marks the outgoing interface's links, saving their
	/// current positions. If the background object was animating this interface, it starts removing
	/// and forgets it.
	/// </summary>
	public static void RemoveBGInterface(Interface rem_interface)
	{
		ResetMainCamera(rem_interface);

		if (ins.bg_object == null || !ins.bg_object.is_animated_switching) Interface.SwitchInterface();
		ins.tm_ifc_out = tm0_ifc_move;
		foreach (AnimatedBG.TransLink l in AnimatedBG.links)
		{
			if (l.face == rem_interface)
			{
				l.is_removing = true;
				if (l.obj != null) l.f_pos = l.obj.localPosition;
			}
		}
		
		if (ins.bg_object != null && ins.bg_object.anim_interface == rem_interface)
		{
			ins.bg_object.StartRemoving();
			ins.bg_object.anim_interface = null;
		}
	}
	
	/// <summary>
	/// Does nothing when there is no background object.
	/// </summary>
	public static void CheckerOut(Checker chk)
	{
		if (ins.bg_object != null)
			ins.bg_object.CheckerOut(chk);
	}

	/// <summary>
	/// Joins the names of available schemes with ";" in list order, e.g. "non;sea"; returns an
	/// empty string when none are available.
	/// </summary>
	public static string SchemesDump()
	{
		string result = string.Empty;
		int cnt = 0;
		foreach (Scheme s in schemes)
		if (s.is_available)
		{
			if (cnt > 0) result = result + ";";
			result = result + s.name;
			cnt++;
		}
		return result;
	}
}
