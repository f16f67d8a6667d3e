using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each wave shifts a band of elements by wsize around wpos; all live waves sit in the static list,
/// and gshift holds the displacement already committed by finished waves.
/// </summary>
public class MBallWave {
	public delegate float ValGetter ();
	public static List<MBallWave> list = new List<MBallWave> ();
	public static int ells_cnt;
	public static float gshift;
	public float wpos;
	public float wsize;
	public float wvel;
	public bool is_released;
	public bool is_finished;

	public static ValGetter v_sheight = null;

	public static bool is_moving {
		get {
			return list.Count > 0;
		}
	}

	// returns true if center of wave is below the left border of level and moving left
	// or over the right border of level and moving right
	public static bool is_center_moving {
		get {
			bool ret = false;
			// for every wave
			foreach (MBallWave w in list) {
				// calculates the displacement to give for the wave
				float dp = 0.0f;
				foreach (MBallWave w1 in list) {
					if (w1 != w) {
						// displacement from outside the wave = waves displacement
						dp += w1.dp4pos (w.wpos);
					}
				}
				if (w.wsize < 0.01f) {
					// Negative size: the wave counts as moving while its far edge, at wpos -
					// 2*wsize, is still above the displacement the other waves give minus gshift.
					if (w.wpos - w.wsize * 2.0f > dp - gshift) {
						ret = true;
						break;
					}
				} else if (w.wsize > 0.01f) {
					if (w.wpos - w.wsize * 2.0f < dp - gshift) {
						ret = true;
						break;
					}
				}
			}
			return ret;
		}
	}

	public static void initialize (int _ecnt, ValGetter _v_sheight) {
		Clear ();
		ells_cnt = _ecnt;
		gshift = 0;
		v_sheight = _v_sheight;
	}

	/// <summary>
	/// A negative size starts at the top edge and runs down; a positive one starts at the bottom
	/// and runs up, clamped to the range 0..ells_cnt. A zero size keeps position 0.
	/// </summary>
	public static MBallWave LetTheWave (float _start_size) {
		MBallWave nwave = new MBallWave ();
		float start_pos = 0f;
		float center = -gshift;
		// just a bit more to be off the display
		float half_height = (v_sheight()+0.5f)*1.0f;

		if (_start_size<0) {
			// moving to the left, start point is beyond the right edge of the view
			start_pos = center + half_height;
			if (start_pos>ells_cnt)
				start_pos = ells_cnt;
		} else
		if (_start_size>0) {
			// moving to the right, start point is beyond the left edge of the view
			start_pos = center - half_height;
			if (start_pos<0)
				start_pos = 0;
		}
		nwave.wpos = start_pos;
		nwave.SetSize (_start_size);
		list.Add (nwave);
		return nwave;
	}

	// get the transposition line for all points
	public static float[] GetTransposition (int ret_cnt) {
		float[] ot = new float[ret_cnt];
		// the global shift is the common displacement for all the points
		for (int i=0; i<ret_cnt; i++) {
			ot [i] = gshift;
		}
		// then we need to add some more local displacements
		foreach (MBallWave wv in list) {
			// cyclic functions works like this
			// A - B*Cos(x)
			// let find needed coefficients
			// amplitude
			float B = 0.5f; 
			// scale coefficient
			float C = 1.0f+0.3f / (1.0f + Mathf.Abs (wv.wsize * 0.1f));
			// normalization so the full displacement equals the wave size
			float A = Mathf.Abs (0.5f - Mathf.Cos (C * Mathf.PI) * 0.5f);
			// Stops the loop from reading past the element count when the caller asks for more
			// points than there are elements.
			if (ells_cnt < ret_cnt)
				ret_cnt = ells_cnt;
			// if the wave is not a time bomb
			if (Mathf.Abs (wv.wsize) > 0.001f) {
				for (int i = 0; i < ret_cnt; i++) {
					// calculate the displacement from size and position
					float dp = wv.dp4pos (i);
					// get the displacement from the function
					float C_dp = -(B - Mathf.Cos (dp * C / wv.wsize * Mathf.PI) * B) / A * wv.wsize;
					// add it to displacement
					ot [i] += C_dp;
				}
			}
		}
		return ot;
	}

