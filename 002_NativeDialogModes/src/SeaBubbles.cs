/*
 * Runs a pool of 30 rising bubbles for the sea theme. Create builds the pool under the main
 * camera. The SeaBubbles Update spawns one bubble every 0.5–1 s at a generator position that falls
 * and wraps, and pops bubbles near a touch. Each BubbleElemental moves itself in coordinates
 * normalized to the camera half-extents AnimatedBG.cam_x/cam_y, wobbles with a sine and returns to
 * the pool at the top or when its pop timer ends. The static list and cnt_active are shared and
 * reset by Remove.
 */
using System;
using UnityEngine;

public class SeaBubbles : MonoBehaviour
{
	public class BubbleElemental : MonoBehaviour
	{
		/// <summary>
		/// Normalized position: y starts at -1.1 and the bubble retires at 1.1.
		/// </summary>
		public Vector2 pos;
		public float xshift;
		public float p_front;
		public bool is_active;
		public float scale = 1;
		public float vel = 1;
		public float sin_k1 = 0.5f;
		public float sin_k2 = 0.2f;
		/// <summary>
		/// -1 means not popping; a positive value counts down the pop animation.
		/// </summary>
		public float tm_poped = -1;

		/// <summary>
		/// Shared count of active bubbles, raised in Activate and lowered when a bubble retires.
		/// </summary>
		public static int cnt_active = 0;

		public static BubbleElemental Create(SeaBubbles _parent)
		{
			GameObject obj = Instantiate(Resources.Load("Themes/Sea/prefabs/bubble")) as GameObject;
			obj.transform.parent = _parent.transform;
			// Parked at 555 until activated.
			obj.transform.localPosition = Vector3.one * 555;
			BubbleElemental ret = obj.AddComponent<BubbleElemental>();
			return ret;
		}

		public void Activate(float gen_pos)
		{
			is_active = true;
			cnt_active++;
			scale = UnityEngine.Random.Range(0.07f, 0.21f);
			vel = UnityEngine.Random.Range(0.9f, 1.9f);

			// x is spread ±0.05 around the generator and clamped to -1..1.
			pos = new Vector2(Mathf.Clamp(gen_pos + UnityEngine.Random.Range(-1.0f, 1.0f) * 0.05f, -1, 1), -1.1f);
			xshift = 0;
			sin_k1 = UnityEngine.Random.Range(0.1f, 1.5f);
			sin_k2 = UnityEngine.Random.Range(0.0f, 0.2f);
			tm_poped = -1;

			// Larger bubbles (over 0.13) go in front at z -6.5 and grow by 0.02, so 0.15 becomes
			// 0.17; smaller ones stay at z 0 and move 20% slower.
			if (scale > 0.13f)
			{
				p_front = -6.5f;
				scale += 0.02f;
			} else
			{
				p_front = 0;
				vel *= 0.8f;
			}

			gameObject.GetComponent<Animator>().Play("idle");
			renderer.enabled = true;

			transform.localScale = Vector3.one * scale;
		}

		void Update()
		{
			if (!is_active) return;
			float dt = Time.deltaTime;

			// A popping bubble stays still; when its timer ends, y = 100 passes the 1.1 check
			// below and retires it in the same frame.
			if (tm_poped > 0)
			{
				tm_poped -= dt;
				if (tm_poped <= 0) pos.y = 100;
				else return;
			}

			float camx = AnimatedBG.cam_x;
			float camy = AnimatedBG.cam_y;
			// vel is in world units per second; dividing by camy turns it into normalized speed.
			pos.y += vel / camy * dt;
			transform.localPosition = new Vector3(pos.x * camx + xshift + Mathf.Sin(pos.y * camy * sin_k1) * sin_k2, pos.y * camy, p_front);
			if (pos.y >= 1.1f)
			{
				transform.localPosition = Vector3.one * 555;
				is_active = false;
				cnt_active --;
			}
		}
	}

	private const int cnt_min = 20;
	private const int cnt_max = 30;

	public static SeaBubbles ins = null;

	public float tm_gen = 0;
	public float gen_pos = 1;
	public Material f_mat;

