/*
 * Predicts what happens when one checker (the shell) is shot into another (the target): where each
 * goes afterwards, and whether any of them cross the lines x = ±4 or y = ±4, following chains of
 * further hits recursively. initiate must run first to build the per-size table of PWComposit
 * outcomes that the Get*Composit lookups interpolate. SetCheckersField or SetCurrentCheckersField
 * must run before any CrashLine call, since they fill all_checks and size the shared _cline
 * buffer. create builds one shell/target pair; GetTheBest sweeps shot angles through GetOuts,
 * CheckDirection and ChkDirectionRecursion and scores the crossings. The static ex_crash_checks is
 * set just before each CrashLine call and cleared by it.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * C2Collision - analysis of checkers physics.
 * */


public class C2Collision {

	/// <summary>
	/// initiate returns early once this is true, so changing compose_steps or checker_tps later
	/// leaves the table as built.
	/// </summary>
	public static bool is_inited					= false;
	/// <summary>
	/// Number of contact-angle samples per size pair, spread evenly from 0 (head-on) to π/2
	/// (grazing).
	/// </summary>
	public static int compose_steps					= 64;
	/// <summary>
	/// Number of checker sizes; rads, masss and the composits blocks are indexed by size - 1 in [0,
	/// checker_tps).
	/// </summary>
	public static int checker_tps					= 3;
	/// <summary>
	/// When false, create skips limit clipping and the as_/at_ limit fields keep their default
	/// values.
	/// </summary>
	public static bool is_useReversePhisics			= false;
	/// <summary>
	/// Number of shot angles GetOuts samples across the approach cone.
	/// </summary>
	public static int bruteforce_steps				= 27;
	public static int brutefrc_relax_steps			= 5;
	/// <summary>
	/// A crossing costs dout_unit_cost + size * dout_size_cost; a size-2 checker gives 1.2 + 2 *
	/// 0.9 = 3.0 before weighting.
	/// </summary>
	public static float dout_unit_cost 				= 1.2f;
	public static float dout_size_cost				= 0.9f;
	/// <summary>
	/// CheckDirection only accepts a cumulative cost at a recorded power above this value.
	/// </summary>
	public static float minimal_power				= 0.1f;
	/// <summary>
	/// Checkers that CrashLine ignores; every CrashLine call resets this to empty, so callers set
	/// it immediately before each call.
	/// </summary>
	public static Checker[] ex_crash_checks			= new Checker[0];
	public static float[] rads;
	public static float[] masss;
	/// <summary>
	/// Flattened table: the entry for sizes a, b and sample i sits at (a * checker_tps + b) *
	/// compose_steps + i.
	/// </summary>
	public static PWComposit[] composits;
	/// <summary>
	/// All-zero composite used as the starting value in make_limbs.
	/// </summary>
	public static PWComposit deadPW;

	/// <summary>
	/// The field CrashLine scans for obstacles.
	/// </summary>
	private static List<Checker> all_checks			= new List<Checker>();

	/// <summary>
	/// Collision that produced this one in a chain, null for the root shot; shooter_player and
	/// origin_power walk up through it.
	/// </summary>
	public C2Collision 		bscol;
	public Checker 			ck_shell;
	public Checker 			ck_targ;
	/// <summary>
	/// Shell start point, which may differ from its transform; child collisions start from the
	/// contact point of their parent.
	/// </summary>
	public Vector2			s_pos;
	public Vector2			t_pos;
	public float 			s_rad;
	public float 			t_rad;
	public float 			s_mass;
	public float 			t_mass;
	public Vector2[] 		s_outs;
	public Vector2[] 		t_outs;

	/// <summary>
	/// pow0 is the requested power, s_pow what remains after the shell closes the gap to the
	/// target, and t_pow is s_pow scaled by sqrt(s_mass / t_mass).
	/// </summary>
	public float 			pow0;
	public float 			s_pow;
	public float 			t_pow;

	public Vector2 			c_dir;
	public float 			cdir_an;
	/// <summary>
	/// Half-width of the cone of shot angles around cdir_an inside which the shell strikes the
	/// target; alim_l and alim_r are its edges.
	/// </summary>
	public float 			alim;
	public float 			alim_l;
	public float 			alim_r;

	/// <summary>
	/// As/at limits are filled only when is_useReversePhisics is set; angs_for_chk reads them as
	/// (right, left) pairs.
	/// </summary>
	public float 			as_lim_l;
	public float 			as_lim_r;
	public float 			at_lim_l;
	public float 			at_lim_r;

	/// <summary>
	/// Results of the most recent sym_angles_for_direction call, read afterwards by
	/// ChkDirectionRecursion, origin_power and the Gizmos drawing.
	/// </summary>
	public float 			sym_colk;
	public float 			sym_lfree;
	public Vector2 			sym_collpos;
	public float 			sym_sp_an;
	public float 			sym_tp_an;
	public Vector2 			sym_spow;
	public Vector2 			sym_tpow;
	public float 			sym_spw_k;
	public float 			sym_tpw_k;

	/// <summary>
	/// Child collisions built by make_limbs.
	/// </summary>
	public List<C2Collision> colls = new List<C2Collision>();
	/// <summary>
	/// Scratch buffer sized from the field array, large enough for one entry per checker in
	/// all_checks.
	/// </summary>
	private static CCrashObj[] _cline;

	/// <summary>
	/// Target limit rays start at t_pos and shell rays at its head-on contact point, drawn with
	/// lengths t_pow and s_pow.
	/// </summary>
	public void Gizmos_draw_alims(float _a){
		Gizmos.color = new Color(0, 0.5f, 0, _a);
		Gizmos.DrawLine(t_pos, t_pos + new Vector2(Mathf.Cos(at_lim_r), Mathf.Sin(at_lim_r)) * t_pow);
		Gizmos.DrawLine(t_pos, t_pos + new Vector2(Mathf.Cos(at_lim_l), Mathf.Sin(at_lim_l)) * t_pow);

		Gizmos.color = new Color(0, 0.5f, 0, _a);
		Vector2 s_Pos_for_chk = pos_for_chk(ck_shell);
		Gizmos.DrawLine(s_Pos_for_chk, s_Pos_for_chk + new Vector2(Mathf.Cos(as_lim_r), Mathf.Sin(as_lim_r)) * s_pow);
		Gizmos.DrawLine(s_Pos_for_chk, s_Pos_for_chk + new Vector2(Mathf.Cos(as_lim_l), Mathf.Sin(as_lim_l)) * s_pow);
	}

