/*
 * Quit-confirmation screen with a centred question, an exit button that closes the application and
 * a back button. The back button returns to the training demo or the main menu, depending on
 * Settings.NeedShowTraining. Start builds the labels and their colliders, then UpdateAspect scales
 * the whole dialog to the screen orientation. The hardware back button takes the same path as the
 * back label.
 */
using UnityEngine;
using System;

public class InterfaceOutGame : Interface
{

	private Label exitLabe;
	private Label backLabe;


	void ReturnToMainMenu()
	{
		// Players who still need training are sent to InterfaceDemo instead of the main menu.
		if(Settings.NeedShowTraining) Create<InterfaceDemo>(true); else Create<InterfaceMainMenu>(true);
		SoundEffects.menuButton.Play (1.0f);
		fromLeft = false;
	}
	
	void ExitGame()
	{
		Application.Quit ();
	}

	void Start () 
	{

		animator = Utils.Create<MenuAnimator>(this.transform, "menu_animator");
		animator.startFromLeft = true;
		
		MainCamera.Remove (new Receiver (delegate {}));
		var la = CreateLabel (2, new Vector3 (0.0f, 0.0f, 0.0f), Localization.GetString("_QUIT_TEXT"), 0.26f, TextAnchor.MiddleCenter, "label");
		// Shrinks the question from 0.26 to 0.23 when it is wider than the camera's world width;
		// unlike the scale, this is checked only once, at start.
		if(la.transform.renderer.bounds.size.x > InterfaceCamera.worldSpace.x) la.SetSize(0.23f);
		exitLabe = CreateLabel (5, new Vector3 (-3.2f, 2.0f, 0.0f), Localization.GetString ("_EXIT_GAME"), 0.2f, TextAnchor.MiddleLeft, "label");
		backLabe = CreateLabel (4, new Vector3 (3.2f, 0.0f, 0.0f), Localization.GetString ("_BACK_GAME"), 0.2f, TextAnchor.MiddleRight, "label");

		var ba = Utils.CreateGameObject (this.backLabe.transform, Vector3.zero, "button_back");
		// Each collider is 4.8 x 1.6 x 1.6 on a child placed at its label's origin, and hover
		// recolours that label.
		ButtonCollider.AddToObject (ba, new Vector3 (3.0f, 1.0f, 1.0f)*1.6f, new ButtonCollider.Action(ReturnToMainMenu), 
		                            delegate(bool hover){SetButtonColor(backLabe, hover);});
		
		var bb = Utils.CreateGameObject (this.exitLabe.transform, Vector3.zero, "button_exit");
		ButtonCollider.AddToObject (bb, new Vector3 (3.0f, 1.0f, 1.0f)*1.6f, new ButtonCollider.Action(ExitGame), 
		                            delegate(bool hover){SetButtonColor(exitLabe, hover);});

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
		// Landscape keeps scale 1. Portrait scales by the camera's world width over height, so a 6
		// by 10 world space gives 0.6 and the dialog fits the narrow side.
		if (Screen.width > Screen.height) {
			this.transform.localScale = Vector3.one;
		} else {
			this.transform.localScale = Vector3.one * InterfaceCamera.worldSpace.x / InterfaceCamera.worldSpace.y;
		}
	}

	void Update () 
	{
		// Back presses are ignored while a transition animation plays.
		if (World.BackButtonPressed (BackButtonEnabled) && !Interface.currentInterface.animator.animation.isPlaying)
		{
			ReturnToMainMenu();
		}
	}
}
