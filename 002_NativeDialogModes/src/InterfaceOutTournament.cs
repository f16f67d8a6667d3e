/*
 * Confirmation dialog shown when leaving a tournament. Accepting gives the tournament up on the
 * server and then opens the main menu; continuing reopens the tournament progress screen. Each
 * button stores its follow-up in the static anim_finished. If other code has set animate, the
 * button hands animate a label instead of running the follow-up itself. The follow-up clears both
 * hooks, so they have to be set again for the next dialog. Update also keeps the background scheme
 * in sync and falls back to the main menu when an online game loses its connection.
 */
using UnityEngine;

public class InterfaceOutTournament : Interface
{
	public delegate void buttonPressed (Label button);
	public delegate void endAnimation ();

	/// <summary>
	/// Optional hook that plays a button animation; while it is null, button actions run
	/// anim_finished at once.
	/// </summary>
	public static buttonPressed animate = null;
	public static endAnimation anim_finished;
	
	private Label lb_attention;
	public Label lb_accept;
	public Label lb_continue;

	void Start()
	{
		animator = Utils.Create<MenuAnimator> (this.transform, "menu_animator");
		animator.startFromLeft = true;
		Interface.toLeft = true;

		lb_attention = CreateLabel (2, new Vector3 (0.0f, -0.4f, 0.0f), Localization.GetString ("_TOUR_EXIT"), 0.11f, TextAnchor.MiddleCenter, "label");
		lb_attention.labelMesh.alignment = TextAlignment.Center;
		
		lb_accept = CreateLabel (4, new Vector3 (-2.3f, 1.4f, 0.0f), Localization.GetString ("_OUT_YES"), 0.12f, TextAnchor.MiddleLeft, "label");
		// Here the collider goes on the label's own object, sized 2.6 x 1.6 x 1.6.
		ButtonCollider.AddToObject (this.lb_accept.gameObject, new Vector3 (2.6f, 1.6f, 1.6f), delegate {AcceptExit();}, 
		                            delegate(bool hover){SetButtonColor(lb_accept, hover);});
		
		lb_continue = CreateLabel (3, new Vector3 (2.3f, -0.6f, 0.0f), Localization.GetString ("_OUT_BACK"), 0.12f, TextAnchor.MiddleRight, "label");
		ButtonCollider.AddToObject (this.lb_continue.gameObject, new Vector3 (2.6f, 1.6f, 1.6f), delegate {ContinueTournament();}, 
		                            delegate(bool hover){SetButtonColor(lb_continue, hover);});
		UpdateAspect ();


		MainCamera.Remove(new Receiver(delegate{}));
		is_started = true;
		// Runs after is_started is set, so the callback sees a fully built dialog.
		if (afterStart != null) afterStart ();
	}
	
	void ContinueTournament()
	{
		toLeft = true;
		fromLeft = false;

		anim_finished = delegate {
			Create<InterfaceTournamentProcess> (true); 
			anim_finished = null;
			animate = null;
			SoundEffects.menuButton.Play (1.0f);
		};
		if (animate != null)
			animate (lb_accept);
		else {
			anim_finished();
		}
	}
	
	void AcceptExit()
	{
		toLeft = true;

		anim_finished = delegate {
			// Both arguments are -1; the tournament state is reset and the main menu opened inside
			// the server callback, not when the dialog closes.
			ServerOperations.PickupTournament(-1, -1, delegate(string answer)
			                                  {
				TournamentReflection.MakeReady();
				InterfaceMainMenu.OpenMainMenu ();
			});
			anim_finished = null;
			animate = null;
			SoundEffects.menuButton.Play (1.0f);
		};
		if (animate != null)
			animate (lb_continue);
		else {
			anim_finished();
		}
	}

	public override void UpdateAspect ()
	{
		this.transform.localScale = Vector3.one * whk;
		if (afterUpdateAspect != null) afterUpdateAspect ();
	}

	public override void Clear ()
	{
		if (animator != null) {
			animator.PlayToEnd(new Receiver(delegate{
				// Adapts the main camera only when the interface replacing this one is
				// InterfaceWin; the slide-out direction follows toLeft.
				if(Interface.currentInterface != null && Interface.currentInterface is InterfaceWin) MainCamera.Adapt();
				Destroy (this.gameObject);}), toLeft);
		} else {
			if(Interface.currentInterface != null && Interface.currentInterface is InterfaceWin) MainCamera.Adapt();
			Destroy (this.gameObject);
		}
	}

	void Update () 
	{
		// The hardware back button leaves the tournament, taking the accept path rather than the
		// continue path.
		if (World.BackButtonPressed (BackButtonEnabled))
		{		
			AcceptExit();
		}
		// Reapplies the user's background scheme whenever the displayed one has a different name.
		if (!SchemsManager.user_scheme.name.Equals (SchemsManager.ins.bg_scheme_name)) 
		{
			SchemsManager.MakeupBackground(SchemsManager.user_scheme);
		}

		// Applies only to online, non-local games: on disconnect the game is stopped and the main
		// menu created directly, without the server pickup.
		if (World.useInternet && !GmMaster.isGameLocal && !ConnectionManager.IsConnected) 
		{
			Interface.toLeft = true;
			Interface.fromLeft = false;
			GmMaster.Stop();
			
			Create<InterfaceMainMenu>(true);
		}
	}
}