	public static void UpdateWaves () {
		float dt = Time.deltaTime;
		List<MBallWave> rlist = new List<MBallWave> ();
		float half_height = v_sheight ();
		float max_cpos = Mathf.Min (ells_cnt, -gshift + half_height);
		float min_cpos = Mathf.Max (0f, -gshift - half_height);

		// move the waves
		foreach (MBallWave w in list) {
			bool f_destroy_wave = false;

			// if the wave is released
			if (w.is_released) {
				// Smaller waves shrink faster, since the step has 0.33/wsize in it. When the step
				// is bigger than what is left, the whole size is used, so the wave reaches zero
				// and is then removed.
				float vel = (0.01f + 0.33f / w.wsize) * Time.deltaTime * 0.63f;
				// wave should be destroyed in any way
				if (Mathf.Abs (w.wsize) < Mathf.Abs (vel)) {
					vel = w.wsize;
				}
				// Whatever the wave loses goes into gshift, so pos_final keeps the same value
				// while the wave shrinks.
				gshift -= vel;
				w.wsize -= vel;
			}

			// calculate the real displacement for the wave
			float dp = 0.0f;
			foreach (MBallWave w1 in list) {
				if (w1 != w) {
					dp += w1.dp4pos (w.wpos);
				}
			}

			if (w.wsize>0.0001f) {
				if (w.wpos < min_cpos) {
					w.wpos = min_cpos;
				}
				// make it moving
				w.wpos += w.wvel * dt;
				// has it reached the rigt side
				float mline = w.wsize*2 + dp + max_cpos - w.wpos;
				// Near the far edge a fast wave is braked, so it does not overshoot before every
				// element has been moved.
				if (w.wvel>mline*4 && w.wvel>8f) {
					w.wvel *= 0.84f;
				}
				if (mline < 0)
					f_destroy_wave = true;

			} else 
			if (w.wsize<-0.0001f) {
				if (w.wpos > max_cpos) {
					w.wpos = max_cpos;
				}
				// make it moving
				w.wpos -= w.wvel * dt;
				// has it reached the left side
				float mline = w.wpos - (w.wsize*2 + dp + min_cpos);
				if (w.wvel>mline*4 && w.wvel>8f) {
					w.wvel *= 0.84f;
				}
				if (mline < 0)
					f_destroy_wave = true;
			} else {
				// time bomb dead already
				f_destroy_wave = true;
			}

			// too fast stops before all has been transposed
			// so slow it down a bit
			if (w.wvel>100f) 
				w.wvel *= 0.9f;

			// destroy - when it has reached the side or time bomb
			if (f_destroy_wave) {
				// displacement from underliing = own displacement
				gshift -= w.wsize;
				// wave finished define
				w.is_released = true;
				w.is_finished = true;
				rlist.Add (w);
			}
		}

		// clean up the dead waves
		foreach (MBallWave w in rlist) {
			// Waves are removed only after the loop, because changing the list while foreach walks
			// it would throw.
			list.Remove (w);
		}
		
		rlist.Clear ();
	}

	// returns the position of the line that shows 
	// the final transposition of function
	public static float pos_final () {
		float lpos = gshift;
		foreach (MBallWave w in list) {
			lpos -= w.wsize;
		}
		return lpos;
	}

	public static void Clear () {
		foreach (MBallWave w in list) {
			w.is_finished = true;
		}
		list.Clear ();
		// Until initialize is called, the half-height is a default of 1 rather than a null
		// delegate.
		v_sheight = delegate () {
			return 1f;
		};
	}

	public void SetSize (float _nsize) {
		wsize = _nsize;
		// The speed grows with the size; for example a size of 2 gives 3 + 3.4 = 6.4 units per
		// second.
		wvel = 3f + Mathf.Abs (wsize) * 1.7f;
	}
	// displacement for the graph point position
	public float dp4pos (float _ps) {
		// difference between wave position and point position
		float dp;
		dp = wpos - _ps;
		// wave has to displace the wave position if its wave size is in 
		// same direction relative to wave center
		if (wsize>0 && dp>0) {
			// The displacement is capped at wsize, and only points on the side the wave pushes
			// toward are moved.
			if (dp > wsize) {
				dp = wsize;
			}
		} else 
		if (wsize<0 && dp<0) {
			if (dp < wsize) {
				dp = wsize;
			}
		} else
			dp = 0f;
		
		return dp;
	}
}
