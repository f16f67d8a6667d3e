/*
 * Builds and runs the player profile screen. Start creates a menu animator, a life counter, the
 * player name split over two labels, a stats table, optional platform-social and FB login buttons
 * and a back button, then lays them out through UpdateAspect. The displayed name always goes
 * through SetName, which shortens it with ".." until fitsIntoWidth accepts it, and setPhoto picks
 * the avatar, falling back to a bundled texture when no photo URL is set. Tapping the name opens a
 * keyboard; Update then mirrors the keyboard text into SetName every frame and calls saveName once
 * the keyboard reports done. Clear logs a rename against the name captured in Start and destroys
 * the screen after the exit animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class InterfaceProfile : Interface
{
	/// <summary>
	/// Name captured in Start; Clear compares it with Settings.Name to decide whether to log a
	/// rename event.
	/// </summary>
	private string oldName = string.Empty;
	private Label backLabe;
	private Label nameLabel_a;
	private Label nameLabel_b;
	private string login_label = Localization.GetString("_G+_LOGIN");
	private string logout_label = Localization.GetString("_G+_LOGOUT");
	private Label lb_live_login_out;

	private Label fb_label;
	private Label lb_draws;
	private LifeCounter lifeCounter;
	private UniversalKeyboard keyboard;
	private Sprite nameSprite;
	private Sprite sp_face; 
	private Sprite face_countour;
	string faceShaderName;
	string faceTexName;

	private float leftIndent;
	private float rightIndent;
	/// <summary>
	/// Pulse value for the name panel while editing; Update ramps it and shows its absolute value
	/// as the panel alpha.
	/// </summary>
	private float alpha = 0.01f;
	/// <summary>
	/// True while the keyboard is editing the name; it changes SetName's empty-name placeholder and
	/// drives the panel pulse in Update.
	/// </summary>
	private bool isNameEntering;
	
	/// <summary>
	/// Text last chosen by SetName, possibly the placeholder; it seeds the keyboard and is what
	/// saveName stores.
	/// </summary>
	public static string playerName = string.Empty;

	/// <summary>
	/// Sets the direction flags so the next screen animates in from the left, plays the button
	/// sound, then opens the main menu.
	/// </summary>
	private void ReturnToMainMenu()
	{
		Interface.toLeft = false;
		Interface.fromLeft = true;
		SoundEffects.menuButton.Play();
		InterfaceMainMenu.OpenMainMenu();
	}
		
	private void Start()
	{
		FlurryComponent.LogEvent("settings_screen");

		// Captured before any editing so that Clear can detect a change made on this screen.
		oldName = Settings.Name;

		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;
		// The life counter's button rebuilds this same screen, entering from the left.
		lifeCounter.MakeButton(false, true, delegate() {
			toLeft = false;
			fromLeft = true;
			Interface.Create<InterfaceProfile>();
		}, null);

		float SX = -1.5f;
		float SY = 1.0f;

		// White panel behind the name, created fully transparent; only the editing pulse in Update
		// makes it visible.
		nameSprite = Sprite.Create(animator.pivots[2].transform, 
		                           new Vector3(0, SY - 0.4f, 0), new Vector2(4.38f, 1f),
		                           new Material( Resources.Load("Materials/white_panel") as Material), "sprite");

		nameSprite.SetColor(new Color(1, 1, 1, 0));
		
		nameLabel_a = CreateLabel(2, new Vector3(0, SY - 0.4f, 0),Settings.Name_1st, 0.2f, TextAnchor.MiddleCenter, "nameLabel_a");
		nameLabel_a.SetFont("helvetica_uni");
		nameLabel_a.SetColor(Color.white);

		// Starts empty; SetName fills it with the last name only when the full name does not fit
		// on one line.
		nameLabel_b = CreateLabel(2, new Vector3(0, SY - 1.0f, 0), string.Empty, 0.2f, TextAnchor.MiddleCenter, "nameLabel_b");
		nameLabel_b.SetFont("helvetica_uni");
		nameLabel_b.SetColor(Color.white);
		
        var buttonGameContainer = Utils.CreateGameObject(nameLabel_a.transform, new Vector3(0, -0.2f, 0), "button_setname");
			// The name opens the keyboard only when neither FB nor the platform social account is
			// logged in; in those states the hover highlight is also forced off.
			ButtonCollider.AddToObject(buttonGameContainer, new Vector3(4f, 2f, 1)
			                           , () =>
			{
				if (LoginSupervisor.is_fb_loggedin)
					return;
				if (PlatformSocialManager.is_PS_loggedin)
					return;

				isNameEntering = true;
				keyboard = World.OpenKeyboard(playerName);
			}
			, delegate(bool hover) {
			if (LoginSupervisor.is_fb_loggedin)
				hover = false;
			if (PlatformSocialManager.is_PS_loggedin)
				hover = false;
			SetButtonColor(nameLabel_a, hover);
			SetButtonColor(nameLabel_b, hover);
		});

		// Half-width of the name label, floored at 1.8, sets where both stats columns sit; for
		// example an extent of 1.2 becomes 1.8, putting captions at x=-1.8 and values at x=1.8.
		float W1 = nameLabel_a.renderer.bounds.extents.x;

		if (W1 < 1.8f)
		{
			W1 = 1.8f;
		}

		CreateLabel(3, new Vector3(-W1, 1.1f, 0), Localization.GetString("_SETTINGS_GAMES"), 0.1f, TextAnchor.MiddleLeft, "label");
		CreateLabel(4, new Vector3(-W1, 2.5f, 0), Localization.GetString("_SETTINGS_WINS"), 0.1f, TextAnchor.MiddleLeft, "label");
		CreateLabel(5, new Vector3(-W1, 3.9f, 0), Localization.GetString("_SETTINGS_LOSES"), 0.1f, TextAnchor.MiddleLeft, "label");
		lb_draws = CreateLabel(5, new Vector3(-W1, 3.3f, 0), Localization.GetString("_SETTINGS_DRAWS"), 0.1f, TextAnchor.MiddleLeft, "label");
	
		// Values are right-aligned at +W1 on the same pivots and heights as the captions, forming
		// two columns.
		CreateLabel(3, new Vector3(W1, 1.1f, 0), Settings.Games.ToString(), 0.1f, TextAnchor.MiddleRight, "label");
		CreateLabel(4, new Vector3(W1, 2.5f, 0), Settings.Wins.ToString(), 0.1f, TextAnchor.MiddleRight, "label");
		CreateLabel(5, new Vector3(W1, 3.9f, 0), Settings.Loses.ToString(), 0.1f, TextAnchor.MiddleRight, "label");
		CreateLabel(5, new Vector3(W1, 3.3f, 0), Settings.Draws.ToString(), 0.1f, TextAnchor.MiddleRight, "label");

		// The platform login row exists only when the platform social manager is in use; its tap
		// passes the negated login state, so it requests a login when logged out and a logout when
		// logged in.
		if (PlatformSocialManager.is_using())
		{
			lb_live_login_out = CreateLabel(6, new Vector3(0, 4.4f, 0), Localization.GetString(login_label) , 0.12f, TextAnchor.MiddleCenter, "live_login");

			var buttonGpContainer = Utils.CreateGameObject(lb_live_login_out.transform, new Vector3(0, 0.1f, 0), "live_login");
			ButtonCollider.AddToObject(buttonGpContainer, new Vector3(10f, 1, 1) * 0.7f
			                           , () =>
			{
				PlatformSocialManager.Login_Out(!PlatformSocialManager.is_PS_loggedin);
			}
			, delegate(bool hover) {
				SetButtonColor(lb_live_login_out, hover);
			});
		}

		// The FB button is left out entirely when the store is FBPayments, which leaves fb_label
		// null; later code checks for that.
		if (PluginParameters.pluginParameters.usedStoreName != PluginConstants.StoreNames.FBPayments)
		{
			fb_label = CreateLabel(7, new Vector3(0, 5.7f, 0), Localization.GetString(LoginSupervisor.is_fb_loggedin ? "_FB_LOGOUT" : "_FB_LOGIN"), 0.12f, TextAnchor.MiddleCenter, "label");

			var buttonWifiContainer = Utils.CreateGameObject(fb_label.transform, new Vector3(0, 0.1f, 0), "button_wifi");
			ButtonCollider.AddToObject(buttonWifiContainer, new Vector3(10f, 1, 1) * 0.7f
			                           , fb_in_out
			, delegate(bool hover) {
				SetButtonColor(fb_label, hover);
			});
		}

		backLabe = CreateLabel(8, new Vector3(0, 6.8f, 0), Localization.GetString("_MENU"), 0.1f, TextAnchor.MiddleCenter, "label");

		var buttonWifiContainer2 = Utils.CreateGameObject(backLabe.transform, new Vector3(0, 0.1f, 0), "button_wifi");
		ButtonCollider.AddToObject(buttonWifiContainer2, new Vector3(10f, 1, 1) * 0.7f
		                           , ReturnToMainMenu
		                           , delegate(bool hover) {
			SetButtonColor(backLabe, hover);
		});	
		
		// Name and photo are set only after all labels exist, because SetName measures against the
		// avatar and UpdateAspect positions everything.
		SetName(Settings.Name);
		setPhoto();


		
		UpdateAspect();
		
		is_started = true;
	}

	/// <summary>
	/// Toggles the FB login state. Each callback updates labels, name and photo only if this
	/// profile is still the current screen, since the user may have left while the request ran; the
	/// friend list is refreshed whatever the result.
	/// </summary>
	public void fb_in_out()
	{
		if (LoginSupervisor.is_fb_loggedin)
		{
			LoginSupervisor.LogoutFB(delegate(FacebookComponent.TransactionResult openingResult) {
				if (openingResult == FacebookComponent.TransactionResult.Success)
				{
					if (Interface.currentInterface != null && Interface.currentInterface is InterfaceProfile)
					{
						if (fb_label != null)
						{
							fb_label.SetText(Localization.GetString("_FB_LOGIN"));
						}
						// After an FB logout the name falls back to the platform account name when
						// that login is still active.
						if (PlatformSocialManager.is_PS_loggedin)
						{
							SetName(PlatformSocialManager.PS_Name);
						}
						setPhoto();
					}
				}
				
				Debug.Log("fb_out: "+openingResult);
				FriendEntry.updateFriendlist();
			});
		}
		else
		{
			LoginSupervisor.LoginFB(delegate(FacebookComponent.TransactionResult openingResult) {
				if (openingResult == FacebookComponent.TransactionResult.Success)
				{
					if (Interface.currentInterface != null && Interface.currentInterface is InterfaceProfile)
					{
						if (fb_label != null)
						{
							fb_label.SetText(Localization.GetString("_FB_LOGOUT"));
						}

						SetName(Settings.Name);
						setPhoto();
					}
				}
				Debug.Log("fb_in: "+openingResult);
				FriendEntry.updateFriendlist();
			});
		}
	}

	/// <summary>
	/// Uses the photo URL with the vertex-alpha shader, or the bundled texture with the
	/// colored-alpha shader when the URL is shorter than two characters. The first call creates the
	/// avatar and its hidden contour and loads the photo asynchronously; later calls swap texture
	/// and shader. The contour is shown only once a downloaded texture arrives and is hidden again
	/// on fallback.
	/// </summary>
	public void setPhoto()
	{
	    faceShaderName = "Added/VertexAlpha";
		faceTexName = PlatformSocialManager.photo_url;
        if (faceTexName.Length < 2)
        {
            faceShaderName = "Added/ColoredAlpha";
            faceTexName = "Textures/anonimus";
        }
				
		if (sp_face == null)
		{
			// Parented to the first name label so it follows it; Update still sets its exact
			// offset every frame.
			sp_face = Sprite.Create(nameLabel_a.transform, Vector3.zero, Vector2.one * 0.8f, "Textures/anonimus",  faceShaderName    , "sp_face");
			
			face_countour = Sprite.Create(sp_face.transform, new Vector3(0, 0, 0.1f), Vector2.one * 0.85f, Resources.Load<Material>("Materials/checker"), "face_countour");
			
			sp_face.is_soft_circle = true;
			face_countour.visible = false;
			
			
			if (faceTexName != null && !faceTexName.Equals("Textures/anonimus"))
			{
				TextureCache.AsyncLoad(faceTexName, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int p) {
					if(_tex != null )
					{
						sp_face.setTexture(_tex);
						if (!face_countour.visible)
						{
							face_countour.visible = true;
						}
					}
				});
			}
		}
		else
		{
			if (faceTexName != null && faceTexName.Equals("Textures/anonimus"))
			{
				sp_face.setTexture(Resources.Load<Texture2D>("Textures/anonimus"));
				if (face_countour.visible)
				{
					face_countour.visible = false;
				}
			}
			else
			{
				TextureCache.AsyncLoad(faceTexName, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int p) {
					if(_tex != null )
					{
						sp_face.setTexture(_tex);
						if (!face_countour.visible)
						{
							face_countour.visible = true;
						}
					}
				});
			}
			
			
			// On the first call the shader is already given to Sprite.Create, so it is only
			// reassigned here on later calls.
			sp_face.renderer.material.shader = Shader.Find(faceShaderName);
		}
	}

	/// <summary>
	/// Scales the screen by whk and divides offsets by whk so they land at fixed distances after
	/// scaling; for example whk=2 gives SY=0.65 and puts the name panel at local 0.1, which is 0.2
	/// after scaling.
	/// </summary>
	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * whk;

		float SX = -1.5f;
		float SY = 1.3f / whk;

		float tempY = 0.5f;

		nameSprite.transform.localPosition = new Vector3(0, SY - 1.1f / whk, 0);
		nameLabel_a.transform.localPosition = new Vector3(0, SY - 1.2f / whk, 0);
		nameLabel_b.transform.localPosition = new Vector3(0, SY - 1.2f / whk - tempY, 0);
		
		if (lifeCounter != null)
		{
			lifeCounter.transform.localPosition = new Vector3(0.2f - wX / whk + 0.4f, wY / whk - 6.0f - 0.5f, -2);
		}

		backLabe.transform.localPosition = new Vector3(0, 10.4f - wY / whk, 0);

		// World-space midpoint between the back label and the draws row; with a platform login
		// row, the FB and platform labels are spread 0.35*whk above and below it.
		float fb_label_py = backLabe.transform.position.y- (backLabe.transform.position.y - lb_draws.transform.position.y)/2f;

		if (fb_label != null)
		{
			fb_label.transform.position = new Vector3(fb_label.transform.position.x,fb_label_py, fb_label.transform.position.z);
		}

		float isWide = is_wide ? 0 : 1;

		if (lb_live_login_out != null)
		{
			if (fb_label != null)
			{
				fb_label.transform.position = new Vector3(fb_label.transform.position.x,fb_label_py+0.35f*whk, fb_label.transform.position.z);
			}
			lb_live_login_out.transform.position = new Vector3(lb_live_login_out.transform.position.x,fb_label_py-0.35f*whk, lb_live_login_out.transform.position.z);
		}


		// Available width depends on aspect, so the name is re-fitted after every layout pass.
		SetName(Settings.Name);
	}

	public override void Clear()
	{
		// Logs a rename with the previous and new name only when the stored name differs from the
		// one seen at Start.
		if (oldName != Settings.Name)
		{
			var eventParams = new Dictionary<string, string>();
			eventParams.Add("prev_name", oldName);
			eventParams.Add("new_name", Settings.Name);

		FlurryComponent.LogEventWithParams("player_name", eventParams);
		}


		// The game object is destroyed only after the exit animation finishes, in the direction
		// given by toLeft.
		animator.PlayToEnd(delegate() {
			Destroy(base.gameObject);
		}, Interface.toLeft);
	}

	/// <summary>
	/// Shows "Set Name" for an empty name unless editing, where it stays empty so the keyboard
	/// starts blank. The name splits at its first space; both parts go on line a, and if that is
	/// too wide, line a keeps the first name and line b the rest, each cut character by character
	/// with ".." until it fits.
	/// </summary>
	public void SetName(string name)
	{
		if(!isNameEntering) 	playerName = name == string.Empty ? "Set Name" : name;
		else					playerName = name == string.Empty ? string.Empty : name;

		string[] splitted = playerName.Split(new char[] { ' ' }, 2);

		string firstName = splitted[0];
		string		lastName = string.Empty;
		nameLabel_b.SetText(string.Empty);

		if (splitted.Length > 1)
		{
			// Drops one extra leading space: "Ann  Lee" splits into "Ann" and " Lee", which
			// becomes "Lee".
			lastName = splitted[1].StartsWith(" ") ? splitted[1].Remove(0, 1) : splitted[1];	
		}

		nameLabel_a.SetText(firstName + " "+lastName);

		if (!fitsIntoWidth(nameLabel_a))
		{
			nameLabel_a.SetText((firstName));
			int len = firstName.Length;
			while (!fitsIntoWidth(nameLabel_a))
			{
				len--;
				nameLabel_a.SetText(firstName.Substring(0, len) + ".." );
			}
			nameLabel_b.SetText((lastName));
			len = lastName.Length;
			while (!fitsIntoWidth(nameLabel_b))
			{
				len--;
				nameLabel_b.SetText(lastName.Substring(0, len) + ".." );
			}

		}
		
	}

	/// <summary>
	/// A label fits when it is narrower than the full camera width minus both indents and, once the
	/// avatar exists, 2.1 times its scale times whk.
	/// </summary>
	bool fitsIntoWidth(Label testLabel)
	{
		return testLabel.renderer.bounds.size.x < InterfaceCamera.worldSpace.x * 2 - leftIndent - rightIndent - 
			(sp_face != null ? sp_face.GetComponent<Sprite>().scale.x * whk * 2.1f : 0);
	}

	/// <summary>
	/// A non-empty name is stored, saved, sent to the server and ends editing; an empty one keeps
	/// editing active. Either way the labels are refreshed from the stored name.
	/// </summary>
	void saveName()
	{
		if (playerName.Length != 0)
		{
			Settings.Name = playerName;
			Settings.Save();
			ServerOperations.SendCharacterInfo();
			keyboard = null;
			isNameEntering = false;
		}
		else
			isNameEntering = true;

		SetName(Settings.Name);
	}

	private void Update()
	{
		// Login label text follows the platform login state every frame; while logged in, it is
		// hidden when the account cannot log out.
		if (PlatformSocialManager.is_using())
		{
			if (PlatformSocialManager.is_PS_loggedin)
			{
				lb_live_login_out.visible = PlatformSocialManager.is_PS_can_logout;
				if (lb_live_login_out.visible)
				{
					lb_live_login_out.SetText(logout_label);
				}
			}
			else
			{
				lb_live_login_out.visible = true;
				lb_live_login_out.SetText(login_label);
			}

			if (lb_live_login_out != null)
			{
				// When the label is wider than the screen in unscaled units, it is reset to size
				// 0.16 and rescaled in proportion so its width comes to about 1.8 times
				// worldSpace.x, i.e. 90% of the screen.
				if (lb_live_login_out.renderer.bounds.size.x / transform.localScale.x  >  InterfaceCamera.worldSpace.x*2 )
				{
					lb_live_login_out.SetSize(0.16f);
					lb_live_login_out.SetSize(0.16f * (InterfaceCamera.worldSpace.x*1.8f) / (lb_live_login_out.renderer.bounds.size.x / transform.localScale.x) / transform.localScale.x );
				}
			}

		}

		if (World.BackButtonPressed(BackButtonEnabled))
		{
			ReturnToMainMenu();
		}
		
		// Losing the connection sends the player straight back to the main menu.
		if (!ConnectionManager.IsConnected)
		{
			toLeft = false;
			fromLeft = true;
			Interface.Create<InterfaceMainMenu>();
		}

		if (isNameEntering)
		{
			// The ramp takes 0.9 s to reach 0.3, then jumps to -0.3, so the absolute value gives a
			// triangle wave 0→0.3→0→0.3 with a 1.8 s period.
			alpha += Time.deltaTime / 3f;
			if (alpha >= 0.3f)
				alpha = -0.3f;

			nameSprite.SetColor(new Color(1, 1, 1, Mathf.Abs(alpha)));

			if (keyboard != null)
			{
				// Keyboard text is mirrored into the labels every frame before the done check, so
				// the final text is shown before saveName runs.
				SetName(keyboard.text);

				if (keyboard.done)
				{
					saveName();
				}
			}
		}
		else nameSprite.SetColor(new Color(1, 1, 1, 0));

		// Places the avatar left of the wider name line, lowered by 0.3/whk when the name uses two
		// lines.
		if (sp_face != null)
		{
			float nameSize = -555;

			if(nameLabel_b.Text.Length>0)
			{
				nameSize = Mathf.Max (nameLabel_a.renderer.bounds.extents.x, nameLabel_b.renderer.bounds.extents.x) / whk;
			}
			else if(nameLabel_a!=null)
			{
				nameSize = nameLabel_a.renderer.bounds.extents.x / whk;
			}

			sp_face.transform.localPosition = new Vector3(nameLabel_a.transform.localPosition.x - 
			                                              nameSize - 
			                                              0.6f * sp_face.GetComponent<Sprite>().scale.x, 
			                                              nameLabel_a.transform.localPosition.y-(nameLabel_b.Text.Length>0 ? 0.3f / whk : 0) , 
			                                              0);
			
		}
		
	}

}