	public static void Gizmos_draw_limbs_4pow(Checker _chk, Vector2 _pow){
		// A perpendicular offset of one radius, so the two lines drawn below mark the edges of the
		// band the checker sweeps.
		Vector2 rl = Logic.vrot_cw90(_pow.normalized) * _chk.checkerCollider.radius;
		Vector2 spos = _chk.transform.position;
		
		Gizmos.color = new Color(0.5f, 0, 0, 0.12f);
		Gizmos.DrawLine(spos + rl, spos + _pow + rl);
		Gizmos.DrawLine(spos - rl, spos + _pow - rl);

		// CrashLine sorts hits nearest-first, so entry 0 is the first checker struck.
		CCrashObj[] dist_cobjs = CrashLine(_chk, (Vector2)_chk.transform.position + _pow,  _pow.magnitude);
		if(dist_cobjs.Length > 0){
			Checker _second = dist_cobjs[0].chk;
			C2Collision _col = C2Collision.create(null, _chk, _second, _pow.magnitude, spos);
	
			_col.Gizmos_draw_limbs_4pow(_pow);
		}
	}

	/// <summary>
	/// Computes the post-impact motion for a shot along _pow, draws it, then repeats for the shell
	/// and the target whenever their outgoing path meets another checker.
	/// </summary>
	public void Gizmos_draw_limbs_4pow(Vector2 _pow){
		float s_ang = Mathf.Atan2(_pow.y, _pow.x);
		float s_pow = _pow.magnitude;
		sym_angles_for_direction(s_ang, s_pow, true);
		
		Gizmos_draw_alims(0.3f);

		Vector2 s_pos_ravn = sym_collpos;
		Vector2 s_pos_utmg = sym_collpos + sym_spow;
		Vector2 t_pos_ravn = t_pos;
		Vector2 t_pos_utmg = t_pos + sym_tpow;
		
		Gizmos.color = new Color(0.9f, 0.1f, 0.1f, 0.7f);
		Gizmos.DrawSphere(s_pos_ravn, s_rad + 0.1f);
		// sym_colk is |tnorm| * 2 / π, so the label reads 100% for a head-on hit and 0% for a
		// grazing one.
		TextGizmo.Instance.DrawText(MainCamera.mainCamera, s_pos_ravn - new Vector2(0.24f, 0f), "%" + Mathf.Round((1 - sym_colk) * 100));

		// Set again before each CrashLine because every call clears the exclusion list.
		ex_crash_checks = new Checker[2]{ck_shell, ck_targ};

		// Traces the shell from its contact point along its outgoing vector sym_spow.
		CCrashObj[] dist_cobjs = CrashLine(s_pos_ravn, s_rad, sym_collpos + sym_spow, sym_spow.magnitude);
		if(dist_cobjs.Length > 0){
			Checker _second = dist_cobjs[0].chk;
			C2Collision _col = C2Collision.create(this, ck_shell, _second, sym_spow.magnitude, s_pos_ravn);

			_col.Gizmos_draw_limbs_4pow(sym_spow);
			
			Gizmos.color = new Color(1f, 0.0f, 0.5f, 1f);
			Gizmos.DrawLine(s_pos_ravn, _second.transform.position);
		}else{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(s_pos_utmg, 0.08f);
			Gizmos.color = new Color(1f, 0.5f, 0, 1);
			Gizmos.DrawLine(s_pos_ravn, s_pos_utmg);

			Vector2 _c_dir = t_pos_utmg - t_pos_ravn;
			float _tan = achkAngle_for_chk_an(ck_targ, Mathf.Atan2(_c_dir.y, _c_dir.x));

			Gizmos.color = Color.black;
			Gizmos.DrawLine(s_pos_ravn, s_pos_ravn + new Vector2(Mathf.Cos(_tan), Mathf.Sin(_tan)));
		}
			
		// Must be repeated because the previous CrashLine call cleared the list.
		ex_crash_checks = new Checker[2]{ck_shell, ck_targ};
	
		dist_cobjs = CrashLine(ck_targ, t_pos + sym_tpow, sym_tpow.magnitude);
		if(dist_cobjs.Length > 0){
			Checker _second = dist_cobjs[0].chk;
			C2Collision _col = C2Collision.create(this, ck_targ, _second, sym_tpow.magnitude, t_pos_ravn);
			
			_col.Gizmos_draw_limbs_4pow(sym_tpow);
			
			Gizmos.color = new Color(1f, 0.0f, 0.5f, 1f);
			Gizmos.DrawLine(t_pos_ravn, _second.transform.position);
		}else{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(t_pos_utmg, 0.08f);
			Gizmos.color = new Color(1f, 0.5f, 0, 1);
			Gizmos.DrawLine(t_pos_ravn, t_pos_utmg);
		}
	}

	/// <summary>
	/// For the first checker hit along _pow, evaluates every sampled angle with GetOuts and draws
	/// the highest-cost one in green next to the requested shot.
	/// </summary>
	public static void Gizmos_draw_variates_4pow(Checker _chk, Vector2 _pow){
		Vector2 rl = Logic.vrot_cw90(_pow.normalized) * _chk.checkerCollider.radius;
		Vector2 spos = _chk.transform.position;
		float s_ang = Mathf.Atan2(_pow.y, _pow.x);
		
		Gizmos.color = new Color(0.5f, 0, 0, 0.12f);
		Gizmos.DrawLine(spos + rl, spos + _pow + rl);
		Gizmos.DrawLine(spos - rl, spos + _pow - rl);

		CCrashObj[] dist_cobjs = CrashLine(_chk, (Vector2)_chk.transform.position + _pow,  _pow.magnitude);
		if(dist_cobjs.Length > 0){
			Checker _second = dist_cobjs[0].chk;
			C2Collision _col = C2Collision.create(null, _chk, _second, _pow.magnitude, spos);

			// Stays -1 unless some cost is above 0, in which case nothing is drawn.
			int i_max = -1;
			DirectionCost[] ouls = _col.GetOuts(_pow.magnitude);
			float cost_max = 0;
			for(int i = 0; i < ouls.Length; i++){
				if(ouls[i].cost > cost_max){
					cost_max = ouls[i].cost;
					i_max = i;
				}
			}
			if(i_max > -1){
				DirectionCost _DC = ouls[i_max];
				float _ds_ang = _DC.ang;
				float _ds_pow = _DC.pow;
				Gizmos.color = new Color(0.1f, 1f, 0.1f, 0.9f);
				Gizmos.DrawLine(spos, spos + new Vector2(Mathf.Cos(_ds_ang), Mathf.Sin(_ds_ang)) * _ds_pow);
				Gizmos.color = new Color(0.5f, 0.5f, 0.1f, 0.7f);
				Gizmos.DrawLine(spos, spos + new Vector2(Mathf.Cos(s_ang), Mathf.Sin(s_ang)) * _pow.magnitude);
			}

		}
	}


