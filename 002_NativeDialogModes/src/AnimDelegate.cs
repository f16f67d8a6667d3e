/*
 * Turns changes of the public flags flag_a and flag_b into one-shot events. Update copies a
 * changed flag and marks it unread, and read_a or read_b returns true once per change to true,
 * then marks it read.
 */
using UnityEngine;

public class AnimDelegate : MonoBehaviour
{
	public bool flag_a;

	private bool flag_a_stored;

	public bool flag_b;

	private bool flag_b_stored;

	public float value_a;

	private bool flag_a_readed = true;

	private bool flag_b_readed = true;

	public bool read_a
	{
		get
		{
			// A change back to false is consumed the same way but reads as false.
			bool result = !this.flag_a_readed && this.flag_a_stored;
			this.flag_a_readed = true;
			return result;
		}
	}

	public bool read_b
	{
		get
		{
			bool result = !this.flag_b_readed && this.flag_b_stored;
			this.flag_b_readed = true;
			return result;
		}
	}

	private void Update()
	{
		if (this.flag_a_stored != this.flag_a)
		{
			this.flag_a_stored = this.flag_a;
			this.flag_a_readed = false;
		}
		if (this.flag_b_stored != this.flag_b)
		{
			this.flag_b_stored = this.flag_b;
			this.flag_b_readed = false;
		}
	}
}