	/// <summary>
	/// Fixed pool shared by both MakeElement overloads and by Update.
	/// </summary>
	public static BubbleElemental[] list = new BubbleElemental[cnt_max];

	public static void Create()
	{
		if (ins == null)
		{
			ins = Utils.Create<SeaBubbles>(MainCamera.mainCamera.transform, "SeaBubbles");
			for (int i=0; i<cnt_max; i++) list[i] = BubbleElemental.Create(ins);
			ins.transform.localPosition = new Vector3(0, 0, 19);
		}
	}
	/// <summary>
	/// Clears the pool references and the active count before destroying the holder.
	/// </summary>
	public static void Remove()
	{
		for (int i = 0; i < cnt_max; i++) list[i] = null;
		BubbleElemental.cnt_active = 0;
		if (ins != null) Destroy(ins.gameObject);
	}

	/// <summary>
	/// Scans the pool from a random start for an idle bubble. Returns null when none is
	/// free.
	/// </summary>
	private BubbleElemental MakeElement()
	{
		int i = UnityEngine.Random.Range(0, cnt_max);
		BubbleElemental element = null;
		for (int j = 0; j < cnt_max && element == null; j ++)
		{
			int g = (i + j) % cnt_max;
			if (list[g] != null && !list[g].is_active) element = list[g];
		}
		if (element != null) element.Activate(gen_pos);
		
		return element;
	}

	/// <summary>
	/// Converts a world position to normalized coordinates; a positive size overrides the random
	/// scale. Does nothing when there is no pool or no free bubble.
	/// </summary>
	public static void MakeElement(Vector2 pos, float size = -1)
	{
		if (ins != null)
		{
			BubbleElemental bbl = ins.MakeElement();
			if (bbl == null) return;
			bbl.pos = new Vector2(
			    pos.x / AnimatedBG.cam_x,
			    pos.y / AnimatedBG.cam_y
				);
			if (size > 0)
			{
				bbl.scale = size;
				bbl.transform.localScale = Vector3.one * size;
			}
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (f_mat != null)
		{
			// The shared pop material is tinted 30% toward black from the camera background every
			// frame.
			Color mc = Color.Lerp(MainCamera.mainCamera.backgroundColor, Color.black, 0.3f);
			f_mat.color = mc;
		}

		foreach (TouchInfo touch in Control.touches)
		if (touch.state == TouchState.Touch)
		{
			Vector2 tp = MainCamera.mainCamera.ScreenToWorldPoint(touch.screenPosition) - MainCamera.mainCamera.transform.position;
			tp = new Vector2(tp.x / AnimatedBG.cam_x, tp.y / AnimatedBG.cam_y);
			// The hit box is ±0.6 world units around the touch, converted to normalized units;
			// each bubble inside it pops with 90% chance.
			float tp_sx = 0.6f / AnimatedBG.cam_x;
			float tp_sy = 0.6f / AnimatedBG.cam_y;
			foreach (BubbleElemental bbl in list)
			{
				Vector2 dp = bbl.pos - tp;
				if (bbl != null && bbl.is_active && bbl.tm_poped < 0 && UnityEngine.Random.value < 0.9f &&
				    Mathf.Abs(dp.x) < tp_sx && Mathf.Abs(dp.y) < tp_sy)
				{
					bbl.gameObject.GetComponent<Animator>().Play("pop");
					bbl.tm_poped = 0.8f;

					// The first popped bubble's material becomes f_mat, and later popped bubbles
					// share it so the tint reaches them all.
					if (f_mat == null)
					{
						f_mat = bbl.transform.renderer.material;
					} else
					{
						bbl.transform.renderer.sharedMaterial = f_mat;
					}
				}
			}
		}

		// The generator moves 0.7 world units per second and wraps, e.g. -1.05 becomes 0.95.
		gen_pos -= 0.7f / AnimatedBG.cam_x * dt;
		if (gen_pos < -1) gen_pos += 2;
		tm_gen -= dt;
		if (tm_gen < 0)
		{
			tm_gen = UnityEngine.Random.Range(0.5f, 1.0f);
			if (BubbleElemental.cnt_active < cnt_max) MakeElement();
		}
	}
}
