/*
 * Turns the current player's touch input into checker shots: each frame Update asks the player for
 * input through playerTouch, and on a touch Begin TryToHit picks the nearest own checker and
 * SetShiftPosition adjusts the camera. While the touch is held, CatchTouch sets up the selector,
 * sling and arrow once, and FindSpringPosition clamps and draws the pull vector. On End the
 * checker is pushed with that vector if the pull was long enough, and FreeTouch clears the
 * selection. The static instance, tm_hang and dh_pos let other code read the aiming state.
 */
using UnityEngine;

/// <summary>
/// Контроллер касаний. Управляет действиями игрока. Запускает шашки в полет
/// </summary>
public class TouchController : MonoBehaviour
{
	public const float max_spring_power = 1.5f;
	public const float min_spring_power = 0.4f;
	
	/// <summary>
	/// Assigned in Start, so IsCheckerSelected returns false until this component has started.
	/// </summary>
	private static TouchController instance;
	public static bool IsCheckerSelected
	{
		get
		{
			if (instance != null)
			{
				return instance.selectedChecker != null;
			}
			return false;
		}
	}

	public Checker selectedChecker;
	private Sprite chk_selector;
	
	private Sling sling;
	private Vector2 startPosition;
	private Vector2 springVector;
	
	private GameObject arrowPivot;
	private Sprite arrow;
	
	private bool is_aim_active;
	/// <summary>
	/// Seconds the current touch has been held since Begin; aiming starts only after it passes
	/// tm0_hang (0.12 s) and dh_pos passes dh0_pos (0.012 units).
	/// </summary>
	public static float tm_hang;
	/// <summary>
	/// Touch point from the previous frame, used to add up the distance moved into dh_pos.
	/// </summary>
	private Vector2 h0_pos;
	public static float dh_pos;
	private float tm0_hang = 0.12f;
	private float dh0_pos = 0.012f;

