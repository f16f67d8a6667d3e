/*
 * A touch record holds an id, phase and positions, and the delegate's ref parameters let a handler
 * rewrite the handled flag, state and position.
 */
using UnityEngine;


public delegate void playerTouchDelegate(ref bool is_handle, ref TouchState h_state, ref Vector2 h_pos);

public enum TouchState
{
	Begin,
	Touch,
	End,
	None
}

public struct TouchInfo
{
	public int id;
	public TouchState state;
	public Vector2 screenPosition;
	public Vector2 position;
	public Vector2 previosPosition;
}
