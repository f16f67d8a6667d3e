/*
 * Draws a spinner of eight dots that grow in one after another, cycle while shown and shrink away,
 * then destroys itself. Showing(true) creates it on demand and restarts the intro; Showing(false)
 * starts the outro, with the timing kept in static fields shared across instances.
 */
using UnityEngine;

class HoverInterface : MonoBehaviour
{
	public static HoverInterface instance;
	
	private const float TURN_TIME = 20; 
	private const float MAX_ANIMATION_TIME = 0.7f;
	
	private Sprite[] sprite;
	private Transform rotation;
	static float startAnimation; static float endAnimation = MAX_ANIMATION_TIME-0.01f; 
	static float maxTime = TURN_TIME; static float timer = TURN_TIME; static bool showed;
	public bool is_ingame_only = false;
	
	void Awake()
	{
		instance = this;
		gameObject.layer = 8;
		
		ButtonCollider this_button = ButtonCollider.AddToObject(gameObject, new Vector3(10, 10, 1));
		
		this_button.transform.parent = transform;
		this_button.transform.position = new Vector3(0, 0, -3);
		
		GameObject obj = new GameObject();
		obj.name = "rotator";
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.layer = 8;
		rotation = obj.transform;
		
		sprite = new Sprite[8];
		for (int i = 0; i < 8; i++){
			Material mat = new Material((Material)Resources.Load("Materials/checker") as Material);
			mat.color = Color.white;
			// Dots sit 1.5 units from the centre every 45 degrees, starting at zero scale.
			sprite[i] = Sprite.Create(rotation.transform, Quaternion.Euler(0, 0, (i)*45)*new Vector3(0, 0.5f, -0.2f)*3, Vector2.one*0.25f*3, mat, "sprite");
			sprite[i].transform.localScale = Vector3.zero;
		}
	}

	public static void Showing(bool show)
	{
		if (show)
		{
			if (instance == null)
			{
				Utils.Create<HoverInterface>(null, "HoverInterface");
			}
			timer = 0;
			startAnimation = 0;
			showed = true;
		}
		else if (showed)
		{
			showed = false;
			// The outro skips ahead by the loop's progress: timer 5 gives 5/20*0.7 = 0.175 s
			// already elapsed.
			endAnimation = timer/maxTime*MAX_ANIMATION_TIME;
			timer = maxTime;
			if (endAnimation < 0) endAnimation = 0.001f;
		}
	}
	
	
	int labelTimer;
	void Update()
	{
		if (showed)
		{
			if (startAnimation < MAX_ANIMATION_TIME)
			{
				startAnimation += Time.deltaTime;
				if (startAnimation > MAX_ANIMATION_TIME) startAnimation = MAX_ANIMATION_TIME;
				rotation.transform.localRotation = Quaternion.Euler(0, 0, -startAnimation/MAX_ANIMATION_TIME*360 - 22.5f);
				for (int i = 0; i < 8; i++){
					// Each dot starts growing one eighth of the intro after the previous one; C#'s
					// % keeps the sign, so dots not yet due get negative t and stay at 0.
					float t = (startAnimation/MAX_ANIMATION_TIME*8 - i + 1.0f/6f)%8;
					if (t > 6) t = 8.16666666f - t - 1;
					if (t > 1) t = 1;
					sprite[i].transform.localScale = Vector3.one*Mathf.Max(t, 0);
				}
			}
			else if (timer < maxTime)
			{
				timer += Time.deltaTime;
				// Wrapping at maxTime/2 keeps timer below maxTime, so the loop runs until
				// Showing(false).
				if (timer > maxTime/2) timer = 0;
				for (int i = 0; i < 8; i++){
					float t = (maxTime-timer-(7-i))%8;
					if (t > 6)
					{
						t = 8.16666666f - t - 1;
						if (t > 1) t = 1;
					}
					else
					{
						t *= 4;
						if (t > 1) t = 1;
					}
					sprite[i].transform.localScale = Vector3.one*Mathf.Max(t, 0);
				}
				
				// Turns 45 degrees, one dot step, per second.
				rotation.transform.localRotation = Quaternion.Euler(0, 0, -timer*45 - 90 - 22.5f);
			}
		}
		else
		{
			if (endAnimation < MAX_ANIMATION_TIME)
			{
				endAnimation += Time.deltaTime;
				if (endAnimation > MAX_ANIMATION_TIME) endAnimation = MAX_ANIMATION_TIME;
				for (int i = 0; i < 8; i++){
					float t = (1.0f - endAnimation/MAX_ANIMATION_TIME)*8 - (7-i);
					if (t > 1) t = 1;
					sprite[i].transform.localScale = Vector3.one*Mathf.Max(t, 0);
					// The clamp makes dot 7's t exactly 0 on the last outro frame, which destroys
					// the spinner; Unity then reports instance as null, so Showing(true) builds a
					// new one.
					if (t == 0) Destroy(instance.gameObject);
				}
				rotation.transform.localRotation = Quaternion.Euler(0, 0, -endAnimation/MAX_ANIMATION_TIME*360 + 45);
			}
		}
	}
}
