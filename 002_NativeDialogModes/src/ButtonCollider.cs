/*
 * Turns a BoxCollider into a tap and drag target for touch or mouse input, using rays cast from
 * the interface camera. The factories store the callbacks and size, and Start creates or reuses
 * the collider. Update then reads each touch, or the mouse as one pointer. A press that hits the
 * collider records the pointer id and start point. While watch or tag_action is set, the button
 * tracks movement and reports it through watch. On release it fires action, and fires tag_action
 * only for a tap that did not move. Buttons with is_onlybutton share World.button_touches and
 * World.is_mouse_touches, so one button can claim a pointer and the other such buttons ignore it.
 */
using UnityEngine;

public class ButtonCollider : MonoBehaviour {

	public delegate void Action ();
	public delegate void TagAction (int _btag);
	public delegate void Watch (Vector2 _pos, Vector2 _dpos, bool _is_moved, TouchPhase _phase);
	public delegate void ChangeState (bool hover);
	public delegate void ChangeTagState (int _btag,bool hover);

	private Action action;
	public TagAction tag_action; 
	public Watch watch;
	private ChangeState changeState;
	private ChangeTagState changeTagState;

	private BoxCollider buttonCollider;
    public Vector3 size = Vector3.one;


	/// <summary>
	/// Holds the id of the pointer being followed, or -1 when none is. In mouse mode that id is
	/// always 1.
	/// </summary>
	private int touchId = -1;
	private Vector2 ppos;
    private Vector2 p0pos;
    private bool is_moved = false;


	public bool is_onlybutton = true;
	public bool prevent_overlay;
	public int btag;
	public Camera vcam;


	/// <summary>
	/// Sets the maximum ray distance, in world units, for every hit test.
	/// </summary>
	private const float SCREEN_RAY_LENGTH = 20.0f;

    public static ButtonCollider AddToObject(GameObject buttonObject, float size = 1f, Action action = null, ChangeState changeState = null)
	{
		return AddToObject(buttonObject, Vector3.one * size, action, changeState);
	}

	/// <summary>
	/// The camera is read from InterfaceCamera.instance when the component is added, so that
	/// instance must already exist. The collider itself is not sized until Start runs.
	/// </summary>
	public static ButtonCollider AddToObject(GameObject buttonObject, Vector3 size, Action action = null, ChangeState changeState = null)
	{
		ButtonCollider buttonCollider = buttonObject.AddComponent<ButtonCollider>();
		buttonCollider.size = size;
		buttonCollider.action = action;
		buttonCollider.changeState = changeState;
		buttonCollider.vcam = InterfaceCamera.instance.camera;	
		return buttonCollider;
	}

	public static ButtonCollider AddToObject(GameObject buttonObject, Vector3 size, TagAction t_action, int _tag, ChangeTagState changeState = null) {
		ButtonCollider buttonCollider = buttonObject.AddComponent<ButtonCollider>();
		buttonCollider.size = size;
		buttonCollider.tag_action = t_action;
		buttonCollider.btag = _tag;
		buttonCollider.changeTagState = changeState;
		buttonCollider.vcam = InterfaceCamera.instance.camera;
		return buttonCollider;

	}


    /// <summary>
    /// Установка размера коллайдера
    /// </summary>
    /// <param name="_size"></param>
	public void SetSize(Vector3 _size) {
		// Before Start has created the collider, only the field is stored, and Start applies it
		// later.
		size = _size;
		if (buttonCollider != null) {
			buttonCollider.size = _size;
		}
	}


    /// <summary>
    /// отключение кнопок на объекте и всех его потомках.
    /// </summary>
    /// <param name="_tform"></param>
	public static void StunButtonsOnChildren(Transform _tform) {
		// The search includes the object itself. Each button is first told that hover has ended
		// and only then loses all its callbacks, so visuals are reset before the buttons go dead.
		// touchId is left unchanged.
		ButtonCollider[] buttons = _tform.GetComponentsInChildren<ButtonCollider> ();
		foreach (ButtonCollider button in buttons) {
			if (button.changeState != null) {
				button.changeState(false);
			}
			if (button.changeTagState != null) {
				button.changeTagState(button.btag,false);
			}
			button.action = null;
			button.tag_action = null;
			button.watch = null;
			button.changeState = null;
			button.changeTagState = null;
		}
	}


	void Start () 
	{
		buttonCollider = GetComponent<BoxCollider>();
		if (buttonCollider == null)
		{
			buttonCollider = gameObject.AddComponent<BoxCollider>();
		}
		// An existing BoxCollider is resized to the stored size rather than kept at its own size.
		buttonCollider.size = size;
	}

