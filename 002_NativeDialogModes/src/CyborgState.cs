/*
 * Names the stages of the cyborg's turn, from suspend at zero through to finished.
 */
using UnityEngine;



public enum CyborgState
{
	suspend = 0,

	ready,
	tacticprocess,

	selectchecker,
	testselection,
	aims,

	finished
}
