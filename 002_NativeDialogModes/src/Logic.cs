/*
 * Static helpers with no shared state: stepping a value toward zero, random colour variation,
 * weighted random choice, hex colour conversion, colour difference, arithmetic on angular sectors
 * stored as (start, end) radians, 2D rotation and projection, renderer bounds, and lookup in a
 * flat key/value string array. The sector functions shift both sectors so the first starts at 0,
 * wrap the second into range, then shift the result back; (1, -1), with x greater than y, means no
 * result.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;

public class Logic {
	
	/// <summary>
	/// Moves _f toward zero by _pw without crossing it: (0.3, 0.5) gives 0, and (-1, 0.25) gives
	/// -0.75.
	/// </summary>
	public static float seeks0(float _f, float _pw)
	{
		if(_f>0)
		{
			_f-=_pw;
			if(_f<0)_f = 0;
		}
		else if(_f<0)
		{
			_f+=_pw;
			if(_f>0)_f = 0;
		}
		return _f;
	}
	
	public static Vector3 SetVariative ()					//create for ColorVariation
	{
		float _mnm;
		Vector3 _ret;
		
		// Produces x <= y <= z in [0,1]: y is random, x lies below it and z lies above it.
		_mnm = Random.value;
		_ret.y = _mnm;										//max
		_ret.x = Random.value * _mnm;						//min
		_ret.z = _mnm + (1f - _mnm) * Random.value;			//central
		
		return _ret;										//формат red
	}
	//kval in (0;1)
	public static float GetVariative (Vector3 _vrt, float kval)	//create for ColorVariation
	{
		float _ret;
		// sin(kval*PI) rises to 1 at kval 0.5 and then falls, so the result starts at x, reaches y
		// at the midpoint and ends at z. For (0.2, 0.6, 0.8) and kval 0.25: 0.2 + 0.4*0.707, about
		// 0.483.
		_ret = Mathf.Sin (kval*Mathf.PI);
		if(kval<0.5f)
		{
			_ret = _vrt.x + (_vrt.y - _vrt.x) * _ret;
		}
		else
		{
			_ret = _vrt.z - (_vrt.z - _vrt.y) * _ret;
		}		
		return _ret;
	}
	
	
	public static int GetChanceIndex ( float[] chances )			//create for tube list
	{
		int l = chances.Length;
		float sum = 0;
		foreach(float a in chances)
		{
			sum += a;
		}

		int ind = 0;
		// Draws a value in [0, sum] and subtracts weights until the remainder fits the current
		// one. For {1, 3} and a draw of 2.5: 1 < 2.5 leaves 1.5 at index 1, and 3 < 1.5 is false,
		// so the result is 1.
		for ( float chance = Random.Range (0f, sum); chances[ind] < chance && ind < l; chance -= chances[ind], ind++ );	
		return ind;
	}
	
	public static string ColorToHex(Color32 color)
	{
		 // Produces uppercase RRGGBB without alpha, for example (255, 128, 0) gives "FF8000".
		 return color.r.ToString("X2",CultureInfo.InvariantCulture) + color.g.ToString("X2",CultureInfo.InvariantCulture) + color.b.ToString("X2",CultureInfo.InvariantCulture);
	}
	
	public static Color HexToColor(string hex, byte _a = 255)
	{
	   // Reads the first six characters as RR, GG and BB with no leading '#'. Alpha comes from _a,
	   // and the Color32 converts to Color on return.
	   byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.AllowHexSpecifier);
	   byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.AllowHexSpecifier);
	   byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.AllowHexSpecifier);
	   return new Color32(r,g,b, _a);
	}
	
	public static float kColorCompare(Color cl1, Color cl2)	//compare results in [0,1] where 0 - min [1] - max
	{
		// Mean absolute RGB difference, ignoring alpha: identical colours give 0, and black
		// against white gives 1.
		float f_r = Mathf.Abs(cl1.r - cl2.r);
		float f_g = Mathf.Abs(cl1.g - cl2.g);
		float f_b = Mathf.Abs(cl1.b - cl2.b);
		return (f_r + f_g + f_b)/3f;	//оценка совпадания. Чем ближе [0;1] тем лучше
	}
	

	public static Vector2 aOverlap(Vector2 _ans1, Vector2 _ans2)		// пересечение двух секторов (отрезков на круже) в радианах
	{
		Vector2 _ret = new Vector2(1f,-1f);
		// Example: (0.5, 1.5) and (1, 2) shift to (0, 1) and (0.5, 1.5); the overlap (0.5, 1)
		// shifts back to (1, 1.5).
		float _d = _ans1.x;
		_ans1.x = 0;
		_ans1.y -= _d;
		_ans2.x -= _d;
		_ans2.y -= _d;
		// Wraps the second sector by whole turns until its end is not negative and its start is at
		// most 2*PI.
		while (_ans2.y < 0)
		{
			_ans2.x += Mathf.PI*2;
			_ans2.y += Mathf.PI*2;
		}
		while (_ans2.x > Mathf.PI*2)
		{
			_ans2.x -= Mathf.PI*2;
			_ans2.y -= Mathf.PI*2;
		}
		// Strict comparisons, so sectors that only share an endpoint give no overlap.
		if( ((_ans2.x > _ans1.x) && (_ans2.x< _ans1.y)) ||
			((_ans2.y > _ans1.x) && (_ans2.y< _ans1.y)) ||
			((_ans1.x > _ans2.x) && (_ans1.x< _ans2.y)))
			{
				_ret.x = (_ans1.x > _ans2.x ?_ans1.x : _ans2.x) + _d;
				_ret.y = (_ans1.y < _ans2.y ?_ans1.y : _ans2.y) + _d;
			}
		 
		return _ret;
	}
	
	public static Vector2 aUnion(Vector2 _ans1, Vector2 _ans2)		// объединение секторов (отрезков на круже) в радианах. даже в том случае
	{															// если их пересечение нулевое, но объединение положительное. Какхито так
		Vector2 _ret = new Vector2(1f,-1f);
		float _d = _ans1.x;
		_ans1.x = 0;
		_ans1.y -= _d;
		_ans2.x -= _d;
		_ans2.y -= _d;
		while (_ans2.y < 0)
		{
			_ans2.x += Mathf.PI*2;
			_ans2.y += Mathf.PI*2;
		}
		while (_ans2.x > Mathf.PI*2)
		{
			_ans2.x -= Mathf.PI*2;
			_ans2.y -= Mathf.PI*2;
		}
		// Inclusive comparisons, so sectors that share an endpoint merge: (0, 1) and (1, 2) give
		// (0, 2).
		if( ((_ans2.x >= _ans1.x) && (_ans2.x<= _ans1.y)) ||
			((_ans2.y >= _ans1.x) && (_ans2.y<= _ans1.y)) ||
			((_ans1.x >= _ans2.x) && (_ans1.x<= _ans2.y)))
			{
				_ret.x = (_ans1.x < _ans2.x ?_ans1.x : _ans2.x) + _d;
				_ret.y = (_ans1.y > _ans2.y ?_ans1.y : _ans2.y) + _d;
			}
		 
		return _ret;
	}
	
	public static List<Vector2> aMassUnion(List<Vector2> ans)
	{		// объединение секторов (отрезков на круже) в радианах. даже в том случае
		int i = 0, j = 0, n = ans.Count;							// если их пересечение нулевое, но объединение положительное. Какхито так
		Vector2 _ret = new Vector2(1f,-1f);
		if(n>1)
		{
			// Merges in place, then mutates and returns the same list. After each merge j restarts
			// at i+1, because the wider sector may now join ones it skipped before. Lists with
			// fewer than two entries come back unchanged.
			for(i = 0; i<n-1; i++)
			{
				j = i + 1;
				while(j<n)
				{
					_ret = aUnion(ans[i], ans[j]);
					if(_ret.x<_ret.y)
					{
						ans[i] = _ret;
						ans.RemoveAt(j);
						n --;
						j = i + 1;
					}
					else
					j+=1;
				}
			}
		}
		return ans;
	}
	
	
	public static bool asec(float _an, Vector2 d_ans)
	{
		while(_an < d_ans.y - Mathf.PI*2)_an += Mathf.PI*2;
		while(_an > d_ans.x + Mathf.PI*2)_an -= Mathf.PI*2;
		return (_an<d_ans.y && _an>d_ans.x);
	}
	
	public static float aleft(float _an1, float _an2)		//in (a1, a2) s.t. a1<a2
	{	float _ret = _an2;
		// ang2Pi maps the difference into [-PI, PI]; a positive value returns _an1, so aleft(0.5,
		// 0.2) is 0.5. aright returns the other angle, and on a tie aleft gives _an2 while aright
		// gives _an1.
		float _d = ang2Pi(_an1 - _an2);
		if(_d>0)_ret = _an1;
		return _ret;	
	}	
	public static float aright(float _an1, float _an2)
	{	float _ret = _an1;
		float _d = ang2Pi(_an1 - _an2);
		if(_d>0)_ret = _an2;
		else _ret = _an1;
		return _ret;	
	}
	
	public static float ang2Pi(float _an)
	{
		// Example: 4 becomes 4 - 2*PI, about -2.28.
		while(_an < -Mathf.PI)
		  _an += Mathf.PI*2;
		while(_an > Mathf.PI)
		  _an -= Mathf.PI*2;
		return _an;
	}
	public static Vector2 vrot_cw90(Vector2 v) 
	{
		// (1, 0) becomes (0, -1); vrot_ccw90 gives (0, 1).
		return new Vector2(v.y, -v.x);
	}
	public static Vector2 vrot_ccw90(Vector2 v) 
	{
		return new Vector2(-v.y, v.x);
	}
	public static Vector2 vrot(Vector2 v, Vector2 v0, float an) // поворот отн. v0
	{
		return (vrot(v - v0, an) + v0);
	}
	public static Vector2 vrot(Vector2 v, float an) 
	{ 
		// cos(an+PI/2) = -sin(an) and sin(an+PI/2) = cos(an), so this is a counterclockwise
		// rotation: (1, 0) by PI/2 gives (0, 1).
		return new Vector2(
			v.x * Mathf.Cos(an) + v.y * Mathf.Cos(an + Mathf.PI/2), 
			v.x * Mathf.Sin(an) + v.y * Mathf.Sin(an + Mathf.PI/2));
	}
	
	public static Vector2 dot_proj_sect(Vector2 pp, Vector2 p0, Vector2 p1) 
	{
		Vector2 r = p0;
	  Vector2 s = p1-p0;
	  Vector2 w = pp-p0;
		float c1 = Mathf.Atan2(s.y, s.x);
		float c2 = Mathf.Atan2(w.y, w.x);
		float dc = Mathf.Abs(c1 - c2);
		// Projection length from the angle between pp-p0 and p1-p0. The result lies on the
		// infinite line and is not clamped to the segment.
		float prj = w.magnitude * Mathf.Cos(dc);
		
		r = p0 + s * (prj/s.magnitude);
		
		return r;
	}
	
	//возвращает положение точки [v]
	public static float dot_relativity(Vector2 v, 
	                              	Vector2 p1, Vector2 p2) 
	{
		// Equals the cross product of (p2-p1) and (v-p1): positive when v is left of the direction
		// p1 to p2, zero on the line. For p1 (0,0), p2 (1,0) and v (0,1) the result is 1.
		return (p1.x - v.x)*(p2.y - p1.y) - (p2.x - p1.x)*(p1.y - v.y);
	}
	
	public static Bounds getBounds(GameObject obj) 
	{
		Vector3 center = Vector3.zero;
		// The centre comes from the object's own renderer, or the average of its direct children's
		// renderer centres. If there are none it stays at the origin.
		if (obj.renderer) 
		{
			center = obj.renderer.bounds.center;
		}
		else 
		{
			int cnt = 0;
			foreach (Transform child in obj.transform) 
			{
				if (child.renderer) 
				{
					center += child.gameObject.renderer.bounds.center;
					cnt++;
				}
			}			
			if (cnt > 0) center /= cnt; //center is average center of children
		}
		
		//Now you have a center, calculate the bounds by creating a zero sized 'Bounds', 
		//while passing in the center. 
		Bounds bounds = new Bounds(center, Vector3.zero);
		
		// Only direct children's renderers are added, so the object's own renderer bounds are not
		// included beyond the starting centre.
		foreach (Transform child in obj.transform) 
		{
			if (child.renderer) 
			{
				bounds.Encapsulate(child.gameObject.renderer.bounds);
			}
		}	
		return bounds;
	}
	
	public static string jval4key(string[] _jparse, string _key, int _s_ind = 0, string _def = "")
	{
		string _ret = _def;
		// The array alternates key and value from _s_ind, which must point at a key; the value
		// after the first match is returned, otherwise _def.
		for(int i=_s_ind; i<_jparse.Length - 1; i+=2)
		{
			if(string.Compare(_jparse[i], _key) == 0)
			{
				_ret = _jparse[i+1];
				break;
			}
		}
		return _ret;
	}
}
