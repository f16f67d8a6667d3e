/*
 * Drives one background creature in normalized view coordinates, which Update multiplies by
 * AnimatedBG.cam_x and cam_y; both need to be nonzero. Specify attaches the component, picks a
 * random facing, applies the per-type presets of SetType and moves the link's stored pose far
 * away. Start then calls SetDirection, which rolls speed, lane, start point, size and wait for
 * each pass. Each frame, Update either accelerates the creature out while its link is removing,
 * counts down a wait while it is parked, or moves it and runs the type-specific behaviour, calling
 * SetNextDirection when a pass ends.
 */
using System;
using UnityEngine;

public class FishBehavior : MonoBehaviour
{
	public enum FBType
	{
		Crab,
		fish_sound,
		LF_1,
		LF_2,
		Meduse,
		Nau,
		Scat,
		Shark,
		Shrimp,
		Tourtle
	}

	public enum FloatingMode
	{
		OneDirection,
		PingPong,
		Arbitrarily
	}

	/// <summary>
	/// When set, its animator is used by SetDirection, Sjebalbistro and the Crab, Shark and
	/// fish_sound logic.
	/// </summary>
	public AnimatedBG.TransLink link;

	private AnimDelegate anim_act;

	public FishBehavior.FBType type;

	public string interface_name = string.Empty;

	/// <summary>
	/// Normalized position; an x below -500 (set to -555) marks the creature as parked off screen.
	/// </summary>
	public Vector2 pos = default(Vector2);

	/// <summary>
	/// Index into py_ranges for the current pass.
	/// </summary>
	public int echelone;

	public Vector2 vel = new Vector2(0f, 0f);

	public Vector2 dims = default(Vector2);

	public float direction = 1f;

	public float zp = 12f;

	/// <summary>
	/// Half-width of a pass in normalized x: a pass starts at -lr_border*direction and ends past
	/// +lr_border*direction.
	/// </summary>
	public float lr_border = 1.5f;

	public Vector2 pos0 = default(Vector2);

	public Vector2 vel0 = new Vector2(0f, 0f);

	public Vector2[] py_ranges = new Vector2[]
	{
		new Vector2(-0.8f, 0.8f)
	};

	public Vector2 sz_range = new Vector2(1f, 1f);

	/// <summary>
	/// Size added per unit of start y, on top of the sz_range roll.
	/// </summary>
	public float rel_y2sz;

	public bool is_standart_float = true;

	public bool is_start_atonce = true;

	public FishBehavior.FloatingMode fmode = FishBehavior.FloatingMode.PingPong;

	public float size = 1f;

	/// <summary>
	/// Mean wait before a pass; a positive value, or is_start_atonce false, makes each pass start
	/// parked.
	/// </summary>
	public float tm0_wait = -1f;

	public float tm_wait = -1f;

	public float ang;

	public float v_ang;

	/// <summary>
	/// When true, Nau motion integration and TouchIt are skipped.
	/// </summary>
	public bool is_external_control;

	/// <summary>
	/// Nau thrust, added to vel each frame and relaxed toward (0, -1.5).
	/// </summary>
	public Vector2 avel = new Vector2(0f, 0f);

	public float av_ang;

	private bool is_sjobivaet;

	private Transform t_eye_l;

	private Transform t_eye_r;

	private Transform t_bottom;

	public static FishBehavior Specify(AnimatedBG.TransLink link, Transform tform, FishBehavior.FBType fbtype)
	{
		if (tform == null)
		{
			if (link == null)
			{
				return null;
			}
			tform = link.obj;
		}
		FishBehavior fishBehavior = tform.gameObject.AddComponent<FishBehavior>();
		fishBehavior.link = link;
		// Random facing; SetType then fixes Crab to -1.
		fishBehavior.direction = ((UnityEngine.Random.value >= 0.5f) ? 1f : -1f);
		fishBehavior.SetType(fbtype);
		if (link != null)
		{
			// While the link is coming or removing, only its stored pose changes; otherwise the
			// object is also moved far away until Update places it.
			link.SetLPosition(Vector3.one * 555f);
		}
		return fishBehavior;
	}

