/*
 * Simulates one scroll coordinate with drag, inertia, snapping and elastic overscroll. While
 * is_control is true, the caller sets val and Update only samples its speed. On release, the
 * average of the last three samples becomes vel. Update then decays vel, moves val with it, snaps
 * val to steps and pulls it back inside 0..val_mx.
 */
using UnityEngine;

public class Scrolll : MonoBehaviour
{
    public float val_mx = 0;
    public float snap_steps = 0;
    public float exc_top = 0;
    public float exc_bottom = 0;

    public float val_ = 0;

    public float snap_vel = 2.8f / 10;
    public bool is_calm = true;

    bool iscontrol = false;
    float avel = 60f;
    float vel = 0;

    float vel0 = 0;
    float vel1 = 0;
    float vel2 = 0;

    float pval = 0;

	#region Access
	public float val
	{ get { return val_; }
	  set { val_ = value;
	        // Hard limits keep val within -exc_bottom..val_mx + exc_top, and hitting a limit stops
	        // the inertia.
	        if (val_ < -exc_bottom) { val_ = -exc_bottom; vel = 0; }
			if (val_ > val_mx + exc_top) { val_ = val_mx + exc_top; vel = 0; }
	}}

	public float valk
	{ get { return val / val_mx; }
	  set { val = value * val_mx; }
	}

	public float val_fixed
	{ get { float res = val;  
		    if (res < 0) res = 0;
		    if (res > val_mx) res = val_mx;
		    if (snap_steps > 1)
            { float one_step = val_mx / snap_steps;
              // For example, with val_mx 10 and snap_steps 5 each step is 2, so 4.9 rounds to 4.
              res = Mathf.Round(res / one_step) * one_step;
		    }
            return res;
        }
	  set { val = value; }
	}

	public float val_step
	{ get { float res = val / (val_mx / snap_steps);
            return res;
        }
	  set { val = value * (val_mx / snap_steps); }
	}

	public bool is_moving { get { return is_calm == false || (iscontrol && vel0 != 0); } }

   	public bool is_control
	{ get { return iscontrol; } 
	  set { if (iscontrol != value)
		    { iscontrol = value;
		      if (iscontrol)
		      { pval = val;
		        vel0 = 0; vel1 = 0; vel2 = 0;
		      }
		      else
		      { vel = (vel0 + vel1 + vel2) / 3;
		      }
	}}}
	#endregion
	
	
	void OnDrawGizmos()
    {
          if (Camera.current == MainCamera.mainCamera)
          {
              Gizmos.color = Logic.HexToColor("964B00", (byte)(iscontrol ? 160 : 63));
              Gizmos.DrawCube(transform.position, new Vector3(1, 1, 1));
          }
    }

    public static Scrolll create(Transform _par, float _vl_max, float _snp_steps, float _val = 0)
	{ Scrolll s = Utils.Create<Scrolll>(_par, "scrolll");
	  s.val_mx = _vl_max;
	  s.snap_steps = _snp_steps;
	  // Set after val_mx, so the clamp in the setter uses the new maximum.
	  s.val = _val;
	  return s;
	}

	void Update()
	{ is_calm = true;
	  if (iscontrol)
	  { vel2 = vel1; vel1 = vel0;
	    vel0 = (val - pval) / Time.deltaTime;
	    pval = val;
	  }
	  else
	  { if (vel != 0)
	    { val += vel * Time.deltaTime;
		  if (vel > 0)
		  { vel -= avel * Time.deltaTime;
			if (vel < 0) vel = 0;
		  }
		  else 
		  { vel += avel * Time.deltaTime;
			if (vel > 0) vel = 0;
		  }
		  is_calm = false;
	    }

        if (snap_steps > 2)
        { float dif = val_fixed - val;
          if ((Mathf.Abs(dif) < 0.01f))
          { val = val_fixed;
          }
          else
          { val += dif * snap_vel;
            is_calm = false;
          }
        }

	    float grav_far = 5f / 2;
	    float grav_close = 9;
	    if (val < 0)
	    { val += (grav_far + grav_close * -val) * Time.deltaTime;
          if (val > 0) val = 0;
		  vel *= 0.3f;
		  is_calm = false;
	    }
	    if (val > val_mx)
	    { val -= (grav_far + grav_close * (val - val_mx)) * Time.deltaTime;
          if (val < val_mx) val = val_mx;
		  vel *= 0.3f;
		  is_calm = false;
	    }
	  }
	}

	public void ResetVelocity()
	{   
		vel = 0;
		vel0 = 0; vel1 = 0; vel2 = 0;
	}
}
