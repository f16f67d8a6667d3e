/*
 * Keeps a pool of 18 FBlob tiles that show entries of FriendEntry.list. Init builds the shared
 * materials and the tiles once. Show attaches the root under a parent and parks the tiles.
 * blob(pn) returns the tile bound to list index pn, or recycles the oldest tile through Switch.
 * Each tile sets its face, status dot and message label from its entry, animates a bump and a
 * blink in Update, and works out truncated names that it keeps in InterfaceFriends.ShortName.
 */
using System;
using UnityEngine;

public class 
PreordainedFriends:MonoBehaviour
{
	public delegate
	void Action (FBlob blob);

	public const int mxcnt_blobs = 18;
	public static PreordainedFriends ins = null;
	
	public static bool is_loading = false;
	public static bool isShowed = false;
	public Texture2D tex_zeroface;
	public Material mat_white, 
		mat_whitebg, mat_online, mat_wait, mat_zero;
	public Material mat_text_name, mat_text_status;
	
	public FBlob[] elements = new FBlob[mxcnt_blobs];
	public int older = -1;
	
	public class FBlob:MonoBehaviour
	{
		public PreordainedFriends parent;
		public InterfaceFriends ifc;
		public InterfaceFriends.ShortName short_name;
		public ButtonCollider bcoll;
		public Sprite sp_back,
			sp_blink,
			sp_face,
			sp_fstatus, sp_fstatus_contour;
		public Label lb_name, lb_status;

		/// <summary>
		/// Index into FriendEntry.list that this tile shows; -1 means the tile is parked and
		/// inactive.
		/// </summary>
		public int vpos = -1;
		/// <summary>
		/// Counts the blob() calls that did not ask for this tile; the tile with the largest count
		/// is recycled first.
		/// </summary>
		public int age = 0;
		/// <summary>
		/// Seconds left in the status label's scale pulse; -1 when idle.
		/// </summary>
		public float tm_bump = -1f;
		/// <summary>
		/// Blink phase in (0, 1] that cycles while a call is coming in; -1 when off.
		/// </summary>
		public float tm_blink = -1f;
		
		public static FBlob
		Create (PreordainedFriends _parent)
		{
			FBlob b = Utils.Create<FBlob> (_parent.transform, "blob friend");
			b.parent = _parent;
			
			// Base tile size: the face is drawn at 95% of it, and the status dot sits at -0.39*sz,
			// which is -0.351, on both axes, toward the tile's lower-left corner.
			float sz = 0.9f;
			b.sp_back = Sprite.Create (
				b.transform, Vector3.zero, 
				(Vector2)(Vector3.one * sz),
				_parent.mat_whitebg, "sp_back");
			b.sp_blink = Sprite.Create (b.sp_back.transform, new Vector3(0, 0, 0.02f), (Vector2)(Vector3.one * sz),
				new Material (Resources.Load ("Materials/checker") as Material), "sp_blink");
			b.sp_blink.visible = false;
			
			b.sp_face = Sprite.Create (b.sp_back.transform, new Vector3 (0, 0, -0.01f), 
				new Vector2(1,1)*sz*0.95f,
				"Textures/anonimus", "Added/VertexAlpha",
				"sp_face");
			b.sp_face.is_soft_circle = true;
			b.sp_fstatus = Sprite.Create (b.sp_back.transform, new Vector3 (sz * -0.39f, sz * -0.39f, -0.4f), 
				new Vector2 (0.3f, 0.3f), _parent.mat_zero,
				"sp_fstatus");
			b.sp_fstatus_contour = Sprite.Create (b.sp_back.transform, new Vector3 (sz * -0.39f, sz * -0.39f, -0.3f),
				new Vector2 (0.32f, 0.32f), _parent.mat_zero, 
				"sp_fstatus_contour");

			b.lb_name = Label.Create (b.transform, new Vector3 (sz * 0.6f, -0.07f, -0.1f), 
				string.Empty, 0.078f, "lb_name");
			b.lb_name.SetAnchor (TextAnchor.MiddleLeft);
			// The first label created supplies the shared name material, and every later tile
			// reuses it. Init resets this material to null, so a rebuilt pool captures a fresh
			// one.
			if (_parent.mat_text_name == null) {
				_parent.mat_text_name = b.lb_name.renderer.material;
				_parent.mat_text_name.color = Color.white;
			}
			b.lb_name.renderer.material = _parent.mat_text_name;
			b.lb_status = Label.Create (b.transform, new Vector3 (sz * 0.6f, -0.42f, -0.2f), 
				" ", 0.06f, "lb_status");
			b.lb_status.SetAnchor (TextAnchor.MiddleLeft);
			if (_parent.mat_text_status == null) {
				_parent.mat_text_status = b.lb_status.renderer.material;
				_parent.mat_text_status.color = new Color32 (247, 247, 247, 255);
			}
			b.lb_status.renderer.material = _parent.mat_text_status;
			b.lb_status.visible = false;
			
			// A tile stays hidden until Switch gives it a list index.
			b.gameObject.SetActive (false);
			
			return b;
		}
		
		public void
		Switch (int _nvpos)
		{
			vpos = _nvpos;
			// A negative index parks the tile: it is deactivated and moved far out to 555 on every
			// axis.
			if (vpos<0) {
				gameObject.SetActive (false);
				transform.localPosition = Vector3.one * 555f;
				return;
			}
			gameObject.SetActive (true);
			tm_bump = -1;
			// The collider is added once, on the first real switch; its tag is updated on every
			// switch, so a tap reports the current list index.
			if (bcoll == null) {
				bcoll = ButtonCollider.AddToObject (sp_back.gameObject, new Vector3 (9f, 1f, 1f), null, vpos);
				bcoll.is_onlybutton = false;
			}
			bcoll.tag_action = InterfaceFriends.ScrollToMapGlobal;
			bcoll.btag = vpos;
			sp_back.SpriteMaterial = parent.mat_whitebg;
			// The placeholder face is enlarged to 1.1. When a texture load completes, the callback
			// resets the scale to 1 and sets a white back on every tile that is not still loading,
			// not only this one. It does so only while the friends interface is current.
			sp_face.transform.localScale = Vector3.one * 1.1f;
			sp_face.setTexture (parent.tex_zeroface);
			sp_face.SetAsyncTexture (FriendEntry.list [vpos].texture_addr, delegate(string _tex_name) {
				if (
					Interface.currentInterface != null &&
					Interface.currentInterface is InterfaceFriends) {
					foreach (FBlob blob_el in PreordainedFriends.ins.elements) {
						if (!blob_el.sp_face.is_async_loading) {
							blob_el.sp_face.transform.localScale = Vector3.one * 1f;
							blob_el.sp_back.SpriteMaterial = PreordainedMapline.ins.mat_white;
						}
					}
				}

			}, true);
			short_name = null;
			ifc = Interface.currentInterface as InterfaceFriends;
			if (ifc != null && ifc.nameSlasher != null) {
				short_name = ifc.nameSlasher [vpos];
				lb_name.SetText (short_name.longName);
			}
			StatusUpdate ();
		}
		
		public void
		StatusUpdate ()
		{
			// An entry without the app shows an invisible dot and contour. An online, free entry
			// shows a green dot, a busy one shows white, and an offline one shows mat_wait.
			FriendEntry fent = FriendEntry.list [vpos];
			if (fent.is_app_installed) {
				if (fent.is_online) {
					if (!fent.is_busy) {
						sp_fstatus.SpriteMaterial = parent.mat_online;
						sp_fstatus_contour.SpriteMaterial = parent.mat_white;
					} else {
						sp_fstatus.SpriteMaterial = parent.mat_white;
						sp_fstatus_contour.SpriteMaterial = parent.mat_white;
					}
				} else {
					sp_fstatus.SpriteMaterial = parent.mat_wait;
					sp_fstatus_contour.SpriteMaterial = parent.mat_white;
				}
			} else {
				sp_fstatus.SpriteMaterial = parent.mat_zero;
				sp_fstatus_contour.SpriteMaterial = parent.mat_zero;
			}
			MessageUpdate ();
		}
		
		public void
		MessageUpdate ()
		{
			FriendEntry fent = FriendEntry.list [vpos];
			FriendEntry.FriendMessage fmsg = fent.fmessage;
			// Any running blink is stopped and the scale restored before the new message is
			// applied.
			if (tm_blink > 0) {
				tm_blink = -1f;
				sp_blink.visible = false;
				sp_back.transform.localScale = Vector3.one;
			}
			if (fmsg == FriendEntry.FriendMessage.None) {
				lb_status.visible = false;
				// A tiny bump ends on the next Update, which resets the label scale to 1.
				tm_bump = 0.01f;
			} else {
				lb_status.visible = true;
				if (fmsg == FriendEntry.FriendMessage.CallSended) {
					lb_status.SetText (Localization.GetString ("_FN_SENDED"));
				} else
				if (fmsg == FriendEntry.FriendMessage.CallComed) {
					lb_status.SetText (Localization.GetString ("_FN_GETED"));
					if (fent.match_rq != null &&
						fent.match_rq.repeat_delay < MatchRequest.wait_tm) {
						// For an incoming call, the bump runs for the time left before wait_tm.
						tm_bump = MatchRequest.wait_tm - fent.match_rq.repeat_delay;
					}
					tm_blink = 1.0f;
					sp_blink.visible = true;
                } else
                if (fmsg == FriendEntry.FriendMessage.CallRejected) {
                    lb_status.SetText(Localization.GetString("_FN_REJECTED"));
                } else
                if (fmsg == FriendEntry.FriendMessage.CallingUserOffline) {
                    lb_status.SetText(Localization.GetString("_FN_OFFLINE"));
                } else
                if (fmsg == FriendEntry.FriendMessage.CallingUserBusy) {
                    lb_status.SetText(Localization.GetString("_FN_BUSY"));
                } else
				if (fmsg == FriendEntry.FriendMessage.RequestSended) {
					lb_status.SetText (Localization.GetString ("_FN_REQUESTED"));
				} else
				if (fmsg == FriendEntry.FriendMessage.InviteSended) {
					lb_status.SetText (Localization.GetString ("_FN_INVITED"));
				}
			}
		}
		
		void
		Update ()
		{
			if (tm_bump > 0f) {
				tm_bump -= Time.deltaTime;
				// Progress is 1 - tm_bump/0.7; for example, 0.35 s left gives 0.5. The label scale
				// is 1 plus 0.2 times the curve value.
				float nscl = 1f + Generator.GetBumpLine (1f - (tm_bump / 0.7f), 0.18f, 0.7f, 0.2f, 0.34f) * 0.2f;
				lb_status.transform.localScale = Vector3.one * nscl;
				if (tm_bump <= 0) {
					lb_status.transform.localScale = Vector3.one;
					tm_bump = -1f;
				}
			}
			if (tm_blink > 0) {
				// The phase drops by 1.9 per second and wraps by +1, so each cycle lasts about
				// 0.53 s.
				tm_blink -= Time.deltaTime * 1.9f;
				if (tm_blink <= 0) {
					tm_blink += 1;
				}
				// The back pulses by up to 3% along a sine, while the overlay grows from 1.3 to
				// nearly 2.6 and fades from alpha 0.8 toward 0 over each cycle.
				sp_back.transform.localScale = Vector3.one * 
					(1 + Mathf.Sin (tm_blink * Mathf.PI * 2) * 0.03f);
				sp_blink.transform.localScale = Vector3.one * (2.6f - tm_blink * 1.3f);
				sp_blink.SetColor (new Color (1, 1, 1, 0.8f * tm_blink));
			}
			// Runs once for each ShortName. In landscape, px is the camera aspect ratio wx/wy;
			// otherwise it is 1.
			if (short_name != null && !short_name.isCalculated) {
				float wx = InterfaceCamera.worldSpace.x;
				float wy = InterfaceCamera.worldSpace.y;
				float px = Screen.width > Screen.height ? wx/wy : 1;
				float def_x = lb_name.transform.position.x - ifc.preview_point.position.x;
				float min_gap = 2.0400002f;
				Renderer rnd = lb_name.labelMesh.renderer;
				string long_name = short_name.longName;
				lb_name.SetText (long_name);
				int symb_num = long_name.Length;
				
				// Works out to wx - def_x - min_gap*px; for example, wx 5, def_x 1 and px 1 give a
				// width of 1.96.
				float boarderX = wx * 2 - (wx + def_x) - min_gap*px;
				short_name.needShortening = false;
				// Each pass drops one character and measures the renderer bounds again. The loop
				// stops once the text fits or no characters are left, and needShortening records
				// whether any trimming happened.
				while (rnd.bounds.size.x >= (boarderX) && symb_num > 0) {
					symb_num--;
					short_name.shortName = long_name.Substring (0, symb_num) + "..";
					lb_name.SetText (short_name.shortName);
					short_name.needShortening = true;
				}
				// The full text is restored before the second measurement, because the first loop
				// left the label trimmed. This pass trims longName to the full width without the
				// gap.
				lb_name.SetText (long_name);
				symb_num = long_name.Length;
				boarderX = wx * 2 - (wx + def_x);
				while (rnd.bounds.size.x >= (boarderX) && symb_num > 0) {
					symb_num--;
					short_name.longName = long_name.Substring (0, symb_num) + "...";
					lb_name.SetText (short_name.longName);
				}
				short_name.isCalculated = true;
			}
			
			if (short_name != null &&
				short_name.needShortening) {
				float wx = InterfaceCamera.worldSpace.x;
				float wy = InterfaceCamera.worldSpace.y;
				float px = Screen.width > Screen.height ? wx / wy : 1;
				float topOffset = 1.5f * px;
				float bposy = transform.position.y;
				// The short name is used when the tile is near the vertical middle band, under the
				// life counter at the top, or above the back label at the bottom. isShorted keeps
				// the text from being reset every frame.
				if (-topOffset/2 < bposy && topOffset/2 + 0.1f > bposy ||
					bposy >= wy - (ifc.lifeCounter.getHeight () + 0.2f) ||
					bposy <= -wy + (ifc.lb_back.renderer.bounds.size.y + 0.4f)) {
					if (!short_name.isShorted) {
						lb_name.SetText (short_name.shortName);
						short_name.isShorted = true;
					}
				} else if (short_name.isShorted) {
					lb_name.SetText (short_name.longName);
					short_name.isShorted = false;
				}
			}
		}
	}
	
	public static void
	Init ()
	{
		ins = Utils.Create<PreordainedFriends> (null, "Preordained Friends");
		ins.gameObject.layer = 8;
		ins.tex_zeroface = Resources.Load ("Textures/anonimus") as Texture2D;
		// Each material is its own copy of the checker asset, so setting the colour of one does
		// not change the others.
		ins.mat_white = new Material (Resources.Load ("Materials/checker") as Material);
		ins.mat_white.color = new Color (1f, 1f, 1f, 1f); 
		ins.mat_whitebg = new Material (Resources.Load ("Materials/checker") as Material);
		ins.mat_online = new Material (Resources.Load ("Materials/checker") as Material);
		ins.mat_online.color = new Color32 (0, 156, 0, 255);
		ins.mat_wait = new Material (Resources.Load ("Materials/checker") as Material);
		ins.mat_wait.color = new Color32 (173, 202, 206, 255);
		ins.mat_zero = new Material (Resources.Load ("Materials/checker") as Material);
		ins.mat_zero.color = new Color (0.5f, 0.5f, 0.5f, 0f);
		ins.mat_text_name = null;
		ins.mat_text_status = null;
		for (int i=0; i < mxcnt_blobs; i++) {
			ins.elements [i] = FBlob.Create (ins);
		}
		// The pool stays inactive until Show is called.
		ins.gameObject.SetActive (false);
	}
	
	public static void
	Show (Transform parent = null)
	{
		if (ins == null)
			Init ();
		ins.transform.parent = parent;
		ins.transform.localPosition = Vector3.zero;
		ins.transform.localScale = Vector3.one;
		ins.gameObject.SetActive (true);
		ins.enabled = true;
		// Only the first Show after a Hide parks the tiles so that blob() binds them again; when
		// the list is empty, the first tile shows the no-friends text instead.
		if (!isShowed) {
			if (FriendEntry.list.Count > 0) {
				foreach (FBlob blob in ins.elements) {
					blob.Switch (-1);
				}
			} else {
				ins.ShowNoFriends ();
			}
		}
		isShowed = true;
	}
	
	void
	ShowNoFriends ()
	{
		elements [0].gameObject.SetActive (true);
		elements [0].lb_name.SetText (Localization.GetString ("_NO_FRIENDS"));
	}

	public static void
	Hide (Transform _fromp = null)
	{
		// Nothing is hidden while World.is_stoping is set. When _fromp is given, the pool is
		// hidden only if it is attached under that parent.
		if (World.is_stoping) {
			return;
		}
		if (ins != null) {
			if (_fromp != null && ins.transform.parent != _fromp) {
				return;
			}
			ins.transform.parent = null;
			ins.gameObject.SetActive (false);
		}
		isShowed = false;
	}
	
	public static FBlob
	blob (int pn)
	{
		FBlob ret = null;
		int ndr = 0;
		// Tiles that do not match age by one, and ndr follows the oldest, with ties keeping the
		// lower index. For example, ages [3,5,1] with no match become [4,6,2], and tile 1 is
		// switched to pn.
		for (int i=0; i<mxcnt_blobs; i++) {
			FBlob blob = ins.elements [i];
			// Only an active tile can match, so a parked tile is rebound through Switch.
			if (blob.gameObject.activeSelf && blob.vpos == pn) {
				ret = blob;
			} else {
				blob.age++;
				if (blob.age > ins.elements [ndr].age) {
					ndr = i;
				}
			}
		}
		if (ret == null) {
			ret = ins.elements [ndr];
			ret.Switch (pn);
		}
		ret.age = 0;
		return ret;
	}
	
	public static void
	blobOnExist (FriendEntry _frnd, Action _act_blob)
	{
		// Does nothing unless the pool is shown. The action runs on each tile bound to the
		// friend's list index.
		if (!isShowed || _act_blob == null) {
			return;
		}
		int idx = FriendEntry.list.IndexOf (_frnd);
		foreach (FBlob blob in ins.elements) {
			if (blob.vpos == idx) {
				_act_blob (blob);
			}
		}
	}
	
	void
	Update ()
	{
		// The shared back material follows the background colour every frame, so tiles still using
		// mat_whitebg change with it.
		Color cbg = ColoredBackground.GetCurrentColor ();
		if (mat_whitebg != null) {
			mat_whitebg.color = cbg;
		}
	}
}
