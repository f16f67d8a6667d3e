/*
 * Sets up an orthographic camera that draws only layer 8, creating one if the object has none, and
 * keeps screen-to-world values matched to the screen size. Update detects any change in width or
 * height, refreshes worldSpace and the cam_x/cam_y extents, then calls
 * Interface.UpdateInterfaceAspect. FindCoords maps pixels to world units centred on the screen,
 * scaled by this camera's orthographic size.
 */
using UnityEngine;

public class InterfaceCamera : MonoBehaviour 
{
	public const int INTERFACE_LAYER = 8;
	
	public static InterfaceCamera instance;

	public static Vector2 worldSpace = new Vector2(Screen.width, Screen.height) * (Control.cameraHeight / Screen.height);
	
	private readonly Vector3 INTERFACE_CAMERA_POSITION = new Vector3(0f, 0f, -10.0f);
	
	public static float cam_x = 0;			//aspect * cam.orthographicSize
	public static float cam_y = 0;			//cam.orthographicSize
	
	private float cameraHeight = 6.0f;
	
	private static float screenSize = Screen.height;
	
	private int screenWidth;
	private int screenHeight;
	
	void Awake ()
	{
		instance = this;
		
		if ( camera == null )
		{
			gameObject.AddComponent<Camera>();
			
			camera.depth			= 10.0f;
			camera.isOrthoGraphic	= true;
			camera.orthographicSize	= cameraHeight;
			camera.clearFlags		= CameraClearFlags.Nothing;
			camera.nearClipPlane	= 0.5f;
			camera.farClipPlane		= 50;
			camera.cullingMask		= 1 << INTERFACE_LAYER;
			camera.transform.position = INTERFACE_CAMERA_POSITION;
		}
		
		// An existing camera's orthographicSize replaces the 6.0 default here, so FindCoords
		// follows that camera.
		cameraHeight = camera.orthographicSize;
	
		screenSize = Screen.height;
		
		UpdateAspect();
	}
	
	public static void UpdateAspect()
	{
		// Before Awake sets instance, this call does nothing and worldSpace keeps its initializer
		// value, which uses Control.cameraHeight.
		if ( instance != null )
		{
			worldSpace = new Vector2(Screen.width, Screen.height) * (instance.cameraHeight / Screen.height);
			screenSize = Screen.height;
		}
	}
	
	public Vector2 FindCoords ( Vector2 touchPosition )
	{
		return cameraHeight * 2f / screenSize * touchPosition - worldSpace;
	}

	// Update is called once per frame
	void Update () 
	{
		// The size fields start at 0, so the first Update always runs this refresh.
		if ( screenHeight != Screen.height || screenWidth != Screen.width )
		{
			screenHeight = Screen.height;
			screenWidth = Screen.width;
			
			UpdateAspect();
			
			cam_y = camera.orthographicSize;
			cam_x = cam_y * camera.aspect;
			
			Interface.UpdateInterfaceAspect();
		}
	}
}
