/*
 * Shows a screen where the player types a display name, accepts it, signs in through a social
 * login instead, or goes back. Start builds the labels and buttons and seeds the name from
 * Settings.Name. Update then fills playerName from raw key input in the editor, or from the device
 * keyboard opened by the name button. Accepting saves and sends the name, then leaves through
 * ReturnToMainMenu. Each frame, Update shows either the accept button or the login option,
 * depending on whether the trimmed name is blank.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InterfaceSelectName : Interface
{
	public delegate void Action();
	private Label nameLabe;
	private Label acceptLabe;
	private Label backLabe;
	private Label emptyNameLabel;
	private Label OR_Label;
	private Label fb_reg;
	/// <summary>
	/// One-shot exit callback: ReturnToMainMenu calls it once and clears it, so it must be set
	/// again before each opening of this screen.
	/// </summary>
	public static Action action_back;

	private Sprite nameSprite;
	private string playerName = string.Empty;
	private UniversalKeyboard keyboard;
	/// <summary>
	/// Phase of the name-field highlight pulse; Update wraps it from 0.3 to -0.3, and its absolute
	/// value becomes the sprite alpha.
	/// </summary>
	private float alpha = 0.01f;
	private bool isNameEntering = false;

	void Start()
	{
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;

		emptyNameLabel = CreateLabel(2, new Vector3(0, -0.8f, 0), Localization.GetString("_DEFAULT_NAME"), 0.2f, TextAnchor.MiddleCenter, "label");
		nameSprite = Sprite.Create(animator.pivots[2].transform, new Vector3(0, -0.64f, 0), new Vector2(5.4f, 1), new Material(Resources.Load("Materials/white_panel") as Material), "sprite");
		nameSprite.SetColor(new Color(1, 1, 1, 0));
		// The login option and its OR label exist only with internet enabled; otherwise fb_reg
		// stays null, and UpdateAspect and Update check it before use.
		if (World.useInternet)
		{
			OR_Label = CreateLabel(2, new Vector3(0, -2.8f, 0), Localization.GetString("_OR"), 0.2f, TextAnchor.MiddleCenter, "label");
			fb_reg = CreateLabel(2, new Vector3(0, -4.8f, 0), Localization.GetString("_FB_REG"), 0.2f, TextAnchor.MiddleCenter, "label");
			GameObject button_fb = Utils.CreateGameObject(fb_reg.transform, new Vector3(0, 0, 0), "button_accept");
			ButtonCollider.AddToObject(button_fb, new Vector3(6, 1, 1) * 1.6f, reg_fb, (bool hover) => 
			{
				SetButtonColor(fb_reg, hover);
			});
		}
		acceptLabe = CreateLabel(4, new Vector3(0, 0.8f, 0), Localization.GetString("_ACCEPT_TEXT"), 0.2f, TextAnchor.MiddleCenter, "label");
		acceptLabe.visible = false;

		GameObject button_accept = Utils.CreateGameObject(acceptLabe.transform, new Vector3(0, 0, 0), "button_accept");
		ButtonCollider.AddToObject(button_accept, new Vector3(6, 1, 1) * 1.6f, AcceptName, (bool hover) => {
			SetButtonColor(acceptLabe, hover);
		});


		nameLabe = CreateLabel(2, new Vector3(0, -0.8f, 0), Settings.Name, 0.2f, TextAnchor.MiddleCenter, "label");
		GameObject button_name = Utils.CreateGameObject(nameLabe.transform, new Vector3(0, 0, 0), "button_name");
		ButtonCollider.AddToObject(button_name, new Vector3(6, 1, 1) * 1.6f, () => {
			isNameEntering = true;
			// Outside the editor, Update copies keyboard.text back into the name each frame and
			// accepts once the keyboard reports done.
			keyboard = World.OpenKeyboard(playerName);
		}, (bool hover) => {
			SetButtonColor(nameLabe, hover);
		});

		backLabe = CreateLabel(8, new Vector3(0, 4f, 0), Localization.GetString("_BACK_GAME"), 0.16f, TextAnchor.MiddleCenter, "label");
		GameObject button_back = Utils.CreateGameObject(backLabe.transform, new Vector3(0, 0, 0), "button_back");
		ButtonCollider.AddToObject(button_back, new Vector3(6, 1, 1) * 1.6f, ReturnToMainMenu, (bool hover) => {
			SetButtonColor(backLabe, hover);
		});
		// Runs after every label exists, because SetName writes both nameLabe and emptyNameLabel.
		SetName(Settings.Name);
		UpdateAspect();
		is_started = true;

	}

	public override void Clear()
	{
		animator.PlayToEnd(new Receiver(() => {
			Destroy(gameObject);
		}), Interface.toLeft);
	}

	public override void UpdateAspect()
	{
		float facW = InterfaceCamera.worldSpace.x;
		float facH = InterfaceCamera.worldSpace.y;
		transform.localScale = Vector3.one;
		float sc = 1;
		transform.localScale *= sc;
		backLabe.transform.localPosition = new Vector3(0, (-InterfaceCamera.worldSpace.y + 1.0f + 10) * sc , 0);


		if (fb_reg != null)
		{
			fb_reg.transform.localPosition = new Vector3(0, -4.8f, 0);
			float fbSca = 0.2f;
			// Resets to the base size before measuring, so each call starts from 0.2 rather than
			// from the previous shrunk size.
			fb_reg.SetSize(fbSca);

			float sizex = fb_reg.renderer.bounds.size.x;
			// Shrinks in proportion when wider than the screen less a margin: with facW 3 the
			// limit is 4.8, so a 6-unit-wide label gets size 0.2*4.8/6 = 0.16.
			if (sizex > facW * 2 - 1.2f * sc)
			{
				fbSca = 0.2f * (facW * 2 - 1.2f * sc) / sizex;
				fb_reg.SetSize(fbSca);
			}
		}


	}
	private void ReturnToMainMenu()
	{
		if (keyboard != null)
			keyboard.active = false;

		SoundEffects.menuButton.Play();
		if (action_back != null)
		{
			action_back();
			action_back = null;
		}
		else
			InterfaceMainMenu.OpenMainMenu();
	}
	private void AcceptName()
	{
		isNameEntering = false;
		// An empty name only ends entry mode and keeps the screen open; nothing is saved.
		if (playerName != string.Empty)
		{

			Settings.Name = playerName;
			Settings.Save();
			ServerOperations.SendCharacterInfo();

			string ev = "player_name";
			Dictionary<string, string> params_ = new Dictionary<string, string>();
			params_.Add("prev_name", "_");
			params_.Add("new_name", Settings.Name);
			FlurryComponent.LogEventWithParams(ev, params_);

			Interface.toLeft = true;
			ReturnToMainMenu();
		}

	}
	private void reg_fb()
	{
		LoginSupervisor.LoginFB((FacebookComponent.TransactionResult openingResult)=>{
			Debug.Log("fb_in: "+openingResult);
			// Leaves only if the login ended logged in; otherwise the screen stays.
			if(LoginSupervisor.is_fb_loggedin)
				ReturnToMainMenu();
		}, false);
	}
	private void SetName(string name)
	{
		playerName = name;
		nameLabe.SetText(playerName);
		emptyNameLabel.visible = (playerName == string.Empty);
	}
	void Update()
	{
		if (World.BackButtonPressed(BackButtonEnabled))
			ReturnToMainMenu();
		if (isNameEntering)
		{
			// Starting from -0.3, alpha climbs to 0.3 in 1.8 seconds, so the highlight fades from
			// 0.3 to 0 and back every 1.8 seconds.
			alpha += Time.deltaTime / 3;
			if (alpha >= 0.3f)
				alpha = -0.3f;
			nameSprite.SetColor(new Color(1, 1, 1, Mathf.Abs(alpha)));
			if (Application.isEditor)
			{
				string text = Input.inputString;
				foreach (char c in text)
				{
					// Backspace drops the last character if there is one. Enter or Return accepts
					// and stops reading this frame's input. Other characters are appended only
					// above the control range and while the name is under 999 characters.
					if (c == "\b"[0])
					{
						if (playerName.Length != 0)
							playerName = playerName.Substring(0, playerName.Length - 1);
					}
					else if (c == "\n"[0] || c == "\r"[0])
					{
						AcceptName();
						break;
					}
					else
					{
						if (c > 31 && c < 0xF6E0 && playerName.Length < 999)
							playerName += c;
					}
				}
				SetName(playerName);
			}
			else
			{
				if (keyboard != null)
				{
					SetName(keyboard.text);
					if (keyboard.done)
						AcceptName();
				}

			}

		}
		else
			nameSprite.SetColor(new Color(1, 1, 1, 0));
		// A blank or whitespace-only name hides accept and shows the OR label and login option;
		// any visible character swaps them.
		if (playerName.Trim() != string.Empty)
		{
			acceptLabe.visible = true;
			if (fb_reg != null)
			{
				OR_Label.visible = false;
				fb_reg.visible = false;
			}
		}
		else
		{
			acceptLabe.visible = false;
			if (fb_reg != null)
			{
				OR_Label.visible = true;
				fb_reg.visible = true;
			}
		}
	}

}
