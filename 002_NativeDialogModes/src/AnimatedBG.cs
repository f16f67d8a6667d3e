/*
 * Loads prefab parts and tracks them as TransLink entries for transition animation. LoadTransform
 * instantiates a part from Resources under res_path and parents it to this object. When linked, it
 * registers the part through MakeLink in the static links list, which every instance shares along
 * with the static camera values cam_x, cam_y, is_wide and cam_scl. Each TransLink keeps the part's
 * resting pose in f_pos and f_scl; while it is coming or removing, SplineShiftApper drives the
 * transform from a progress value tk instead. The virtual methods do nothing here and can be
 * overridden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedBG : MonoBehaviour
{
	public class TransLink
	{
		/// <summary>
		/// Optional per-link replacement for the default x shift; it receives cam_2x and dirK, and
		/// its result is added to f_pos.x unchanged.
		/// </summary>
		public delegate float ShiftAppersAction(TransLink lnk, float yk, float tk, bool directionOut, float cam_2x, float dirK);

		public AnimatedBG.TransLink.ShiftAppersAction delegateShiftAppers;

		public Transform obj;

		public Animator animator;

		public Interface face;

		public string scheme;

		public bool is_removing;

		public bool is_coming;

		public bool canCome;

		public bool canOut;

		public bool is_scaling_appear;

		public Vector3 f_pos;

		public Vector3 f_scl;

		public void SetLPosition(Vector3 lpos)
		{
			this.f_pos = lpos;
			// While a transition runs, the pose is only stored, so SplineShiftApper animates
			// around it and it is applied later.
			if (this.is_coming || this.is_removing)
			{
				return;
			}
			if (this.obj != null)
			{
				this.obj.localPosition = lpos;
			}
		}

		public void SetLScale(Vector3 lscl)
		{
			this.f_scl = lscl;
			if (!this.is_coming && !this.is_removing && this.obj != null)
			{
				this.obj.localScale = this.f_scl;
			}
		}

		public void SplineShiftApper(float tk, bool directionOut, float cam_2x, float cam_2y, float dirK)
		{
			if (this.obj == null)
			{
				return;
			}
			if (this.is_scaling_appear)
			{
				// Progress is sped up 2.1 times and clamped, e.g. tk 0.2 gives 0.42, then 0.58
				// when directionOut is false; the lower clamp keeps the scale from reaching
				// exactly zero.
				tk = Mathf.Clamp(tk * 2.1f, 0.001f, 1f);
				if (!directionOut)
				{
					tk = 1f - tk;
				}
				this.obj.localScale = this.f_scl * tk;
				return;
			}
			// Maps the resting y to 0..1 across a view height of cam_2y; y 0 gives 0.5.
			float yk = this.f_pos.y / cam_2y + 0.5f;
			float shift_x = 0f;
			if (this.delegateShiftAppers != null)
			{
				shift_x = this.delegateShiftAppers(this, yk, tk, directionOut, cam_2x, dirK);
			}
			else
			{
				shift_x = AnimatedBG.anim_SplineShiftAppers(yk, tk, directionOut, 0.58f) * cam_2x * dirK;
			}
			this.obj.localPosition = this.f_pos + new Vector3(shift_x, 0f, 0f);
		}
	}

	internal enum AState
	{
		ready,
		plaing,
		finished
	}

	public bool is_animated_switching;

	public string scheme_name = string.Empty;

	public bool is_delayed_start;

	public string res_path = string.Empty;

	public Interface anim_interface;

	public bool is_freezed;

	public static List<AnimatedBG.TransLink> links = new List<AnimatedBG.TransLink>();

	public static float cam_x;

	public static float cam_y;

	public static bool is_wide;

	public static float cam_scl;

	internal AnimatedBG.TransLink LoadTransform(string tpath, bool canCome = true, bool canOut = true)
	{
		Transform transform = null;
		return this.LoadTransform(ref transform, tpath, true, canCome, canOut);
	}

	internal AnimatedBG.TransLink LoadTransform(ref Transform tform, string tpath, bool linked = true, bool canCome = true, bool canOut = true)
	{
		AnimatedBG.TransLink result = null;
		if (tform != null)
		{
			// Given an existing transform, its object is destroyed instead of loading anything,
			// and null is returned.
			UnityEngine.Object.Destroy(tform.gameObject);
		}
		else
		{
			UnityEngine.Object @object = Resources.Load(this.res_path + tpath);
			tform = (UnityEngine.Object.Instantiate(@object) as GameObject).transform;
			tform.parent = base.transform;
			tform.localScale = Vector3.one;
			// Parts start at unit scale and z 2 under this object.
			tform.localPosition = new Vector3(0f, 0f, 2f);
			if (linked)
			{
				result = this.MakeLink(tform, canCome, canOut);
				result.animator = tform.GetComponent<Animator>();
			}
		}
		return result;
	}

	public void layOnInterfaceObject(Transform tform)
	{
		// Layer 8 is set on the root and, through GetComponentsInChildren, on every descendant.
		tform.gameObject.layer = 8;
		Transform[] componentsInChildren = tform.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = 8;
		}
	}

	internal AnimatedBG.TransLink MakeLink(Transform tform, bool canCome = true, bool canOut = true)
	{
		AnimatedBG.TransLink transLink = new AnimatedBG.TransLink();
		transLink.obj = tform;
		transLink.face = this.anim_interface;
		transLink.scheme = this.scheme_name;
		transLink.is_removing = false;
		transLink.is_coming = false;
		transLink.canCome = canCome;
		transLink.canOut = canOut;
		AnimatedBG.links.Add(transLink);
		return transLink;
	}

	public static Material CombineMaterial(Transform obj, Material mat = null)
	{
		// Depth-first over the children: the first renderer found supplies the material, and every
		// later renderer is given that same instance. The renderer of obj itself is not touched;
		// passing mat forces that material onto all of them.
		foreach (Transform transform in obj)
		{
			if (transform.renderer != null)
			{
				if (mat == null)
				{
					mat = transform.renderer.material;
				}
				else
				{
					transform.renderer.material = mat;
				}
			}
			mat = AnimatedBG.CombineMaterial(transform, mat);
		}
		return mat;
	}

	public static float anim_SplineShiftAppers(float yk, float tk, bool directionOut, float hhei = 0.58f)
	{
		// Rows start in turn: with delay 0.4, yk 1 starts at tk 0 and yk 0 at tk 0.4, and each row
		// takes 0.6 of the range.
		float delay = 0.4f;
		float span = 1f - delay;
		float t = (tk - (1f - yk) * delay) / span;
		if (t < 0f)
		{
			t = 0f;
		}
		if (t > 1f)
		{
			t = 1f;
		}
		if (directionOut)
		{
			t = 1f - t;
		}
		// The sine term makes the curve dip below 0 before moving out; both ends stay at 0 and 1.
		// E.g. tk 0.7 and yk 0.5 give t 0.833, so the result is 0.833 - 0.5*0.58 = 0.54.
		return t - Mathf.Sin(t * Mathf.PI) * hhei;
	}

	public virtual bool AnimateInterface(Interface newInterface)
	{
		return false;
	}

	public virtual void UpdatePositions()
	{
	}

	public virtual void PrepareRemoving(Interface new_interface)
	{
	}

	public virtual void StartRemoving()
	{
	}

	public virtual void CheckerOut(Checker chk)
	{
	}
}