	/// <summary>
	/// Draws this pair at z -3 and each child's link at z -1, then recurses into colls.
	/// </summary>
	public void Gizmos_draw_variates(){
		Vector3 v3_off = new Vector3(0, 0, -3);
		Vector2 s_Pos_for_chk = pos_for_chk(ck_shell);
		Vector2 t_Pos_for_chk = pos_for_chk(ck_targ);

		Gizmos.color = new Color(0.2f, 0.2f, 0.2f, 0.15f);
		Gizmos.DrawSphere(v3_off + (Vector3)s_Pos_for_chk, s_rad + 0.01f);
		Gizmos.DrawSphere(v3_off + (Vector3)t_pos, t_rad + 0.01f);
		Gizmos.DrawLine(v3_off + (Vector3)s_Pos_for_chk, v3_off + (Vector3)t_pos);

		Gizmos_draw_alims(0.1f);


		Gizmos.color = new Color(0, 0.5f, 0, 0.8f);
		for(int i=0; i<colls.Count; i++){

			C2Collision col = colls[i];
			Vector3 c_s_Pos_for_chk = col.bscol.pos_for_chk(col.ck_shell);
			c_s_Pos_for_chk.z = -1;
			Vector3 c_t_pos = col.t_pos;
			c_t_pos.z = -1;

			Gizmos.DrawLine(c_s_Pos_for_chk, c_t_pos);
				
			col.Gizmos_draw_variates();
		}
	}

	public static void initiate(){
		if(is_inited){return;}
		rads = new float[checker_tps];
		masss = new float[checker_tps];
		for(int i = 0; i < checker_tps; i++){
			// Sizes 0, 1, 2 give radii 0.175, 0.2625, 0.35; masses below give 2.75, 4.75, 6.75.
			rads[i] = (((i + 1) * 0.25f + 0.25f) * 0.7f) * 0.5f;
			masss[i] = ((i + 1) * 0.25f) * 8 + 0.75f;
		}
		composits = new PWComposit[compose_steps * checker_tps * checker_tps];
		for(int _a = 0; _a < checker_tps; _a++){
			for(int _b = 0; _b < checker_tps; _b++){
				for(int i=0; i<compose_steps; i++){
					// Sample i gets tnorm = i / (compose_steps - 1) * π/2, so the first is exactly
					// 0 and the last exactly π/2; with 64 steps the spacing is about 0.0249.
					composits[(_a * checker_tps + _b) * compose_steps + i] = MakeComposit((0.0f + i)/(-1+compose_steps) * Mathf.PI * 0.5f, _a, _b);
				}
			}
		}

		deadPW 			= new PWComposit();
		deadPW.tnorm 	= 0;
		deadPW.s_Dan 	= 0;
		deadPW.t_Dan 	= 0;
		deadPW.s_Dpwk 	= 0;
		deadPW.t_Dpwk 	= 0;

		is_inited = true;
	}

	/// <summary>
	/// For contact angle _tnorm between the shot and the line of centres, the target leaves along
	/// -tnorm with fraction cos(tnorm) scaled by sqrt(mass_a / mass_b). The shell leaves at (π/2 -
	/// |tnorm|) scaled by the fourth root of mass_b / mass_a, with fraction sin(tnorm). The two
	/// vectors are then blended through s_bnk and t_bnk into s_Dan/t_Dan and s_Dpwk/t_Dpwk. Head-on
	/// with equal sizes: s_bnk = t_bnk = 0.325, so the shell keeps 0.325 forward and the target
	/// gets 0.675.
	/// </summary>
	public static PWComposit MakeComposit(float _tnorm, int sz_a, int sz_b){
		PWComposit pwc = new PWComposit();
		float rad_a 	= rads[sz_a];
		float rad_b 	= rads[sz_b];
		float mass_a 	= masss[sz_a];
		float mass_b 	= masss[sz_b];
		float ap_rad 	= rad_a + rad_b;
		float p_tnorm	= Mathf.Abs(_tnorm * 2/Mathf.PI);
		float Dancurve 	= Mathf.Sqrt(Mathf.Sqrt(mass_b/mass_a));

		pwc.tnorm 	= _tnorm;
		pwc.s_an 	= (Mathf.PI/2 - Mathf.Abs(_tnorm)) * (_tnorm<0?-1:1) * Dancurve;
		pwc.t_an 	= -_tnorm;
		pwc.t_pwk 	= Mathf.Cos(_tnorm);
		// Computed before the mass scaling below, so s_pwk² + unscaled t_pwk² = 1.
		pwc.s_pwk 	= Mathf.Sqrt(1-pwc.t_pwk*pwc.t_pwk);
		pwc.t_pwk  *= Mathf.Sqrt(mass_a / mass_b);

		float bncurve = 0.65f;
		// At tnorm π/2, p_tnorm = 1, so s_bnk = 0 and the shell continues straight at full
		// fraction.
		pwc.s_bnk 	= bncurve * 0.5f * (1-p_tnorm) * (1-p_tnorm);
		pwc.t_bnk 	= bncurve * (0.5f + 0.25f * p_tnorm*p_tnorm);
		Vector2 s_vpw = new Vector2(Mathf.Cos(pwc.s_an), Mathf.Sin(pwc.s_an)) * pwc.s_pwk;
		Vector2 t_vpw = new Vector2(Mathf.Cos(pwc.t_an), Mathf.Sin(pwc.t_an)) * pwc.t_pwk;
		Vector2 _m_vpw = s_vpw * (1-pwc.s_bnk) + t_vpw * pwc.t_bnk;
		Vector2 _n_vpw = t_vpw * (1-pwc.t_bnk) + s_vpw * pwc.s_bnk;
		pwc.s_Dan = Mathf.Atan2(_m_vpw.y, _m_vpw.x);
		pwc.t_Dan = Mathf.Atan2(_n_vpw.y, _n_vpw.x);
		pwc.s_Dpwk = _m_vpw.magnitude;
		pwc.t_Dpwk = _n_vpw.magnitude;

		return pwc;
	}
	
