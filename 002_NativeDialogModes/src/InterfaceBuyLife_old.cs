/*
 * Two menu screens built on Interface. The buy-lives screen creates its animator, life counter and
 * back button in Start, then hands ShowPurchases to the catalog loader, which builds one row per
 * purchase and hides the loading overlay. Leaving goes through the static ReturnToMainMenu, which
 * waits for the life counter and then runs action_back or opens the main menu. The bid screen
 * offers three fixed stakes, greys out those the player cannot afford, and stores the chosen one
 * in GmMaster before calling action_set. Both screens lay out their labels in UpdateAspect from a
 * screen-dependent scale.
 */
using UnityEngine;
using System;
using System.Text;

public class InterfaceBuyLife_old : Interface
{
	public delegate void Action();
	/// <summary>
	/// Static callbacks shared with whoever opens the screen; Clear sets both back to null, so they
	/// last for one showing only.
	/// </summary>
	public static Action action_back, action_complete;

	Label lbl_buyLives;
	Label backLabe;
	LifeCounter lifeCounter;
	Label timerLabel;
	int lives = 0, time = 0;

	/// <summary>
	/// Purchase count; stays zero until ShowPurchases runs, and UpdateAspect checks it before
	/// touching the row arrays.
	/// </summary>
	int p_cnt;

	Label[] lbl_buy, lbl_cost_buy;
	Sprite[] sp_icn_buy;

