using UnityEngine;



public struct CTarget
{ //цель атаки
	/// <summary>
	/// shell is the checker that is fired, target is the checker it aims to hit.
	/// </summary>
	public Checker shell, target; //стреляющий, цель
	/// <summary>
	/// Holds the angle and length of the shot.
	/// </summary>
	public Vector2 power; //угол и длина выстрела
	public float cost, chance; //значимость удара
}



public struct DirectionCost
{
	public float ang;
	public float pow;
	public float cost;

	public float[] f_costs;
	public float[] f_chances;
	public float[] f_pows;
}

public struct CCrashObj
{
	public Checker chk;
	public float lpos;
}
