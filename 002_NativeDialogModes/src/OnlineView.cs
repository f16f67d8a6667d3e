/*
 * While is_visible is set, every 0.2 s pins the shared instance to the top-left of camera space
 * and tints the notificator green when connected, dark red otherwise.
 */
using UnityEngine;

public class OnlineView : MonoBehaviour
{
	public static bool is_visible = false;
	public static OnlineView ins = null;
	public static Sprite sp_online_notificator;

	const float tm_upd_pos = 0.2f;
	float tm_check_online;

	public static void
	Show (bool is_show)
	{

	}

	public void
	UpdatePosition ()
	{
		if (is_visible) {
			bool is_conn = ConnectionManager.IsConnected;
			float x = InterfaceCamera.worldSpace.x;
			float y = InterfaceCamera.worldSpace.y;
			ins.transform.position = new Vector3 (-x + 0.2f, y - 0.2f, -5f);
			sp_online_notificator.SetColor (is_conn ? 
				new Color (0, 0.7f, 0, 0.8f):
				new Color (0.46f, 0.04f, 0f, 0.7f));
		}
	}
	
	void
	Update ()
	{
		// tm_check_online starts at zero, so the first frame refreshes at once.
		if (tm_check_online <= 0) {
			UpdatePosition ();
			tm_check_online = tm_upd_pos;
		} else {
			tm_check_online -= Time.deltaTime;
		}
	}
}
