/*
 * Drives the main orthographic camera: it sizes the view to the screen, slides the camera in after
 * Adapt and out after Remove, and calls SchemsManager.UpdateBSize whenever the view size or
 * position changes. Awake picks the base size and Update recomputes it whenever the screen size
 * changes. Static fields expose the camera and the border ranges to other code.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MainCamera : MonoBehaviour
{
	public static MainCamera instance;
	
	private const float distanceFromBorder = 1.49f;

	public static bool needScale = false;

	public static Camera mainCamera;

	private int screenWidth, screenHeight;
	private float aspect;
    private float max_ortho_size = 4.2f;

	public static Vector2 additionalShift = new Vector2(-6,0);
	public static float	additionalScale = 0;
	private	float	adaptiveScale;

    public static Vector2 borderRanges = new Vector2(2.51f, 2.51f);

	public static bool visible = false;

    private Receiver endAction = null;
    private float endAnimation = 0;
    private float endShift;

	private void 	Awake()
	{
		instance = this;
		mainCamera = camera;

       // Puts the longer side in w. For example, a 1024x768 screen gives 1.33, which is below 1.5,
       // so near-square screens get the larger size of 4.6.
       float h = (float)Screen.height, w = (float)Screen.width;
            if (h > w)
            {
                float _h = w;
                w = h;
                h = _h;
            }

            if (w / h < 1.5f)  max_ortho_size = 4.6f;
	}
	private void	FindBorderRanges()
    {
        // For a 1920x1080 landscape screen, 4.2 * 1920 / 1080 - 1.49 ≈ 5.98 horizontally, while
        // the short axis keeps 2.51.
        if (screenWidth > screenHeight)
            borderRanges = new Vector2(max_ortho_size * screenWidth / screenHeight - distanceFromBorder, 2.51f);
        else
            borderRanges = new Vector2(2.51f, max_ortho_size * screenHeight / screenWidth - distanceFromBorder);
	}

	public static void  Adapt()
	{
		if (instance != null && !visible)
		{
			instance.endAnimation = 0;
			visible = true;
            
            additionalShift = new Vector2(-6, 0);
            instance.adaptiveScale = 4f;
            additionalScale = 0f;
            
            // The camera starts at (-24, 0, -10). While needScale is false, Update lowers
            // adaptiveScale by 4 per second, so the camera glides to the origin in about a second.
            mainCamera.transform.localPosition = (Vector3)additionalShift * instance.adaptiveScale + new Vector3(0, 0, -10);
		}
	}
    public static void Remove(Receiver action, bool toLeft = false)
	{
        if (instance != null)
		{
			instance.endAction = action;
			instance.endAnimation = 1;
			visible = false;
            if (toLeft) instance.endShift = 1;
            else instance.endShift = -1;
		}
	}
	private void 	Update()
	{
		bool update_square = false;
		if (screenWidth != Screen.width || screenHeight != Screen.height)
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;

			aspect = (float)screenWidth/(float)screenHeight;
			
			// In landscape the half-height stays at max_ortho_size. In portrait the size is
			// divided by the aspect so the half-width stays at max_ortho_size, e.g. 4.2 / 0.5625 ≈
			// 7.47.
			if (aspect > 1)
            {
                aspect = 1;
                mainCamera.orthographicSize = max_ortho_size;
            }
			else mainCamera.orthographicSize = max_ortho_size / aspect;
			
			FindBorderRanges();
			
			update_square = true;
		}

		if (needScale)
		{
			if (adaptiveScale < 1)
			{
				adaptiveScale += Time.deltaTime * 4;
				if (adaptiveScale > 1) adaptiveScale = 1;
				mainCamera.orthographicSize = max_ortho_size / aspect * (adaptiveScale * additionalScale + 1);
				mainCamera.transform.localPosition = (Vector3)additionalShift * adaptiveScale + new Vector3(0,0,-10);

				update_square = true;
			}
		}
		else if (adaptiveScale > 0)
		{
			adaptiveScale -= Time.deltaTime * 4;
			if (adaptiveScale < 0) adaptiveScale = 0;
			mainCamera.orthographicSize = max_ortho_size / aspect * (adaptiveScale * additionalScale + 1);
			mainCamera.transform.localPosition = (Vector3)additionalShift * adaptiveScale + new Vector3(0,0,-10);

			update_square = true;
		}


        if (endAnimation > 0)
        {
            endAnimation -= Time.deltaTime;
            // endAnimation falls from 1 over one second while x moves from 0 to 12 * endShift.
            // endAction fires once, on the frame the value goes negative, because the block is
            // skipped after that.
            mainCamera.transform.localPosition = new Vector3((1 - endAnimation) * 12 * endShift, 0, -10);
            if (endAnimation < 0 && endAction != null)
                endAction();
        }

		if (update_square) SchemsManager.UpdateBSize();
	}
}
