/*
 * Shows an FB login offer screen: two title lines, a heart sprite with the catalog value
 * "FBLoginPrize" (1000 passed as second argument), a login button and a back button. The login
 * button waits for ConnectionManager's login callback and starts the FB login only when that
 * callback reports a newly connected player; afterwards it opens the main menu if this screen is
 * still current. UpdateAspect scales the screen for portrait and shrinks the first title to fit.
 */
using UnityEngine;


public class InterfaceRegFB : Interface
{
	private Label lb_login;
	private Label lb_back;
	private Label lb_title_1;
	private Label lb_title_2;
	private Sprite checker;

	private void ReturnToMainMenu()
	{
		SoundEffects.menuButton.Play();
		Interface.Create<InterfaceMainMenu>();
		Interface.fromLeft = false;
	}

	/// <summary>
	/// Both steps are asynchronous; the main menu is opened regardless of the FB result, but only
	/// while this screen is still the current one.
	/// </summary>
	private void LoginFB()
	{
		ConnectionManager.CallOnLogin(delegate (bool isConnectedNewPlayer)
		                              {
			if (isConnectedNewPlayer)
			{
				LoginSupervisor.LoginFB(delegate(FacebookComponent.TransactionResult openingResult)
				                                   { 
						if (Interface.currentInterface != null && Interface.currentInterface is InterfaceRegFB)
					{
						Interface.Create<InterfaceMainMenu>();
					}
				});

			}
		});
	}
    
	/// <summary>
	/// The animator direction is read from fromLeft before it is reset to true, so the reset
	/// affects only later screens.
	/// </summary>
	private void Start() 
	{
  		Interface.toLeft = true;
  		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
  		animator.startFromLeft = Interface.fromLeft;
  		Interface.fromLeft = true;

		lb_title_1 = CreateLabel(2, new Vector3(0, 0, 0),
		                         Localization.GetString("_FB_TITLE_LOGIN_1"),
		                         0.26f, TextAnchor.MiddleCenter, "label");
		
		// Second title is left-aligned with the left edge of the centered first title, 1.2 units
		// below it.
		lb_title_2 = CreateLabel(2, new Vector3(-lb_title_1.renderer.bounds.extents.x, -1.2f, 0),
		                         Localization.GetString("_FB_TITLE_LOGIN_2"),
		                         0.24f, TextAnchor.MiddleLeft, "label");
		

		lb_title_1.labelMesh.alignment = TextAlignment.Center;

		// The heart sits 0.8 units past the right end of the second title line.
		Vector3 cpoord = new Vector3(lb_title_2.renderer.bounds.size.x+0.8f, 0.2f, -.1f);
				
		checker = Sprite.Create(lb_title_2.transform, Vector2.one*0.9f, Resources.Load("Materials/heart") as Material, "sprite");
		checker.transform.localPosition = cpoord;

		var expirienceChipsContainer = new GameObject("ch_count");
		expirienceChipsContainer.transform.parent = checker.transform;
		// The prize label takes the heart's layer so the same camera renders it.
		expirienceChipsContainer.layer = checker.gameObject.layer;
		expirienceChipsContainer.transform.localPosition = new Vector3(1.8f, -0.2f, 0);

		Label lb_ch_c = expirienceChipsContainer.AddComponent<Label>();
		lb_ch_c.SetSize(0.24f);

		

		lb_ch_c.SetText("" + Catalogs.Values.Val("FBLoginPrize", 1000));

		lb_ch_c.renderer.material.color = new Color(255, 255, 255, 1);

		lb_login = CreateLabel(5, new Vector3(-3.2f, 2, 0), Localization.GetString("_LOGIN"), 0.2f, TextAnchor.MiddleLeft, "label");

		GameObject container = Utils.CreateGameObject(lb_login.transform, new Vector3(0, 0, 0), "button_login");
		ButtonCollider.AddToObject(container, new Vector3(3, 1, 1) * 1.6f, LoginFB, delegate(bool hover)
		                           {
					SetButtonColor(lb_login, hover);
				});

		lb_back = CreateLabel(4, new Vector3(3.2f, 0, 0), Localization.GetString("_BACK_GAME"), 0.2f, TextAnchor.MiddleRight, "label");

		GameObject container2 = Utils.CreateGameObject(lb_back.transform, new Vector3(0, 0, 0), "button_back");
		ButtonCollider.AddToObject(container2, new Vector3(3, 1, 1) * 1.6f, ReturnToMainMenu, delegate(bool hover)
                {
				SetButtonColor(lb_back, hover);
			});

		UpdateAspect();

		is_started = true;
	}

	/// <summary>
	/// Falls back to immediate destruction when Start never created an animator.
	/// </summary>
	public override void Clear()
	{
		if(animator!=null)
			animator.PlayToEnd(delegate()
			{
				Destroy(base.gameObject);
			}, true);
		else
			Destroy(base.gameObject);
	}

	/// <summary>
	/// Landscape keeps scale 1; portrait scales by width over height, and wk carries that ratio
	/// into the margin. The first title is reset to 0.26 and then shrunk to fit 2x minus 1.2*wk;
	/// for example x=5, wk=1 gives a limit of 8.8, so a width of 11 becomes size 0.26*8.8/11=0.208.
	/// </summary>
	public override void UpdateAspect()
	{
		float x = InterfaceCamera.worldSpace.x;
		float y = InterfaceCamera.worldSpace.y;
		float wk = 1.0f;

		if (Screen.width > Screen.height)
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			wk  = x / y;
			transform.localScale = Vector3.one * InterfaceCamera.worldSpace.x / InterfaceCamera.worldSpace.y;
		}

		if (lb_title_1 != null)
		{
			lb_title_1.transform.localPosition = new Vector3(0, 0, 0);
			
			float tempsize = 0.26f;
			
			lb_title_1.SetSize(tempsize);

			float txtW = lb_title_1.renderer.bounds.size.x;

			if (txtW > x * 2 - 1.2f * wk)
			{
				tempsize = (0.26f * (x * 2 - 1.2f * wk ) ) / txtW;
				lb_title_1.SetSize(tempsize);
			}

			// Realigns the second title with the resized first title, dividing by the scale
			// because bounds are in world units.
			lb_title_2.transform.localPosition = new Vector3(-lb_title_1.renderer.bounds.extents.x / transform.localScale.x, -1.2f, 0);

		}
	}

	private void Update()
	{
		if (World.BackButtonPressed(BackButtonEnabled))
		{
			ReturnToMainMenu();
		}
	}
}