	private void Start()
	{
		this.SetDirection(this.direction, -1);
	}

	public void UpdatePositions()
	{
		// Wide views shrink creatures by 0.8. E.g. Shark with cam_scl 1, wide, size 1.2 and
		// direction 1 gives (-1,1,1)*0.3*1.2*0.8 = (-0.288, 0.288, 0.288); the negative x mirrors
		// the object.
		float scl = AnimatedBG.cam_scl * ((!AnimatedBG.is_wide) ? 1f : 0.8f);
		if (this.type == FishBehavior.FBType.Shark || this.type == FishBehavior.FBType.Crab)
		{
			base.transform.localScale = new Vector3(-this.direction, 1f, 1f) * 0.3f * this.size * scl;
		}
		else if (this.type == FishBehavior.FBType.fish_sound)
		{
			base.transform.localScale = new Vector3(-this.direction, 1f, 1f) * 0.21f * this.size * scl;
		}
		else if (this.type == FishBehavior.FBType.Nau)
		{
			// Nau flips on y instead and ignores size.
			base.transform.localScale = new Vector3(1f, this.direction, 1f) * 0.25f * scl;
		}
		else
		{
			base.transform.localScale = new Vector3(this.direction, 1f, 1f) * 0.3f * this.size * scl;
		}
	}

	public void SetNextDirection()
	{
		if (this.fmode == FishBehavior.FloatingMode.PingPong)
		{
			this.SetDirection(-this.direction, -1);
		}
		else if (this.fmode == FishBehavior.FloatingMode.OneDirection)
		{
			this.SetDirection(this.direction, -1);
		}
		else
		{
			this.SetDirection((UnityEngine.Random.value >= 0.5f) ? 1f : -1f, -1);
		}
	}

	public void SetDirection(float dir, int _echel = -1)
	{
		this.direction = dir;
		this.vel = new Vector2(this.vel0.x * this.direction, UnityEngine.Random.Range(-this.vel0.y, this.vel0.y));
		// A negative _echel picks a random lane; py_ranges needs at least one range.
		this.echelone = ((_echel >= 0) ? _echel : UnityEngine.Random.Range(0, this.py_ranges.Length));
		// Starts on the side opposite to travel, e.g. direction 1 and lr_border 1.5 give x -1.5,
		// moving right.
		this.pos0 = new Vector2(-this.lr_border * this.direction, UnityEngine.Random.Range(this.py_ranges[this.echelone].x, this.py_ranges[this.echelone].y));
		this.size = UnityEngine.Random.Range(this.sz_range.x, this.sz_range.y) + this.pos0.y * this.rel_y2sz;
		if (this.link != null)
		{
			this.link.animator.speed = 1f;
		}
		// Clears the Sjebalbistro boost for the new pass; the animator speed was reset just above.
		this.is_sjobivaet = false;
		switch (this.type)
		{
		case FishBehavior.FBType.Crab:
			this.is_standart_float = false;
			this.ang = 4f;
			break;
		case FishBehavior.FBType.Meduse:
		{
			// Meduse speed is renormalized to vel0.x. With vel0 (1.5, 0.6), direction 1 and a y
			// roll of 0.6, (1.35, 0.6) becomes about (1.37, 0.61). The y sign flips in the upper
			// half so it drifts toward the middle, and the body tilts about 24 degrees to match.
			this.vel = new Vector2(this.vel0.x * 0.9f * this.direction, UnityEngine.Random.Range(0f, this.vel0.y)).normalized * this.vel0.x;
			if (this.pos0.y > 0f)
			{
				this.vel.y = -this.vel.y;
			}
			float tilt = Mathf.Atan2(this.vel.y, Mathf.Abs(this.vel.x));
			base.transform.localEulerAngles = new Vector3(0f, 0f, this.direction * tilt * Mathf.Rad2Deg);
			break;
		}
		case FishBehavior.FBType.Nau:
			// Nau enters from x ±1.5 at y 0 to 0.7, at rest, heading along its direction with up
			// to 0.3 rad of jitter.
			this.pos0 = new Vector2(Mathf.Sign(-this.direction) * 1.5f, UnityEngine.Random.value * 0.7f);
			this.ang = ((this.direction <= 0f) ? Mathf.PI : 0f) + UnityEngine.Random.value * 0.6f - 0.3f;
			this.vel = new Vector2(0f, 0f);
			this.avel = new Vector2(0f, 0f);
			this.v_ang = 0f;
			this.av_ang = 0f;
			break;
		case FishBehavior.FBType.Shrimp:
			base.transform.localEulerAngles = new Vector3(0f, 0f, -80f + UnityEngine.Random.value * 20f);
			break;
		}
		if (this.tm0_wait > 0f || !this.is_start_atonce)
		{
			// E.g. tm0_wait 1.5 waits 1.2 to 1.5 seconds. With a negative tm0_wait and
			// is_start_atonce false, as for Shark, tm_wait is negative. Update alone then never
			// releases the creature; SetImmediateDirecton does.
			this.tm_wait = UnityEngine.Random.Range(0.8f * this.tm0_wait, this.tm0_wait);
			this.pos = new Vector2(-555f, -555f);
		}
		else
		{
			this.pos = this.pos0;
		}
		this.UpdatePositions();
	}