	/// <summary>
	/// Puts the target in a frame where the shot points along +x; l_free is how far the shell
	/// travels before touching. This needs |r_t.y| &lt; s_rad + t_rad, otherwise the square root
	/// gives NaN. Example: target 1 ahead with rr 0.5 gives l_free 0.5 and tnorm 0.
	/// </summary>
	public PWComposit CompositByDirection(float _s_ang){
		Vector2 r_t = Logic.vrot(t_pos - s_pos, -_s_ang);
		float rr 		= s_rad + t_rad;
		float _l_free	= r_t.x - Mathf.Sqrt(rr*rr - r_t.y * r_t.y);

		// Subtracting the direction rotated by π moves s_pos forward along the shot by _l_free.
		Vector2 _cpos	=  s_pos - new Vector2(Mathf.Cos(_s_ang + Mathf.PI), Mathf.Sin(_s_ang + Mathf.PI)) * _l_free;
		Vector2 _c_dir	= t_pos - _cpos;
		float _c_ang	= Mathf.Atan2(_c_dir.y, _c_dir.x);

		float _tnorm 	= Logic.ang2Pi(_s_ang - _c_ang);

		return GetCompositByNormal(_tnorm, ck_shell.size-1, ck_targ.size-1);
	}

	public PWComposit CompositByNormal(float _tnorm){
		return GetCompositByNormal(_tnorm, ck_shell.size-1, ck_targ.size-1);
	}

	/// <summary>
	/// Scans for the first sample whose tnorm is at least |_tnorm|, then interpolates from the
	/// sample before it. Above the last sample it returns the last entry. Negative input is
	/// mirrored with neg. With 64 steps, |tnorm| = 0.03 lands on i = 2 and p = 1, with weight about
	/// (0.03 - 0.0249) / 0.0249 ≈ 0.2.
	/// </summary>
	public static PWComposit GetCompositByNormal(float _tnorm, int sz_a, int sz_b){

		int c_index 	= (sz_a * checker_tps + sz_b) * compose_steps;
		int p_index		= compose_steps-1;
		float weight	= 0;
		bool is_neg		= _tnorm < 0;

		_tnorm = Mathf.Abs(_tnorm);

		for(int i=0; i<compose_steps; i++){
			if(_tnorm > composits[c_index + i].tnorm){continue;}

			p_index		= i;
			if(i > 0){
				p_index 	= i - 1;
				weight		= Mathf.Abs(_tnorm - composits[c_index + p_index].tnorm) / Mathf.Abs(composits[c_index + i].tnorm - composits[c_index + p_index].tnorm);
			}

			break;
		}
		PWComposit ret = composits[c_index + p_index];
		if(weight > 0){
			ret.lerp(composits[c_index + (p_index + 1)], weight);
		}
		if(is_neg){
			ret.neg();
		}
		return ret;
	}

	/// <summary>
	/// Same interpolation keyed on the shell's deflection s_Dan; when no sample reaches |_san| it
	/// returns the first entry rather than the last.
	/// </summary>
	public static PWComposit GetCompositBySPAn(float _san, int sz_a, int sz_b){

		int c_index 	= (sz_a * checker_tps + sz_b) * compose_steps;
		int p_index		= 0;
		float weight	= 0;
		bool is_neg		= _san < 0;
		
		_san = Mathf.Abs(_san);
		
		for(int i=0; i<compose_steps; i++){
			if(_san > composits[c_index + i].s_Dan){continue;}
			
			if(i > 0){
				p_index 	= i - 1;
				weight		= Mathf.Abs(_san - composits[c_index + p_index].s_Dan) / Mathf.Abs(composits[c_index + i].s_Dan - composits[c_index + p_index].s_Dan);
			}
			
			break;
		}
		PWComposit ret = composits[c_index + p_index];
		if(weight > 0){
			ret.lerp(composits[c_index + (p_index + 1)], weight);
		}
		if(is_neg){
			ret.neg();
		}
		
		return ret;
	}

	/// <summary>
	/// The target angle t_Dan is stored negative for positive tnorm, so the input is compared as
	/// -|_tan| and a positive input is mirrored.
	/// </summary>
	public static PWComposit GetCompositByTPAn(float _tan, int sz_a, int sz_b){
		
		int c_index 	= (sz_a * checker_tps + sz_b) * compose_steps;
		int p_index		= 0;
		float weight	= 0;
		bool is_neg		= _tan > 0;

		_tan = -Mathf.Abs(_tan);
		
		for(int i=0; i<compose_steps; i++){
			if(_tan < composits[c_index + i].t_Dan){continue;}
			
			if(i > 0){
				p_index 	= i - 1;
				weight		= Mathf.Abs(_tan - composits[c_index + p_index].t_Dan) / Mathf.Abs(composits[c_index + i].t_Dan - composits[c_index + p_index].t_Dan);
			}
			
			break;
		}
		PWComposit ret = composits[c_index + p_index];
		if(weight > 0){
			ret.lerp(composits[c_index + (p_index + 1)], weight);
		}
		if(is_neg){
			ret.neg();
		}
		
		return ret;
	}

	public float GetDirectionByComposit(PWComposit _PWC){
		float _s_ang = 0;
		return _s_ang;
	}

	public static void SetCheckersField(Checker[] _field){
		all_checks.Clear();
		all_checks.AddRange(_field);
		_cline = new CCrashObj[_field.Length];
	}

	/// <summary>
	/// Skips null entries and checkers without a collider; _cline is still sized to the full array,
	/// which covers every kept entry.
	/// </summary>
	public static void SetCurrentCheckersField(){
		all_checks.Clear();
		Checker[] _field = CheckManager.checkers;
		for(int i=0; i < _field.Length; i++){
			Checker _chk = _field[i];
			if(_chk != null && _chk.checkerCollider != null){
				all_checks.Add(_chk);
			}
		}
		_cline = new CCrashObj[_field.Length];
	}

	/// <summary>
	/// The default _dlen of 999 with no cone widening is used by the shorter overloads.
	/// </summary>
	public static CCrashObj[] CrashLine(Checker _shl, Vector2 tpos, float _dlen = 999){
		return CrashLine((Vector2)_shl.transform.position, _shl.checkerCollider.radius, tpos, _dlen);
	}

	public static CCrashObj[] CrashLine(Vector2 _spos, float _srad, Vector2 tpos, float _dlen = 999){
		return  CrashLine(_spos, _srad, tpos, _dlen, 0, 0);
	}