    private void Update()
    {


        // Input is ignored while the camera viewport starts further right than 0.3 of the screen.
        if (vcam.rect.x > 0.3f)
        {
            return;
        }


		// These platforms poll the mouse as a single pointer, so the loop below runs once.
		bool is_mouse = Application.platform == RuntimePlatform.MetroPlayerX64 || 
			Application.platform == RuntimePlatform.MetroPlayerX86 ||
				Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.isWebPlayer;

		int count = is_mouse ? 1 : Input.touches.Length;


        for (int i = 0; i < count; i++)
        {
            // input stays Canceled when this button skips the pointer, for example when another
            // button has claimed it. The release branch below treats Canceled like Ended, so a
            // tracked press ends on such a frame.
            TouchPhase input = TouchPhase.Canceled;
            int tid = 1;
            Vector3 pos = Input.mousePosition;
            if (is_mouse)
            {
                // Once a button has set World.is_mouse_touches, every is_onlybutton instance stops
                // reading the mouse. Only buttons with is_onlybutton off keep receiving it.
                if (World.is_mouse_touches == false || is_onlybutton == false)
                {
                if (Input.GetMouseButtonDown(0))
                {
                    input = TouchPhase.Began;
                }
                else
                    if (Input.GetMouseButtonUp(0))
                    {
                        input = TouchPhase.Ended;
                    }
                    else
                        if (Input.GetMouseButton(0))
                        {
                            input = TouchPhase.Moved;
                        }
                }
            }
            else
            {
                if (World.button_touches.Contains(Input.touches[i]) == false || is_onlybutton == false)
                {
                tid = Input.touches[i].fingerId;
                pos = Input.touches[i].position;
                input = Input.touches[i].phase;
                }
            }


            if (input == TouchPhase.Began)
            {
                RaycastHit hit;
                // A press counts only if the ray hits this button's own collider, whatever lies in
                // front of it.
                if (buttonCollider.Raycast(vcam.ScreenPointToRay(pos), out hit, SCREEN_RAY_LENGTH))
                {
                    // Only is_onlybutton buttons without prevent_overlay claim the pointer in the
                    // shared World state.
                    if (is_mouse == false && is_onlybutton && prevent_overlay == false)
                    {
                        World.button_touches.Add(Input.touches[i]);
                    }
                    if (is_mouse && is_onlybutton && prevent_overlay == false)
                    {
                        World.is_mouse_touches = true;
                    }
                    
                    touchId = tid;
                    ppos = (Vector2)(vcam.ScreenToWorldPoint(pos));
                    p0pos = ppos;
                    is_moved = false;
                    if (changeState != null)
                    {
                        changeState(true);
                    }
					if (changeTagState != null) {
						changeTagState(btag,true);
                    }
                }

            }

			// Movement is tracked only when watch or tag_action is set. dpos is the previous point
			// minus the new one, so a move to the right gives a negative x.
			if (this.watch != null || tag_action != null) {
				if (touchId == tid) {
                    Vector2 npos = (Vector2)(vcam.ScreenToWorldPoint(pos));
                    Vector2 dpos = ppos - npos;
                    
                    ppos = npos;


                    // The flag latches and never clears for the rest of the press. A move from
                    // (0,0) to (0.15,0.15) covers about 0.212 world units, which is over 0.2, so
                    // it sets the flag.
                    if (is_moved == false)
                    {
                        if ((npos - p0pos).magnitude > 0.2f)
                        {
                            is_moved = true;
                        }
                    }

                    if (watch != null)
                    {
                        watch(npos, dpos, is_moved, input);
					}
				} 
			}


			// A release fires callbacks only when the same pointer id began the press on this
			// button.
			if (input == TouchPhase.Ended || input == TouchPhase.Canceled) {

				// With prevent_overlay, the nearest collider of any object must be this one.
				// Another collider in front therefore blocks the action.
				if (prevent_overlay) {

					RaycastHit hit;
					if (Physics.Raycast(vcam.ScreenPointToRay(pos), out hit, SCREEN_RAY_LENGTH)) {
						if (hit.collider == buttonCollider && touchId == tid) {
							if (action != null) {
								action();
							}

							// Dragging suppresses tag_action but not action. is_moved only updates
							// while watch or tag_action is set.
							if ( tag_action != null && !is_moved) {
								tag_action(btag);
							}
						}
					}
					// Hover is cleared and tracking reset even when the release lands off the
					// button.
					if (touchId == tid) {
						if (changeState != null) {
							changeState(false);
						}
						if (changeTagState != null) {
							changeTagState(btag,false);
						}
                
						touchId = -1;
					}

				}  else {

					RaycastHit hit;
                    if (buttonCollider.Raycast(vcam.ScreenPointToRay(pos), out hit, SCREEN_RAY_LENGTH))
                    {
                        if (touchId == tid)
                        {
                            if (action != null)
                            {
                                action();
                            }

                            if (tag_action != null && !is_moved)
                            {
                                tag_action(btag);
                            }
                        }
                    }
					if (touchId == tid) {
						if (changeState != null) {
							changeState(false);
						}
						if (changeTagState != null) {
							changeTagState(btag,false);
						}
						
						touchId = -1;
					}
				}
			}
		}
	}
}