	public void SetImmediateDirecton(float _dir, int _echel = -1)
	{
		this.SetDirection(_dir, _echel);
		// A parked creature is placed at pos0 at once and its wait is cancelled.
		if (this.pos.x < -500f)
		{
			this.pos = this.pos0;
			this.tm_wait = -1f;
		}
	}

	private void SetType(FishBehavior.FBType _type)
	{
		this.type = _type;
		switch (this.type)
		{
		case FishBehavior.FBType.Crab:
			this.is_standart_float = false;
			this.fmode = FishBehavior.FloatingMode.OneDirection;
			this.vel0 = new Vector2(2f, 0f);
			this.direction = -1f;
			// The bottom pivot anchors the Crab's y in Update.
			this.t_bottom = base.transform.FindChild("bottom_pivot");
			this.dims = new Vector2(1.2f, 1.2f);
			this.tm0_wait = 1.5f;
			break;
		case FishBehavior.FBType.fish_sound:
			this.vel0 = new Vector2(1f, 0f);
			this.dims = new Vector2(1.2f, 1.2f);
			break;
		case FishBehavior.FBType.LF_1:
			this.lr_border = 1.4f;
			this.vel0 = new Vector2(1f, 0f);
			this.dims = new Vector2(1f, 1f);
			break;
		case FishBehavior.FBType.LF_2:
			this.lr_border = 1.5f;
			this.vel0 = new Vector2(0.8f, 0f);
			this.dims = new Vector2(1f, 1f);
			break;
		case FishBehavior.FBType.Meduse:
			this.vel0 = new Vector2(1.5f, 0.6f);
			this.dims = new Vector2(1.6f, 1f);
			break;
		case FishBehavior.FBType.Nau:
		{
			this.is_standart_float = false;
			this.dims = new Vector2(1f, 1f);
			this.anim_act = base.transform.GetComponent<AnimDelegate>();
			Transform transform = base.transform.FindChild("nau_body");
			// The eye dots are found by child path; Update rotates them.
			this.t_eye_l = transform.FindChild("nau_eye_b").FindChild("nau_eye").FindChild("nau_dot");
			this.t_eye_r = transform.FindChild("nau_eye_f").FindChild("nau_eye").FindChild("nau_dot");
			break;
		}
		case FishBehavior.FBType.Scat:
			this.lr_border = 1.7f;
			this.tm0_wait = 1.2f;
			this.vel0 = new Vector2(0.56f, 0f);
			this.dims = new Vector2(1.6f, 1f);
			break;
		case FishBehavior.FBType.Shark:
			this.is_start_atonce = false;
			this.dims = new Vector2(1.5f, 0.9f);
			break;
		case FishBehavior.FBType.Shrimp:
			this.tm0_wait = 0.8f;
			this.vel0 = new Vector2(1.1f, 0.12f);
			this.dims = new Vector2(1f, 1f);
			break;
		case FishBehavior.FBType.Tourtle:
			this.lr_border = 1.4f;
			this.tm0_wait = 3.4f;
			this.anim_act = base.transform.GetComponent<AnimDelegate>();
			this.vel0 = new Vector2(0.4f, 0f);
			this.dims = new Vector2(1.4f, 1.4f);
			break;
		}
	}

