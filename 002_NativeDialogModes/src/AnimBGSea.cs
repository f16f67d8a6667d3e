/*
 * Runs the animated sea background behind the game's menus. AnimateInterface clears the previous
 * scene and spawns the fish, creatures and eye trackers for the new menu type. UpdatePositions
 * lays them out from the main camera's orthographic size and aspect, and Update sends each frame
 * to one per-menu animation routine. Fish made through MakeFishBehavior go into the shared fishes
 * list, which UpdatePositions resizes and Update hit-tests against the first new touch. SeaBubbles
 * is created in Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Животные для морского пейзажа
/// </summary>
public class AnimBGSea : AnimatedBG {
	/// <summary>
	/// Fields are grouped by prefix per menu: m1 buy-life, m2 decor line, m3 friends, m4 game, m5
	/// main menu, m6 map line, m7 pause, m9 settings, m10 win. Each group is assigned in the
	/// matching branch of AnimateInterface and used by the branches for that menu type.
	/// </summary>
	TransLink m1L_octopus;
	
	FishBehavior m2B_fish1;
	FishBehavior m2B_fish2;
	FishBehavior m2B_medusa;
	FishBehavior m2B_scat;
	TransLink m2L_shrimp;
	EyeBehavior m2_shrimp_eye;
	float tm_shrimp_pos; // время для расчета анимации шримса

	FishBehavior m3B_cancer;
	/// <summary>
	/// True while the crab is under external control and slides toward the friends board;
	/// tm_cancer_hide counts from 1 down to 0 during that slide, at 1.6 per second.
	/// </summary>
	bool is_cancer_hide;
	float tm_cancer_hide;
	
	FishBehavior m4B_fish1;
	FishBehavior m4B_fish2;
	
	TransLink m4_l_horse;
	TransLink m4_l_shrimp;
	EyeBehavior m4_horse_eye;
	EyeBehavior m4_shrimp_eye;
	/// <summary>
	/// Chosen at random for each game screen; it decides which corner holds the sea horse and which
	/// the shrimp, whether both are mirrored, and which corner CheckerOut maps to which creature.
	/// </summary>
	bool is_horse_at_top;
	
	/// <summary>
	/// Первая волна - рыбины 2 типа и шарк
	/// </summary>
	FishBehavior m5B_fish1;
	FishBehavior m5B_fish2;
	FishBehavior m5B_shark;
	float tm_shark; // когда нужно попробывать вдарить рыбину
	/// <summary>
	/// Besides 1 and 2, the value 0 means no hunt (tm_shark counts up toward 0 before the next
	/// try), and 99 means the bite is done or the target started waiting, so the shark only swims
	/// on until it leaves the screen.
	/// </summary>
	int shark_targ; // 1 or 2 == рыбина которую щас атакует шарк
	FishBehavior m5B_scat;
	FishBehavior m5B_turtle;
	FishBehavior m5B_medusa;
	
	FishBehavior m6B_fish1;
	FishBehavior m6B_fish2;
	FishBehavior m6B_medusa;
	
	FishBehavior m7B_fish1;
	FishBehavior m7B_fish2;
	TransLink m7L_animal;
	EyeBehavior m7_animal_eye;

	TransLink m9_l_sound;
	Transform m9_notes1;
	TransLink m9_l_music;
	Transform m9_notes2;
	
	/// <summary>
	/// The state the turtle and shell animations were last switched to; it is compared with
	/// Settings each frame, so an animation plays only when the setting changes.
	/// </summary>
	bool is_snd;
	bool is_music;
	
	/// <summary>
	/// Countdown to the next bubble beside a muted settings creature, re-armed with a random
	/// 0.3–1.8 s.
	/// </summary>
	float tm_bubblegen;
	
	TransLink m10_l_horse;
	TransLink m10_l_octopus;
	
	/// <summary>
	/// Stays false until the main menu or map line has its lifeCounter, because BordersMainMenu and
	/// BordersMapLine read label positions that only exist from then on.
	/// </summary>
	bool is_ifc_initiated;
	float tm_anim; // обновление анимации в меню classic
	/// <summary>
	/// World position of the touch that began this frame, or (555, 555) when there is none; the
	/// routines test x &lt; 500 to tell the two apart.
	/// </summary>
	Vector2 p_btouch;
	
	SeaFishCrowd fishcrowd;
	
	/// <summary>
	/// Phase accumulators for the vertical bobbing of the game and pause creatures.
	/// </summary>
	float tm_hover1;
	float tm_hover2;
	
	/// <summary>
	/// Массив существующих существ
	/// </summary>
	public List<FishBehavior> fishes = new List<FishBehavior>();
	
	private void Awake() {
		// Prefix that LoadTransform uses for this theme's prefabs.
		res_path = "Themes/Sea/prefabs/";
		is_animated_switching = true;
		
		// пузырьки, спавнятся, по умолчанию - не жопы, но да ладно, пошли жопы, мы все переживем
		SeaBubbles.Create();
		// No interface is set yet, so this only fills the camera extents and walks the empty fish
		// list.
		UpdatePositions();
	}
	
	FishBehavior MakeFishBehavior(FishBehavior.FBType _type, float zp) {
		TransLink link = null;
		return MakeFishBehavior(ref link, _type, zp);
	}
	/// <summary>
	/// Loads the prefab named after the enum value, wraps it in a FishBehavior and adds it to
	/// fishes, so UpdatePositions and the touch test in Update reach it. interface_name reads
	/// anim_interface, so this must run after AnimateInterface has assigned it. Each menu passes
	/// its fish increasing zp values.
	/// </summary>
	FishBehavior MakeFishBehavior(ref TransLink _link, FishBehavior.FBType _type, float zp) {
		_link = LoadTransform(_type.ToString(), false, false);
		FishBehavior fish = FishBehavior.Specify(_link, null, _type); // заспавнили кругля
		fish.interface_name = anim_interface.GetType().ToString();
		fish.zp = zp;
		fishes.Add(fish);
		
		return fish;
	}
	
	/// <summary>
	/// Returns false and leaves the scene alone when the new interface has the same type as the
	/// current one. Otherwise every child of this object is destroyed and the list emptied before
	/// spawning, so nothing from the previous menu stays; UpdatePositions then lays out the new set
	/// and true is returned.
	/// </summary>
	public override bool AnimateInterface(Interface newInterface) {
		if (anim_interface != null && anim_interface.GetType() == newInterface.GetType()) {
			return false;
		}

		foreach (Transform item in this.transform) {
			Destroy(item.gameObject);
		}
		fishes.Clear();
		
		anim_interface = newInterface;
		tm_anim = 0f;
		is_freezed = false;

		if (anim_interface is InterfaceBuyLife) {
			FishBehavior f1 = MakeFishBehavior(FishBehavior.FBType.LF_1, 16f); // заспавнили рыбину
			f1.sz_range = new Vector2(0.4f, 0.5f);
			FishBehavior f2 = MakeFishBehavior(FishBehavior.FBType.LF_2, 17f); // заспавнили рыбину
			f2.sz_range = new Vector2(0.4f, 0.5f);
			
			m1L_octopus = LoadTransform ("Octopus");
			m1L_octopus.is_scaling_appear = true;
		}
		
		if (anim_interface is InterfaceDecorLine) {
			m2B_fish1 = MakeFishBehavior(FishBehavior.FBType.LF_1, 16f); // заспавнили
			m2B_fish1.sz_range = new Vector2(0.4f, 0.6f);
			m2B_fish2 = MakeFishBehavior(FishBehavior.FBType.LF_2, 17f); // заспавнили
			m2B_fish2.sz_range = new Vector2(0.4f, 0.6f);
			m2B_medusa = MakeFishBehavior(FishBehavior.FBType.Meduse, 18f); // заспавнили
			m2B_medusa.sz_range = new Vector2(0.4f, 0.6f);
			m2B_scat = MakeFishBehavior(FishBehavior.FBType.Scat,   19f); // заспавнили рыбину
			m2B_scat.sz_range = new Vector2(0.4f, 0.6f);
			
			m2L_shrimp = LoadTransform ("Shrimp");
			m2L_shrimp.is_scaling_appear = true;
			m2_shrimp_eye = EyeBehavior.Specify (m2L_shrimp.obj.FindChild("Shrimp_body").FindChild("Shrimp_eye").FindChild("Shrimp_dot"),
				null, 0.45f, 3.5f, 11
			);
			m2_shrimp_eye.fdest = 0.7f;
			
			tm_shrimp_pos = 0f;
		}
		
		if (anim_interface is InterfaceFriends) {
			// The crab gets direction -1, one-direction floating and a delayed start;
			// AnimateFriendsMenu takes it over once it leaves its run.
			m3B_cancer = MakeFishBehavior(FishBehavior.FBType.Nau, 14f); // заспавнили kraba
			m3B_cancer.is_start_atonce = false;
			m3B_cancer.fmode = FishBehavior.FloatingMode.OneDirection;
			m3B_cancer.direction = -1f;
			is_cancer_hide = false;
			fishcrowd = Utils.Create<SeaFishCrowd>(this.transform, "FishCrowd"); //заспавнили рыбок
			
			// The delegate is static on InterfaceFriends and can fire after this background is
			// destroyed, hence the Unity null check on this; OnDestroy clears it. It hands the
			// crab back only once tm_cancer_hide is 0.5 or less, that is after at least (1 − 0.5)
			// / 1.6 ≈ 0.31 s of sliding, and speeds its animator to 2.1.
			InterfaceFriends.tBoardHide_animation = delegate {
				if (this != null && m3B_cancer != null) {
					if (tm_cancer_hide <= 0.5f) {
						is_cancer_hide = false;
						m3B_cancer.is_external_control = false;
						m3B_cancer.link.animator.speed = 2.1f;
					}
				}
			};
		}
		
		if (anim_interface is InterfaceGame) {
			m4B_fish1 = MakeFishBehavior(FishBehavior.FBType.LF_1, 16f); // заспавнили рыбину
			m4B_fish2 = MakeFishBehavior(FishBehavior.FBType.LF_2, 17f); // заспавнили рыбину
			MakeFishBehavior(FishBehavior.FBType.Meduse, 18f); // заспавнили medusa
			
			m4_l_horse = LoadTransform("SH_life"); // заспавнили морского конька
			m4_l_shrimp = LoadTransform("Shrimp"); // заспавнили шримса
			m4_l_horse.is_scaling_appear = true;
			m4_l_shrimp.is_scaling_appear = true;
			
			m4_horse_eye = EyeBehavior.Specify (m4_l_horse.obj.FindChild("SH_body").FindChild("SH_eyes").FindChild("SH_eyes_dot_l"),
				null, 0.49f, 4f, 10
			);
				// The right pupil gets the left eye as its second argument; its return value is
				// not kept.
				EyeBehavior.Specify (m4_l_horse.obj.FindChild("SH_body").FindChild("SH_eyes").FindChild("SH_eyes_dot_r"),
					m4_horse_eye, new Vector2(0.09f, 0.48f), 2.5f, 20
				);
				
			m4_shrimp_eye = EyeBehavior.Specify (m4_l_shrimp.obj.FindChild("Shrimp_body").FindChild("Shrimp_eye").FindChild("Shrimp_dot"),
				null, 0.45f, 2.2f, 17
			);
			m4_shrimp_eye.fdest = 1.2f;
			
			is_horse_at_top = Random.value > 0.5f;
			
			tm_hover1 = 0;
			tm_hover2 = 0;
		}
		
		if (anim_interface is InterfaceMainMenu) {
			is_ifc_initiated = false;

			// Every main-menu swimmer has is_start_atonce false, so it stays put until
			// AnimateMainMenu sees the menu ready and calls SetNextDirection on it.
			m5B_fish1 = MakeFishBehavior(FishBehavior.FBType.LF_1, 15f); // заспавнили рыбину
			m5B_fish1.sz_range = new Vector2(0.7f,1f);
			m5B_fish1.tm0_wait = 3f;
			// This single band is replaced by the two bands from BordersMainMenu when
			// UpdatePositions runs.
			m5B_fish1.py_ranges = new Vector2[] {new Vector2(-0.6f, 0.8f)};
			m5B_fish1.is_start_atonce = false;

			m5B_fish2 = MakeFishBehavior(FishBehavior.FBType.LF_2, 16f); // заспавнили рыбину
			m5B_fish2.sz_range = new Vector2(0.7f,1f);
			m5B_fish2.tm0_wait = 3f;
			m5B_fish2.py_ranges = new Vector2[] {new Vector2(-0.6f, 0.8f)};
			m5B_fish2.is_start_atonce = false;

			m5B_scat = MakeFishBehavior(FishBehavior.FBType.Scat, 17f); // заспавнили рыбину
			m5B_scat.sz_range = new Vector2(0.7f,1f);
			m5B_scat.tm0_wait = 3f;
			m5B_scat.is_start_atonce = false;
			
			m5B_turtle = MakeFishBehavior(FishBehavior.FBType.Tourtle, 18f); // заспавнили рыбину
			m5B_turtle.sz_range = new Vector2(0.7f,1f);
			m5B_turtle.tm0_wait = 5f;
			m5B_turtle.is_start_atonce = false;

			m5B_medusa = MakeFishBehavior(FishBehavior.FBType.Meduse, 19f); // заспавнили медузу
			m5B_medusa.vel0 = new Vector2(1.5f, 0.2f);
			m5B_medusa.tm0_wait = 5f;
			m5B_medusa.is_start_atonce = false;
			
			MakeFishBehavior(FishBehavior.FBType.Crab, 8f); // заспавнили краба
			m5B_shark = MakeFishBehavior(FishBehavior.FBType.Shark, 21f); // со смертью - шарка
			// Starting at −1.5 delays the first hunt attempt by 1.5 s; shark_targ 0 is the idle
			// state.
			tm_shark = -1.5f;
			shark_targ = 0;
		}
		
		if (anim_interface is InterfaceMapLine) {
			is_ifc_initiated = false;

			m6B_fish1 = MakeFishBehavior(FishBehavior.FBType.Scat, 14f); // заспавнили рыбину
			m6B_fish1.sz_range = new Vector2(0.6f,0.7f);
			m6B_fish1.rel_y2sz = -0.3f;
			m6B_fish1.is_start_atonce = false;

			m6B_fish2 = MakeFishBehavior(FishBehavior.FBType.Tourtle, 14.2f); // заспавнили рыбину
			m6B_fish2.sz_range = new Vector2(0.6f,0.7f);
			m6B_fish2.rel_y2sz = -0.3f;
			m6B_fish2.is_start_atonce = false;

			m6B_medusa = MakeFishBehavior(FishBehavior.FBType.Meduse, 14.4f); // заспавнили медузу
			m6B_medusa.vel0 = new Vector2(1.5f,0.2f);
			m6B_medusa.sz_range = new Vector2(0.6f,0.7f);
			m6B_medusa.rel_y2sz = -0.3f;
			m6B_medusa.is_start_atonce = false;
			
			// The fish crowd is placed against the right edge by UpdatePositions, as on the
			// friends screen.
			fishcrowd = Utils.Create<SeaFishCrowd>(this.transform, "FishCrowd");
		}
		
		if (anim_interface is InterfacePauseMenu) {
			m7B_fish1 = MakeFishBehavior(FishBehavior.FBType.LF_1, 16f); // заспавнили рыбину
			m7B_fish1.tm0_wait = 1.5f;
			m7B_fish1.is_start_atonce = false;
			
			m7B_fish2 = MakeFishBehavior(FishBehavior.FBType.LF_2, 17f); // заспавнили рыбину
			m7B_fish2.tm0_wait = 1.7f;
			m7B_fish2.is_start_atonce = false;

			// спавн рандомного анимала наугад -- морской конёк или шримс
			if (Random.value < 0.5f) {
				m7L_animal = LoadTransform("SH_life");
				m7_animal_eye = EyeBehavior.Specify (m7L_animal.obj.FindChild("SH_body").FindChild("SH_eyes").FindChild("SH_eyes_dot_l"),
					null, 0.49f, 2.2f, 7);
				EyeBehavior.Specify (m7L_animal.obj.FindChild("SH_body").FindChild("SH_eyes").FindChild("SH_eyes_dot_r"),
					m7_animal_eye, new Vector2(0.09f, 0.48f), 2.5f, 20);
			} else {
				m7L_animal = LoadTransform("Shrimp");

				m7_animal_eye = EyeBehavior.Specify (m7L_animal.obj.FindChild("Shrimp_body").FindChild("Shrimp_eye").FindChild("Shrimp_dot"),
					null, 0.45f, 2.2f, 7);
			}
			
			m7L_animal.is_scaling_appear = true;
			m7_animal_eye.fdest = 0.1f;
			
			tm_hover1 = 0;
		}
		
		if (anim_interface is InterfaceProfile) {
			MakeFishBehavior(FishBehavior.FBType.LF_1, 16f);
			MakeFishBehavior(FishBehavior.FBType.LF_2, 17f);
		}
		
		if (anim_interface is InterfaceSettings) {
			m9_l_sound = LoadTransform ("Turtle_sound");
			m9_l_music = LoadTransform ("Shell_sound");
			LoadTransform (ref m9_notes1, "bird_note", false, true, true);
				LoadTransform (ref m9_notes2, "bird_note", false, true, true);
			
			m9_l_sound.is_scaling_appear = true;
			m9_l_music.is_scaling_appear = true;
			
			// Each notes object is parented to the NotesGizmo child of its creature, so it follows
			// that creature; the sound notes get a negative x scale and so appear mirrored.
			Transform t_notesgizmo = m9_l_sound.obj.FindChild("NotesGizmo");
			m9_notes1.parent = t_notesgizmo;
			m9_notes1.localPosition = Vector3.zero;
			m9_notes1.localScale = new Vector3(-2f, 2f, 1f);
			Transform t_notesgizmo2 = m9_l_music.obj.FindChild("NotesGizmo");
			m9_notes2.parent = t_notesgizmo2;
			m9_notes2.localPosition = Vector3.zero;
			m9_notes2.localScale = new Vector3(2.5f, 2.5f, 1f);
			
			is_snd = false;
			is_music = false;
		}
		
		if (anim_interface is InterfaceWin) {
			MakeFishBehavior(FishBehavior.FBType.LF_1, 15f);
			MakeFishBehavior(FishBehavior.FBType.LF_2, 16f);
			MakeFishBehavior(FishBehavior.FBType.Meduse, 17f);
			
			m10_l_horse = LoadTransform("SH_life");
			m10_l_octopus = LoadTransform("Octopus");
			m10_l_horse.is_scaling_appear = true;
			m10_l_octopus.is_scaling_appear = true;
		}

		UpdatePositions();
		return true;
	}
	
	/// <summary>
	/// cam_y and cam_x are the half height and half width of the main camera view. For example,
	/// orthographicSize 5 with aspect 0.5625 gives cam_x 2.8125, is_wide false and cam_scl 0.5625.
	/// Aspect 1.78 gives cam_x 8.9, is_wide true and cam_scl 1.
	/// </summary>
	public override void UpdatePositions() {
		cam_y = MainCamera.mainCamera.orthographicSize;
		cam_x = cam_y* MainCamera.mainCamera.aspect;
		is_wide = cam_x > cam_y;
		cam_scl = is_wide ? 1f : cam_x/cam_y;
		
		// In landscape creatures shrink to 0.8 of full size; in portrait they scale with the
		// width-to-height ratio, as in the example above.
		float ext_scl = cam_scl * (is_wide ? 0.8f : 1f);
		
		foreach (FishBehavior fish in fishes) {
			fish.UpdatePositions();
		}

		if (anim_interface is InterfaceBuyLife) {
			m1L_octopus.SetLScale(Vector3.one * 0.4f * ext_scl);
			m1L_octopus.SetLPosition(new Vector3(cam_x - 1.6f, -cam_y + 1.2f, 15f));
		}
		
		if (anim_interface is InterfaceDecorLine) {
			m2L_shrimp.SetLScale(Vector3.one * 0.21f * ext_scl);
		}
		
		if (anim_interface is InterfaceFriends) {
			fishcrowd.transform.localPosition = new Vector3(cam_x - 1.2f, 0f, 4);
		}
		
		if (anim_interface is InterfaceGame) {
			Vector3 p_top = Vector3.zero;
			Vector3 p_down = Vector3.zero;
			
			// Example, landscape cam_y 5 and cam_x 8.9: p_top = (−8.9 + 0.8 + 0.78, 2.9) = (−7.32,
			// 2.9) and p_down = (7.32, −3.1). The extra (cam_x − cam_y) or (cam_y − cam_x) term
			// pulls the creatures in further on more stretched screens.
			if (is_wide) {
				p_top = new Vector3(-cam_x + 0.8f + (cam_x - cam_y) * 0.2f, cam_y - 2.1f, 14f);
				p_down = new Vector3( cam_x - 0.8f - (cam_x - cam_y) * 0.2f, -cam_y + 1.9f, 14f);
			} else {
				p_top = new Vector3(-cam_x + 2.2f, cam_y - 1.2f - (cam_y - cam_x) * 0.2f, 14f);
				p_down = new Vector3(cam_x - 1.4f, -cam_y + 0.9f + (cam_y - cam_x) * 0.2f, 14f);
				
				// Here p_down will hold the horse, which sits 0.3 lower in portrait.
				if (!is_horse_at_top) {
					p_down.y -= 0.3f;
				}
			}

			// With the horse on top the shrimp goes 0.4 below the lower corner; otherwise both are
			// mirrored by the −1 x scale and swap corners.
			if (is_horse_at_top) {
				m4_l_horse.SetLScale (Vector3.one * 0.3f * ext_scl);
				m4_l_shrimp.SetLScale (Vector3.one * 0.3f * ext_scl);
				
				m4_l_horse.SetLPosition(p_top);
				m4_l_shrimp.SetLPosition(p_down + new Vector3(0, -0.4f, 0f));
			} else {
				m4_l_horse.SetLScale (new Vector3(-1f, 1f, 1f) * 0.3f * ext_scl);
				m4_l_shrimp.SetLScale (new Vector3(-1f, 1f, 1f) * 0.3f * ext_scl);
				
				m4_l_horse.SetLPosition(p_down);
				m4_l_shrimp.SetLPosition(p_top);
			}
			
			// The two fish are confined between the creatures, 0.7 units clear of each, in
			// fractions of cam_y. With the example above: ((−3.1 + 0.7) / 5, (2.9 − 0.7) / 5) =
			// (−0.48, 0.44).
			Vector2 vy = new Vector2( (p_down.y + 0.7f)/cam_y, (p_top.y - 0.7f)/cam_y );
			m4B_fish1.py_ranges = new Vector2[] { vy };
			// Clamping keeps a fish that was already swimming inside the new band after a resize.
			m4B_fish1.pos = new Vector2(m4B_fish1.pos.x, Mathf.Clamp(m4B_fish1.pos.y, vy.x, vy.y));
			m4B_fish2.py_ranges = new Vector2[] { vy };
			m4B_fish2.pos = new Vector2(m4B_fish2.pos.x, Mathf.Clamp(m4B_fish2.pos.y, vy.x, vy.y));
		}
		
		if (anim_interface is InterfaceMainMenu) {
			// All six main-menu creatures share the same array instance of bands.
			Vector2[] mybd = BordersMainMenu();
			m5B_fish1.py_ranges = mybd;
			m5B_fish2.py_ranges = mybd;
			m5B_shark.py_ranges = mybd;
			m5B_scat.py_ranges = mybd;
			m5B_turtle.py_ranges = mybd;
			m5B_medusa.py_ranges = mybd;
		}

		if (anim_interface is InterfaceMapLine) {
			Vector2[] mybd = BordersMapLine();
			m6B_fish1.py_ranges = mybd;
			m6B_fish2.py_ranges = mybd;
			m6B_medusa.py_ranges = mybd;
			
			fishcrowd.transform.localPosition = new Vector3(cam_x - 1.2f, 0f, 4);
		}
		
		if (anim_interface is InterfacePauseMenu) {
			m7L_animal.SetLScale(Vector3.one * 0.31f * ext_scl);
			// The pause creature sits centred, a quarter of the half height below the middle.
			m7L_animal.SetLPosition(new Vector3(0f, -0.25f * cam_y, 2f));
		}
		
		if (anim_interface is InterfaceProfile) {
		}
		
		if (anim_interface is InterfaceSettings) {
			m9_l_sound.SetLScale(Vector3.one * 0.4f * ext_scl);
			m9_l_music.SetLScale(Vector3.one * 0.4f * ext_scl);
			// Settings positions are fixed world offsets; only the scale follows the camera.
			m9_l_sound.SetLPosition(new Vector3(  1.7f, 2.4f, 4f));
			m9_l_music.SetLPosition(new Vector3( -1.7f, -2.2f, 4f));
		}
		
		if (anim_interface is InterfaceWin) {
			m10_l_horse.SetLScale(Vector3.one * 0.33f * ext_scl);
			m10_l_octopus.SetLScale(Vector3.one * 0.4f * ext_scl);
			
			m10_l_horse.SetLPosition(new Vector3(-cam_x + 1.8f, cam_y - 2f, 15f));
			m10_l_octopus.SetLPosition(new Vector3(cam_x - 1.6f, -cam_y + 1.2f, 15f));
		}
	}

	/// <summary>
	/// Calls Sjebali on the shared SeaFishCrowd instance, if one exists, before the background
	/// changes.
	/// </summary>
	public override void PrepareRemoving(Interface new_interface) {
		if (SeaFishCrowd.ins != null) {
			SeaFishCrowd.ins.Sjebali ();
		}
	}

	/// <summary>
	/// On the game screen, a checker in the upper-left region (x &lt; −1, y &gt; 3.2) or the
	/// lower-right one (x &gt; 0.4, y &lt; −1.6) makes whichever creature occupies that corner play
	/// "shrink".
	/// </summary>
	public override void CheckerOut (Checker chk) {
		if (anim_interface is InterfaceGame) {
			Vector2 pc = chk.transform.position;
			bool reltop = pc.x < -1f && pc.y > 3.2f, rellow = pc.x > 0.4f && pc.y < -1.6f;
			if ((reltop && is_horse_at_top) || (rellow && !is_horse_at_top)) {
				if (m4_l_horse != null)
					m4_l_horse.animator.Play ("shrink");
			}
			if ((reltop && !is_horse_at_top) || (rellow && is_horse_at_top)) {
				if (m4_l_shrimp != null)
					m4_l_shrimp.animator.Play ("shrink");
			}
		}
	}
	/// <summary>
	/// Nothing runs while frozen, including touch handling.
	/// </summary>
	void Update() {
		if (is_freezed)
			return;
		// Reset each frame, so a touch reacts only on the frame it begins.
		p_btouch = Vector2.one * 555f;
		foreach (TouchInfo info in Control.touches) {
			if (info.state == TouchState.Begin) {
				p_btouch = MainCamera.mainCamera.ScreenToWorldPoint(info.screenPosition);

				// The touch is turned into the same units as fish.pos: offset from the camera
				// divided by the half extents. For example, with cam_x 2.8, a touch 1.4 units
				// right of the camera gives x 0.5. A fish is hit when the offset on each axis is
				// under its dims divided by the matching extent.
				Vector2 mpos = p_btouch - (Vector2)MainCamera.mainCamera.transform.position;
				mpos = new Vector2(mpos.x / cam_x, mpos.y / cam_y);
				foreach (FishBehavior fish in fishes) {
					Vector2 dv = fish.pos - mpos;
					if (Mathf.Abs(dv.x) < fish.dims.x / cam_x && Mathf.Abs(dv.y) < fish.dims.y / cam_y) {
						fish.TouchIt ();
					}
				}
				// Only the first touch that begins in a frame is used.
				break;
			}
		}

		// проверяем окно! определяем - и запускаем анимашку
		if (anim_interface is InterfaceBuyLife) {
			AnimateBuyLifeMenu();
		}
		if (anim_interface is InterfaceDecorLine) {
			AnimateDecorMenu();
		}
		if (anim_interface is InterfaceFriends) {
			AnimateFriendsMenu();
		}
		if (anim_interface is InterfaceGame) {
			AnimateGameMenu();
		}
		if (anim_interface is InterfaceMainMenu) {
			AnimateMainMenu();
		}
		if (anim_interface is InterfaceMapLine) {
			AnimateMapMenu();
		}
		if (anim_interface is InterfacePauseMenu) {
			AnimatePauseMenu();
		}
		if (anim_interface is InterfaceProfile) {
			AnimateProfileMenu();
		}
		if (anim_interface is InterfaceSettings) {
			AnimateSettingsMenu();
		}
		if (anim_interface is InterfaceWin) {
			AnimateWinMenu();
		}
	}
	
	#region Animation Functions, exported from Update
	void AnimateBuyLifeMenu() {
		// A tap within 1.2 world units of the octopus plays its shrink animation.
		if (p_btouch.x < 500f) {
			if (((Vector2)m1L_octopus.obj.position - p_btouch).magnitude < 1.2f) {
				m1L_octopus.animator.Play ("shrink");
			}
		}
	}
	
	void AnimateDecorMenu() {
		tm_shrimp_pos += Time.deltaTime;
		// The shrimp bobs up and down 1.8 units around the centre; at rate 0.6 one full cycle
		// takes 2π / 0.6 ≈ 10.5 s.
		m2L_shrimp.SetLPosition(new Vector3(0f, Mathf.Sin(tm_shrimp_pos * 0.6f) * 1.8f, 15f));
		if (p_btouch.x < 500f) {
			if (((Vector2)m2L_shrimp.obj.position - p_btouch).magnitude < 1f) {
				m2L_shrimp.animator.Play("shrink");
			}
		}
		// When the look time runs out, Random.Range(0, 5) yields 0–4: the values 0–3 pick one of
		// the four swimmers, and 4 leaves tws on the eye's own transform.
		if (m2_shrimp_eye.tm_look <= 0f) {
			Transform tws = m2_shrimp_eye.transform;
			switch (Random.Range(0, 5)) {
			case 0: tws = m2B_fish1.transform; break;
			case 1: tws = m2B_fish2.transform; break;
			case 2: tws = m2B_medusa.transform; break;
			case 3: tws = m2B_scat.transform; break;
			}
			m2_shrimp_eye.MakeTarget(tws);
		}
	}
	
	void AnimateFriendsMenu() {
		float dt = Time.deltaTime;
		// While hiding, the crab is positioned by hand each frame; once not hiding, its own
		// movement runs until its pos.x falls below −500.
		if (is_cancer_hide) {
			tm_cancer_hide -= dt * 1.6f;
			if (tm_cancer_hide < 0f) {
				tm_cancer_hide = 0f;
			}

			Transform t_board = (anim_interface as InterfaceFriends).t_board;
			Vector2 dprel = new Vector3(cam_x, 0f);
			if (t_board != null) {
				// The board lives in the interface camera, so its position goes to screen space
				// and then into main-camera world space, relative to the camera.
				dprel = MainCamera.mainCamera.ScreenToWorldPoint(InterfaceCamera.instance.camera.WorldToScreenPoint(t_board.position)) - MainCamera.mainCamera.transform.position;
				if (Mathf.Abs(dprel.x) < 500f) {
					// At tm_cancer_hide 1 the crab starts 0.5 view-widths right of and 0.12
					// view-heights below the board anchor; it reaches the anchor when the timer
					// hits 0. A dprel.x of 500 or more skips the update.
					m3B_cancer.pos = new Vector2((dprel.x - 0.1f)/cam_x + tm_cancer_hide * 0.5f, (dprel.y + 0.3f)/cam_y - tm_cancer_hide * 0.12f);
				}
			}
		} else {
			// A pos.x below −500 is taken as the crab having left its run, which starts the hide
			// slide at timer 1 with a fixed angle.
			if (m3B_cancer.pos.x < -500f) {
				m3B_cancer.is_external_control = true;
				m3B_cancer.ang = Mathf.PI - 0.4f;
				is_cancer_hide = true;
				tm_cancer_hide = 1f;
			}
		}
	}
	
	void AnimateGameMenu() {
		float dt = Time.deltaTime;
		if (p_btouch.x < 500f) {
			if (((Vector2)m4_l_horse.obj.position - p_btouch).magnitude < 1.2f) {
				m4_l_horse.animator.Play ("shrink");
			}
			if (((Vector2)m4_l_shrimp.obj.position - p_btouch).magnitude < 1.2f) {
				m4_l_shrimp.animator.Play ("shrink");
			}
		}
		// An eye picks a new random checker to watch when its look time ends or its target is
		// gone.
		if (m4_horse_eye.tm_look <= 0f || m4_horse_eye.t_target == null) {
			m4_horse_eye.MakeRandomCheckerTarget ();
		}
		if (m4_shrimp_eye.tm_look <= 0f || m4_shrimp_eye.t_target == null) {
			m4_shrimp_eye.MakeRandomCheckerTarget ();
		}
		
		// The phase grows at 0.8–1.0 of real time, chosen anew each frame, so the bob of 0.23
		// units around f_pos drifts out of sync between the two creatures.
		tm_hover1 += dt * Random.Range(0.8f, 1f);
		m4_l_horse.obj.localPosition = m4_l_horse.f_pos + new Vector3(0, Mathf.Sin(tm_hover1 * 0.6f) * 0.23f, 0f);
		tm_hover2 += dt * Random.Range (0.8f, 1f);
		m4_l_shrimp.obj.localPosition = m4_l_shrimp.f_pos + new Vector3(0, Mathf.Sin(tm_hover2 * 0.7f) * 0.23f, 0f);
	}
	
	void AnimateMainMenu() {
		// The menu's labels must exist before the bands can be measured; once they do, layout is
		// redone and all six creatures are started with one call each.
		if (!is_ifc_initiated) {
			if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMainMenu) {
				var theifc = Interface.currentInterface as InterfaceMainMenu;
				if (theifc.lifeCounter != null) {
					is_ifc_initiated = true;
					UpdatePositions();
					
					m5B_fish1.SetNextDirection();
					m5B_fish2.SetNextDirection();
					m5B_shark.SetNextDirection();
					m5B_scat.SetNextDirection();
					m5B_turtle.SetNextDirection();
					m5B_medusa.SetNextDirection();
				}
			}
		}
		
		float dt = Time.deltaTime;
		FishBehavior synch_fish = null;
		// Only the first waiting creature in the order fish1, fish2, scat, turtle, medusa is
		// handled each frame. If the shark was hunting the fish that is now waiting, the hunt is
		// dropped by setting 99.
		if (m5B_fish1.IsWait()) {
			synch_fish = m5B_fish1;
			if (shark_targ == 1) {
				shark_targ = 99;
			}
		} else if (m5B_fish2.IsWait()) {
			synch_fish = m5B_fish2;
			if (shark_targ == 2) {
				shark_targ = 99;
			}
		} else if (m5B_scat.IsWait()) {
			synch_fish = m5B_scat;
		} else if (m5B_turtle.IsWait()) {
			synch_fish = m5B_turtle;
		} else if (m5B_medusa.IsWait()) {
			synch_fish = m5B_medusa;
		}
		
		if (synch_fish != null) {
			// якщо заспавнилась черепаха з іншого боку екрану, що інша риба, то повннен бути напрямок проплівання такий, щоб вони не зіштовх
			int nFishAtEchelone = 0;
			float ndir = 0f;
			// Counts the creatures on screen (pos.x above −555) in the same echelone as the
			// waiting one; ndir keeps the direction of the last one counted.
			if (m5B_fish1.pos.x > -555f && synch_fish.echelone == m5B_fish1.echelone) {
				nFishAtEchelone++;
				ndir = m5B_fish1.direction;
			}
			if (m5B_fish2.pos.x > -555f && synch_fish.echelone == m5B_fish2.echelone) {
				nFishAtEchelone++;
				ndir = m5B_fish2.direction;
			}
			if (m5B_scat.pos.x > -555f && synch_fish.echelone == m5B_scat.echelone) {
				nFishAtEchelone++;
				ndir = m5B_scat.direction;
			}
			if (m5B_turtle.pos.x > -555f && synch_fish.echelone == m5B_turtle.echelone) {
				nFishAtEchelone++;
				ndir = m5B_turtle.direction;
			}
			if (m5B_medusa.pos.x > -555f && synch_fish.echelone == m5B_medusa.echelone) {
				nFishAtEchelone++;
				ndir = m5B_medusa.direction;
			}
			
			if (nFishAtEchelone < 2) { // если не забита траектория
				// With one other creature in the lane, the waiting one goes the opposite way; with
				// none, ndir is 0 and it keeps its own direction.
				ndir = -ndir;
				if (ndir == 0f)
					ndir = synch_fish.direction;
				synch_fish.SetImmediateDirecton(ndir, synch_fish.echelone);
			} else {
				// A busy lane postpones the start by 0.2–0.9 s with a freshly chosen direction.
				synch_fish.SetNextDirection ();
				synch_fish.tm_wait = Random.Range(0.2f, 0.9f); // короткий пере запуск
			}
		}
		
		if (shark_targ == 0) {
			tm_shark += dt;
			if (tm_shark >= 0f) {
				// Random.Range(1, 3) gives 1 or 2, one of the two swimming fish.
				int myfsh = Random.Range (1, 3);
				Vector2 fpos = myfsh == 1 ? m5B_fish1.pos : m5B_fish2.pos;
				float fdx = myfsh == 1 ? m5B_fish1.vel.x : m5B_fish2.vel.x;
				
				// tx is the fish's x measured along its heading. The shark attacks only when the
				// fish is in the 0.6-wide stretch before the centre that it is moving toward. For
				// example, a fish at x 0.3 moving left gives tx −0.3, which qualifies, and the
				// shark is placed at x 1.3, behind it, 0.2 units higher, moving the same way at
				// speed 1.7. Otherwise the next try comes in 0.2–0.5 s.
				float tx = fpos.x * Mathf.Sign(fdx);
				if (tx > -0.6f && tx < 0f) {
					shark_targ = myfsh;
					m5B_shark.pos = new Vector2(-1.3f * Mathf.Sign(fdx), fpos.y + 0.2f/cam_y);
					m5B_shark.vel0 = new Vector2(1.7f, 0f);
					m5B_shark.vel = m5B_shark.vel0 * Mathf.Sign (fdx);
					m5B_shark.direction = Mathf.Sign(fdx);
					m5B_shark.UpdatePositions();
				} else {
					tm_shark = - Random.Range(0.2f, 0.5f);
				}
			}
		} else {
			if (shark_targ < 9) {
				Vector2 fpos = shark_targ == 1 ? m5B_fish1.pos : m5B_fish2.pos;
				// The gap is turned back into world units. Under 1.6 the shark plays its bite and
				// the target gets Sjebalbistro; the state then becomes 99, so the bite happens
				// only once.
				float ddx = Mathf.Abs(fpos.x - m5B_shark.pos.x) * cam_x;
				if (ddx < 1.6f) {
					m5B_shark.link.animator.Play ("Shark_bite");
					if (shark_targ == 1) {
						m5B_fish1.Sjebalbistro ();
					} else {
						m5B_fish2.Sjebalbistro ();
					}
					shark_targ = 99;
				}
			}
			
			// Once the shark's pos.x drops below −500, the hunt resets and the next try waits
			// 1.2–4.8 s.
			if (m5B_shark.pos.x < -500f) {
				shark_targ = 0;
				tm_shark = - Random.Range(1.2f, 4.8f);
			}
		}
	}
	
	/// <summary>
	/// Same readiness gate as the main menu, but here is_start_atonce is switched on before each
	/// creature is started.
	/// </summary>
	void AnimateMapMenu() {
		if (!is_ifc_initiated) {
			if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMapLine) {
				var theifc = Interface.currentInterface as InterfaceMapLine;
				if (theifc.lifeCounter != null) {
					is_ifc_initiated = true;
					UpdatePositions();
					
					m6B_fish1.is_start_atonce = true;
					m6B_fish1.SetNextDirection();
					m6B_fish2.is_start_atonce = true;
					m6B_fish2.SetNextDirection();
					m6B_medusa.is_start_atonce = true;
					m6B_medusa.SetNextDirection();
				}
			}
		}
	}
	
	void AnimatePauseMenu() {
		float dt = Time.deltaTime;
		if (p_btouch.x < 500f) {
			if (((Vector2)m7L_animal.obj.position - p_btouch).magnitude < 1.2f) {
				m7L_animal.animator.Play ("shrink");
			}
		}
		FishBehavior synchro_fish = null;
		// If both fish qualify in one frame, fish2 wins, and fish1 is handled on a later frame if
		// it still qualifies.
		if (m7B_fish1.pos.x < -500f && m7B_fish1.tm_wait <= 0f) { // отслеживание рыбешек 7-го меню
			synchro_fish = m7B_fish1;
		} 
		if (m7B_fish2.pos.x < -500f && m7B_fish2.tm_wait <= 0f) { // отслеживание рыбешек 7-го меню
			synchro_fish = m7B_fish2;
		}
		
		if (synchro_fish != null) {
			// The new start height is drawn from a lower band (−0.7 to −0.45) or an upper one
			// (0.37 to 0.86), chosen 50/50, so the fish pass above or below the creature sitting
			// at −0.25.
			int xtt = Random.Range(0, 2);
			var vtt = new Vector2[] {
				new Vector2(-0.7f, -0.45f), new Vector2(0.37f, 0.86f),
			};
			
			float damtop = Random.Range(vtt[xtt].x, vtt[xtt].y);
			synchro_fish.pos0 = new Vector2(synchro_fish.pos0.x, damtop);
			synchro_fish.pos = synchro_fish.pos0;
		}

		// When the look time ends, an eye with a negative t_direction.x is sent toward the back
		// label, and any other toward the accept label.
		if (m7_animal_eye.tm_look <= 0f) {
			InterfacePauseMenu itc = Interface.currentInterface as InterfacePauseMenu;
			if (m7_animal_eye.t_direction.x < 0f) {
				m7_animal_eye.MakeDirection(itc.backLabe.transform.position);
			} else {
				m7_animal_eye.MakeDirection(itc.acceptLabe.transform.position);
			}
		}
		// The bob works like the game screen: 0.23 units at rate 0.6, with a jittered phase.
		tm_hover1 += dt * Random.Range(0.8f, 1f);
		m7L_animal.obj.localPosition = m7L_animal.f_pos + new Vector3(0, Mathf.Sin(tm_hover1 * 0.6f) * 0.23f, 0f);
	}
	
	void AnimateProfileMenu() {
	}
	
	void AnimateSettingsMenu() {
		float dt = Time.deltaTime;
		tm_bubblegen -= dt;
		// Settings overwrite the touch from Update with one that ended this frame, so the toggles
		// fire on release and not on press.
		p_btouch = Vector2.one * 555f;
		foreach (TouchInfo info in Control.touches) {
			if (info.state == TouchState.End) {
				p_btouch = MainCamera.mainCamera.ScreenToWorldPoint(info.screenPosition);
				break;
			}
		}
		if (p_btouch.x < 500f) {
			InterfaceSettings itc = null;
			if (Interface.currentInterface != null && Interface.currentInterface is InterfaceSettings) {
				itc = Interface.currentInterface as InterfaceSettings;
				if (((Vector2)m9_l_sound.obj.position - p_btouch).magnitude < 1.2f) {
					itc.SwitchSoundSetting();
				}
				if (((Vector2)m9_l_music.obj.position - p_btouch).magnitude < 1.2f) {
					itc.SwitchMusicSetting();
				}
			}
		}
		// The on or off clip starts only when the animator is in the opposite steady "_life"
		// state. A change made during a transition waits until that state is reached, and is_music
		// or is_snd is updated only when the clip actually starts.
		if (is_music != Settings.MusicEnabled) {
			if (Settings.MusicEnabled && m9_l_music.animator.GetCurrentAnimatorStateInfo (0).IsName ("body_off_life")) {
				m9_l_music.animator.Play("body_on");
				is_music = Settings.MusicEnabled;
				Debug.Log ("play");
			} else {
				if (!Settings.MusicEnabled && m9_l_music.animator.GetCurrentAnimatorStateInfo (0).IsName ("body_on_life")) {
					m9_l_music.animator.Play("body_off");
					is_music = Settings.MusicEnabled;
				}
			}
		}
		if (is_snd != Settings.SoundEnabled) {
			if (Settings.SoundEnabled && m9_l_sound.animator.GetCurrentAnimatorStateInfo(0).IsName("Turtle_sound_off_life")) {
				m9_l_sound.animator.Play ("Turtle_sound_on");
				is_snd = Settings.SoundEnabled;
			} else {
				if (!Settings.SoundEnabled && m9_l_sound.animator.GetCurrentAnimatorStateInfo(0).IsName("Turtle_sound_on_life")) {
					m9_l_sound.animator.Play ("Turtle_sound_off");
					is_snd = Settings.SoundEnabled;
				}
			}
		}
		
		// Every 0.3–1.8 s, one of the two creatures is picked 50/50, and a small bubble rises
		// beside it only if its setting is off.
		if (tm_bubblegen <= 0f) {
			tm_bubblegen = Random.Range(0.3f, 1.8f);
			if (Random.value < 0.5f) {
				if (!is_music) {
					SeaBubbles.MakeElement(m9_l_music.obj.position + new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.1f, 0.2f), 0f), Random.Range(0.07f, 0.14f));
				}
			} else {
				if (!is_snd) {
					SeaBubbles.MakeElement(m9_l_sound.obj.position + new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.1f, 0.2f), 0f), Random.Range(0.07f, 0.14f));
				}
			}
		}
	}
	
	void AnimateWinMenu() {
		// A tap within 1.2 world units of the horse or the octopus makes it shrink.
		if (p_btouch.x < 500f) {
			if (((Vector2)m10_l_horse.obj.position - p_btouch).magnitude < 1.2f) {
				m10_l_horse.animator.Play ("shrink");
			}
			if (((Vector2)m10_l_octopus.obj.position - p_btouch).magnitude < 1.2f) {
				m10_l_octopus.animator.Play ("shrink");
			}
		}
	}
	
	/* Функции для поиска границ */
	Vector2[] BordersMainMenu() {
		// Returns two y-bands as fractions of the interface camera's half height: one between the
		// map-line label (+0.8) and the life counter (−0.9), the other between the decor label
		// (+0.6) and the two-players label (−0.8). Before the life counter exists, the fixed
		// fallback bands below are used.
		float _cam_y = InterfaceCamera.instance.camera.orthographicSize;
		InterfaceMainMenu itc = Interface.currentInterface as InterfaceMainMenu;
		if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMainMenu) {
			if (itc.lifeCounter != null) {
				float top = itc.lifeCounter.transform.position.y - 0.9f;
				float bot = itc.lb_mapsLine.transform.position.y + 0.8f;
				float bot2 = itc.twoPlayers.transform.position.y - 0.8f;
				float top2 = itc.decorLabel.transform.position.y + 0.6f;
				return new Vector2[] {
					new Vector2(bot, top)/_cam_y,
					new Vector2(top2, bot2)/_cam_y
				};
			}
		}
		return new Vector2[] { new Vector2(0.4f, 0.7f), new Vector2(-0.7f, 0.4f) };
	}
	/// <summary>
	/// Same scheme as BordersMainMenu, measured from the map-line screen's labels.
	/// </summary>
	Vector2[] BordersMapLine() {
		float _cam_y = InterfaceCamera.instance.camera.orthographicSize;
		InterfaceMapLine itc = Interface.currentInterface as InterfaceMapLine;
		if (Interface.currentInterface != null && Interface.currentInterface is InterfaceMapLine) {
			if (itc.lifeCounter != null) {
				float top = itc.lifeCounter.transform.position.y - 0.9f;
				float bot = LabelBehaviour.instance.mainLabel.transform.position.y + 0.8f;
				float bot2 = itc.lb_bet.transform.position.y - 0.8f;
				float top2 = itc.lb_back.transform.position.y + 0.6f;
				return new Vector2[] {
					new Vector2(bot, top)/_cam_y,
					new Vector2(top2, bot2)/_cam_y
				};
			}
		}
		return new Vector2[] { new Vector2(0.4f, 0.7f), new Vector2(-0.7f, 0.4f) };
	}
	#endregion

	/// <summary>
	/// Clears the static friends-board callback so it no longer refers to this object, and removes
	/// the bubbles created in Awake.
	/// </summary>
	void OnDestroy() {
		InterfaceFriends.tBoardHide_animation = null;
		SeaBubbles.Remove ();
	}
}
