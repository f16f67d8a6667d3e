/*
 * Plays a blink clip at random intervals. Start draws a countdown between tm0_blink and tm1_blink.
 * Each time Update runs it down to zero, it draws a new one and plays anm_blink on the Animator,
 * or on the legacy animation component after UseAnimation(name, true).
 */
using System;
using UnityEngine;

public class AnimBlinker : MonoBehaviour
{
	public float tm0_blink = 2.4f;

	public float tm1_blink = 4.2f;

	public string anm_blink = "blink";

	private float tm_blink;

	private bool use_animation;

	private Animator animator;

	private void Start()
	{
		this.animator = base.transform.GetComponent<Animator>();
		// Without an Animator the component removes itself.
		if (this.animator == null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		this.tm_blink = UnityEngine.Random.Range(this.tm0_blink, this.tm1_blink);
	}

	private void Update()
	{
		this.tm_blink -= Time.deltaTime;
		if (this.tm_blink <= 0f)
		{
			this.tm_blink = UnityEngine.Random.Range(this.tm0_blink, this.tm1_blink);
			if (this.use_animation)
			{
				base.animation.Play(this.anm_blink);
			}
			else
			{
				this.animator.Play(this.anm_blink);
			}
		}
	}

	public void UseAnimation(string anim_name, bool use = true)
	{
		this.use_animation = use;
		this.anm_blink = anim_name;
	}
}
