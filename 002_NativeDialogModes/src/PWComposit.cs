/// <summary>
/// A mutable struct of paired s_ and t_ floats plus tnorm. neg flips tnorm and the Dan pair. lerp
/// moves tnorm, the Dan pair and the Dpwk pair toward another value by the factor pk, for example
/// 0.5 for halfway, and leaves the other fields unchanged. Because these methods change the struct
/// in place, calling them on a copy changes only that copy.
/// </summary>
public struct PWComposit {
	public float tnorm;
	public float s_an, t_an;
	public float s_pwk, t_pwk;
	public float s_bnk, t_bnk;

	public float s_Dan, t_Dan;
	public float s_Dpwk, t_Dpwk;

	public void neg() {
		tnorm = -tnorm;
		s_Dan = -s_Dan;
		t_Dan = -t_Dan;
	}

	public void lerp(PWComposit cp0, float pk) {
		tnorm += (cp0.tnorm-tnorm)*pk;
		s_Dan += (cp0.s_Dan-s_Dan)*pk;
		t_Dan += (cp0.t_Dan-t_Dan)*pk;
		s_Dpwk += (cp0.s_Dpwk-s_Dpwk)*pk;
		t_Dpwk += (cp0.t_Dpwk-t_Dpwk)*pk;
	}
}
