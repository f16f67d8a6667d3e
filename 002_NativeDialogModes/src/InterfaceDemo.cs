/*
 * Shows a training caption over the game that slides down from above the screen top in 0.4 seconds
 * and slides back when cleared. The back button leaves the game, to InterfaceOutGame while
 * training is still needed, otherwise to the main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class InterfaceDemo : Interface
{
	private float aspectScale = 1;
	/// <summary>
	/// Length of the caption's slide, also used as the distance the caption rests below the top
	/// edge.
	/// </summary>
	private const float MAX_START_ANIMATION_TIME = 0.4f;
	private const float menu_animation_time = 0.2f;
	
	private Label label;
	
	private bool showAnimation = false;
	private float animationTimer;
	
	public override void UpdateAspect()
	{
		if (Screen.width > Screen.height) {
			aspectScale = 1;
			// The y offset 2 - 2*t/0.4 runs from 2 above rest at t 0 to 0 at t 0.4.
			label.transform.localPosition = new Vector3(-InterfaceCamera.worldSpace.x + 0.3f, InterfaceCamera.worldSpace.y - MAX_START_ANIMATION_TIME+(2-2*animationTimer/MAX_START_ANIMATION_TIME));			
			label.transform.localScale = Vector3.one;
		} else {
			// On portrait screens the caption is shrunk by the width-to-height ratio of the camera
			// space.
			aspectScale = (InterfaceCamera.worldSpace.x)/(InterfaceCamera.worldSpace.y);
			label.transform.localPosition = new Vector3(-InterfaceCamera.worldSpace.x + 0.3f, InterfaceCamera.worldSpace.y - MAX_START_ANIMATION_TIME+(2-2*animationTimer/MAX_START_ANIMATION_TIME));
			label.transform.localScale = Vector3.one*aspectScale;
		}
	}

	public override void Clear()
	{
		// Reversing the animation slides the caption out; the object is removed after 0.6 seconds,
		// longer than the slide.
		Invoke("DeleteGameInterface", 0.6f);
		showAnimation = false;
	}
	
	void DeleteGameInterface ()
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	void MenuPause ()
	{
		if (Settings.NeedShowTraining) {
			toLeft = false;
			var out_game_out = Interface.Create<InterfaceOutGame>(true);
		} else {
			// The game is stopped only once the camera removal completes.
			MainCamera.Remove(new Receiver(() => {
				GmMaster.Stop();
			}), false);
			Interface.Create<InterfaceMainMenu>(true);
		}
	    SoundEffects.menuButton.Play();
	}
	
	void Start() {
		fromLeft = !toLeft;
		MainCamera.Adapt();
		label = Label.Create(this.transform, Vector3.zero, Localization.GetString("_TRAINING"), 0.12f, "label");
		label.SetColor(Settings.buttonColor);
		label.SetAnchor(TextAnchor.UpperLeft);
		showAnimation = true;
		UpdateAspect();
		is_started = true;
	}
		
	void Update()
	{
		if (showAnimation) {
			if (animationTimer < MAX_START_ANIMATION_TIME) {
				animationTimer += Time.deltaTime;
				
				if (animationTimer > MAX_START_ANIMATION_TIME) {
					animationTimer = MAX_START_ANIMATION_TIME;
				}
				
				UpdateAspect();
			}
		} else {
			if (animationTimer > 0) {				
				animationTimer -= Time.deltaTime;
				
				if (animationTimer < 0) {
					animationTimer = 0;
				}
				
				UpdateAspect();
			}
		}
		if ( World.BackButtonPressed(BackButtonEnabled) ) {
			MenuPause();
		}
	}	
}
