/*
 * Shows a two-line notice that buying needs a Game Center login. It has a confirm button, which
 * logs out and opens the Game Center app, and a back button, which reopens the interface named in
 * on_back_interface. Both buttons end in OnCancel. The caller therefore has to set
 * on_back_interface before this screen appears, and it is cleared to null after each use.
 */
using UnityEngine;

public class InterfaceNeedLoginGC : Interface
{
	public static string on_accept_purchase = string.Empty;
	public static string on_back_interface = string.Empty;

	private Label [] lbs_caption;
	private Label lb_okay;
	private Label lb_cancel;

	void OnAccept()
	{
		ConnectionManager.Logout();
		Application.OpenURL ("gamecenter:");
		// Reuses the back path, so accepting also returns to the previous interface, plays the
		// click sound and resets fromLeft.
		OnCancel();
	}

	void OnCancel()
	{
		Debug.Log ("on_back_interface: " + on_back_interface);
		Interface.Create (on_back_interface);
		on_back_interface = null;
		SoundEffects.menuButton.Play (1.0f);
		Interface.fromLeft = false;
	}

	void Start () 
	{
		animator = Utils.Create<MenuAnimator> (this.transform, "menu_animator");
		animator.startFromLeft = true;
		int capion_lines = 2;
		lbs_caption = new Label [capion_lines];

		for(int l = 0; l < capion_lines; l++)
		{
			// Keys are suffixed with the line index, giving _NEED_GC_LOGIN_TO_BUY0 at y 0 and
			// _NEED_GC_LOGIN_TO_BUY1 at y -0.8.
			lbs_caption[l] = CreateLabel (2, new Vector3 (0.0f, -0.8f * (0.0f+l), 0.0f), Localization.GetString("_NEED_GC_LOGIN_TO_BUY"+l), 0.15f, TextAnchor.MiddleCenter, "label");
		}


		lb_okay = CreateLabel (5, new Vector3 (-3.1f, 2.0f, 0.0f), Localization.GetString ("_OUT_YES"), 0.17f, TextAnchor.MiddleLeft, "label");
		var ba = Utils.CreateGameObject (this.lb_okay.transform, Vector3.zero, "button_accept");
		// The collider sits on a child at the label's origin and measures (3,1,1)*1.6 = 4.8 x 1.6
		// x 1.6; the hover delegate recolours the label.
		ButtonCollider.AddToObject (ba, new Vector3 (3.0f, 1.0f, 1.0f)*1.6f, new ButtonCollider.Action(OnAccept), 
		                            delegate(bool hover){SetButtonColor(lb_okay, hover);});


		lb_cancel = CreateLabel (5, new Vector3 (3.1f, 2.0f, 0.0f), Localization.GetString ("_OUT_BACK"), 0.17f, TextAnchor.MiddleRight, "label");
		var bc = Utils.CreateGameObject (this.lb_cancel.transform, Vector3.zero, "button_cancel");
		ButtonCollider.AddToObject (bc, new Vector3 (3.0f, 1.0f, 1.0f)*1.6f, new ButtonCollider.Action(OnCancel), 
		                            delegate(bool hover){SetButtonColor(lb_cancel, hover);});
		
		UpdateAspect ();
		is_started = true;
	}
	
	public override void Clear ()
	{
		if (animator != null) {
			animator.PlayToEnd(new Receiver(delegate{
				Destroy (this.gameObject);}), true);
		} else {
			Destroy (this.gameObject);
		}
	}

	public override void UpdateAspect ()
	{
		this.transform.localScale = Vector3.one * whk;
		for(int l = 0; l < lbs_caption.Length; l++)
		{
			// Size is reset to 0.15 first, so a caption shrunk on a narrow screen grows back when
			// the view widens; it drops to 0.11 only while it is wider than the camera's world
			// width.
			lbs_caption[l].SetSize(0.15f);
			if(lbs_caption[l].transform.renderer.bounds.size.x > InterfaceCamera.worldSpace.x) lbs_caption[l].SetSize(0.11f);
		}
	}

	void Update () 
	{
		// The back button is ignored while the current interface's animation is playing, so a
		// press cannot start a new transition during one in progress.
		if (World.BackButtonPressed (BackButtonEnabled) && !Interface.currentInterface.animator.animation.isPlaying)
		{		
			OnCancel();
		}

	}
}