	/// <summary>
	/// Returns the checkers whose centres lie ahead along spos→tpos within _dlen, laterally closer
	/// than _srad plus their radius, sorted nearest-first. Each centre is rotated into a frame
	/// where the direction is +x, so x is distance along and y is lateral offset. A nonzero _anl or
	/// _anr grows or shrinks the radius in proportion to x, on the side chosen by the sign of
	/// Logic.dot_relativity.
	/// </summary>
	public static CCrashObj[] CrashLine(Vector2 _spos, float _srad, Vector2 tpos, float _dlen, float _anl, float _anr){
		int _clt = 0;
		
		Vector2 sc_dir = tpos - _spos;
		float sc_ang = Mathf.Atan2(sc_dir.y, sc_dir.x);
		
		for(int i=0; i<all_checks.Count; i++){
			Checker _chk = all_checks[i];
			// check for ex_colls
			bool is_ex = false;
			for(int j=0; j<ex_crash_checks.Length; j++){
				// Setting j to 99 ends the scan for the exclusion lists used here, which hold at
				// most two entries.
				if(_chk == ex_crash_checks[j]){ is_ex = true; j = 99; }
			}
			if(!is_ex){
				Vector2 _pos = (Vector2)_chk.transform.position;
				float _rad = _chk.checkerCollider.radius;
				
				float dot		= Logic.dot_relativity(_pos, _spos, tpos);
				
				_pos = Logic.vrot(_pos - _spos, -sc_ang);
				
				if(dot > 0 && _anl != 0){
					_rad += Mathf.Tan(-_anl) * _pos.x;
				}else if(dot < 0 && _anr != 0){
					_rad += Mathf.Tan(_anr) * _pos.x;
				}
				
				if(_pos.x > 0 && _pos.x < _dlen && Mathf.Abs(_pos.y) < _srad + _rad){
					_cline[_clt].chk = _chk;
					_cline[_clt].lpos = _pos.x;
				
					// Bubbles the new entry into place so the list stays ascending; [1,3,5] plus 2
					// swaps at j=1 and j=2 to give [1,2,3,5].
					for(int j=0; j<_clt; j++){
						if(_cline[j].lpos > _cline[_clt].lpos){
							CCrashObj t = _cline[j];
							_cline[j] = _cline[_clt];
							_cline[_clt] = t;
						}
					}
				
					_clt ++;
				}
			}
		}
		// Cleared after every call, so exclusions never carry over to the next query.
		ex_crash_checks = new Checker[0];
		
		// Copied out because _cline is overwritten by the next CrashLine, including the ones made
		// during recursion while this result is still in use.
		CCrashObj[] ret = new CCrashObj[_clt];
		for(int i=0; i<_clt; i++){
			ret[i] = _cline[i];
		}
		
		return ret;
	}

	/// <summary>
	/// For each of the lines x = -4, x = 4, y = 4, y = -4 closer than _dpow, outward directions
	/// within acos(k / _dpow) of that line's normal reach it. Example: _dpos.x = 3, _dpow = 2 gives
	/// k = 1 and the range ±π/3 around 0. Each range goes through Logic.aOverlap with _rl_lims;
	/// ranges with x &lt; y are kept and merged by Logic.aMassUnion.
	/// </summary>
	public static Vector2[] DotoutAngles(Vector2 _dpos, float _dpow, Vector2 _rl_lims, bool is_debug = false){
		List<Vector2> ret = new List<Vector2>();
		
		float k;
		float s_an 	= 0;
		float e_an 	= 0;
		float off	= 0;
		Vector2 dl 	= new Vector2(0, 0);
		
		for(int i = 0; i<4; i++){
			switch(i)
			{
			case 0:
				k = (_dpos.x - (-4));
				off	= Mathf.PI;
				break;
			case 1:
				k = (4 - _dpos.x);
				off	= 0;
				break;
			case 2:
				k = (4 - _dpos.y);
				off	= Mathf.PI/2;
				break;
			case 3:
				k = (_dpos.y - (-4));
				off	= -Mathf.PI/2;
				break;
			default:
				k = 0;
				break;
			}

			if(k<_dpow){
				float kof = Mathf.Acos(k/_dpow);
				dl = new Vector2(off - kof, off + kof);
				dl = Logic.aOverlap(dl, _rl_lims);
				if(dl.x < dl.y){
					ret.Add(dl);
				}
			}
		}
		
		ret = Logic.aMassUnion(ret);

		if(is_debug){
			for(int i=0; i<ret.Count; i++){
				s_an = ret[i].x;
				e_an = ret[i].y;

				Gizmos.color = Color.red;
				Gizmos.DrawLine(_dpos, _dpos + new Vector2(Mathf.Cos(s_an), Mathf.Sin(s_an)) * _dpow);
				Gizmos.DrawLine(_dpos, _dpos + new Vector2(Mathf.Cos(e_an), Mathf.Sin(e_an)) * _dpow);
			}
		}
		return ret.ToArray();
	}

	/// <summary>
	/// Distance travelled from _pos along _an until crossing x = ±4 or y = ±4, whichever comes
	/// first. Example: from the origin at angle 0 the x-line gives 4 and the y-line is skipped.
	/// </summary>
	public static float DistanceOut(Vector2 _pos, float _an){

		float kov	= Mathf.PI/2;
		_an			= Logic.ang2Pi(_an);

		float lx 	= 4f;
		float lx2	= 99;

		// Within 0.01 of ±π/2 the cosine is near zero, so the x-crossing is skipped and lx2 stays
		// 99; the y test below does the same near 0 and ±π.
		if( !(_an > kov - 0.01f && _an < kov + 0.01f) 
		 && !(_an > -kov - 0.01f && _an < -kov + 0.01f)	
		){
			if(_an > kov || _an < -kov ){
				lx 		= -4;
			}
			lx		-= _pos.x;
			lx2		= lx / Mathf.Cos(_an);
		}

		float ly 	= 4;
		float ly2	= 99;
		if( !(_an > -0.01f 		&& _an < 0.01f) 
		 && !(_an > kov * 2 - 0.01f || _an < -kov * 2 + 0.01f)){
			if(_an < 0){
				ly 		= -4;
			}
			
			ly		-= _pos.y;
			ly2		= ly / Mathf.Sin(_an);
			
		}

		return lx2 < ly2 ? lx2 : ly2;
	}