	void Start()
	{
		FlurryComponent.LogEvent("show_buy_lives_screen");
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = fromLeft;

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");
		lifeCounter.is_show_mining = true;

		// The back label reads as a return to the game when a completion callback is waiting, and
		// as a menu button otherwise.
		string btnTitle = action_complete != null ? "_BACK_GAME" : "_MENU";

		backLabe = CreateLabel(8, new Vector3(0, 4, 0), Localization.GetString(btnTitle), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject lbl_back = Utils.CreateGameObject(backLabe.transform, new Vector3(0f, 0f, 0f), "button_wifi");
		ButtonCollider.AddToObject(lbl_back, new Vector3(3, 1, 1) * 1.6f, ReturnToMainMenu, delegate (bool hover) {
			SetButtonColor(backLabe, hover); });

		UpdateAspect();
		// The overlay below is shown only when the catalog is not loaded yet, and ShowPurchases
		// hides it once the rows are built.
		Catalogs.CallOnLoad(() => { ShowPurchases(); });

		if (!Catalogs.is_loaded) { HoverInterface.Showing(true); }
		is_started = true;
	}

	void ShowPurchases()
	{
		HoverInterface.Showing(false);
		
		float lbl_size = 0.11f;
		// The arrays are sized from the catalog count, so each purchase gets an amount label, a
		// price label and a heart icon at the same index.
		p_cnt = Catalogs.Purchases.cnt;
		lbl_buy = new Label[p_cnt];
		lbl_cost_buy = new Label[p_cnt];
		sp_icn_buy = new Sprite[p_cnt];
		
		for (int i = 0; i < p_cnt; i++)
		{
			// Row i uses animator pivot 5 - i, so with three purchases the rows sit on pivots 5, 4
			// and 3; amounts get group separators, and commas become spaces, so under a
			// comma-grouping culture 10000 shows as "10 000".
			lbl_buy[i] = CreateLabel(5 - i, new Vector3(0, 0, 0), string.Empty + Catalogs.Purchases.amount[i].ToString("N0").Replace( ",", " "), lbl_size, TextAnchor.MiddleLeft, "label");
			lbl_buy[i].name = string.Format("lbl_buy[{0}]", i);
			lbl_cost_buy[i] = CreateLabel(5 - i, new Vector3(0, 0, 0), string.Empty + Catalogs.Purchases.price[i] + "$", lbl_size, TextAnchor.MiddleRight, "label");
			
			GameObject obj = Utils.CreateGameObject(lbl_buy[i].transform, new Vector3(7, 0.2f, 0), "lbl_buy_a");
			// The button tag is the row index, passed back as _btag, so each lambda looks up the
			// purchase name and labels for its own row instead of capturing the loop variable.
			ButtonCollider.AddToObject(obj, new Vector3(20, 1.6f, 1), (_btag) => {
				World.TryToPurchase(Catalogs.Purchases.name[_btag]);
				SoundEffects.menuButton.Play();
			}, i, (_btag, hover) =>
			{
				SetButtonColor(lbl_buy[_btag], hover);
				SetButtonColor(lbl_cost_buy[_btag], hover);
			});
			
			sp_icn_buy[i] = Sprite.Create(animator.pivots[5 - i].transform, new Vector2(0.7f, 0.7f), Resources.Load("Materials/heart") as Material, string.Format("sp_icn_buy[{0}]", i));
		}
		// Positions the new rows; the UpdateAspect call in Start ran while p_cnt was still zero.
		UpdateAspect();
	}
	
	public override void Clear()
	{
		// The callbacks are cleared before the exit animation starts, and the game object is
		// destroyed only when that animation plays to the end.
		action_back = null;
		action_complete = null;
		
		HoverInterface.Showing(false);
		animator.PlayToEnd(new Receiver(() => { Destroy(gameObject); }), toLeft);
	}

	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * whk;
		// Horizontal offset used only to place the life counter.
		float exAspect_w = 0.2f - wX / whk;
		if(p_cnt > 0)
		{
			float pos_x = 0.2f; 
			for (int i = 0; i < p_cnt; i++)
			{
				float pos_y = 1f;
				// Rows step down 0.8 from y = 2: row 0 at 2, row 1 at 1.2, row 2 at 0.4.
				pos_y += 1f - 0.8f * i;
				// Wide layouts measure from wY instead of wX; the icon sits at the left edge, the
				// amount beside it, and the price at the mirrored spot on the right.
				sp_icn_buy[i].transform.localPosition = new Vector3((0.6f * whk - (is_wide ? wY : wX)) / whk, pos_y + 0.2f, 0);
				lbl_buy[i].transform.localPosition = new Vector3( pos_x - (is_wide ? wY : wX) / whk + (is_wide ? 1.8f / whk : 1.2f), pos_y + 0.07f, 0);
				lbl_cost_buy[i].transform.localPosition = new Vector3(-0.6f / whk + (is_wide ? wY : wX) / whk, pos_y + 0.07f, 0);
				
				// Each element's scale is reset to one, so the whk scale on the parent is the only
				// scale applied.
				sp_icn_buy[i].transform.localScale = Vector3.one;
				lbl_buy[i].transform.localScale = Vector3.one;
				lbl_cost_buy[i].transform.localScale = Vector3.one;
			}
		}

		if (lifeCounter != null)
		{
			lifeCounter.transform.localPosition = new Vector3(exAspect_w + 0.4f, wY / whk - 6f - 0.5f, -2);
		}

		backLabe.transform.localPosition = new Vector3(0f, 10.4f - wY / whk, 0f);

	}

	static public void ReturnToMainMenuWithComplete()
	{
		// Does nothing when no completion callback is set; otherwise that callback becomes the
		// back action, so leaving resumes the caller.
		if (action_complete != null)
		{
			action_back = action_complete;
			ReturnToMainMenu();
		}
	}

	static public void ReturnToMainMenu()
	{
		SoundEffects.menuButton.Play();
		InterfaceBuyLife_old iface = Interface.currentInterface as InterfaceBuyLife_old;
		
		// Leaving waits until the life counter finishes updating; only then does it run
		// action_back or, when none is set, open the main menu with the leftward transition flags
		// set.
		iface.lifeCounter.waitUntilUpdateLife(() => {
			if (action_back != null)
			{
				action_back();
			}
			else
			{
				toLeft = true;
				fromLeft = false;
				
				InterfaceMainMenu.OpenMainMenu();
			}
		});
	}
	
