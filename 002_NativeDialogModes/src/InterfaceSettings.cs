/*
 * Runs the settings screen: sound and music toggles, an optional orientation toggle, a
 * training-game entry and a return to the main menu. It also draws an immediate-mode panel for
 * picking a server or an AB type and for resetting progress. Start builds the menu and restores
 * client_AB from PlayerPrefs; UpdateAspect places the labels for the current screen. Each toggle
 * flips a Settings value, refreshes its ON/OFF text and saves. Short timers counted down in Update
 * make repeat taps on a toggle do nothing. Server and AB changes log out, persist the choice and
 * call GoReconnect three seconds later.
 */
using System;
using UnityEngine;

class InterfaceSettings : Interface
{
	private Label orientationLabel;
	private Label soundEnableLabe;
	private Label musicEnableLabe;
	private Label orientationSwitcher;
	private Label soundEnableSwitcher;
	private Label musicEnableSwitcher;
	private Label trainingLabe;
	private Label backLabe;
	private float tm_checkInternet;
	LifeCounter lifeCounter;
	private float tm_snd_switch;
	private float tm_muic_switch;
	private int sel_new_serv;
	private string[] servlist;
	private bool is_select_server;
	private static Receiver re;

    /// <summary>
    /// -1 matches the Serv button, and 1, 11 and 12 match the old, 1 and 2 buttons; the value is
    /// saved to PlayerPrefs under client_AB.
    /// </summary>
    private int client_AB = -1;