	public void Sjebalbistro()
	{
		if (this.is_sjobivaet)
		{
			return;
		}
		// The boost is 3.4 times the base x speed and the current y speed, e.g. vel0.x 1 and
		// direction -1 give x -3.4. It lasts until the next SetDirection.
		this.vel = new Vector2(this.vel0.x * this.direction, this.vel.y) * 3.4f;
		this.is_sjobivaet = true;
		if (this.link != null)
		{
			this.link.animator.speed = 3f;
			if (this.type == FishBehavior.FBType.Crab)
			{
				// A Crab leaves its scripted entry and floats with the boosted velocity, playing
				// crab_walk.
				this.is_standart_float = true;
				this.link.animator.speed = 2.4f;
				this.link.animator.Play("crab_walk");
			}
		}
	}

	public void TouchIt()
	{
		if (this.is_external_control)
		{
			return;
		}
		switch (this.type)
		{
		case FishBehavior.FBType.Shark:
			// Shark and fish_sound play animations instead of speeding up. fish_sound is only
			// switched on from its off state, and Update clears go_on again once the on state is
			// reached.
			this.link.animator.Play("Shark_bite");
			break;
		case FishBehavior.FBType.fish_sound:
			if (this.link.animator.GetCurrentAnimatorStateInfo(0).IsName("fish_sound_off_life"))
			{
				this.link.animator.SetBool("go_on", true);
			}
			break;
		default:
			if (!this.is_sjobivaet)
			{
				this.Sjebalbistro();
			}
			break;
		}
	}

