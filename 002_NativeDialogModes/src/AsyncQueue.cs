/*
 * A MonoBehaviour type whose static create method returns null.
 */
using UnityEngine;

public class AsyncQueue : MonoBehaviour
{
	public static AsyncQueue create() {
		AsyncQueue result = null;
		return result;
	}

}
