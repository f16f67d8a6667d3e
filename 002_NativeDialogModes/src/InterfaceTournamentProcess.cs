/*
 * Runs the tournament round screen: a title, an exit button, two vertical body lines, one card per
 * participant with name and portrait, "vs" labels between pairs, and a small board preview with up
 * to eight checkers per side. Start builds every object, then UpdateReflection(true) lays them out
 * for the current round from TournamentReflection, and UpdateAspect fits them to the screen. Each
 * frame, Update drops newly placed cards into their slots one after another and grows or shrinks
 * the board. Once a duel is pending, it runs a roughly four-second map roll that settles on
 * TournamentReflection.map_nm and then starts the duel. UpdateReflection fills pl_pos, tm_pcome
 * and linear_pos, which Update reads, so it must run after Start has created the sprite and label
 * arrays.
 */
using UnityEngine;

public class InterfaceTournamentProcess : Interface
{
	private const float map_size = 1.2f;
	private
	const float infc_shift = 1f;

	public
	const float sz_map_ltl = 0.8f;
	private
	const float ifc_lbord = 0.9f; // left border

	/// <summary>
	/// Set in UpdateAspect. The body lines sit at plus and minus this value, and setNameLength uses
	/// it as the base of the width limit.
	/// </summary>
	private float ifc_lshift; // shift of body lines

	private static float mp_dist = 1.8f;

	// interface components
	public Label lb_title;
	private Transform preview_l;
	private Transform preview_r;
	public Sprite sp_lline;
	public Sprite sp_rline;
	public Sprite[] sp_players;
	public Sprite[] sp_faces;
	public Label[] lb_names;
	public Label[] lb_vs;
	public Sprite sp_board;
	public Sprite[] sp_checher;
	public float tm_board_show;
	public float tm_anim_mapselect;
	public float tm_anim_maphold;

	public Label lb_back;

	public Vector2[] pl_pos;
	public bool[] pl_active;
	/// <summary>
	/// Per-participant arrival timer. While it is positive, the card sits tm_pcome squared times 11
	/// above its slot, and the timer falls by 1.5 per second.
	/// </summary>
	public float[] tm_pcome;
	/// <summary>
	/// Vertical slot positions as fractions of Interface.wY, indexed by pair number (rpos / 2) and
	/// chosen per round in UpdateReflection.
	/// </summary>
	public float[] linear_pos;

