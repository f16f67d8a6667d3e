/*
 * Plays the training demo: a finger sprite, a fake own checker at (0,-2.2) and a fake enemy at
 * (0,2.2) are built in Start, and trainingAnimation is played. Every Update, the world position of
 * touchFakeController, a child of the finger, is treated as a touch and drives the sling, arrow
 * and selection scale. Between 2.5 and 5 s of the clip these aiming visuals sit on the fake
 * checker; otherwise they are parked at y = 30. OnCollision starts a short pulse of the back
 * sprites, and StartTrainingGame stops the demo and starts the training game.
 */
using UnityEngine;

/// <summary>
/// Контроллер показа шашки с пражием и остановкой. 
/// Строит анимацию показа удара
/// Переключение и обновление интерфейса во время показа отдельной реплики
/// </summary>
public class TrainingFinger : MonoBehaviour
{
	private const float max_spring_power = 1.5f;
	
	public Color checkerColor = Color.white;
	public Color enemyColor = Color.white;
	
	/// <summary>
	/// Static, so once StartTrainingGame clears it the value stays false for later instances too.
	/// </summary>
	public static bool firstTrainingShow = true;
	
	private Sprite finger;
	private Sling sling;
	
	private GameObject touchFakeController;
	private Vector2 springVector;
	
	private GameObject arrowPivot;
	private Sprite arrow;
	
	private Sprite fakeChecker;
	private Sprite fakeEnemy;

	private bool showTouchArrow = false;
	
	private Sprite selectionSprite;

	public bool showed = false;
	
