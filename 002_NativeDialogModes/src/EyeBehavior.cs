/*
 * Moves an object around its rest point toward a target transform or a fixed direction, or copies
 * another instance's offset. Specify adds the component and records the rest local position, the
 * radius per axis, the mean look time and the speed. MakeTarget, MakeDirection and
 * MakeRandomCheckerTarget choose what to follow. Update eases a normalized offset pos toward it
 * and places the transform at the rest point plus pos scaled by rad.
 */
using System;
using UnityEngine;

public class EyeBehavior : MonoBehaviour
{
	public float fdest = 4f;

	private Vector3 spos;

	private Vector2 rad;

	public float vel;

	private float tm0_look;

	public float tm_look;

	public Transform t_target;

	public Vector2 t_direction;

	private Vector2 pos;

	private EyeBehavior imitator;

	public static EyeBehavior Specify(Transform _obj, EyeBehavior _prev_eye, float rad, float look_tm0 = 2.5f, float vel = 20f)
	{
		return EyeBehavior.Specify(_obj, _prev_eye, Vector2.one * rad, look_tm0, vel);
	}

	public static EyeBehavior Specify(Transform _obj, EyeBehavior _prev_eye, Vector2 rad, float look_tm0 = 2.5f, float vel = 20f)
	{
		EyeBehavior eyeBehavior = _obj.gameObject.AddComponent<EyeBehavior>();
		eyeBehavior.imitator = _prev_eye;
		eyeBehavior.spos = _obj.localPosition;
		eyeBehavior.rad = rad;
		eyeBehavior.tm0_look = look_tm0;
		eyeBehavior.vel = vel;
		return eyeBehavior;
	}

	public void MakeRandomCheckerTarget()
	{
		this.tm_look = UnityEngine.Random.Range(0.5f, 1f);
		if (CheckManager.checkers == null)
		{
			this.MakeDirection(new Vector2(0f, 0f));
			return;
		}
		int cnt = CheckManager.checkers.Length;
		// Random.value can be 1, so start may equal cnt; the modulo wraps it. The scan takes the
		// first non-null checker from there; if none is found, only tm_look changes.
		int start = (int)(UnityEngine.Random.value * cnt);
		for (int i = 0; i < cnt; i++)
		{
			int idx = (i + start) % cnt;
			if (CheckManager.checkers[idx] != null)
			{
				this.MakeTarget(CheckManager.checkers[idx].transform);
				break;
			}
		}
	}

	public void MakeTarget(Transform _targ)
	{
		this.t_target = _targ;
		this.tm_look = UnityEngine.Random.Range(this.tm0_look * 0.8f, this.tm0_look * 1.2f);
	}

	public void MakeDirection(Vector2 _direction)
	{
		this.MakeTarget(null);
		this.t_direction = _direction;
	}

	private void Update()
	{
		this.tm_look -= Time.deltaTime;
		Vector3 center = base.transform.parent.TransformPoint(this.spos);
		if (this.imitator != null)
		{
			this.pos = this.imitator.pos;
		}
		else
		{
			if (this.t_target != null)
			{
				// Distance is in world units divided by fdest, e.g. a target 6 units away with
				// fdest 4 gives 1.5, which is clamped to length 1 below.
				this.t_direction = (this.t_target.position - center) / this.fdest;
			}
			Vector2 aim = this.t_direction;
			if (aim.magnitude > 1f)
			{
				aim = aim.normalized;
			}
			Vector2 to_aim = aim - this.pos;
			// Steps are capped at length 0.5 and then scaled by vel*deltaTime. A far aim is
			// therefore approached at constant speed and a near one eases in; with vel 20 at 50
			// fps, each frame covers 0.4 of the remaining gap.
			Vector2 step = (!(to_aim.magnitude < 0.5f)) ? (to_aim.normalized * 0.5f) : to_aim;
			this.pos += step * this.vel * Time.deltaTime;
		}
		Vector3 lossyScale = base.transform.parent.lossyScale;
		// Both axes use the parent's lossy x scale.
		base.transform.position = center + new Vector3(this.pos.x * this.rad.x * Mathf.Abs(lossyScale.x), this.pos.y * this.rad.y * Mathf.Abs(lossyScale.x), 0f);
	}
}
