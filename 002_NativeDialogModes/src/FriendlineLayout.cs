/*
 * Stacks friend avatar markers by level: a layout holds the markers whose level matches its own,
 * fans them along a direction when expanded, and can move one to the front. Markers are shared by
 * social id; UpdateFriendlines registers them, UpdateElements fills a layout, and
 * MigrateFriend4Layouts flies one to a new level, where its Update re-attaches it.
 */
using UnityEngine;
using System.Collections.Generic;


public class FriendlineLayout : MonoBehaviour
{

	public static List<FriendlineLayout> list = new List<FriendlineLayout> { };
	/// <summary>
	/// Set on the first call and never cleared here, so Constrinct collapses expanded layouts only
	/// once.
	/// </summary>
	public static bool is_constricted_once = false;
	public static void Constrinct()	{
		if (!is_constricted_once) {
			is_constricted_once = true; 
			foreach (FriendlineLayout elem in list) if (elem != null) {
					if (elem.is_expanded) {elem.is_expanded = false;}
				}
		}
	}

	public static FriendlineLayout Create(Transform parent, Vector3 position) {
		GameObject obj = new GameObject();
		obj.name = "friendline";
		obj.transform.parent = parent;
		if (parent!=null) obj.layer = parent.gameObject.layer;
		obj.transform.localPosition = position;
		FriendlineLayout layout = obj.AddComponent<FriendlineLayout>();
		list.Add(layout);
		return layout;
	}

	public Vector2 direction = new Vector2(-1f, 0f);
	public List<FriendlineElement> elements = new List<FriendlineElement>{ };

	private ButtonCollider expButton; 
	public bool is_expanded; float tm_expand;

	public int level;



	public static void UpdateFriendlines() {
		// You
		if (Settings.FB_id.Length>3 && FacebookData.userFacebookBaseInfo!=null) {
			// Zero-based level of the user's marker: one below the lower of the starting level and
			// the paywall bound.
			int lvl = Mathf.Min(InterfaceMapLine.level_starting, Generator.__paywall_bound)-1;
			FriendlineElement you = FriendlineElement.Receive( FacebookData.userFacebookBaseInfo.socialId, PlatformSocialManager.photo_url, lvl ); you.is_ontop = true;

			// Their friends
			FriendEntry[] friends = FriendEntry.listInvolvedFriends();
			Debug.Log("list Involved Friends: "+friends.Length);
			for (int i=0; i<friends.Length; i++) {
				FriendEntry fe = friends[i];
				FriendUID fe_uid = fe.uids[0];
				// Friends count only if their first uid has a level in 1..cnt_maps_walls; Receive
				// ignores the level for an already registered friend.
				if ( fe_uid.plevel>0 && fe_uid.plevel<=Generator.cnt_maps_walls ) 
					FriendlineElement.Receive( fe.fb_id, fe.texture_addr, fe_uid.plevel-1 );
			}

		} else { Debug.Log("none Involved Friends"); }
	}

	public void UpdateElements(int lvl) {
		level = lvl;
		while (elements.Count>0) elements[0].Attach(null);
		// Markers still flying are skipped; they attach themselves on landing.
		foreach (FriendlineElement el in FriendlineElement.list) if (el.lvl==lvl && el.tm_migrate==0f) el.Attach(this);
		// expand/shrink button
		if (elements.Count>1) {
			expButton = ButtonCollider.AddToObject(this.gameObject, new Vector3(1.5f, 1.5f, 1f), null, null);
			expButton.watch = delegate(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase){ if (_phase==TouchPhase.Ended && !_is_moved) is_expanded = !is_expanded; };
		}
	}

	/// <summary>
	/// Moves tm_expand off its resting 0 or 1 so Update animates and repositions the stack again; a
	/// collapsed stack goes 0 to 0.1 and slides back.
	/// </summary>
	public void Shake() { if (this.tm_expand<0.1f) this.tm_expand = 0.1f; else if (this.tm_expand>0.9f) this.tm_expand = 0.9f; }


	public void PopFriend(string _soc_id) {
		int e_len = elements.Count;
		FriendlineElement elementToPop = null;
		Debug.Log("PopFriend: "+_soc_id+" in "+ e_len);
		// Scans from the end to index 1, shifting earlier entries back after the match: popping C
		// from [A,B,C] gives [C,A,B]; a match at index 0 changes nothing.
		for (int i=e_len-1; i>0; i--) {
			if (elementToPop==null && elements[i].sid.Equals(_soc_id)) elementToPop = elements[i];
			if (elementToPop!=null) elements[i] = elements[i-1];
		}
		if (elementToPop!=null) {
			elements[0] = elementToPop;
			this.Shake();
		} 
	}


	public static void MigrateFriend4Layouts(string _texture_addr, string _soc_id, int _new_level) {

		FriendlineElement elem = FriendlineElement.Receive( _soc_id, string.Empty , -1 );
		FriendlineLayout prelayout = elem.layout;
		
		elem.Attach(null);
		if (prelayout!=null) prelayout.Shake();

		elem.tm_migrate = 1f;
		// Computed before lvl is overwritten; a marker created just above has level -1, hence the
		// clamp.
		elem.ma_idx0 = Generator.LiftByPaywalls( elem.lvl, true ); if (elem.ma_idx0<0) elem.ma_idx0 = 0;
		elem.ma_idx1 = Generator.LiftByPaywalls( _new_level-1, true );
		elem.lvl = _new_level-1;
	}