	void Start()
	{
		Interface.fromLeft = false;
		Interface.toLeft = false;

		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;

		// MENU TITLE
		lb_title = CreateLabel(0, new Vector3(0, 0, 0), string.Empty, 0.1f, TextAnchor.MiddleCenter, "label");

		// BACK
		lb_back = CreateLabel(7, new Vector3(0, 0, 0), Localization.GetString("_EXIT"), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject container_back = Utils.CreateGameObject(lb_back.transform, new Vector3(0, 0, 0), "lb_back");
		ButtonCollider.AddToObject(container_back, new Vector3(3, 1, 1), delegate {
			Interface.Create<InterfaceOutTournament>(true);
			SoundEffects.menuButton.Play();
		}, delegate(bool hover) {
			SetButtonColor(lb_back, hover);
		});

		// Duelist preview
		preview_l = new GameObject("preview_l").transform;
		preview_l.gameObject.layer = 8;
		preview_l.parent = transform;
		preview_l.localPosition = new Vector3(0f, 2f, map_size);

		preview_r = new GameObject("preview_r").transform;
		preview_r.gameObject.layer = 8;
		preview_r.parent = transform;
		preview_r.localPosition = new Vector3(0f, 2f, map_size);

		// --- Body lines
		sp_lline = Sprite.Create(preview_l, new Vector3(2.5f, 0, 0), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sp_lline");
		sp_lline.SetColor(new Color(1, 1, 1, 0.999f));

		sp_rline = Sprite.Create(preview_r, new Vector3(2.5f, 0, 0), new Vector2(0.05f, 50f), new Material(Resources.Load("Materials/board") as Material), "sp_rline");
		sp_rline.SetColor(new Color(1, 1, 1, 0.999f));

		// Opponents
		int cnt = TournamentReflection.players.Length;
		sp_players = new Sprite[cnt];
		lb_names = new Label[cnt];
		sp_faces = new Sprite[cnt];
		// One "vs" label per pair. Integer division leaves no label for an odd last participant.
		lb_vs = new Label[cnt / 2];

		Material mtt_ctrlr = new Material(Resources.Load("Materials/checker") as Material);
		for (int i = 0; i < cnt; i++) {
			sp_players[i] = Sprite.Create(transform, new Vector3(0, 0, -0.1f), Vector3.one * 0.71f, mtt_ctrlr, string.Format("sp_players[{0}]", i));
			// opponent's name
			lb_names[i] = Label.Create(sp_players[i].transform, Vector3.zero, "name", 0.08f, "label");
			lb_names[i].SetColor(Color.white);

			// opponent's portrait
			sp_faces[i] = Sprite.Create(sp_players[i].transform, new Vector3(0, 0, -0.1f), Vector2.one * 0.66f, "Textures/anonimus", "Added/ColoredAlpha", "sp_face");
			sp_faces[i].is_soft_circle = true;
		}
		for (int i = 0; i < cnt / 2; i++) {
			lb_vs[i] = Label.Create(transform, Vector3.zero, Localization.GetString("_TOUR_VS"), 0.09f, string.Format("lb_vs[{0}]", i));
			lb_vs[i].SetColor(Color.white);
		}

		// Sprite BOARD
		sp_board = Sprite.Create(transform, Vector3.zero, Vector2.one * 1.5f * map_size, "Textures/white", "Added/ColoredAlpha", "sp_board");
		sp_board.is_soft_circle = true;
		sp_board.soft_circle_scnt = 47;
		sp_board.soft_circle_bsize = 0.01f;
		sp_board.SetColor(new Color(1, 1, 1, 1));

		// Sprite CHECKERS

		Material mt_ctrlr = new Material(Resources.Load("Materials/checker") as Material);
		mt_ctrlr.color = new Color(1, 0.5f, 0f, 0.93f);

		Material yt_ctrlr = new Material(Resources.Load("Materials/checker") as Material);
		yt_ctrlr.color = new Color(0, 0.5f, 1f, 0.93f);

		sp_checher = new Sprite[16];

		for (int i = 0; i < 16; i++) {
			// Checkers start far off at 555 until SetPreviewBoard places them.
			sp_checher[i] = Sprite.Create(sp_board.transform, Vector3.one * 555f, Vector2.one * map_size * 0.1f, i < 8 ? mt_ctrlr : yt_ctrlr, "sprite");
		}
		// Update waitround OBJECT ------------------------
		UpdateReflection(true);
		UpdateAspect();
		// The board starts almost invisible, and Update scales it up through tm_board_show.
		sp_board.transform.localScale = Vector3.one * 0.01f;

		is_started = true;
	}

	public bool is_board_show = true;

	public override void Clear()
	{
		// Turning this off makes Update shrink the board while the animator plays out before the
		// object is destroyed.
		is_board_show = false;
		if (animator != null) {
			animator.PlayToEnd(new Receiver(delegate {
				Destroy(gameObject);
			}), toLeft);
		} else {
			Destroy(gameObject);
		}
	}

	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * Interface.whk;
		lb_title.transform.localPosition = new Vector3(0, -6.4f + Interface.wY / Interface.whk, 0);
		lb_back.transform.localPosition = new Vector3(0, 8.4f - Interface.wY / Interface.whk, 0);
		// body
		ifc_lshift = Interface.wX / Interface.whk - ifc_lbord;
		sp_lline.transform.localPosition = new Vector3(-ifc_lshift, 0, 0);
		sp_rline.transform.localPosition = new Vector3(ifc_lshift, 0, 0);

		// The available width has changed, so every name is fitted again.
		for(int i = 0; i < lb_names.Length; i++){
			setNameLength(i);
		}
	}

	/// <summary>
	/// Shortens the name one character at a time, adding "...", until its width fits between the
	/// body line and the board. A name that never fits stops shrinking once only "..." is left.
	/// </summary>
	private void setNameLength(int i){
		int shift = 1;
		lb_names[i].SetText(TournamentReflection.players[i].name);
		// The limit is ifc_lshift minus 0.6 times the board's scale.x times whk. The shift bound
		// keeps Substring from getting a negative length: a 9-letter name reaches "..." at shift 9
		// and the loop ends at shift 10.
		while(shift <= TournamentReflection.players[i].name.Length && lb_names[i].renderer.bounds.size.x / Interface.whk > (ifc_lshift - 0.6f*sp_board.scale.x*Interface.whk)){
			lb_names[i].SetText(TournamentReflection.players[i].name.Substring(0, TournamentReflection.players[i].name.Length - shift) + "...");
			shift++;
		}
	}

	/// <summary>
	/// Maps board cells 0..7 into board-local space as ((x - 3.5) / 8) * map_size. For example,
	/// cell 0 gives -0.525 and cell 7 gives 0.525. Positions past the eighth are not shown, and
	/// unused checkers go to -555.
	/// </summary>
	private void SetPreviewBoard(int mnum){
		Generator.MapStruct ms = Generator.map(mnum);
		Vector2[] poses1 = ms.p1_poses;
		Vector2[] poses2 = ms.p2_poses;

		for(int i = 0; i < 8; i++){
			sp_checher[i].transform.localPosition = i < poses1.Length ? new Vector3(poses1[i].x - 3.5f, poses1[i].y - 3.5f, -0.1f) / 8f*map_size : new Vector3(-555, -555, 0);
			sp_checher[8+i].transform.localPosition = i < poses2.Length ? new Vector3(poses2[i].x - 3.5f, poses2[i].y - 3.5f, -0.1f) / 8f*map_size : new Vector3(-555, -555, 0);
		}
	}

	void Update()
	{
		float delT = Time.deltaTime;

		// opponent round
		Vector3 rline_pos = preview_r.position;

		int player_cnt = TournamentReflection.players.Length;

		for (int i = 0; i < player_cnt; i++) {
			if (tm_pcome[i] > 0) {
				// The fit limit reads the board's current scale, so the name is refitted while the
				// card arrives.
				setNameLength(i);
				tm_pcome[i] -= delT * 1.5f;
				if (tm_pcome[i] <= 0) {
					tm_pcome[i] = 0;
				}
			}
			// x is the right line's world x times pl_pos.x, which is ±1 for the side. y is wY
			// times the slot plus tm_pcome² · 11, so with tm_pcome at 1 the card is 11 units above
			// its slot. Unplaced cards keep -555 and stay off-screen.
			sp_players[i].transform.position = new Vector2(sp_rline.transform.position.x * pl_pos[i].x, Interface.wY * pl_pos[i].y + tm_pcome[i] * tm_pcome[i] * 11);
		}

		// Portraits still using the placeholder texture follow the background color. Loaded
		// portraits keep their own texture.
		foreach (Sprite face in sp_faces) {
			if (face.SpriteMaterial.mainTexture.name.Equals("anonimus")) {
				face.SetColor(ColoredBackground.GetCurrentColor());
			}
		}

		// BOARD SHOW
		bool is_updated = false;
		if (is_board_show) {
			if (tm_board_show < 1) {
				tm_board_show += delT * 3f;
				if (tm_board_show > 1)
					tm_board_show = 1;
				is_updated = true;
			}
		} else {
			if (tm_board_show > 0) {
				tm_board_show -= delT * 3f;
				if (tm_board_show < 0)
					tm_board_show = 0;
				is_updated = true;
			}
		}

		if (is_updated)
			sp_board.transform.localScale = Vector3.one * tm_board_show;

		// ANIM WIN
		if (!animator.IsPlaying()) {
			// The roll also runs for a defeated local player when the lowest live round equals the
			// current round, but only so it can be watched: the duel start below is skipped for
			// them.
			if (TournamentReflection.duel_data != null || (TournamentReflection.tself.is_defeated && TournamentReflection.min_live_round == TournamentReflection.tround)) {
				// Zero means the roll has not started. UpdateReflection(true) resets it to zero
				// for each new round.
				if (tm_anim_mapselect == 0) {
					tm_anim_mapselect = 4f;
				}

				if (tm_anim_mapselect > 0) {
					tm_anim_mapselect -= delT;

					// While more than 1 second remains, a random map is shown every 0.14 s. After
					// that the preview switches once to map_nm, and then stops changing because
					// c_mappreview equals it.
					if (tm_anim_mapselect > 1 || c_mappreview != TournamentReflection.map_nm) {
						tm_anim_maphold -= delT;

						if (tm_anim_maphold <= 0) {
							tm_anim_maphold = 0.14f;
							c_mappreview = tm_anim_mapselect > 1 ? UnityEngine.Random.Range(0, Generator.cnt_maps) : TournamentReflection.map_nm;
							SetPreviewBoard(c_mappreview);
						}
					}

					// This fires on the frame the timer crosses zero. Afterwards the value stays
					// negative, so neither branch runs again until a reset.
					if (tm_anim_mapselect <= 0 && !TournamentReflection.tself.is_defeated) {
						TournamentReflection.StartDuel();
					}
				}
			}
		}

		if (ConnectionManager.IsConnected == false) {
			toLeft = true;
			fromLeft = false;
			Interface.Create<InterfaceMainMenu>(true);
		}

		if (World.BackButtonPressed(BackButtonEnabled)) {
			toLeft = false;
			fromLeft = true;
			SoundEffects.menuButton.Play();
			InterfaceMainMenu.OpenMainMenu();
		}
	}

	/// <summary>
	/// -1 means no map has been previewed yet.
	/// </summary>
	public int c_mappreview = -1;

	/// <summary>
	/// With is_madeall, the per-round arrays, title, slot table and "vs" positions are rebuilt and
	/// the checkers hidden. Without it, only participants whose flags are set are refreshed.
	/// </summary>
	public void UpdateReflection(bool is_madeall = false)
	{
		int tround = TournamentReflection.tround;
		int player_cnt = TournamentReflection.players.Length;
		Debug.Log("Update Reflection tround: " + tround + " pls: " + player_cnt);
		if (is_madeall) {
			pl_pos = new Vector2[player_cnt];
			pl_active = new bool[player_cnt];
			tm_pcome = new float[player_cnt];

			lb_title.SetText(Localization.GetString("_TOUR_R" + tround));

			// Slot tables exist for rounds 0 to 2. In round 1, pairs 0 and 1 sit at -0.6 and 0.6.
			// In round 2, the single pair sits at -0.6 and the second "vs" label at 0.6 shows the
			// prize.
			switch (tround) {
				case 0:
					linear_pos = new float[] { -0.75f, -0.25f, 0.25f, 0.75f };
					break;

				case 1:
					linear_pos = new float[] { -0.6f, 0.6f, 1.25f, 1.75f };
					break;

				case 2:
					linear_pos = new float[] { -0.6f, 0.6f, 1.25f, 1.75f };
					// The "## ### ###" format groups the prize digits in threes.
					lb_vs[1].SetText(TournamentReflection.prize.ToString("## ### ###"));
					lb_vs[1].SetSize(0.17f);
					break;
			}
				
			for (int i = 0; i < player_cnt; i++) {
				pl_pos[i] = -555 * Vector2.one;
				pl_active[i] = false;
				tm_pcome[i] = 0;

				// A uid above -1 requests a portrait load. An rpos above -1 for this round means
				// the participant has a slot to animate into.
				if (TournamentReflection.players[i].uid > -1)
					TournamentReflection.players[i].is_update_face = true;

				if (TournamentReflection.players[i].rpos[tround] > -1)
					TournamentReflection.players[i].is_update_status = true;
			}

			for (int i = 0; i < player_cnt / 2; i++) {
				lb_vs[i].transform.position = new Vector2(0, Interface.wY * linear_pos[i]);
			}

			for (int i = 0; i < 16; i++) {
				sp_checher[i].transform.localPosition = Vector3.one * 555;
			}
			tm_anim_mapselect = 0;
		}

		float max_tm_pcome = 0;

		for (int i = 0; i < player_cnt; i++) {
			TournamentReflection.TourParticipant tpart = TournamentReflection.players[i];
			
			if (tpart.is_update_face) {
				tpart.is_update_face = false;
				lb_names[i].SetText(tpart.name);
				if (tpart.face != null && !tpart.face.Equals("Textures/anonimus")) {
					int kost = i;
					// kost is passed through as num, so the callback writes into the right
					// portrait. On a null texture the placeholder stays.
					TextureCache.AsyncLoad(tpart.face, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int num) {
						if (_tex != null) {
							sp_faces[num].setShader(Shader.Find("Added/VertexAlpha"));
							sp_faces[num].setTexture(_tex);
						}
					}, true, kost);
				}
			}

			// show animation on scene
			if (tpart.is_update_status && pl_active[i] == false) {
				tpart.is_update_status = false;
				pl_active[i] = true;

				// слева или справа
				if (tpart.tround >= tround) {
					int fposs = tpart.rpos[tround];
					// Example: rpos 5 gives pair 2, and since it is odd, x is +1 with the name
					// anchored right at -0.4. Even rpos gives x -1 with the name at +0.4.
					bool is_right_side = fposs % 2 == 0;
			
					pl_pos[i] = new Vector2(is_right_side ? -1f : 1f, linear_pos[fposs / 2]);
					lb_names[i].SetAnchor(is_right_side ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight);
					lb_names[i].transform.localPosition = new Vector3(is_right_side ? 0.4f : -0.4f, -0.1f, -0.3f);
					// поочередно
					tm_pcome[i] = max_tm_pcome + 1f;
				} else {
					// Participants whose own tround is below the current round are parked
					// off-screen.
					pl_pos[i] = -555 * Vector2.one;
				}
			}

			// This running maximum staggers arrivals: newly placed participants get 1, then 1.5,
			// then 2, so each lands half a second after the one before.
			if (tm_pcome[i] - 0.5f > max_tm_pcome) {
				max_tm_pcome = tm_pcome[i] - 0.5f;
			}
		}

	}

}
