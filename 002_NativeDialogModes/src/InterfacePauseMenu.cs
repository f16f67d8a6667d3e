/*
 * In-game pause dialog asking whether to quit the match. Accepting stops the game and returns to
 * the menu; going back rebuilds the game screen. Both buttons store their work in the static
 * anim_finished and let an optional animate hook run first, and that work clears both hooks.
 * BackToGame recreates InterfaceGame from playerA, playerB and their timers, so the caller must
 * fill these unless is_training_pause is set. In that case the demo is reopened instead.
 */
using UnityEngine;
using System;

public class InterfacePauseMenu : Interface
{
	public delegate void buttonPressed (Label button);
	public delegate void endAnimation ();

	public static buttonPressed animate = null;
	public static endAnimation anim_finished;

	private Label youCanLose;
	public Label acceptLabe;
	public Label backLabe;

	public PlayerInfo playerA, playerB;
	public TimerCounter playerATimer, playerBTimer;

	public bool is_training_pause = false;

	/// <summary>
	/// Set on the first detected disconnect, so Update stops the game and creates the main menu
	/// only once instead of every frame.
	/// </summary>
	private bool connectionLost = false;

	void Start()
	{
		animator = Utils.Create<MenuAnimator> (this.transform, "menu_animator");
		animator.startFromLeft = true;

		// Online games warn about losing a life, while local games use the plain message. The size
		// factor from Localization scales the base 0.11; for example, a factor of 0.8 gives 0.088.
		string st_youcanlose = Localization.GetString ("_WANT_OUT_LIFE");
		float st_youcanlose_f = Localization.GetSize ("_WANT_OUT_LIFE");

		if (GmMaster.isGameLocal) {
			st_youcanlose = Localization.GetString ("_WANT_OUT");
			st_youcanlose_f = Localization.GetSize ("_WANT_OUT");
		}

		youCanLose = CreateLabel (2, new Vector3 (0.0f, -0.4f, 0.0f), st_youcanlose, 0.11f * st_youcanlose_f, TextAnchor.MiddleCenter, "label");
		youCanLose.labelMesh.alignment = TextAlignment.Center;
		
		acceptLabe = CreateLabel (4, new Vector3 (-2.3f, 1.4f, 0.0f), Localization.GetString ("_OUT_YES"), 0.12f, TextAnchor.MiddleLeft, "label");
		backLabe = CreateLabel (3, new Vector3 (2.3f, -0.6f, 0.0f), Localization.GetString ("_OUT_BACK"), 0.12f, TextAnchor.MiddleRight, "label");

		ButtonCollider.AddToObject (this.acceptLabe.gameObject, new Vector3 (2.6f, 1.6f, 1.6f), delegate {
			toLeft = true;
			fromLeft = false;
			
			anim_finished = delegate {
				// A tournament id above -1 means a tournament is active, so it is picked up on the
				// server. The game is stopped without waiting for the answer.
				if(TournamentReflection.tid > -1)
				{
					ServerOperations.PickupTournament(-1, -1, delegate(string answer)
					                                  {
						TournamentReflection.MakeReady();
					});
				}
				GmMaster.Stop();
				// Training pauses create a fresh main menu; other games go through OpenMainMenu.
				if(is_training_pause) Create<InterfaceMainMenu>(true); else InterfaceMainMenu.OpenMainMenu();
				anim_finished = null;
				animate = null;
				SoundEffects.menuButton.Play (1.0f);
			};
			if (animate != null)
				animate (acceptLabe);
			else {
				anim_finished();
			}
		}, 
		                            delegate(bool hover){SetButtonColor(acceptLabe, hover);});

		ButtonCollider.AddToObject (this.backLabe.gameObject, new Vector3 (2.6f, 1.6f, 1.6f), delegate {BackToGame();}, 
		                            delegate(bool hover){SetButtonColor(backLabe, hover);});
		
		UpdateAspect ();
		MainCamera.Remove(new Receiver(delegate{}));
		// Set after UpdateAspect so that Clear slides the dialog out to the left by default.
		toLeft = true;
		is_started = true;
		if (afterStart != null) afterStart ();
	}
	
	void BackToGame()
	{
		toLeft = true;

		anim_finished = delegate {
			if(is_training_pause)
			{
				Create<InterfaceDemo>(true);
			}
			else
			{
				InterfaceGame gm = Create<InterfaceGame>(true);
				// Hands the stored players and timers to the new game screen; playerB must not be
				// null here, since its is_updown is read next.
				gm.SetPlayer(playerA, playerB, playerATimer, playerBTimer);
				// Restores the flipped layout if player B was shown upside down.
				if (playerB.is_updown) gm.SetUpSideDown();
			}
			anim_finished = null;
			animate = null;
			SoundEffects.menuButton.Play (1.0f);
		};
		if (animate != null)
			animate (backLabe);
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
				// InterfaceWin, then destroys the dialog once the animation ends.
				if(Interface.currentInterface != null && Interface.currentInterface is InterfaceWin) MainCamera.Adapt();
				Destroy (this.gameObject);}), toLeft);
		} else {
			if(Interface.currentInterface != null && Interface.currentInterface is InterfaceWin) MainCamera.Adapt();
			Destroy (this.gameObject);
		}
	}

	void Update () 
	{
		// The hardware back button resumes the game, unlike in the tournament exit dialog, where
		// it leaves.
		if (World.BackButtonPressed (BackButtonEnabled))
		{		
			BackToGame();
		}
		if (!SchemsManager.user_scheme.name.Equals (SchemsManager.ins.bg_scheme_name)) 
		{
			SchemsManager.MakeupBackground(SchemsManager.user_scheme);
		}

		if (!connectionLost && World.useInternet && !GmMaster.isGameLocal && !ConnectionManager.IsConnected) 
		{
			connectionLost = true;
			Interface.toLeft = true;
			Interface.fromLeft = false;
			GmMaster.Stop();
			
			Create<InterfaceMainMenu>(true);
		}
	}
}
