/*
 * Keeps a table of eight touch slots, refreshed once per frame from device touches when touch
 * control applies and touches exist, and otherwise from the mouse (slot id 0) and the left Control
 * key (id 1, a fixed touch at screen centre). Update frees slots that ended on the previous frame,
 * then begins, moves or ends slots by finger id, and then gathers up to four occupied slots into
 * activeTouches. Other code reads the static fields, so Awake must run first because it allocates
 * the table.
 */
using UnityEngine;
 
public class Control : MonoBehaviour 
{
	public static float cameraHeight = 7.68f;
	
	public static int touchCount=8;
	
	public static TouchInfo[] touches;

	public static int activeTouchCount = 0;
	public static TouchInfo[] activeTouches = new TouchInfo[4];
	
	/// <summary>
	/// Pixel-to-world offset: with 1024x768 and cameraHeight 7.68 this is (10.24, 7.68), half the
	/// visible world width and height.
	/// </summary>
	public static Vector2 worldSpace = new Vector2(Screen.width, Screen.height) * (Control.cameraHeight / Screen.height);
	
	private static bool useTouchControl;
	private static float screenSize = Screen.height;
	private static Vector2 screen = new Vector2(Screen.width, Screen.height);
	
	public static Vector2 mousePosition;
	
	private static TouchState ctrlState = TouchState.None;
	
	void Awake ()
	{
		screenSize = Screen.height;
		worldSpace = new Vector2(Screen.width, Screen.height) * (Control.cameraHeight / Screen.height);
		screen = new Vector2(Screen.width, Screen.height);
		
		Control.touches = new TouchInfo[Control.touchCount];
		
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			// An id of -1 marks a free slot, which is what AddTouch searches for.
			Control.touches[i].id = -1;
			Control.touches[i].state = TouchState.None;
		}
		
		useTouchControl = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
	
	private void FindActiveTouches ()
	{
		// Scans slots in order and keeps at most four because activeTouches has length 4. Entries
		// past activeTouchCount keep values from earlier frames.
		Control.activeTouchCount = 0;
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			if ( Control.touches[i].id >= 0 )
			{
				Control.activeTouches[Control.activeTouchCount] = Control.touches[i];
				Control.activeTouchCount++;
				
				if ( Control.activeTouchCount >= 4 )
				{
					break;
				}
			}
		}
	}
	
	private Vector2 FindCoords ( Vector2 touchPosition )
	{
		// Maps pixels to world units with the screen centre at the origin. At 1024x768, pixel
		// (512,384) becomes (0,0) and (1024,768) becomes (10.24,7.68).
		return Control.cameraHeight * 2f / screenSize * touchPosition - worldSpace;
	}
	
	private void ClearTouches ()
	{
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			// Ended slots are freed at the start of the next Update, so readers see the End state
			// until then.
			if ( Control.touches[i].state == TouchState.End )
			{
				Control.touches[i].id = -1;
				Control.touches[i].state = TouchState.None;
			}
		}
	}
	
	private void AddTouch ( int id, Vector2 position )
	{
		// The first free slot is taken. If all eight are busy the touch is dropped, and later
		// updates for that id match no slot and do nothing.
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			if ( Control.touches[i].id == -1 )
			{
				Control.touches[i].id = id;
				Control.touches[i].state = TouchState.Begin;
				Control.touches[i].position = FindCoords(position);
				// Both positions start equal, so the first movement delta is zero.
				Control.touches[i].previosPosition = FindCoords(position);
				Control.touches[i].screenPosition = position;
				
				break;
			}
		}
	}
	
	private void UpdateTouch(int id, Vector2 position)
	{
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			if ( Control.touches[i].id == id )
			{
				Control.touches[i].state = TouchState.Touch;
				// The previous position is last frame's world position, so position minus
				// previosPosition is the movement per frame.
				Control.touches[i].previosPosition = Control.touches[i].position;
				Control.touches[i].position = FindCoords(position);
				Control.touches[i].screenPosition = position;
		
				break;
			}
		}
	}
	
	private void EndTouch(int id, Vector2 position)
	{
		for ( int i = 0; i < Control.touchCount; ++i )
		{
			if ( Control.touches[i].id == id )
			{
				Control.touches[i].state = TouchState.End;
				Control.touches[i].previosPosition = Control.touches[i].position;
				Control.touches[i].position = FindCoords(position);
				Control.touches[i].screenPosition = position;
				
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		ClearTouches();
		
		if ( useTouchControl && Input.touchCount > 0 )
		{
			for ( int i = 0; i < Input.touchCount; ++i )
			{
				switch ( Input.touches[i].phase )
				{
				case TouchPhase.Began:
					AddTouch(Input.touches[i].fingerId, Input.touches[i].position);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					UpdateTouch(Input.touches[i].fingerId, Input.touches[i].position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					EndTouch(Input.touches[i].fingerId, Input.touches[i].position);
					break;
				}
			}
		}
		else
		{
			// Down is tested before Up, so only one of the three calls runs per frame.
			if ( Input.GetMouseButtonDown(0) )
			{
				AddTouch(0, Input.mousePosition);
			}
			else if ( Input.GetMouseButtonUp(0) )
			{
				EndTouch(0, Input.mousePosition);
			}
			else if ( Input.GetMouseButton(0) )
			{
				UpdateTouch(0, Input.mousePosition);
			}
			
			// Holding the key walks ctrlState from None to Begin and then to Touch over two
			// frames. Releasing it after Touch ends slot 1, and the next frame resets the state to
			// None.
			if ( Input.GetKey(KeyCode.LeftControl) )
			{
				if ( ctrlState == TouchState.None )
				{
					ctrlState = TouchState.Begin;
					AddTouch(1, screen * 0.5f);
				}
				else if ( ctrlState == TouchState.Begin )
				{
					ctrlState = TouchState.Touch;
					UpdateTouch(1, screen * 0.5f);
				}
			}
			else if ( ctrlState == TouchState.Touch )
			{
				ctrlState = TouchState.End;
				EndTouch(1, screen * 0.5f);
			}
			else if ( ctrlState == TouchState.End )
			{
				ctrlState = TouchState.None;
			}
		}
		
		FindActiveTouches();
	}
}
