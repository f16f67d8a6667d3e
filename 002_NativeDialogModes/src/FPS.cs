using UnityEngine;
 
public class FPS : MonoBehaviour 
{
	private static FPS instance;

	private float timeA;							//Used to drive whether or not frames should be counted in or out.
	private int fps;								//Frame Count
	private int lastFPS;							//LastFPSCount
	public GUIStyle textStyle;				//Allows us to use custom fonts for our FPS display
 
	//Instantiate our instancing engine
	void Awake()
	{
        // Only this duplicate component is destroyed, not its GameObject.
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
	}

	// Use this for initialization
	void Start () 
	{
		timeA = Time.timeSinceLevelLoad; //Kickstart timeA with the current times
		textStyle.fontSize = 40;
		// Keeps the overlay alive across scene loads.
		DontDestroyOnLoad(this); 
	}
	 
	// Update is called once per frame
	void Update () 
	{
		//Check to see if a second has elapsed, if not count the frame, otherwise do other stuff.
		if(Time.timeSinceLevelLoad - timeA <= 1)
		{
			fps++;
		}
		else
		{
			// The +1 counts the current frame, which ends the one-second window.
			lastFPS = fps + 1;
			timeA = Time.timeSinceLevelLoad;
			fps = 0;
		}
	}
	
	void OnGUI()
	{      
		GUI.Label(new Rect(10, 10, 50, 50), lastFPS.ToString(), textStyle);
    }
}
