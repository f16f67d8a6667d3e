/*
 * Keeps a static list of visual schemes and applies one to boards, checkers and the background.
 * initiate builds the list once from CreateByName and then checks each entry's availability.
 * siByName, SelectByName and MakeupPreview index into that list, so initiate has to run before
 * them. Each Scheme builds its resource paths under Textures/_makeups/<name>/. The instance held
 * in ins owns the background sprites and textures: Update runs a timed fade that calls MakeupBack
 * at its midpoint, and UpdateBSize rotates and scales the background to match the screen
 * orientation and camera size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StyleScheme: MonoBehaviour
{
	/// <summary>
	/// Null until initiate runs; initiate uses that null as its run-once guard.
	/// </summary>
	public static List<Scheme> schemes;
	public static Scheme current;
	public const string SCHEME_NONE = "none";
	public const string SCHEME_TEST1 = "test1";
	public const string SCHEME_TEST2 = "test2";
	public const string SCHEME_TEST3 = "test3";
	public const string SCHEME_CAT = "cat";
	public const string SCHEME_FLOWERS = "flowers";
	public const string SCHEME_SCULL = "scull";
	public const string SCHEME_YINYANG = "yinyang";
	/// <summary>
	/// UpdateBSize does nothing while this equals SCHEME_NONE.
	/// </summary>
	public string back_style = SCHEME_NONE;
	public Sprite back_top;
	public Sprite back_bottom;
	public static StyleScheme ins = null;
	/// <summary>
	/// Length in seconds of the background fade run by Update; MakeupBack is applied at its halfway
	/// point.
	/// </summary>
	const float tm0_back_switch = 0.8f;
	/// <summary>
	/// Remaining fade time; Update animates only while it is above zero.
	/// </summary>
	float tm_back_switch = 0;
	/// <summary>
	/// Set by MakeupBack; while it is true, Update does not call MakeupBack again.
	/// </summary>
	bool is_switched;
	Texture2D tx_top;
	Texture2D tx_bottom;
	/// <summary>
	/// When true, MakeupBack enlarges the top background so that its relative height is at least 2.
	/// </summary>
	bool is_heistretch;
	
	/// <summary>
	/// One visual scheme: resource folder name, display name, checker texture variants and colours,
	/// and background layout flags.
	/// </summary>
	public class Scheme 
	{
		public string name;
		public string local_sname;
		public int checker_cnt;
		public bool is_solidcolor_checker;
		public Color low_color;
		public Color hi_color;
		public Color low_color_inv;
		public Color hi_color_inv;
		public bool is_2sided_back;
		public bool is_single_back;
		public bool is_available;
		public bool is_inv;
		
		/// <summary>
		/// Defaults give an available scheme with one checker variant and placeholder colours;
		/// CreateByName overrides these per scheme.
		/// </summary>
		public Scheme(string _style = "none", string _local_sname = "")
		{
			name = _style;
			local_sname = _local_sname;
			is_2sided_back = false;
			is_single_back = false;
			is_available = true;
			checker_cnt = 1;
			is_solidcolor_checker = false;
			low_color = Color.black; 
			hi_color = Color.green;
			low_color_inv = Color.blue; 
			hi_color_inv = Color.yellow;
		}
		
		/// <summary>
		/// Resource folder for the scheme; for example, name cat gives Textures/_makeups/cat/.
		/// </summary>
		public string path { get { return "Textures/_makeups/" + name + "/"; }}
		public string path_board {  get { return this.path + "board"; }} 

		/// <summary>
		/// Single-background schemes pick back_wide or back_tall by the short-to-long screen side
		/// ratio: 1080x1920 gives 0.5625, which is below 0.66, so back_tall; 1536x2048 gives 0.75,
		/// so back_wide.
		/// </summary>
		public string path_back_top { 	get { 
			string _path = "back"; 
			if (is_single_back) {
				float aspect =  (float)Screen.width /  (float)Screen.height;
				// Folding a landscape ratio into one at most 1 makes the choice the same in either
				// orientation.
				if (aspect > 1f)
					aspect = 1f/aspect;
				if (aspect >= 0.66f)
					_path = "back_wide";
				else 
					_path = "back_tall";
			}
			return this.path + _path; 			
		}}		
		/// <summary>
		/// Single-background schemes return the literal string null; two-sided schemes use
		/// back_bottom, and the rest reuse the top image.
		/// </summary>
		public string path_back_bottom  { 	get { 
			if (is_single_back)
				return "null";
			return is_2sided_back ? this.path + "back_bottom" : this.path_back_top; 
			}}
		
		/// <summary>
		/// Wraps the index into the checker_cnt variants as letters starting at a: with checker_cnt
		/// 3, index 7 gives 7 % 3 = 1, so checker_b. The _inv suffix is added only for solid-colour
		/// schemes when _is_inv is set. checker_cnt must be at least 1 because the index is taken
		/// modulo it.
		/// </summary>
		public string path_checker_n(int _cn, bool _is_inv) { 
			char ct = (char)('a' + (_cn % this.checker_cnt));
			return this.path + "checker_" + ct + ((is_solidcolor_checker && _is_inv) ? "_inv" : string.Empty); 
		}
		/// <summary>
		/// Picks a random variant by passing a random index from 0 to 1000 to path_checker_n.
		/// </summary>
		public string path_checker  { get { return this.path_checker_n((int)(UnityEngine.Random.value * 1000f), false); } }
		public string path_checker_inv  { get { return this.path_checker_n((int)(UnityEngine.Random.value * 1000f), true); } }
	}
	
	/// <summary>
	/// Yields SCHEME_NONE when no scheme is current, so callers get a name instead of null.
	/// </summary>
	public static string current_name { get { return current != null ? current.name : SCHEME_NONE; } }
	static Dictionary<string, int> ix;

	/// <summary>
	/// Builds the list once; later calls return at once. The order of the Add calls fixes the
	/// indices used by siByName, Select and MakeupPreview. test2 and test3 are not added.
	/// </summary>
	public static void initiate()
	{
		if (schemes != null)
			return;
		
		schemes = new List<Scheme>();
		
		schemes.Add(CreateByName(SCHEME_NONE));
		schemes.Add(CreateByName(SCHEME_CAT));
		schemes.Add(CreateByName(SCHEME_FLOWERS));	
		schemes.Add(CreateByName(SCHEME_SCULL));
		schemes.Add(CreateByName(SCHEME_YINYANG));
		schemes.Add(CreateByName(SCHEME_TEST1));
		// Runs after every entry is added, because CheckAvailablity looks up schemes by index.
		for (int si = 0; si < schemes.Count; si ++)
			CheckAvailablity(si);
	}
	
	/// <summary>
	/// Only schemes created unavailable are checked, and only outside the editor, using a purchase
	/// id built from pur_scheme_ plus the name. A true result unlocks the scheme; an available
	/// scheme is never set back to unavailable here.
	/// </summary>
	public static void CheckAvailablity(int _si)
	{
		if (!schemes[_si].is_available && !Application.isEditor)
			schemes[_si].is_available =  PurchaseManager.IsProductAlreadyPurchased(World.PurchaseID("pur_scheme_" + schemes[_si].name));
	}
	
	/// <summary>
	/// Rechecks the first scheme with that name, then refreshes the labels if the decor interface
	/// is current. Unknown names skip the check but still refresh.
	/// </summary>
	public static void OpenScheme(string _sname)
	{
		for (int si = 0; si < schemes.Count; si ++) {
			if (schemes[si].name == _sname) {
				CheckAvailablity(si);
				break;
			}
		}
		if (Interface.currentInterface is InterfaceDecor)
			(Interface.currentInterface as InterfaceDecor).UpdateLabels();
	}
	
	/// <summary>
	/// Returns the first matching index, or 0 (the none scheme after initiate) when no name
	/// matches.
	/// </summary>
	public static int siByName(string _sname)
	{
		int i = 0;
		for (int si = 0; si < schemes.Count; si ++)
			if (schemes[si].name == _sname)
			{
				i = si;
				break;
			}		
		return i;
	}
	
	/// <summary>
	/// Names not handled by the switch return null. Colours are parsed from hex strings by
	/// Logic.HexToColor.
	/// </summary>
	public static Scheme CreateByName(string _sname)
	{
		Scheme s = null;
		switch(_sname)
		{
		case SCHEME_NONE: s = new Scheme(_sname, "No scheme"); break;
		
		case SCHEME_CAT: s = new Scheme(_sname, "Cats");
			s.is_solidcolor_checker = true; 
			s.low_color = Logic.HexToColor("c5001c"); s.hi_color = Logic.HexToColor("41cae3");
			s.low_color_inv = Logic.HexToColor("ff2241"); s.hi_color_inv = Logic.HexToColor("ffea00");
			break;
		case SCHEME_FLOWERS: 
			s = new Scheme(_sname, "Flowers"); 
			s.is_solidcolor_checker = true; 
			s.low_color = Logic.HexToColor("855aff"); s.hi_color = Logic.HexToColor("ff8989");
			s.low_color_inv = Logic.HexToColor("7dde00"); s.hi_color_inv = Logic.HexToColor("ff899f");
			break;
		case SCHEME_SCULL: 
			s = new Scheme(_sname, "Sculls"); 
			s.is_solidcolor_checker = true; 
			s.low_color = Logic.HexToColor("001824"); s.hi_color = Logic.HexToColor("b9c5cb");
			s.low_color_inv = Logic.HexToColor("001824"); s.hi_color_inv = Logic.HexToColor("e6ebed");
			break;
		case SCHEME_YINYANG: 
			s = new Scheme(_sname, "Tai-ji"); 
			s.is_solidcolor_checker = true; 
			s.low_color = Logic.HexToColor("000000"); s.hi_color = Logic.HexToColor("ff3c00");
			s.low_color_inv = Logic.HexToColor("000432"); s.hi_color_inv = Logic.HexToColor("1fd7ff");
			// With this set, path_back_top picks back_wide or back_tall and path_back_bottom
			// returns the string null.
			s.is_single_back = true;
			break;
			
		// Three checker textures, checker_a through checker_c.
		case SCHEME_TEST1: s = new Scheme(_sname, "Test scheme 1"); s.checker_cnt = 3; break;
		// Created unavailable, so CheckAvailablity queries the purchase state for it.
		case SCHEME_TEST2: s = new Scheme(_sname, "Scheme 2 (payable)"); s.is_available = false; break;
		case SCHEME_TEST3: s = new Scheme(_sname, "Scheme 3 (payable)"); s.is_available = false; break;
		}
		return s;
	}
	
	/// <summary>
	/// Initialises the list first if needed; an unknown name resolves to index 0.
	/// </summary>
	public static void SelectByName(string _sname)
	{
		if (schemes == null)
			initiate();		
		Select(siByName(_sname));
	}
	
	public static void Select(int si)
	{}

	/// <summary>
	/// A null scheme counts as the none scheme, so null and a scheme named none compare equal. The
	/// names are compared with String.Compare, which is culture-sensitive.
	/// </summary>
	public static bool isSame(Scheme _s1, Scheme _s2)
	{
		string s1 = _s1 != null ? _s1.name : SCHEME_NONE;
		string s2 = _s2 != null ? _s2.name : SCHEME_NONE;
		return String.Compare(s1, s2) == 0;
	}
	
	/// <summary>
	/// Removes every child of _person, iterating from the last index down. It then builds a
	/// preview: a board at 0.75 scale and two checkers that use texture variants 0 and 1 of the
	/// scheme.
	/// </summary>
	public static void MakeupPreview (Transform _person, int _si, Color _color)
	{
		Scheme sch = schemes[_si];
		for(int i = _person.childCount - 1; i >= 0; -- i)
			Destroy(_person.GetChild(i).gameObject);
		
		GameObject o = Instantiate(Resources.Load("Prefabs/board")) as GameObject;
		o.transform.parent = _person;
		o.transform.localPosition = Vector3.zero;
		o.transform.localScale = Vector3.one * 0.75f;
		MakeupBoard(o.GetComponent<BoardController>(), sch, _color);

		Checker c1 = Utils.Create<Checker>(_person, new Vector3(1.5f, 1.0f, 0.0f), "checker_1");
		c1.size = 3;
		c1.color = new Color(1f, 0.2f, 0f, 1f);
		c1.scheme = sch;
		c1.sch_texture_idx = 0;

		Checker c2 = Utils.Create<Checker>(_person, new Vector3(0.25f, -1.0f, 0.0f), "checker_2");
		c2.size = 1;
		c2.color = new Color(0f, 0.5f, 0f, 1f);
		c2.scheme = sch;
		c2.sch_texture_idx = 1;
	}
	
	public static Sprite MakeupChecker(Transform _person, Scheme _schm, int _t_idx, Vector2 _size, Shader _shader, Color _color)
	{
		// Returns null when the texture for that variant is missing; the scheme's is_inv decides
		// whether the inverted texture is loaded.
		Texture2D texture = Resources.Load(_schm.path_checker_n(_t_idx, _schm.is_inv)) as Texture2D;
		Sprite image = null;
		if (texture)
		{
			Vector3 board_size = _person.renderer.bounds.size;
			Material material = new Material(_shader);
			material.mainTexture = texture;
			material.color = _color;
			image = Sprite.Create(
					_person, 
					new Vector3(0, 0, -0.1f), _size,
					material
					);
			image.transform.localScale = Vector3.one;
		}
		return image;
	}
	
	/// <summary>
	/// Assigns the scheme only when its name differs from the board's current one, so repeated
	/// calls with the same scheme leave the board's scheme property untouched.
	/// </summary>
	public static void MakeupBoard(BoardController _person, Scheme _schm, Color _color)
	{
		MakeupBack(_schm);
		if (!isSame(_person.scheme, _schm))
			_person.scheme = _schm;
	}
	
	public static void MakeupBack(Scheme _schm)
	{

	}
	
	/// <summary>
	/// Applies tx_top and tx_bottom to the two background sprites and hides any sprite whose
	/// texture is null. It then refits the layout through UpdateBSize.
	/// </summary>
	public static void MakeupBack()
	{
		ins.is_switched = true;
		float aspect = (.0f + Screen.width) / (.0f + Screen.height);
		if (aspect > 1f)
			aspect = 1f / aspect;
		
		if (ins.tx_top != null) {
			ins.back_top.visible = true;
			ins.back_top.transform.localPosition = Vector3.zero;
			ins.back_top.spTexture = ins.tx_top;
			ins.back_top.renderer.material.mainTexture = ins.tx_top;
			Vector2 sze = new Vector2(ins.tx_top.width, ins.tx_top.height);
			// Keeps the texture's proportions with a width of aspect*2: a 512x1024 texture on a
			// 0.5625 screen gives (1.125, 2.25).
			Vector2 rel = sze / sze.x * aspect * 2;
			// Scales a result shorter than 2 up uniformly to height 2: (1.5, 1.5) becomes (2, 2).
			if (ins.is_heistretch && rel.y < 2)
				rel = rel / rel.y * 2;
			ins.back_top.SetScale(rel);
		} else 
			ins.back_top.visible = false;
		
		if (ins.tx_bottom != null) {
			ins.back_bottom.visible = true;	
			ins.back_bottom.transform.localPosition = Vector3.zero;
			ins.back_bottom.spTexture = ins.tx_bottom;
			ins.back_bottom.renderer.material.mainTexture = ins.tx_bottom;
			Vector2 sze = new Vector2(ins.tx_bottom.width, ins.tx_bottom.height);
			// The bottom background gets the same fit but never the height stretch.
			ins.back_bottom.SetScale(sze / sze.x * aspect * 2);
		} else 
			ins.back_bottom.visible = false;
		UpdateBSize();
	}
	
	void Update()
	{
		if (tm_back_switch > 0) {
			tm_back_switch -= Time.deltaTime;
			// alpha = |0.8 - 2t| / 0.8 falls from 1 to 0 as t goes from 0.8 to 0.4, then rises
			// back to 1 at t = 0.
			float alpha = Mathf.Abs(tm0_back_switch - tm_back_switch * 2) / tm0_back_switch;
			// The swap happens once the fade passes its midpoint, while both images are nearly
			// transparent.
			if (tm_back_switch < tm0_back_switch / 2 && !ins.is_switched)
				MakeupBack();
			ins.back_top.SetColor(new Color(1f, 1f, 1f, alpha));
			ins.back_bottom.SetColor(new Color(1f, 1f, 1f, alpha));
		}
	}
	
	/// <summary>
	/// In portrait, the container stays unrotated at unit scale; in landscape, it is rotated -90
	/// degrees and scaled by width/height, for example about 1.78 at 1920x1080. Each background is
	/// placed one orthographic size above or below the centre and is scaled by that size.
	/// </summary>
	public static void UpdateBSize()
	{
		if (ins != null && ins.back_style != StyleScheme.SCHEME_NONE) {
			float o = MainCamera.mainCamera.orthographicSize;
			float aspect = (.0f + Screen.width) / (.0f + Screen.height);
			if (aspect < 1) {
				ins.transform.localEulerAngles = new Vector3(0,0,0);
				ins.transform.localScale = Vector3.one; 
			} else {
				ins.transform.localEulerAngles = new Vector3(0,0,-90);
				ins.transform.localScale = Vector3.one * aspect; 
			}
			ins.back_top.transform.localPosition = new Vector3(0,o,0.2f);
			ins.back_top.transform.localScale = Vector3.one * o;
			ins.back_bottom.transform.localPosition = new Vector3(0,-o,0.2f);
			ins.back_bottom.transform.localScale = Vector3.one * o;
		}		
	}
	
}