	public bool IsWait()
	{
		// True when parked and the wait has run out.
		return Mathf.Abs(this.pos.x) > 500f && this.tm_wait <= 0f;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		float cam_x = AnimatedBG.cam_x;
		float cam_y = AnimatedBG.cam_y;
		if (this.link != null && this.link.is_removing)
		{
			// During removal, parked creatures stay hidden. Others get the boost once and then
			// speed up by 1 + 4*deltaTime per frame, about 1.067 at 60 fps, with no border checks.
			if (this.pos.x < -500f)
			{
				return;
			}
			if (!this.is_sjobivaet)
			{
				this.Sjebalbistro();
			}
			float boost = 1f + 4f * deltaTime;
			this.vel *= boost;
			this.pos += new Vector2(this.vel.x / cam_x, this.vel.y / cam_y) * deltaTime;
			base.transform.localPosition = new Vector3(this.pos.x * cam_x, this.pos.y * cam_y, this.zp);
			return;
		}
		if (this.tm_wait > 0f || this.pos.x < -500f)
		{
			this.tm_wait -= deltaTime;
			// With is_start_atonce true, the creature appears at pos0 and starts moving on the
			// next frame.
			if (this.tm_wait <= 0f && this.is_start_atonce)
			{
				this.pos = this.pos0;
			}
			return;
		}
		if (this.is_standart_float)
		{
			// vel is in view units per second; dividing by cam_x and cam_y keeps pos normalized.
			this.pos += new Vector2(this.vel.x / cam_x, this.vel.y / cam_y) * deltaTime;
			// Only the border ahead counts, so a pass that starts at -lr_border moving right does
			// not end at once.
			if ((this.vel.x > 0f && this.pos.x > this.lr_border) || (this.vel.x < 0f && this.pos.x < -this.lr_border))
			{
				this.SetNextDirection();
			}
		}
		switch (this.type)
		{
		case FishBehavior.FBType.Crab:
			if (!this.is_standart_float)
			{
				if (this.ang > 0f)
				{
					// ang counts down from 4 at 1.8 to 2 per second. The x position follows it
					// below, running from 1 + 2.5/cam_x down to 1 - 1.5/cam_x.
					this.ang -= UnityEngine.Random.Range(1.8f, 2f) * deltaTime;
					if (this.ang <= 0f)
					{
						this.ang = 0f;
						this.link.animator.Play("crab_idle");
					}
				}
				if (this.link.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
				{
					// From idle: 1 in 7 jump, 1 in 7 clap, otherwise idle again.
					int pick = UnityEngine.Random.Range(0, 7);
					if (pick == 0)
					{
						this.link.animator.Play("crab_jump");
					}
					else if (pick == 1)
					{
						this.link.animator.Play("crab_idle_clap");
					}
					else
					{
						this.link.animator.Play("crab_idle");
					}
				}
				// y keeps the bottom pivot on the normalized line -1.
				this.pos = new Vector2(1f + (this.ang - 1.5f) / cam_x, -1f + (base.transform.position.y - this.t_bottom.position.y) / cam_y);
			}
			break;
		case FishBehavior.FBType.fish_sound:
			if (this.link.animator.GetCurrentAnimatorStateInfo(0).IsName("fish_sound_on_life"))
			{
				this.link.animator.SetBool("go_on", false);
			}
			break;
		case FishBehavior.FBType.Nau:
		{
			if (!this.is_external_control)
			{
				this.pos += new Vector2(this.vel.x / cam_x, this.vel.y / cam_y) * deltaTime;
				this.ang += this.v_ang * deltaTime;
				// Damped motion: vel and v_ang keep 95% per frame plus the impulse terms. avel
				// moves toward (0, -1.5) and av_ang toward 0, each then scaled by 0.89.
				this.vel = this.vel * 0.95f + this.avel * deltaTime;
				this.avel = new Vector2(Mathf.MoveTowards(this.avel.x, 0f, deltaTime * 6f), Mathf.MoveTowards(this.avel.y, -1.5f, deltaTime * 6f)) * 0.89f;
				this.v_ang = this.v_ang * 0.95f + this.av_ang * deltaTime;
				this.av_ang = Mathf.MoveTowardsAngle(this.av_ang, 0f, deltaTime * 0.1f) * 0.89f;
				// Each change of the AnimDelegate's flag_a to true gives one thrust of 40 along
				// the heading and a random spin between -12 and 12.
				if (this.anim_act.read_a)
				{
					this.avel = new Vector2(Mathf.Cos(this.ang) * 40f, Mathf.Sin(this.ang) * 40f);
					this.av_ang = (UnityEngine.Random.value * 2f - 1f) * 12f;
				}
				// Leaving the box of ±2.8 by ±1.8 ends the pass.
				if (this.pos.x < -2.8f || this.pos.x > 2.8f || this.pos.y < -1.8f || this.pos.y > 1.8f)
				{
					this.SetNextDirection();
				}
			}
			// Facing left, the eye dots turn to 180 degrees plus twice the body angle; facing
			// right, they return to 0.
			this.t_eye_l.eulerAngles = new Vector3(0f, 0f, (this.direction <= 0f) ? (180f + this.ang * Mathf.Rad2Deg * 2f) : 0f);
			this.t_eye_r.eulerAngles = new Vector3(0f, 0f, (this.direction <= 0f) ? (180f + this.ang * Mathf.Rad2Deg * 2f) : 0f);
			base.transform.localEulerAngles = new Vector3(0f, 0f, this.ang * Mathf.Rad2Deg);
			break;
		}
		case FishBehavior.FBType.Scat:
			// Scat bobs around its start y with an amplitude of 0.4 view units, one wave per
			// 2π/2.7 ≈ 2.33 normalized x.
			this.pos.y = this.pos0.y + Mathf.Cos((this.pos.x - this.pos0.x) * 2.7f) * 0.4f / cam_y;
			break;
		case FishBehavior.FBType.Tourtle:
			// Together with the standard move, the net x speed is vel.x * 0.13 * value_a: value_a
			// 0 stops the Tourtle, about 7.7 gives normal speed, and 10 gives 1.3 times.
			this.pos.x += this.vel.x * (this.anim_act.value_a * 0.13f - 1f) / cam_x * deltaTime;
			break;
		}
		// Converts back to view units; z comes from zp.
		base.transform.localPosition = new Vector3(this.pos.x * cam_x, this.pos.y * cam_y, this.zp);
	}
}
