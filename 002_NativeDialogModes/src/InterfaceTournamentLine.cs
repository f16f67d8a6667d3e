/*
 * Shows a vertical, wave-animated list of tournaments and lets the player pick one and pay lives
 * to enter it. Start builds the labels, the scroller and one map sprite per catalog entry. Update
 * turns changes in scroll.val into MBallWave waves that shift the sprites. When the wave centre
 * settles, Update reads the chosen index back from the scroller and refreshes the bet label.
 * ApplySelected then charges the bet through the server, and Update opens the tournament screen
 * once both the server reply and the life counter have finished.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class InterfaceTournamentLine : Interface
{
	#region constants
	private const float map_size = 1.2f;
	private const float infc_shift = 1f;
	public const float sz_map_ltl = 0.8f;
	public const float sz_map_big = 1.1f;
	private const float ifc_lbord = 0.3f;
	private const float ifc_rbord = 1.3f;
	#endregion
	
	/// <summary>
	/// Left edge of the layout in local units, recomputed by UpdateAspect and used as the resting x
	/// of lb_select.
	/// </summary>
	private float dposx;



	// Интерфейс
	private Label lb_select;								// Select + сколько валюты  
	private Label lb_betNum;
	private Label lb_play;
	private Sprite checkerIcon;
	private Label lb_back;

	// Панель управления
	private Transform preview_point;

	// Плашка + Линия
	private Sprite sp_wline;
	private Transform t_wline;

	// Карты + цены Карты + Цены 
	private Sprite[] sp_map;
	private Label[] lb_price;

	private Vector3[] map_vpos;
	private float[] map_dump;
	private Material mat_map_un;

	// Горизонтальная линия
	private Sprite sp_hline;

	// Выделение
	private Sprite sp_selected;
	/// <summary>
	/// Stays at zero in this class.
	/// </summary>
	private float tm_spselected_anim;
	private Vector3 p_spselected_anim;

	// "Обрамление" скроллера
	private Scrolll scroll;
	private ButtonCollider scrollBCol;
	/// <summary>
	/// The scroll.val seen last frame; Update compares against it to get each frame's scroll delta.
	/// </summary>
	private float sh_val;

	/// <summary>
	/// Countdown in seconds for the entry animation, seeded from sz_map_ltl (0.8); input and layout
	/// wait until it runs out.
	/// </summary>
	private float tm_anim_coming;

	// Вспомогательные переменные
	private int cval = -1;
	private bool is_anim_comed;
	private int id_spselected = -1;
	private float tm_bet_blink;


	/// <summary>
	/// Positive values count down while lb_select slides back in; negative values count up while it
	/// slides out; zero means idle.
	/// </summary>
	private float tm_switch_scheme;

	/// <summary>
	/// Vertical spacing between map sprites, also the unit that MBallWave offsets are multiplied
	/// by.
	/// </summary>
	private static float mp_dist = 1.8f;

	private MBallWave crwave;
	private bool is_wave_went;

	/// <summary>
	/// Index the scroller is placed on when the entry animation ends; Start sets it to 0.
	/// </summary>
	private int current_tournam_idx;
	private int tournam_cnt;
	
	/// <summary>
	/// Progress of a tournament start. 1 means started, +2 when the life counter finishes, +4 on
	/// server success; Update reacts only at 7 = 1+2+4.
	/// </summary>
	private int tour_switch;
	private int tour_id;

	private LifeCounter lifeCounter;






	#region button actions and scroll movements

	/// <summary>
	/// Drag handler for the scroller collider; ignored until the entry animation has finished.
	/// </summary>
	private void scroll_move(Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase)
	{		
		if (!is_anim_comed) return;
		if (_phase == TouchPhase.Began) scroll.is_control = true;
		if(_is_moved)
		{
			float dy = _dpos.y;
			// Vertical drag moves the scroll value directly; Update converts the change into a
			// wave.
			scroll.val += dy;
		}
		if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) scroll.is_control = false;
	}

	// Кнопка "играть"
	private void ApplySelected()
	{
		// With cval still -1 nothing happens.
		if (cval > -1) 
		{
			int price = Catalogs.TournamLine.bet[cval];
			int prize = Catalogs.TournamLine.prize[cval];
			// Not enough lives: opens the buy-life screen, and both leaving and completing it
			// rebuild this screen sliding in from the left.
			if(Settings.Lives < price)
			{
				// Buy more lives
				InterfaceBuyLife.fromLeft = true;
				Interface.Create<InterfaceBuyLife>(true);
				InterfaceBuyLife.action_back = () => {
					Interface.toLeft = true;
					Interface.Create<InterfaceTournamentLine>(true);
				};
				
				InterfaceBuyLife.action_complete = InterfaceBuyLife.action_back;
			}
			else if(Settings.Matches > 0 && tour_switch == 0)
			{
				tour_switch = 1;
				TournamentReflection.MakeReady();
				// The counter shows the lives already reduced by the bet, but Settings.Lives is
				// charged only after the server succeeds.
				lifeCounter.fake_lives = Settings.Lives - price;
				lifeCounter.MakeBlink();
				// Adds only if the request has not been reset to 0 by a failure, so a late
				// callback after failure cannot push the state toward 7.
				lifeCounter.waitUntilUpdateLife(() => { if (tour_switch > 0) tour_switch += 2; });
				ServerOperations.PickupTournament(price, prize, (answer) => 
				                                  {
					if (answer != "OperationFailed")
					{
						tour_switch += 4;
						// If the answer is not a number, tour_id is left at 0.
						int.TryParse(answer, out tour_id);
						Settings.Lives -= price;
					}
					else
					{
						// Failure resets the state so the button works again and puts back the
						// real life count on the counter.
						tour_switch = 0;
						lifeCounter.fake_lives = Settings.Lives;
					}
				});
			}

		}

	}

	// Выход в главное меню
	private void ReturnToMainMenu()
	{
		Interface.toLeft = false;
		Interface.fromLeft = true;
		SchemsManager.MakeupBackground(SchemsManager.user_scheme);
		SoundEffects.menuButton.Play(1f);

		InterfaceMainMenu.OpenMainMenu();
		
	}

	private void ScrollToMap(int btag)
	{
		float dp = MBallWave.pos_final();
		// Tapping map i moves the scroller to index i; if a wave is already moving, the selection
		// refresh waits until the centre settles.
		scroll.val = btag;
		if (MBallWave.is_moving) is_wave_went = true;
	}
	#endregion

	#region Initialization, Clear, UpdateAspect
	private void Start()
	{
		// fromLeft is cleared before startFromLeft reads it, so this screen's animator always gets
		// false.
		Interface.fromLeft = false;
		Interface.toLeft = false;
		animator = Utils.Create<MenuAnimator>(base.transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;

		lifeCounter = Utils.Create<LifeCounter>(animator.pivots[0].transform, new Vector2(1.32f, 1.32f),"life_counter");
		lifeCounter.is_show_mining = true;
		lifeCounter.MakeButton(true, false, () => 
		                       {
			Interface.toLeft = true;
			Interface.Create<InterfaceTournamentLine>(true);
		}, null);

		tournam_cnt = Catalogs.TournamLine.cnt;
		current_tournam_idx = 0;

		cval = current_tournam_idx;

		// Интерфейс
		lb_select = CreateLabel(5, new Vector3(-1f, 0f, 0f), "Select", 0.1f, TextAnchor.MiddleLeft, "label");
		lb_betNum = CreateLabel(5, new Vector3(0f, -1f, 0f), "bet", 0.1f, TextAnchor.MiddleLeft, "label");
		lb_play = Label.Create(lb_select.transform, new Vector3(0f, -0.7f, 0f), Localization.GetString("_TOUR_PLAY"), 0.1f, "label");
		lb_play.SetAnchor(TextAnchor.MiddleLeft);
		lb_play.SetColor(Settings.buttonColor);
		checkerIcon = Sprite.Create(lb_select.gameObject.transform, (Vector2.one * 0.4f), Resources.Load("Materials/heart") as Material, "sprite");
		
		lb_betNum.transform.parent = lb_select.transform;
		checkerIcon.transform.localPosition = new Vector3(sz_map_big, 0.1f, 0f);
		lb_betNum.transform.localPosition = new Vector3(1.4f, 0f, 0f);
		
		lb_back = CreateLabel(8, new Vector3(-1f, 1f, 0f), Localization.GetString("_MENU"), 0.1f, TextAnchor.MiddleLeft, "label");

		// Панель управления
		preview_point = new GameObject("preview").transform;
		preview_point.gameObject.layer = 8;
		preview_point.parent = animator.pivots[4].transform;
		preview_point.localPosition = new Vector3(0f, 2f, map_size);
		


		
		GameObject buttonPlay = Utils.CreateGameObject(lb_select.transform, new Vector3(0f, 0f, 0f), "lb_play");
		// The play hit area hangs on lb_select, so it moves with that label's slide animation.
		ButtonCollider.AddToObject(buttonPlay, new Vector3(5, 1f, 1f), new ButtonCollider.Action(ApplySelected), (bool hover) => SetButtonColor(lb_select, hover));
		GameObject buttonBack = Utils.CreateGameObject(lb_back.transform, new Vector3(0f, 0f, 0f), "lb_back");
		ButtonCollider.AddToObject(buttonBack, new Vector3(3, 1f, 1f), new ButtonCollider.Action(ReturnToMainMenu), (bool hover) => SetButtonColor(lb_back, hover));

		// Плашка + линия
		sp_wline = Sprite.Create(preview_point, new Vector3(2.5f, 0f, 0f), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sprite");
		sp_wline.SetColor(new Color(1f, 1f, 1f, 0.999f));
		t_wline = new GameObject("t_wline").transform;
		t_wline.gameObject.layer = 8;
		t_wline.parent = sp_wline.transform;
		t_wline.localPosition = new Vector3(0f, 0f, -0.2f);
		
		sp_hline = Sprite.Create(preview_point, new Vector3(2.5f, 0f, map_size),
		                         new Vector2(5.5f, 0.05f), new Material(Resources.Load("Materials/board")
		                                                                as Material), "sprite");
		sp_hline.SetPivot(new Vector2(0f, 0.5f));
		sp_hline.SetColor(new Color(1, 1, 1, 0.999f));
		
		// Спрайт выбранного
		sp_selected = Sprite.Create (t_wline, new Vector3 (555, 0, map_size), Vector2.one, new Material (Resources.Load ("Materials/checker") as Material), "sprite");
		sp_selected.SetColor(new Color (1f, 1f, 1f, 1f));


		// The last index, tournam_cnt-1, is passed as both the scroll range and the snap count.
		scroll = Scrolll.create(sp_wline.transform, tournam_cnt - 1, 0f, 0f);
		scroll.snap_steps = tournam_cnt - 1;
		scroll.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		
		// The scroll zone leaves the same 0.3 margin (ifc_lbord) at both ends that the layout
		// keeps at its edges.
		scroll.exc_top = ifc_lbord;// в позициях длин рисуем таким образом, что от правой точки до левой существует 0.3 - забор. Здесь мы делаем такой же экран зоны прокрутки.
		scroll.exc_bottom = ifc_lbord;
		
		scrollBCol = ButtonCollider.AddToObject (scroll.gameObject, new Vector3(4.5f, 20, 1), null);// Передаем размер
		scrollBCol.is_onlybutton = false;
		scrollBCol.watch = scroll_move;
		

		// The callback gives how many map spacings fit in the camera's world height.
		MBallWave.initialize(tournam_cnt, () => {return InterfaceCamera.worldSpace.y / mp_dist;});

		sp_map = new Sprite[tournam_cnt];
		lb_price = new Label[tournam_cnt];
		map_vpos = new Vector3[tournam_cnt];
		map_dump = new float[tournam_cnt];

		for(int i = 0; i < tournam_cnt; i++)
		{
			// Each map sprite gets a TagAction carrying its index i, which ScrollToMap receives as
			// btag.
			sp_map [i] = Sprite.Create (t_wline, new Vector3 (0, -555, -0.1f), Vector3.one * sz_map_ltl, new Material(Resources.Load("Materials/checker") as Material), "sprite");
			sp_map[i].SetColor(new Color(1, 1, 1, 1f));
			ButtonCollider.AddToObject (sp_map [i].gameObject, Vector3.one, new ButtonCollider.TagAction (ScrollToMap), i);

			lb_price[i] = Label.Create(sp_map[i].transform, new Vector3(-1f, 0f, 0f), string.Empty + Catalogs.TournamLine.prize[i], 0.09f, "lb_prize");
			lb_price[i].SetAnchor(TextAnchor.MiddleRight);
			lb_price[i].SetColor(Settings.buttonColor);

			
			if (i == 0)
			{
				// One material, made on the first pass, is shared by every map overlay, so Update
				// can tint them all by setting one colour.
				mat_map_un = new Material(Resources.Load("Materials/checker") as Material);
				
			}
			Sprite unlblk = Sprite.Create(sp_map[i].transform, new Vector3(0f, 0f, -0.1f), Vector3.one * 0.71f, mat_map_un, "sprite");
			
			
			map_vpos[i] = new Vector3(0f, -555f, 0f);
			map_dump[i] = 0f;
		}

		tm_anim_coming = sz_map_ltl;
		is_anim_comed = false;
		
		UpdateAspect();
		lb_select.transform.localPosition = new Vector3(-555f, 4f, 0f);
		lb_betNum.transform.localPosition = new Vector3(-555f, 4f, 0f);
		is_started = true;
	}

	/// <summary>
	/// The animator destroys the object only after its exit animation, but the waves are cleared at
	/// once.
	/// </summary>
	public override void Clear()
	{
		if(animator != null) animator.PlayToEnd(new Receiver(()  => {Destroy(this.gameObject);}), Interface.toLeft);
		else Destroy (this.gameObject);
		MBallWave.Clear();
	}

	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * Interface.whk;
		// Example: wX=5, whk=1 gives dposx = 0.3 - 5 = -4.7.
		dposx = ifc_lbord - Interface.wX / Interface.whk;

		if(lifeCounter != null) lifeCounter.transform.localPosition = new Vector3(dposx + ifc_lbord / Interface.whk, Interface.wY / Interface.whk - 6f - 0.5f, 0f);
		lb_back.transform.localPosition = new Vector3(dposx, 10.4f - Interface.wY / Interface.whk, 0f);
		
		lb_select.transform.localPosition = new Vector3(dposx, 4f, 0f);
		
		sp_wline.transform.localPosition = new Vector3(Interface.wX / Interface.whk - ifc_rbord, 0, 0);
		sp_hline.transform.localPosition = new Vector3(Interface.wX / Interface.whk - ifc_rbord, 0, 0.5f);
		
		// The icon and bet number are placed after the rendered width of lb_select, so they follow
		// the localized text length.
		checkerIcon.transform.localPosition = new Vector3(lb_select.renderer.bounds.size.x + ifc_lbord*Interface.whk, 0.1f,0) / Interface.whk;
		lb_betNum.transform.localPosition = new Vector3(lb_select.renderer.bounds.size.x + 0.6f * Interface.whk, 0, 0) / Interface.whk;
		
		scrollBCol.SetSize(new Vector3((Interface.wX / Interface.whk * 4f / 3f - ifc_rbord) * 2f, 20, 1));
	}

#endregion

	#region update
	private void Update()
	{
		// Обновляем фон
		Color backColor = ColoredBackground.GetCurrentColor();
		if(mat_map_un != null) mat_map_un.color = backColor;

		float val = scroll.val;
		if(sh_val != val)
		{
			// A new wave starts when there is none, the old one is finished, or the drag reverses
			// the sign of its wsize. Example: wsize -0.3 and dlt +0.5 releases the old wave.
			// Otherwise the current wave grows by dlt.
			float dlt = val - sh_val;
			if(crwave == null || crwave.is_finished || (dlt < 0f && crwave.wsize > 0f) ||
			   (dlt > 0f && crwave.wsize < 0f))
			{
				if(crwave != null) crwave.is_released = true;
				crwave = MBallWave.LetTheWave(dlt);
		
				if(!is_wave_went)
				{
					// Starts the slide-out of lb_select while the list is moving.
					tm_switch_scheme = -1;
					is_wave_went = true;
				}
			}
			else
			{
				crwave.is_released = false;
				crwave.SetSize(crwave.wsize + dlt);
			}
			sh_val = val;
			
		}
		else if(crwave != null) crwave.is_released = true;

		// Once the wave centre stops, the selection becomes the scroll value truncated to an int
		// (2.7 gives 2) and the label slides back in.
		if(is_wave_went && !MBallWave.is_center_moving)
		{
			is_wave_went = false;
			tm_switch_scheme = 1f;
			UpdateAspect();
			
			tm_spselected_anim = 0f;
			cval = (int)scroll.val;
			p_spselected_anim = sp_map[cval].transform.position;
			UpdateSelectedBlob(cval);
		}
		
		MBallWave.UpdateWaves();
		float[] trans = MBallWave.GetTransposition(tournam_cnt);
		for(int i = 0; i < sp_map.Length; i++)
		{
			// Each sprite sits at its base slot plus the wave offset scaled by mp_dist.
			sp_map[i].transform.localPosition = map_vpos[i] + new Vector3(0f, trans[i] * mp_dist, 0f);
		}

		if(!is_anim_comed)
		{
			tm_anim_coming -= Time.deltaTime;
			if(tm_anim_coming <= 0f)
			{
				tm_switch_scheme = 1f;
				is_anim_comed = true;
				scroll.val = current_tournam_idx;
				// sh_val = -10 differs from any index, so the next frame treats the scroll as
				// moved and starts a wave.
				sh_val = -10f;
				MBallWave.gshift = -sh_val;
				
				for(int i = 0; i < sp_map.Length; i++)
				{
					// Lays the maps out bottom-up: map 3 sits at y = 3 * 1.8 = 5.4.
					map_vpos[i] = new Vector3(0f, i * mp_dist, -0.1f);
					map_dump[i] = 0f;
				}
				UpdateSelectedBlob(-1);
				
			}
		}

		float speed = 1f;
		if(tm_switch_scheme > 0f && is_anim_comed)
		{
			// Counts down at 1.5 per second, so sliding in from 1 takes about 0.67 s.
			tm_switch_scheme -= Time.deltaTime * 1.5f;
			if(tm_switch_scheme < 0f) tm_switch_scheme = 0f;
			lb_select.transform.localPosition = new Vector3(dposx + Generator.GetOutLine(tm_switch_scheme * speed, 0.25f, 
			                                                                             0.5f, 0.2f), 4f, 0);
		}else if(tm_switch_scheme < 0f && is_anim_comed)
		{
			tm_switch_scheme += Time.deltaTime * 1.5f;
			// When the slide-out count crosses zero, it jumps to 1, so the slide-in phase begins
			// on the next frame.
			if(tm_switch_scheme > 0f) tm_switch_scheme = 1f;
			lb_select.transform.localPosition = new Vector3(dposx + Generator.GetOutLine((1f + tm_switch_scheme) * speed, 0.25f, 
			                                                                              0.5f, ifc_lbord), 4f, 0);
		}



		// Reached only after both the life counter callback and a successful server reply.
		if(tour_switch == 7)
		{
			tour_switch = 0;
			Interface.Create<InterfaceTournamentProcess>(true);
		}


		// Скроллим
		scroll.val += World.GetMouseWheel();
		
		// Возвращаемся в главное меню
		if(World.BackButtonPressed(BackButtonEnabled)) ReturnToMainMenu();
		
		// Связь
		if(!ConnectionManager.IsConnected || ConnectionManager.isSoftReset)
		{
			Interface.toLeft = true;
			Interface.fromLeft = false;
			Interface.Create<InterfaceMainMenu>(true);
		}
		
	}

	/// <summary>
	/// Passing -1 keeps the current cval and only clamps it. Example: cval 5 with 4 tournaments
	/// becomes 3.
	/// </summary>
	private void UpdateSelectedBlob(int n_cval = -1)
	{
		if (n_cval > -1) 
		{
			cval = n_cval;
		}
		if(cval < 0) cval = 0;
		if(cval >= tournam_cnt) cval = tournam_cnt - 1;
		
		lb_select.SetText(Localization.GetString("_BET"));	
		lb_betNum.SetText(string.Empty + Catalogs.TournamLine.bet[cval]);	
	}
	#endregion

}