	void Update()
	{
		if(World.BackButtonPressed(BackButtonEnabled)) {
			ReturnToMainMenu();
		}
		// A lost connection or a soft reset forces a new main menu, whatever callbacks are set.
		if(!ConnectionManager.IsConnected || ConnectionManager.isSoftReset) {
			toLeft = true;
			fromLeft = false;
			Create<InterfaceMainMenu>();
		}
	}
}

public class InterfaceMakeBet : Interface
{
	public delegate void Action();
	/// <summary>
	/// action_set runs after a bet is stored, and action_back runs when the back label is pressed;
	/// unlike the buy-lives screen, Clear leaves both set.
	/// </summary>
	public static Action action_set, action_back;

	Label lbl_title;
	Label[] lbl_bets;
	ButtonCollider[] bcoll_bets;
	Label lbl_bid1, lbl_bid2, lbl_bid3;
	Label lbl_start;
	Label lbl_back;
	LifeCounter lifeCounter;

	int selected_bid = 0;

	int[] bet;
	int[] b_avail;
	/// <summary>
	/// Lives at the last layout; Update compares this with Settings.Lives and redraws bet
	/// availability when it changes.
	/// </summary>
	int clives = 0;

	public static void Create()
	{
		Interface.Create<InterfaceMakeBet>();
	}

	void MakeBet(int _bet)
	{
		// The prize is twice the stake, so a bid of 50 sets a prize of 100.
		GmMaster.player_bid = _bet;
		GmMaster.player_prize = _bet * 2;
		GmMaster.use_match = 1;

		if (action_set != null)
		{
			action_set();
		}
		
		SoundEffects.menuButton.Play();
	}