	void OnGUI()
	{
		// The panel is drawn only while both flags hold and the menu animation is idle.
		if(!ConnectionManager.isUntouchable || !Settings.is_clergy_enabled || animator.IsPlaying())
			return;
		// SERVER_LIST is read as flat pairs, URL then display name, so four entries give two
		// servers; servlist caches the names on first draw.
		int a_num = Settings.SERVER_LIST.Length/2;
		if(servlist==null)
		{
			servlist = new string[a_num];
			for(int i=0;i<a_num;++i)
				servlist[i] = Settings.SERVER_LIST[i*2+1];
		}

		// Layout scales with screen height: at 1000 px tall, si is 120 and sc is 1, which gives
		// 18-point fonts.
		float si = Screen.height*0.12f;
		float sc = si/120f;

		GUI.skin.label.fontSize = (int)(sc*18f);
		GUI.skin.button.fontSize = (int)(sc*18f);
		GUI.Label(new Rect(25, si, 100, 30*sc), "Server: ");
		if(!is_select_server)
		{
			// Shows the listed name of the current URL, or the raw URL if it is not in the list.
			string srv = Settings.SERVER_URL;
			for(int i=0;i<a_num;++i)
			{
				if(Settings.SERVER_LIST[i*2]==srv)
					srv=Settings.SERVER_LIST[i*2+1];
			}
			if(GUI.Button(new Rect(100, si, 200*sc, 25*sc), srv))
			{
				is_select_server = true;
				// -1 leaves the grid with no selection, so the next click yields that row's index.
				sel_new_serv = -1;
			}
		}
		else
		{
			// While picking, the grid replaces the button, and the return below skips the rest of
			// the panel.
			sel_new_serv = GUI.SelectionGrid(new Rect(100, si, 200*sc, 30*a_num*sc), sel_new_serv, servlist, 1);
			if(sel_new_serv>-1)
			{
				// Logs out before switching the URL and name and persisting the URL, so the
				// delayed GoReconnect logs into the new server.
				ConnectionManager.Logout();
				Settings.SERVER_URL = Settings.SERVER_LIST[sel_new_serv*2];
				Settings.SERVER_NAME = Settings.SERVER_LIST[sel_new_serv*2+1];

				PlayerPrefs.SetString("cler_server", Settings.SERVER_URL);
				PlayerPrefs.Save();

				is_select_server = false;
				// Invoke finds GoReconnect by its name string, so renaming that method breaks both
				// reconnect paths.
				Invoke("GoReconnect", 3);
			}
			if(GUI.Button(new Rect(300, si, 160*sc, 25*sc), "[ Cancel ]"))
			{
				is_select_server = false;
			}
			return;
		}



		float sc2 = 100*sc;
		float dx2 = si+60*sc;
		bool recon = false;
		GUI.Label(new Rect(25, dx2, 100, 30*sc), "AB type ("+Settings.AB_type+"): ");
		// The button matching client_AB is drawn 20 scaled units taller to mark the current
		// choice.
		if(GUI.Button(new Rect(110+sc2*0, dx2, 80*sc, (25+(client_AB==1?20:0))*sc), "old"))
		{ client_AB=1; recon=true; }
		if(GUI.Button(new Rect(110+sc2*1, dx2, 80*sc, (25+(client_AB==11?20:0))*sc), "1"))
		{ client_AB=11; recon=true; }
		if(GUI.Button(new Rect(110+sc2*2, dx2, 80*sc, (25+(client_AB==12?20:0))*sc), "2"))
		{ client_AB=12; recon=true; }
		if(GUI.Button(new Rect(110+sc2*3, dx2, 80*sc, (25+(client_AB==-1?20:0))*sc), "Serv"))
		{ client_AB=-1; recon=true; }

		if(recon)
		{
			ConnectionManager.Logout();
			// Marking the catalogs as not loaded makes them load again after the reconnect.
			Catalogs.is_loaded = false;
			PlayerPrefs.SetInt("client_AB", client_AB);
			PlayerPrefs.Save();
			Invoke("GoReconnect", 3);
		}
		if(GUI.Button(new Rect(130, si+160*sc, 180*sc, 22*sc), "Reset Progress"))
		{
			// Clears the stored progress and sets the counters to fixed starting values, then
			// sends the progress and a zero subscription to the server.
			Settings.__is_lswins_modified = true;
			Settings.str_lswins = string.Empty;
			Generator.__paywall_bound = 999;
			Settings.Lives = 100;
			Settings.Matches = 10;
			Settings.Wins = 0;
			Settings.Draws = 0;
			Settings.Loses = 0;
			World.StartProgressSending();
			Settings.match_subscribtion = 0;
			Settings.match_subscr_days = 0;
			ServerOperations.SendSetSubscription(0, 0);
		}





	}
	void GoReconnect()
	{
		ConnectionManager.StandartLogin();
	}
	void Start()
	{
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;
		lifeCounter.MakeButton(false, true, null, null);
		lifeCounter.gameObject.SetActive(World.useInternet);
		// Starts opposite to the real state, so the first Update with internet sees a change and
		// refreshes the not-responding notice and the life counter.
		isConnected = !ConnectionManager.IsConnected;
		ServerNotResponds.Attach(animator.pivots[0].transform);

		client_AB = PlayerPrefs.GetInt("client_AB", -1);

		float y_move = 0;
		// For one store name the orientation row is skipped, and y_move 1.4 shifts the sound and
		// music rows to take its place.
		if(PluginParameters.pluginParameters.usedStoreName != PluginConstants.StoreNames.FBPayments)
		{
			orientationLabel = CreateLabel(3, new Vector3(-2.2f,1.5f,0), Localization.GetString("_SETTINGS_ORIENTATION"), 0.12f * Localization.GetSize("_SETTINGS_ORIENTATION"), TextAnchor.MiddleLeft,  "label");
			orientationSwitcher = CreateLabel(3, new Vector3(2.2f ,1.5f,0), Localization.GetString("_SETTINGS_ON"), 0.12f * Localization.GetSize("_SETTINGS_ON"), TextAnchor.MiddleRight, "label");
			GameObject button_orient = Utils.CreateGameObject(orientationLabel.transform, new Vector3(0, 0, 0), "orientation_button");
			ButtonCollider.AddToObject(button_orient, new Vector3(10, 0.5f, 1) * 1.2f, SwitchOrientationSetting, (bool hover) => {
				SetButtonColor(orientationLabel, hover);
				SetButtonColor(orientationSwitcher, hover);
			});
		}
		else
			y_move = 1.4f;
		
		soundEnableLabe = CreateLabel(4, new Vector3(-2.2f,y_move +3.2f - 0.5f,0), Localization.GetString("_SETTINGS_SOUND"), 0.12f * Localization.GetSize("_SETTINGS_SOUND"), TextAnchor.MiddleLeft, "label");
		soundEnableSwitcher = CreateLabel(4, new Vector3(2.2f ,y_move +3.2f - 0.5f,0), Localization.GetString("_SETTINGS_ON"), 0.12f * Localization.GetSize("_SETTINGS_ON"), TextAnchor.MiddleRight, "label");
		GameObject button_sound = Utils.CreateGameObject(soundEnableLabe.transform, new Vector3(0, 0, 0), "button_sound");
		ButtonCollider.AddToObject(button_sound, new Vector3(10, 0.5f, 1) * 1.2f, SwitchSoundSetting, (bool hover) => {
			SetButtonColor(soundEnableLabe, hover);
			SetButtonColor(soundEnableSwitcher, hover);
		});


		musicEnableLabe = CreateLabel(5, new Vector3(-2.2f,y_move +4.4f - 0.5f,0), Localization.GetString("_SETTINGS_MUSIC"), 0.12f*Localization.GetSize("_SETTINGS_MUSIC"), TextAnchor.MiddleLeft, "label");
		musicEnableSwitcher = CreateLabel(5, new Vector3(2.2f,y_move +4.4f - 0.5f,0), Localization.GetString("_SETTINGS_OFF"), 0.12f * Localization.GetSize("_SETTINGS_OFF"), TextAnchor.MiddleRight, "label");
		GameObject button_music = Utils.CreateGameObject(musicEnableLabe.transform, new Vector3(0, 0, 0), "button_music");
		ButtonCollider.AddToObject(button_music, new Vector3(10, 0.5f, 1) * 1.2f, SwitchMusicSetting, (bool hover) => {
			SetButtonColor(musicEnableLabe, hover);
			SetButtonColor(musicEnableSwitcher, hover);
		});


		trainingLabe = CreateLabel(6, new Vector3(0,5.1f,0), Localization.GetString("_SETTINGS_DEMO"), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject button_sound2 = Utils.CreateGameObject(trainingLabe.transform, new Vector3(0, 0.1f, 0), "button_sound");
		ButtonCollider.AddToObject(button_sound2, new Vector3(10, 1, 1) * 0.7f, StartTrainingGame, (bool hover) => {
			SetButtonColor(trainingLabe, hover);
		} );

		SetOrientationText();
		SetMusicText();
		SetSoundText();

		backLabe = CreateLabel(8, new Vector3(0,4.6f,0), Localization.GetString("_MENU"), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject button_wifi = Utils.CreateGameObject(backLabe.transform, new Vector3(0,0,0), "button_wifi");
		ButtonCollider.AddToObject(button_wifi, new Vector3(2, 0.8f, 1) * 1.1f, ReturnToMainMenu, (bool hover) => {
			SetButtonColor(backLabe, hover);
		});

		UpdateAspect();

		is_started = true;
	}

	public override void UpdateAspect()
	{
		// whk, wX and wY come from the base class; the life counter and the back label are placed
		// relative to them.
		transform.localScale = Vector3.one * whk;
		float wwlh = 0.2f - wX/whk;
		if(lifeCounter!=null)
		lifeCounter.transform.localPosition = new Vector3((0.5f*whk - wX)/whk,0,0)+ new Vector3(0, (wY - 0.6f * whk - 6*whk)/whk, 0);

		backLabe.transform.localPosition = new Vector3(0,10.4f - wY/whk,0);
		// Midpoint in world y between the back and music labels, where the training label goes:
		// back at 5 and music at 3 give 4.
		float bl_to_ml = (backLabe.transform.position.y - (backLabe.transform.position.y - musicEnableLabe.transform.position.y)/2);
		if(trainingLabe!=null)
		trainingLabe.transform.position = new Vector3(trainingLabe.transform.position.x, bl_to_ml, trainingLabe.transform.position.z);
		ServerNotResponds.UpdateAspect();
	}
	private void ReturnToMainMenu()
	{
		Interface.toLeft = false;
		Interface.fromLeft = true;
		SoundEffects.menuButton.Play();
		InterfaceMainMenu.OpenMainMenu();
	}
	public void SwitchOrientationSetting()
	{
		// Does nothing while the sound switch's 0.2-second timer is still running.
		if (tm_snd_switch > 0)
			return;

		SoundEffects.menuButton.Play();

		// Leaving none locks to the current shape: a screen wider than tall becomes landscape,
		// otherwise portreit; any other value goes back to none.
		if (Settings.Orientation.Equals("none"))
		{
			if (Screen.width > Screen.height)
				Settings.Orientation = "landscape";
			else
				Settings.Orientation = "portreit";
		}
		else
			Settings.Orientation = "none";
		World.setOrientation();

		SetOrientationText();
		Settings.Save();
	}
	public void SwitchSoundSetting()
	{
		if (tm_snd_switch > 0)
			return;
		
		SoundEffects.menuButton.Play();
		Settings.SoundEnabled = !Settings.SoundEnabled;
		SetSoundText();
		// Debounce timer: Update subtracts frame time, and taps are ignored until it drops to zero
		// or below.
		tm_snd_switch = 0.2f;
		Settings.Save();
	}
	public void SwitchMusicSetting()
	{
		if (tm_muic_switch > 0)
			return;

		SoundEffects.menuButton.Play();
		Settings.MusicEnabled = !Settings.MusicEnabled;
		// Turning music on also resets the volume to 1 before starting the game track.
		if(Settings.MusicEnabled)
		{
			Music.SetVolume(1);
			Music.game.Play(true, -1);
		}
		else
		{
			Music.game.Stop();
		}
		SetMusicText();
		tm_muic_switch = 0.2f;
		Settings.Save();
	}
	private void SetOrientationText()
	{
		// The orientation row exists only when Start created it. ON is shown while Orientation is
		// none, OFF otherwise.
		if(orientationSwitcher!=null)
			if (Settings.Orientation.Equals("none"))
				orientationSwitcher.Text = Localization.GetString("_SETTINGS_ON");
			else
				orientationSwitcher.Text = Localization.GetString("_SETTINGS_OFF");
	}
	private void SetSoundText()
	{
		if (Settings.SoundEnabled)
			soundEnableSwitcher.Text = Localization.GetString("_SETTINGS_ON");
		else
			soundEnableSwitcher.Text = Localization.GetString("_SETTINGS_OFF");
	}
	private void SetMusicText()
	{
		if (Settings.MusicEnabled)
			musicEnableSwitcher.Text = Localization.GetString("_SETTINGS_ON");
		else
			musicEnableSwitcher.Text = Localization.GetString("_SETTINGS_OFF");
	}

	private void StartTrainingGame()
	{
		Interface.toLeft = false;
		Interface.fromLeft = true;
		FlurryComponent.LogEvent("restart_training_screen");		
		GmMaster.StartTrainingGame();
		// Set right after starting the training game, so its result leads back to the main menu.
		TrainingGame.resultAction = new Receiver(() => {
			InterfaceMainMenu.OpenMainMenu();
		});
		SoundEffects.menuButton.Play();
	}

	void Update()
	{
		// Reacts only when internet is used and the connection state has changed, hiding the life
		// counter while the not-responding notice shows.
		if (World.useInternet && isConnected != ConnectionManager.IsConnected)
		{
			isConnected = ConnectionManager.IsConnected;
			ServerNotResponds.ins.Update();
			lifeCounter.gameObject.SetActive(!ServerNotResponds.is_shown);
		}
		if (World.BackButtonPressed(BackButtonEnabled))
			ReturnToMainMenu();

		// Holds the frame's elapsed time; both timers keep falling below zero, which still counts
		// as expired.
		float fps = Time.deltaTime;
		
		tm_snd_switch -= fps;
		tm_muic_switch -= fps;
	}

	public override void Clear()
	{
		// The animator exists only after Start has run. With it, the object is destroyed after the
		// exit animation; without it, at once.
		if (animator != null)
			animator.PlayToEnd(new Receiver(()=>{
				Destroy(gameObject);
		   }), Interface.toLeft);
		else
			Destroy(gameObject);
	}

}