	void Start()
	{
		instance = this;
		
		chk_selector = Sprite.Create(transform, new Vector3(0, 30, -0.1f), Vector2.one, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		sling = Utils.Create<Sling>(transform, new Vector3(0, 30, -0.1f), "sling");
		arrowPivot = Utils.CreateGameObject(transform, new Vector3(0, 30, -0.3f), "arrow_pivot");
		arrow = Sprite.Create(arrowPivot.transform, new Vector3(-0.5f, -0.5f, 0), Vector2.one * 0.34f, new Material(Resources.Load("Materials/arrow") as Material), "sprite");
		arrow.SetPivot(0.1f, 0.1f);
	}
	
	
	/// <summary>
	/// Computes the pull from startPosition to the touch and clamps its length to max_spring_power.
	/// Example: start (0,0) and touch (3,4) give length 5, scaled by 0.3 to (0.9,1.2); the sling
	/// scale becomes (0.2, 1.5), the arrow scale 1.2, and makeSpring gets 1 - 0.7 = 0.3.
	/// </summary>
	void FindSpringPosition(Vector3 touchPoint) 
	{
		springVector = (Vector2)touchPoint - startPosition;
		float magnitude = springVector.magnitude;
		if (magnitude > max_spring_power)
		{
			springVector *= max_spring_power / magnitude;
			magnitude = max_spring_power;
		}

		// The clamped point, not the raw touch, is what moves the selector and the checker's
		// spring.
		touchPoint = springVector + startPosition;
		
		float springAngle = -Utils.GetAngle(springVector);

		// For an instant AI turn only springVector is computed, which the End branch of Update
		// still uses for Push; all visuals are skipped.
		if (GmMaster.CurrentPlayer != null && GmMaster.CurrentPlayer.type == PlayerType.AI && Cyborg.is_instant_turn) return;

		sling.slingTransform.eulerAngles = new Vector3(0, 0, springAngle);
		sling.slingTransform.localScale = new Vector3(1.1f - magnitude * 0.6f, magnitude, 1);
		
		// The arrow is shrunk to 0.0001 on Begin and only grows here once the hold time has
		// passed, so quick taps show no arrow.
		if (tm_hang > tm0_hang)
		{
			arrowPivot.transform.eulerAngles = new Vector3(0, 0, springAngle + 45);
			arrow.transform.localScale = new Vector3(magnitude * 0.6f + 0.3f, magnitude * 0.6f + 0.3f, magnitude * 0.6f + 0.3f);
		}
		
		selectedChecker.makeSpring(touchPoint, 1f - (magnitude / max_spring_power * 0.7f));
		chk_selector.transform.localPosition = new Vector3(touchPoint.x, touchPoint.y, -0.1f);
	}
	
	/// <summary>
	/// Per axis, a checker beyond ±borderRanges moves the camera by 0.7 × overshoot and gives a
	/// zoom candidate of 3.8 × |overshoot|. The larger candidate × 0.046 becomes additionalScale.
	/// Example: borderRanges.x 2 and checker x 3 give shift 0.7 and scale 0.1748.
	/// </summary>
	private void SetShiftPosition()
	{
		float xShift = 0;
		if (selectedChecker.transform.localPosition.x < -MainCamera.borderRanges.x)
		{
			MainCamera.additionalShift.x = (selectedChecker.transform.localPosition.x + MainCamera.borderRanges.x)*0.7f;
			xShift = -(selectedChecker.transform.localPosition.x + MainCamera.borderRanges.x)*3.8f;
		}
		else if (selectedChecker.transform.localPosition.x > MainCamera.borderRanges.x)
		{
			MainCamera.additionalShift.x = (selectedChecker.transform.localPosition.x - MainCamera.borderRanges.x)*0.7f;
			xShift = (selectedChecker.transform.localPosition.x - MainCamera.borderRanges.x)*3.8f;
		}
		else
		{
			MainCamera.additionalShift.x = 0;
		}
		float yShift = 0;
		if (selectedChecker.transform.localPosition.y < -MainCamera.borderRanges.y)
		{
			MainCamera.additionalShift.y = (selectedChecker.transform.localPosition.y + MainCamera.borderRanges.y)*0.7f;
			yShift = -(selectedChecker.transform.localPosition.y + MainCamera.borderRanges.y)*3.8f;
		}
		else if (selectedChecker.transform.localPosition.y > MainCamera.borderRanges.y)
		{
			MainCamera.additionalShift.y = (selectedChecker.transform.localPosition.y - MainCamera.borderRanges.y)*0.7f;
			yShift = (selectedChecker.transform.localPosition.y - MainCamera.borderRanges.y)*3.8f;
		}
		else
		{
			MainCamera.additionalShift.y = 0;
		}

		if (xShift > yShift)
		{
			MainCamera.additionalScale = xShift*0.046f;
		} else {
			MainCamera.additionalScale = yShift*0.046f;
		}
	}
	
	/// <summary>
	/// Picks the current player's checker whose world position is nearest the touch and strictly
	/// within 1.2 units. Checkers whose createAnimation time is not near zero are skipped. On a
	/// hit, startPosition takes the checker's local position.
	/// </summary>
	private bool TryToHit(Vector2 touchPosition)
	{
		float maxDistance = 1.2f;
		float minDistance = maxDistance;
		
		Checker[] checkers = CheckManager.checkers;
		PlayerInfo currentPlayer = GmMaster.CurrentPlayer;
		
		if (checkers != null)
		{
			for(int i = 0; i < checkers.Length; i++)
			{
				Checker checker = checkers[i];

				if (checker != null && checker.player == currentPlayer)
				{
					float animated = 0;
					if (checker.animation != null && checker.animation["createAnimation"] != null) animated = Mathf.Abs(checker.animation["createAnimation"].time);
					if (animated < 0.001f)
					{
						Vector2 chkPosition = checker.transform.position;
						float distance = (touchPosition - chkPosition).magnitude;
						
						if (distance < minDistance)
						{
							minDistance = distance;
							selectedChecker = checker;
						}
					}
				}
			}
		}
		if (selectedChecker != null) 
		{
			startPosition = selectedChecker.transform.localPosition;
			
			// When Cyborg.NoSlice() is true, the selector and sling are hidden and the camera
			// shift is reset instead of playing the touch sound.
			if (!Cyborg.NoSlice())
			{
				SoundEffects.touchStart.Play(0.5f);
			} else {
				chk_selector.gameObject.SetActive(false);
				sling.enabled = false;
				MainCamera.additionalShift = new Vector2(0, 0);
			}

			return true;
		}
		selectedChecker = null;
		
		chk_selector.gameObject.SetActive(false);
		sling.enabled = false;
		return false;
	}
	
	/// <summary>
	/// Runs once per aim, guarded by is_aim_active. It colours the selector, sling and arrow from
	/// the checker, places them at the checker and hides the real checker.
	/// </summary>
	private void CatchTouch()
	{
		if (!is_aim_active)
		{
			if (!Cyborg.NoSlice())
			{
				chk_selector.gameObject.SetActive(true);
				chk_selector.SetColor(selectedChecker.color);
				chk_selector.transform.localScale = Vector3.one * (selectedChecker.size * 0.25f + 0.25f) * 0.7f;
				
				sling.SetColor(selectedChecker.color);
				sling.enabled = true;
				sling.slingTransform.localPosition = selectedChecker.transform.localPosition;
				
				arrow.SetColor(new Color(selectedChecker.color.r, selectedChecker.color.g, selectedChecker.color.b));
				arrow.visible = true;
				arrowPivot.transform.localPosition = selectedChecker.transform.localPosition + new Vector3(0, 0, -1);
				
				selectedChecker.visible = false;
			}
			is_aim_active = true;
		}
	}
	
	/// <summary>
	/// Parks the selector and sling at y = 100, lets the checker release its spring and resets the
	/// aiming state. With no selection it does nothing.
	/// </summary>
	public void FreeTouch()
	{
		if (selectedChecker != null)
		{
			chk_selector.transform.localPosition = new Vector3(0, 100, 0);
			sling.transform.localPosition = new Vector3(0, 100, 0);
			arrow.visible = false;
			
			selectedChecker.releaseSpring();
			
			selectedChecker = null;
			MainCamera.needScale = false;
			is_aim_active = false;
		}
	}
	
	void Update()
	{
		PlayerInfo player = GmMaster.CurrentPlayer;

		// Touch is allowed on the game or demo interface, or whenever the current player is AI.
		bool canTouch = (Interface.currentInterface != null && Interface.currentInterface is InterfaceGame) || Interface.currentInterface is InterfaceDemo || (player != null && player.type == PlayerType.AI);
		
		// Any selection held while the game leaves readyToMove or an interface switch is pending
		// gets released.
		if (GmMaster.State != GameState.readyToMove || player == null || Interface.comingInterface != null || !canTouch)
		{
			if (selectedChecker != null)
				FreeTouch();
			return;
		}
		
		bool isActive = false;
		TouchState state = TouchState.None;
		Vector2 touchPoint = new Vector2 (0, 0);
		
		player.dtm_turns += Time.deltaTime;
		player.tm_turns += Time.deltaTime;

		// The player object fills in activity, touch phase and point, so human and AI players go
		// through the same path.
		player.playerTouch(ref isActive, ref state, ref touchPoint); // Get user input!
		
		if (isActive)
		{
			if (state == TouchState.Begin && TryToHit(touchPoint)) 
			{
				tm_hang = 0f;
				h0_pos = touchPoint;
				dh_pos = 0f;
				
				arrow.transform.localScale = Vector3.one * 0.0001f;
				SetShiftPosition();
			}

			if (state == TouchState.Touch && selectedChecker != null) 
			{
				tm_hang += Time.deltaTime;
				dh_pos += (h0_pos - touchPoint).magnitude;
				h0_pos = touchPoint;
				Vector3 mousePosition = touchPoint;
				// Both the hold time and the drag distance must exceed their thresholds, so a
				// brief or motionless touch never enters aiming.
				if (tm_hang > tm0_hang && dh_pos > dh0_pos) {
					if (!is_aim_active)
					{
						CatchTouch();
					}
					FindSpringPosition(mousePosition);
				}
				if (GmMaster.CurrentPlayer == null || GmMaster.CurrentPlayer.type != PlayerType.AI || !Cyborg.is_instant_turn){
					// On a landscape screen a touch beyond ±3.8 on y asks the camera to scale, on
					// a portrait screen one beyond ±3.8 on x.
					if (Screen.width > Screen.height) 
					{
						if (mousePosition.y < -3.8f) {
							MainCamera.needScale = true;
						}
						if (mousePosition.y > 3.8f) {
							MainCamera.needScale = true;
						}
					} else {
						if (mousePosition.x < -3.8f) {
							MainCamera.needScale = true;
						}
						if (mousePosition.x > 3.8f) {
							MainCamera.needScale = true;
						}
					}
				}
			}
			
			if (state == TouchState.End)
			{
				// When more time than dtm_turn_sub has passed since the last End, tm_turns is
				// reduced by dtm_turn_sub; dtm_turns restarts at every End.
				if (player.dtm_turns > player.dtm_turn_sub)
				{
					player.tm_turns -= player.dtm_turn_sub;
				}
				player.dtm_turns = 0f;

				if (selectedChecker != null)
				{
					Vector3 mousePosition = touchPoint;
					FindSpringPosition(mousePosition);
				
					// A push needs a pull longer than 0.4 units (0.4² = 0.16) plus the hold and
					// drag thresholds; otherwise the touch is only released.
					if (springVector.sqrMagnitude > 0.16f && tm_hang > tm0_hang && dh_pos > dh0_pos) 
					{
						selectedChecker.Push(springVector);
						GmMaster.WaitTurnEnding();
						SoundEffects.touchEnd.Play(1f);
					} 

					FreeTouch();	
				}
			}
		}
	}
}