	void Update() {
		bool is_shake = false; float amp = 2.7f;
		// Steps 2.7 per second plus 20% of the remaining gap per frame, clamped to 0..1.
		if (is_expanded && tm_expand<1f) { tm_expand += Time.deltaTime*amp + (1f-tm_expand)*0.2f; if (tm_expand>=1f) tm_expand = 1f; is_shake=true; }
		else if (!is_expanded && tm_expand>0f) { tm_expand += -Time.deltaTime*amp - tm_expand*0.2f; if (tm_expand<=0f) tm_expand = 0f; is_shake = true; }
		if (is_shake) {
			float toff = 0.2f + 0.7f*tm_expand;
			// Spacing grows from 0.2 to 0.9: element 2 with direction (-1,0) sits at x -1.8 when
			// fully expanded.
			for (int i=0; i<elements.Count; i++) elements[i].transform.localPosition = new Vector3(toff*i*direction.x, toff*i*direction.y, -0.9f+0.1f*i);
		}
	}

	public class FriendlineElement : MonoBehaviour {
		
		public static List<FriendlineElement> list = new List<FriendlineElement> { };
		
		/// <summary>
		/// Returns the registered marker with this id, ignoring the other arguments; is_twin builds
		/// an unlisted copy that can join another layout without moving the registered one.
		/// </summary>
		public static FriendlineElement Receive(string _sid, string _texture_addr, int level = -1, bool is_twin=false) {
			if (!is_twin) foreach (FriendlineElement fle_ex in list) if ( fle_ex.sid.Equals(_sid) ) { 
				   return fle_ex;
				}

			// New Object
			Sprite fl_elem = Sprite.Create(PreordainedMapline.ins.transform, Vector3.one*555f, Vector2.one*0.83f, PreordainedMapline.ins.mat_whitebg, "sprite");
			fl_elem.SetColor(new Color(1f, 1f, 1f, 1f));
			fl_elem.transform.localScale = Vector3.one;
			FriendlineElement fle = fl_elem.gameObject.AddComponent<FriendlineElement>();
			fle.gameObject.name = "friendline face";
			fle.sp_back = fl_elem;
			fle.sid = _sid;
			fle.texture = _texture_addr;
			fle.lvl = level; 
			fle.is_ontop = false;
			fle.is_alive = false;

			// Picture of friend's face
			fle.sp_face = Sprite.Create(fl_elem.transform, new Vector3(0f, 0f, -0.01f), Vector2.one*0.79f, "Textures/anonimus", "Added/VertexAlpha", "sprite");
			fle.sp_face.gameObject.transform.localScale = Vector3.one;
			fle.sp_face.is_soft_circle = true;
			fle.sp_face.transform.localScale = Vector3.one*1.1f;
			fle.sp_face.SetAsyncTexture(_texture_addr, fle.Act4TextureLoaded, true);
			
			if (!is_twin) list.Add(fle);
			return fle;
		}
		



		public Sprite sp_back; public Sprite sp_face;
		public string sid; public string texture;
		public int lvl; 
		public bool is_ontop; public bool is_alive;
		public FriendlineLayout layout;
		public float tm_migrate;
		public int ma_idx0; public int ma_idx1;
		
		public void Attach(FriendlineLayout parent) {
			if (this.layout==parent) return;
			if (this.layout!=null) this.layout.elements.Remove(this);
			if (parent==null) {
				this.transform.parent = PreordainedMapline.ins.transform; this.layout = null;
				this.is_alive = false;  
			} else {
				this.transform.parent = parent.transform; this.layout = parent;
				this.layout.elements.Add(this); this.layout.Shake(); 
				this.is_alive = true; 
			}
			// Parked at 555 until a layout's animated Update places it.
			this.transform.localPosition = Vector3.one*555f;
			this.tm_migrate = 0f; 
		}

		
		void Update() {
			if (tm_migrate>0f && Interface.currentInterface!=null && Interface.currentInterface is InterfaceMapLine) {
				InterfaceMapLine imap = Interface.currentInterface as InterfaceMapLine;
				// About 0.3 s per flight; the weight falls from 1 to 0, moving the marker from
				// ma_idx0 to ma_idx1. Flights pause outside InterfaceMapLine.
				tm_migrate -= Time.deltaTime * 3.3f;
				this.transform.position = Vector3.Lerp(imap.Pos4idx(ma_idx1), imap.Pos4idx(ma_idx0), tm_migrate) + new Vector3(imap.p_spselected_anim.x-1.2f, 0f, -1.1f);

				if (tm_migrate<=0f) { tm_migrate = 0f;
					Attach(null);
					// With no layout at the new level the marker stays detached.
					foreach (FriendlineLayout layout in FriendlineLayout.list) if (layout!=null && layout.level==lvl) {
							Attach(layout);
							layout.PopFriend(sid);
							break;
						}
				}
			}
		}

		public void Act4TextureLoaded(string _tex_name) { 	this.sp_face.transform.localScale = Vector3.one;
			this.sp_back.SpriteMaterial = PreordainedMapline.ins.mat_white;
		}
	}
}