	void Start()
	{
		finger = Sprite.Create(transform, new Vector2(1, 5) * 1.2f, Resources.Load("Materials/finger") as Material, "sprite");
		finger.SetPivot(0.5f, 0.9f);
		finger.gameObject.name = "finger";
		
		// Sits at the finger's pivot, so its world position is the simulated touch point.
		touchFakeController = new GameObject("touch_controller");
		touchFakeController.transform.parent = finger.transform;
		touchFakeController.transform.localPosition = new Vector3(0, 0, 0);
		
		selectionSprite = Sprite.Create(transform, new Vector3(0, -2.2f, -0.2f), Vector2.one * 0.75f * 0.7f, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		selectionSprite.gameObject.name = "select_checker";
		selectionSprite.SetColor(new Color(checkerColor.r, checkerColor.g, checkerColor.b));
		
		fakeChecker = Sprite.Create(transform, new Vector3(0, -2.2f, -0.2f), Vector2.one * 0.75f * 0.7f, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		fakeChecker.gameObject.name = "fake_checker";
		fakeChecker.SetColor(checkerColor);
		
		// Child placed 0.2 behind the fake checker; it is scaled and faded to pulse on a
		// collision, as is fakeEnemyBack.
		fakeCheckerBack = Sprite.Create(fakeChecker.transform, new Vector3(0, 0, 0.2f), Vector2.one * 0.75f * 0.7f, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		fakeCheckerBack.gameObject.name = "fake_checker";
		fakeCheckerBack.SetColor(checkerColor);
		
		fakeEnemy = Sprite.Create(transform, new Vector3(0, 2.2f, -0.2f), Vector2.one * 0.75f * 0.7f, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		fakeEnemy.gameObject.name = "fake_enemy";
		fakeEnemy.SetColor(enemyColor);
		
		fakeEnemyBack = Sprite.Create(fakeEnemy.transform, new Vector3(0, 0, 0.2f), Vector2.one * 0.75f * 0.7f, new Material(Resources.Load("Materials/checker") as Material), "sprite");
		fakeEnemyBack.gameObject.name = "fake_enemy";
		fakeEnemyBack.SetColor(enemyColor);
		
		sling = Utils.Create<Sling>(transform, new Vector3(0, 20.2f, -0.1f), "sling");
		sling.SetColor(checkerColor);
		
		arrowPivot = Utils.CreateGameObject(transform, new Vector3(0, -20.2f, -0.3f), "arrow_pivot");
		arrow = Sprite.Create(arrowPivot.transform, new Vector3(-0.5f, -0.5f, 0), Vector2.one * 0.34f, new Material(Resources.Load("Materials/arrow") as Material), "sprite");
		arrow.SetPivot(0.1f, 0.1f);
		arrow.SetColor(checkerColor);
		
		// The Animation component is added at runtime and the clip starts at once, so showed is
		// true from Start.
		gameObject.AddComponent<Animation>();
		animation.AddClip(Resources.Load("Animations/trainingAnimation") as AnimationClip, "trainingAnimation");
		animation.Play("trainingAnimation");
		showed = true;
	}
	
	void Update()
	{
		FindSpringPosition(touchFakeController.transform.position);
		// The aiming visuals are moved only when the window is entered or left, not every frame.
		if (animation["trainingAnimation"].time > 2.5f && animation["trainingAnimation"].time < 5.0f)
		{
			if (!showTouchArrow)
			{
				showTouchArrow = true;
				arrowPivot.transform.localPosition = new Vector3(0, -2.2f, 0.1f);
				sling.transform.localPosition = new Vector3(0, -2.2f, 0.1f);
				selectionSprite.transform.localPosition = new Vector3(0, -2.2f, 0.1f);
			}
		} else {
			if (showTouchArrow)
			{
				showTouchArrow = false;
				arrowPivot.transform.localPosition = new Vector3(0, 30, -0.1f);
				sling.transform.localPosition = new Vector3(0, 30, -0.1f);
				selectionSprite.transform.localPosition = new Vector3(0, 30, 0.1f);
			}
		}
		// The pulse runs from 0 to 1 over 0.25 s. Example: after 0.125 s the value is 0.5, the
		// scale 1.7 and the alpha 0.25.
		if (collideAnimation < 1)
		{
			collideAnimation += Time.deltaTime * 4;
			if (collideAnimation > 1) collideAnimation = 1;
			
			fakeCheckerBack.transform.localScale = Vector3.one * (1 + collideAnimation * 1.4f);
			fakeEnemyBack.transform.localScale = Vector3.one * (1 + collideAnimation * 1.4f);

			fakeCheckerBack.SetColor(new Color(checkerColor.r, checkerColor.g, checkerColor.b, 0.5f - collideAnimation * 0.5f));
			fakeEnemyBack.SetColor(new Color(enemyColor.r, enemyColor.g, enemyColor.b, 0.5f - collideAnimation * 0.5f));
		}
	}
	
	/// <summary>
	/// Same clamp as the real controller, measured from the fixed point (0,-2.2). Example: finger
	/// at (0,-4.2) gives (0,-2), clamped to (0,-1.5); the arrow scale becomes 1.2 and the selection
	/// scale 0.3.
	/// </summary>
	void FindSpringPosition(Vector3 touchPoint) 
	{
		springVector = (Vector2)touchPoint - (new Vector2(0, -2.2f));
		float magnitude = springVector.magnitude;
		if (magnitude > max_spring_power)
		{
			springVector *= max_spring_power / magnitude;
			magnitude = max_spring_power;
		}

		touchPoint = springVector + new Vector2(0, -2.2f);
		
		float springAngle = -Utils.GetAngle(springVector);
		
		sling.slingTransform.eulerAngles = new Vector3(0, 0, springAngle);
		sling.slingTransform.localScale = new Vector3(1.1f - magnitude * 0.6f, magnitude, 1);
		
		arrowPivot.transform.eulerAngles = new Vector3(0, 0, springAngle + 45);
		arrow.transform.localScale = new Vector3(magnitude * 0.6f + 0.3f, magnitude * 0.6f + 0.3f, magnitude * 0.6f + 0.3f);
		
		selectionSprite.transform.localScale = Vector3.one * (1 - (magnitude / max_spring_power * 0.7f));
	}
	
	/// <summary>
	/// Starts at 1 so no pulse runs until OnCollision sets it to 0.
	/// </summary>
	private float collideAnimation = 1;
	void OnCollision()
	{
		SoundEffects.medium.Play(1f);
		collideAnimation = 0;
	}

	private Sprite fakeCheckerBack;
	private Sprite fakeEnemyBack;
	
	/// <summary>
	/// Stops the demo, marks the first showing as done and hands over to TrainingGame.StartGame.
	/// </summary>
	void StartTrainingGame()
	{
		showed = false;
		firstTrainingShow = false;
		TrainingGame.StartGame();
		animation.Stop();
	}

	/// <summary>
	/// Restarts the demo clip for a repeated showing.
	/// </summary>
	public void Show()
	{
		showed = true;
		animation.Play("trainingAnimation");
	}
}
