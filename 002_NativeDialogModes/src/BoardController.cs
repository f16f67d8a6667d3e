/*
 * Keeps a single board: a new instance destroys the previous instance's GameObject, and Clear
 * destroys the current one.
 */
using UnityEngine;

public class BoardController : MonoBehaviour {
	public SchemsManager.Scheme scheme;
	
	public static BoardController instance = null;
	
	void Awake()
	{
		if(instance!=null)
		{
			Destroy(instance.gameObject);
		}
		instance = this;
	}
	
	
	public static void Clear()
	{
		if(instance!=null)
		{
			Destroy(instance.gameObject);
		}
	}
}