	/// <summary>
	/// Returns with only ang set unless the first checker hit along _an is the target. Otherwise it
	/// collects up to 20 crossings, sorts them by required shot power, and finds the running cost
	/// total that peaks. The chosen power is (p_i + 2 * p_next) / 3. Example: powers [0.5, 1.0]
	/// with costs [2, -1] give cost 2 and power (0.5 + 2) / 3 ≈ 0.83.
	/// </summary>
	public DirectionCost CheckDirection(float _an, float _dpow, bool _is_full = false){

		DirectionCost ret = new DirectionCost();
		ret.ang			= _an;


		ex_crash_checks = new Checker[1]{ck_shell};
		// A corridor slightly narrower than the shell, so near-grazing paths do not register the
		// target.
		CCrashObj[] chks = CrashLine(s_pos, s_rad - 0.02f, s_pos + new Vector2(Mathf.Cos(_an), Mathf.Sin(_an)), _dpow);

		
		if(chks.Length == 0 || chks[0].chk != ck_targ){
			return ret;
		}

		int mx_douts = 20;
		int c_dout 	= 0;
		float[] costs = new float[mx_douts];
		float[] chances = new float[mx_douts];
		float[] pows = new float[mx_douts];

		ChkDirectionRecursion(_an, _dpow, 1, mx_douts, ref c_dout, ref costs, ref pows, ref chances);

		ret.cost = 0;
		for(int c=0; c < c_dout - 1; c++){
			if(pows[c] > pows[c+1]){
				float temp = pows[c];
				pows[c] = pows[c+1];
				pows[c+1] = temp;
				temp = costs[c];
				costs[c] = costs[c+1];
				costs[c+1] = temp;
				// After a swap the index steps back one place, so this pass keeps swapping until
				// pows is ascending.
				if(c > 0){
					c -= 2;
				}else{
					c = -1;
				}
			}
		}
	
		float t_cost	= 0;
		for(int i=0; i < c_dout; i++){
			t_cost += costs[i];
			// Later entries need more shot power, so each running total is the cost of every
			// crossing at or below pows[i].
			if(t_cost > ret.cost && pows[i] > minimal_power ){
				ret.cost = t_cost;

				float nx = (i<c_dout-1)?pows[i+1]:_dpow;

				ret.pow = (pows[i] + nx * 2)/3;
			}
		}

		if(_is_full && ret.cost > 0){
			ret.f_costs = costs;
			ret.f_chances = chances;
			ret.f_pows = pows;
		}

		return ret;
	}

	/// <summary>
	/// For the shell, starting at its contact point, and then the target, follows the outgoing
	/// vector. A further hit spawns a child collision and recurses with weight clk * _paranoia, so
	/// deeper chains count for less. A path that reaches the boundary records a cost, weight and
	/// root power in the next slot. c_dout and the arrays are shared by ref across the whole
	/// recursion.
	/// </summary>
	private void ChkDirectionRecursion(float _an, float _dpow, float clk, int mx_douts, ref int c_dout, ref float[] costs, ref float[] pows, ref float[] chances){
		float _paranoia;
		
		sym_angles_for_direction(_an, _dpow);
		
		float adjust = 1 - sym_colk;
		
		for(int si = 0; si < 2; si ++){
			if(c_dout == mx_douts){return;}
			
			Checker _sc = chk(si);
			Vector2 _pos = (si==0)?sym_collpos:t_pos;
			float _rad = (si==0)?s_rad:t_rad;
			
			Vector2 _pow 	= si==0?sym_spow:sym_tpow;
			float _pow_mag 	= _pow.magnitude;
			float _pow_ang 	= Mathf.Atan2(_pow.y, _pow.x);
			
			// adjust is 1 - sym_colk, small for grazing hits; the target's factor falls to 0 below
			// 0.25 and rises linearly toward 0.9 at 0.5, e.g. 0.4 gives 0.9 * 0.15 * 4 = 0.54.
			_paranoia = 0.9f;
			if(si == 0){
				if(adjust < 0.3f){
					_paranoia = 0.75f;
				}
			}else{
				if(adjust < .25f){
					_paranoia = 0;
				}else if(adjust < .5f){
					_paranoia = _paranoia * (adjust - .25f) * 4;
				}
			}
			
			ex_crash_checks = new Checker[2]{ck_shell, ck_targ};
			CCrashObj[] tr_snd = CrashLine(_pos, _rad, _pos + _pow, _pow_mag);
			
			if(tr_snd.Length > 0){
				Checker _ssnd = tr_snd[0].chk;
				C2Collision new_col = create(this, _sc, _ssnd, _pow_mag, _pos);
				
				new_col.ChkDirectionRecursion(_pow_ang, _pow_mag, clk * _paranoia, mx_douts, ref c_dout, ref costs, ref pows, ref chances);
			}else{
				
				PlayerInfo sht_pl = shooter_player();
				
				// A crossing is counted when power * zone exceeds the distance out, so the
				// shooter's own pieces count sooner (1.1) than others (0.9).
				float zone = (_sc.player == sht_pl)?1.1f:0.9f;		// more chance that wee will be in a zone
				float dout = DistanceOut(_pos, _pow_ang);
				
				if(_pow_mag * zone > dout){
					float i_cost 	= dout_unit_cost + _sc.size * dout_size_cost;
					if(_sc.player == sht_pl){
						// The shooter's own crossings count against the shot.
						i_cost = -i_cost;
					}
					
					// Clamped to [0, 1]; power 3, zone 0.9, distance 2 gives 2.7 / 2 / 2 = 0.675.
					float i_weight	= _pow_mag*zone/dout/2;
					if(i_weight < 0){i_weight = -i_weight;}
					if(i_weight > 1){i_weight = 1;}
					
					float loc_clk = i_weight*(clk *_paranoia);
					
					i_cost *= loc_clk;
					
					costs[ c_dout ] 	= i_cost;
					chances[ c_dout ]	= loc_clk;
					// Converts the distance out into the power the root shot needs, through the
					// chain of collisions.
					pows[ c_dout ]		= origin_power(_sc, dout);
					
					c_dout ++;
				}
			}
		}
	}

	/// <summary>
	/// Spreads bruteforce_steps angles evenly over cdir_an ± 0.9 * alim; 27 steps are 1.8 * alim /
	/// 26 apart.
	/// </summary>
	public DirectionCost[] GetOuts(float _pow){
		DirectionCost[] ret = new DirectionCost[bruteforce_steps];
	
		float limb 		= alim * .9f;
		
		for(int i=0; i<bruteforce_steps; i++){
			float _an = cdir_an + -limb + limb * 2 * ( (0.0f + i) / (-1+bruteforce_steps) );
			ret[i] = CheckDirection(_an, _pow, false);
		}
		return ret;
	}

	/// <summary>
	/// Only positive costs can win because cost_max starts at 0. With vlk below 1 a later direction
	/// replaces the current best when it is within that factor: costs [2, 1.9] with vlk 0.9 pick
	/// 1.9. chance is 1 when a direction was found and 0 otherwise.
	/// </summary>
	public CTarget GetTheBest(float vlk){
		CTarget ret = new CTarget();
		ret.chance = 0;
		
		DirectionCost[] outs = GetOuts(pow0);
		
		float cost_max 	= 0;
		int i_max 		= -1;
		
		for(int i = 0; i<outs.Length; i++){
			if(outs[i].cost > cost_max * vlk){
				cost_max = outs[i].cost;
				i_max = i;
			}
		}
		
		if(i_max > -1){
			ret.shell 	= ck_shell;
			ret.target 	= ck_targ;
			ret.power 	= new Vector2(Mathf.Cos(outs[i_max].ang), Mathf.Sin(outs[i_max].ang)) * outs[i_max].pow;
			ret.cost 	= outs[i_max].cost;
			ret.chance 	= 1;
		}
		
		return ret;
	}