	void Start()
	{
		// Both transition flags are reset, so this screen animates the same way whichever screen
		// came before it.
		fromLeft = false;
		toLeft = false;
		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = fromLeft;	

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f), "life_counter");

		lbl_title = CreateLabel(1, new Vector3(0, 0, 0), "Make bid", 0.2f);
		lbl_back = CreateLabel(5, new Vector3(0, 0, 0), Localization.GetString("_BACK_GAME"), 0.16f, TextAnchor.MiddleCenter);
		
		GameObject back_trig = Utils.CreateGameObject(lbl_back.transform, new Vector3(0, 0, 0), "lbl_back");
		
		
		ButtonCollider.AddToObject(back_trig, new Vector3(6, 1, 1) * 1.4f, () =>
		{
			if (action_back != null)
			{
				action_back();
			}
		}, (hover) =>
		{ 
			SetButtonColor(lbl_back, hover);
		});
		
		int itms_count = 3;
		lbl_bets = new Label[itms_count];
		bcoll_bets = new ButtonCollider[itms_count];

		// The three fixed stakes; index i matches lbl_bets[i] and bcoll_bets[i].
		bet = new int[]{ 25, 50, 100 };
		b_avail = new int[]{0, 5-Settings.Wins, 25-Settings.Wins};
		Debug.Log("wins: " + Settings.Wins);

		for (int i = 0; i < itms_count; i++)
		{
			lbl_bets[i] = CreateLabel(2+i, new Vector3(0,-1+0.5f*i,0), "bid "+i, 0.16f);
		}

		lbl_bid1 = lbl_bets[0];
		lbl_bid2 = lbl_bets[1];
		lbl_bid3 = lbl_bets[2];

		GameObject obj = Utils.CreateGameObject(lbl_bid1.transform, new Vector3(0, 0, 0), "lbl_bets_1");
		// Each button captures its own label field, so its hover colour does not depend on a loop
		// variable.
		bcoll_bets[0] = ButtonCollider.AddToObject(obj, new Vector3(4, 1, 1) * 1.2f, () =>
		{
			MakeBet(bet[0]);
		}, delegate (bool hover) {
			SetButtonColor(lbl_bid1, hover); });

		obj = Utils.CreateGameObject(lbl_bid2.transform, new Vector3(0, 0, 0), "lbl_bets_2");
		bcoll_bets[1] = ButtonCollider.AddToObject(obj, new Vector3(4, 1, 1) * 1.2f, () =>
		{
			MakeBet(bet[1]);			
		}, delegate (bool hover) { 
			SetButtonColor(lbl_bid2, hover); });

		obj = Utils.CreateGameObject(lbl_bid3.transform, new Vector3(0, 0, 0), "lbl_bets_3");
		bcoll_bets[2] = ButtonCollider.AddToObject(obj, new Vector3(4, 1, 1) * 1.2f, () =>
		{
			MakeBet(bet[2]);			
		}, delegate (bool hover) {
			SetButtonColor(lbl_bid3, hover); });

		selected_bid = 0;
		
		clives = Settings.Lives;
		UpdateAspect();
		is_started = true;
	}
	
	public override void UpdateAspect()
	{
		for (int i = 0; i < lbl_bets.Length; i++)
		{
			string betStr = bet[i] + " checkers";
			// A bet is disabled when it exceeds the current lives or Settings.Matches is below 1:
			// its collider turns off and the label shrinks and turns grey, so with 60 lives the 25
			// and 50 bets stay active and 100 is grey.
			if(bet[i] > Settings.Lives || Settings.Matches < 1)
			{
				bcoll_bets[i].enabled = false;
				lbl_bets[i].SetSize(0.12f);
                lbl_bets[i].SetColor(Color.gray);
			}
			else
            {
				// Available bets are framed with arrows, as in " > 50 checkers ".
				betStr = " > " + betStr + " ";
				bcoll_bets[i].enabled = true;
				lbl_bets[i].SetSize(0.16f);
				lbl_bets[i].SetColor(Color.white);
			}
			lbl_bets[i].SetText(betStr);
		}

		float ww = InterfaceCamera.worldSpace.x;
		float wh = InterfaceCamera.worldSpace.y;

		// In landscape the scale is the camera's width-to-height ratio, and in portrait it is 1;
		// this local value replaces the whk member that the buy-lives screen reads.
		float whk = Screen.width > Screen.height ? ww / wh : 1;

		float exAspect_w = -ww / whk;

		transform.localScale = Vector3.one * whk;

		if (Screen.width > Screen.height)
		{
			float sp = 0.45f;

			float y = 4f;
			for (int i = 0; i < lbl_bets.Length; i++)
			{
				// In landscape y takes the values 2, 0 and -2, so with sp at 0.45 the bets sit at
				// -0.9, 0 and 0.9 divided by whk, with the first bet lowest.
				y += -2f;
				lbl_bets[i].transform.localPosition = new Vector3(0, y * (-sp) / whk, 0f);
			}

			lbl_title.transform.localPosition = new Vector3(0, wh / whk - 0.7f - 4, 0f);
		}
		else
		{
			for (int i = 0; i < lbl_bets.Length; i++)
			{
				lbl_bets[i].transform.localPosition = new Vector3(0, 0, 0);
			}

			lbl_title.transform.localPosition = new Vector3(0, wh / whk - 1.5f - 4, 0f);
		}

		lbl_back.transform.localPosition = new Vector3(0f, -wh / whk + 0.5f + 4, 0f);


		if (lifeCounter != null)
		{
			lifeCounter.transform.localPosition = new Vector3(exAspect_w + 0.5f, wh / whk - 6f - 0.5f, 0);
		}
	}

	public override void Clear()
	{
		// Without an animator the object is destroyed at once instead of after the exit animation.
		if(animator != null) {
			animator.PlayToEnd(new Receiver(() => { Destroy(gameObject); }), toLeft);
		} else {
			Destroy(this.gameObject);
		}
	}
	
	void Update()
	{
		// The hardware back button goes straight to the main menu with a leftward slide, without
		// running action_back.
		if(World.BackButtonPressed(BackButtonEnabled)) {
			toLeft = true;
			InterfaceMainMenu.OpenMainMenu();
		}
		if(clives != Settings.Lives) {
			clives = Settings.Lives;
			UpdateAspect();
		}
	}
}