	/// <summary>
	/// Radii and masses come from the checkers' collider and rigidbody, not from rads/masss. lfree
	/// is the gap between the surfaces when aimed straight at the target, and s_pow is the power
	/// left after closing it. alim = asin(0.8 * (s_rad + t_rad) / distance); for radii summing to
	/// 0.35 at distance 1 it is asin(0.28) ≈ 0.284 rad.
	/// </summary>
	public static C2Collision create(C2Collision _bscol, Checker _shell, Checker _targ, float _pow, Vector2 _s_pos){
		C2Collision ret 		= new C2Collision();
		ret.bscol  				= _bscol;
		ret.ck_shell 			= _shell;
		ret.ck_targ			 	= _targ;
		ret.t_pos 				= _targ.transform.position;
		ret.s_pos 				= _s_pos;
	
		ret.c_dir 				= ret.t_pos - ret.s_pos;
		ret.cdir_an   	 		= Mathf.Atan2(ret.c_dir.y, ret.c_dir.x);
		ret.s_rad 				= _shell.checkerCollider.radius;
		ret.t_rad 				= _targ.checkerCollider.radius;
		float lfree 			= ret.c_dir.magnitude - (ret.s_rad  + ret.t_rad);

		ret.s_mass				= _shell.rigidbody.mass;
		ret.t_mass				= _targ.rigidbody.mass;

		ret.pow0 				= _pow;
		ret.s_pow 				= _pow - lfree;
		ret.t_pow 				= ret.s_pow * Mathf.Sqrt(ret.s_mass/ret.t_mass);
		
		ret.alim 				= Mathf.Asin((ret.s_rad  + ret.t_rad) * 0.8f / ret.c_dir.magnitude);
		ret.alim_l 				= ret.cdir_an + ret.alim;
		ret.alim_r 				= ret.cdir_an - ret.alim;

		// Clips this cone's edges to what the parent collision allows for this shell.
		if(_bscol != null && is_useReversePhisics){
			ret.alim_l	= _bscol.limit_angle(ret.alim_l, _shell, -1);
			ret.alim_r	= _bscol.limit_angle(ret.alim_r, _shell, 1);
		}

		if(ret.is_possible() && is_useReversePhisics){
			PWComposit PW_l = ret.CompositByDirection(ret.alim_l);
			ret.as_lim_l	= ret.alim_l + PW_l.s_Dan;
			ret.at_lim_r	= ret.alim_l + PW_l.t_Dan;

			PWComposit PW_r = ret.CompositByDirection(ret.alim_r);
			ret.as_lim_r	= ret.alim_r + PW_r.s_Dan;
			ret.at_lim_l	= ret.alim_r + PW_r.t_Dan;
			// Wraps each right limit to within π of its left limit so the pair spans one
			// continuous range.
			while(ret.at_lim_r > ret.at_lim_l + Mathf.PI){ret.at_lim_r -= 2*Mathf.PI;}
			while(ret.at_lim_r < ret.at_lim_l - Mathf.PI){ret.at_lim_r += 2*Mathf.PI;}
			while(ret.as_lim_r > ret.as_lim_l + Mathf.PI){ret.as_lim_r -= 2*Mathf.PI;}
			while(ret.as_lim_r < ret.as_lim_l - Mathf.PI){ret.as_lim_r += 2*Mathf.PI;}
		}

		return ret;
	}

	/// <summary>
	/// Builds the tree of follow-on collisions. For the shell and the target it finds checkers in a
	/// corridor along c_dir, widened by that piece's angle limits. It looks up the composite that
	/// would send the piece toward each one. When the scaled power exceeds the distance, it adds a
	/// child whose cone is non-empty, then repeats for every child.
	/// </summary>
	public void make_limbs(){
		colls.Clear();
		for(int i = 0; i < 2; i++){
			Checker _chk 			= chk(i);
			if(_chk != null){
				Vector2 _alim		= angs_for_chk(_chk);
				// Limits are taken relative to cdir_an and narrowed to 90% before being passed to
				// CrashLine as widening angles.
				float _alim_l 		= Logic.ang2Pi(_alim.x - cdir_an) * 0.9f;
				float _alim_r 		= Logic.ang2Pi(_alim.y - cdir_an) * 0.9f;
				Vector2 _pos 		= pos_for_chk(_chk); 
				float _rad 			= _chk.checkerCollider.radius;
				Vector2 _end_pos	= _pos + c_dir;
				float _pow			= ((i==0)?s_pow:t_pow) + 0.1f;

				ex_crash_checks = new Checker[2]{ck_shell, ck_targ};
				CCrashObj[] dist_cobjs = CrashLine(_pos, _rad, _end_pos, _pow, _alim_l, _alim_r);

				for(int j = 0; j < dist_cobjs.Length; j ++){
					PWComposit pwc = deadPW;
					Vector2 _v 			= (Vector2)dist_cobjs[j].chk.transform.position - _pos;
					float _ang			= Mathf.Atan2(_v.y, _v.x);
					float _pow_scale	= 0;
					if(i == 0){
						pwc 	= GetCompositBySPAn(_ang - cdir_an, ck_shell.size - 1, ck_targ.size - 1);
						_pow_scale = pwc.s_Dpwk;
					}else{
						pwc 	= GetCompositByTPAn(_ang - cdir_an, ck_shell.size - 1, ck_targ.size - 1);
						_pow_scale = pwc.t_Dpwk;
					}
					// Both pieces' fractions are scaled by the shell's s_pow.
					_pow_scale *= s_pow;
					if(_pow_scale > _v.magnitude){
						C2Collision _col		= create(this, _chk, dist_cobjs[j].chk, _pow_scale, _pos);
						if(_col.alim_l > _col.alim_r){
							colls.Add(_col);
						}
					}
				}
			}
		}
	
		// and recursive
		for(int i = 0; i < colls.Count; i++){
			colls[i].make_limbs();
		}
	}
	
	public void make_outs(){
		t_outs			= DotoutAngles(t_pos, t_pow, angs_for_chk(ck_targ));
	}

	/// <summary>
	/// Uses the contact geometry of CompositByDirection but stores the contact point, the free
	/// travel sym_lfree and both outgoing vectors. The vectors are scaled by the power left after
	/// that travel. sym_colk runs from 0 for head-on to 1 for grazing.
	/// </summary>
	public void sym_angles_for_direction(float _s_ang, float _s_pow, bool _is_log = false){
		Vector2 r_t = Logic.vrot(t_pos - s_pos, -_s_ang);
		float rr 		= s_rad + t_rad;
		sym_lfree		= r_t.x - Mathf.Sqrt(rr*rr - r_t.y * r_t.y);

		Vector2 _cpos	=  s_pos - new Vector2(Mathf.Cos(_s_ang + Mathf.PI), Mathf.Sin(_s_ang + Mathf.PI)) * sym_lfree;
		Vector2 _c_dir	= t_pos - _cpos;
		sym_collpos		= _cpos;
		float _c_ang	= Mathf.Atan2(_c_dir.y, _c_dir.x);
		float _tnorm	= Logic.ang2Pi(_s_ang - _c_ang);
		float _corp_pow	= _s_pow - sym_lfree;

		PWComposit PWC 	= GetCompositByNormal(_tnorm, ck_shell.size - 1, ck_targ.size - 1);
		sym_colk 			= Mathf.Abs(_tnorm * 2/Mathf.PI);
		
		sym_sp_an = _s_ang + PWC.s_Dan;
		sym_tp_an = _s_ang + PWC.t_Dan;
		sym_spw_k = PWC.s_Dpwk;
		sym_tpw_k = PWC.t_Dpwk;
		
		sym_spow = new Vector2(Mathf.Cos(sym_sp_an), Mathf.Sin(sym_sp_an)) * PWC.s_Dpwk * _corp_pow;		
		sym_tpow = new Vector2(Mathf.Cos(sym_tp_an), Mathf.Sin(sym_tp_an)) * PWC.t_Dpwk * _corp_pow;		

		if(_is_log){
			// and collision point
			Gizmos.color= Color.red;

			Gizmos.color= new Color(1, 0.5f, 0.5f, 0.2f);
			Gizmos.DrawSphere(t_pos, 0.2f);
			float _pp_ang	= Logic.ang2Pi(_c_ang + Mathf.PI);
			Vector3 _temp	= t_pos + new Vector2(Mathf.Cos(_pp_ang), Mathf.Sin(_pp_ang)) * rr;
			Gizmos.DrawSphere(_temp, 0.2f);
		}

	}

	/// <summary>
	/// False when the cone is empty; a NaN alim also gives false because comparisons with NaN are
	/// false.
	/// </summary>
	public bool is_possible(){
		return alim_l > alim_r;
	}
	
	/// <summary>
	/// Walks up bscol to the root collision and returns its shell's owner.
	/// </summary>
	public PlayerInfo shooter_player(){
		if(bscol == null){
			return ck_shell.player;
		}else{
			return bscol.shooter_player();
		}
	}
	
	/// <summary>
	/// Maps a power at this level back to the root shot: it adds the free travel and divides by the
	/// piece's power fraction, then repeats in the parent as that parent's shell. Example:
	/// sym_lfree 0.2, power 1, target fraction 0.5 give 0.2 + 2 = 2.2 at this level. It relies on
	/// the parent's sym_* still holding the values ChkDirectionRecursion set before recursing.
	/// </summary>
	public float origin_power(Checker _chk, float _cpow){
		float _l = sym_lfree;
		if(_chk == ck_shell){
			_l = _l + _cpow / sym_spw_k;
		}else{
			_l = _l + _cpow / sym_tpw_k;
		}
		
		if(bscol == null){
			return _l;
		}else{
			return bscol.origin_power(ck_shell, _l);
		}
	}

	public Checker chk(int i){
		return ((i==0)?ck_shell:ck_targ);
	}

	public Checker another_chk(Checker _this){
		Checker ret = null;
		if(_this == ck_shell){
			ret = ck_targ;
		}else if(_this == ck_targ){
			ret = ck_shell;
		}
		return ret;
	}

	/// <summary>
	/// Returns (right, left) limits for the shell or target, and a zero vector for any other
	/// checker.
	/// </summary>
	public Vector2 angs_for_chk(Checker _chk){
		Vector2 ret = new Vector2(0, 0);
		if(_chk == ck_shell){
			ret = new Vector2(as_lim_r, as_lim_l);
			
		}else if(_chk == ck_targ){
			ret = new Vector2(at_lim_r, at_lim_l);
		}
		return ret;
	}

	/// <summary>
	/// The shell's position when it touches the target head-on along c_dir.
	/// </summary>
	public Vector2 pos_for_chk(Checker _chk){
		Vector2 ret = new Vector2(0, 0);
		if(_chk == ck_shell){
			ret = t_pos - c_dir.normalized * (s_rad  + t_rad);
		}else if(_chk == ck_targ){
			ret = t_pos;
		}
		return ret;
	}

	public float pwk_for_chk_an(Checker _chk, float _an){
		float ret = 0;

		return ret;
	}

	/// <summary>
	/// Takes _an as a fraction of the way from cdir_an to _chk's right limit (square-root softened
	/// for the target) and applies it to the other checker's left-limit offset. Example: cdir_an 0,
	/// right limit 0.4 and _an 0.1 give 0.25, or 0.5 for the target; with the other's left limit
	/// 0.6 the result is 0.3.
	/// </summary>
	public float achkAngle_for_chk_an(Checker _chk, float _an){
		float ret = 0;
		
		Checker bchk = another_chk(_chk);
		
		Vector2 achk_ang = angs_for_chk(_chk);
		Vector2 bchk_ang = angs_for_chk(bchk);
		
		float paranoia = (_an - cdir_an) / (achk_ang.x - cdir_an);
		if(_chk == ck_targ){
			paranoia = Mathf.Sqrt(Mathf.Abs(paranoia))*(paranoia<0?-1:1);
		}

		ret = (bchk_ang.y-cdir_an) * paranoia + cdir_an;
		
		return ret;
	}

	public float shellAngle_for_chk_an(Checker _chk, float _an){
		float ret = 0;

		return ret;
	}


	public Vector2 spos_for_direction(float _s_an){
		Vector2 ret = new Vector2(0, 0);
	
		return ret;
	}

	public float bdir_for_chkdir(Checker _chk, float _c_an){
		float ret = 0;
		
		
		return ret;
	}
	
	/// <summary>
	/// Moves _an through Logic.aright or Logic.aleft against _chk's limits, depending on the sign
	/// of course. Then, for each child whose [alim_r, alim_l] range contains it per Logic.asec, it
	/// snaps to that range's right edge when course is negative and to its left edge otherwise.
	/// </summary>
	public float limit_angle(float _an, Checker _chk, float course){
		Vector2 an_chk = angs_for_chk(_chk);
		_an = course < 0?Logic.aright(_an, an_chk.y):Logic.aleft(_an, an_chk.x);
		for(int i=0; i<colls.Count; i++){
			Vector2 newan = new Vector2(colls[i].alim_r, colls[i].alim_l);
			if(Logic.asec(_an, newan)){
				_an = course < 0?newan.x:newan.y;
			}
		}

		return _an;
	}

}
