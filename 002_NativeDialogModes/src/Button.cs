/*
 * Builds a screen button from two sprites and swaps them to show a pressed state. It polls the
 * first entry of Control.touches each frame against a rectangle cached from the world position.
 * Create makes the GameObject, the component and both sprites, and keeps the pressed sprite
 * hidden. The rectangle is computed in Start, so RefreshRect must be called again if the button
 * moves. The receivers fire only when a press that began inside the rectangle ends outside the
 * held region.
 */
using UnityEngine;

public class Button : MonoBehaviour
{
    public delegate void Receiver();
    public delegate void TagReceiver(int tag);

    private const string _objectName = "button";

    public Sprite activeSprite;
    public Sprite backSprite;


    private Rect buttonRect;
    private bool hover;

    private bool visibility = true;
    public bool visible {
       get { return visibility; }
       set { SetVisible(value); }
    }
    /// <summary>
    /// The method acts only when the value changes. While visible, it shows exactly one sprite,
    /// chosen by the hover state.
    /// </summary>
    private void SetVisible(bool val){
    if(visibility != val){
       visibility = val; 

       activeSprite.visible = val && !hover;
       backSprite.visible = val && hover;
    }
    }


    private float border = 1f;
    private Vector2 pivotPoint = new Vector2(0.5f, 0.5f);
    private Vector2 scaleSize = new Vector2(1f, 1f);

    /// <summary>
    /// The child takes the parent's layer and a local position. Its border scales only the height
    /// of the hit rectangle.
    /// </summary>
    public static Button Create(Transform parent, Vector3 position, Vector2 size, TexturePacker.SpriteInfo spriteInfo, TexturePacker.SpriteInfo backSpriteInfo = null, bool mirrored = false, float border = 1)
    {
        GameObject obj = new GameObject();
        obj.name = _objectName;

        obj.transform.parent = parent;
        obj.gameObject.layer = parent.gameObject.layer;
        obj.transform.localPosition = position;

        Button button = obj.AddComponent<Button>();
        button.scaleSize = size;
        button.border = border;
        button.activeSprite = Sprite.Create(button.transform, size, spriteInfo);

        if (backSpriteInfo != null)
        {
            // The pressed sprite is scaled by the ratio of texture widths. For widths of 120 and
            // 100, it is drawn at 1.2 times the size.
            button.backSprite = Sprite.Create(button.transform, size * (backSpriteInfo.textureCoords.width / spriteInfo.textureCoords.width), backSpriteInfo);
        }
        else
        {
            // With no separate pressed image, the same image is drawn at 90% size.
            button.backSprite = Sprite.Create(button.transform, size * 0.9f, spriteInfo);
        }
        button.backSprite.visible = false;

        return button;
    }



    private Receiver Action;
    public void SetReceiver(Receiver action)
    {
        Action = action;
    }

    private TagReceiver ActionWithTag;
    private int actionTag;
    public void SetReceiverWithTag(TagReceiver action, int tag) {
        ActionWithTag = action;
        actionTag = tag;
    }

    void Start()
    {
        RefreshRect(transform.position);
    }

    /// <summary>
    /// The rectangle is centred using the pivot. For size (2,1), border 1 and position (5,3), it
    /// starts at x=4, y=2.5 and is 2 wide and 1 high.
    /// </summary>
    public void RefreshRect(Vector2 position)
    {
        buttonRect = new Rect(position.x - scaleSize.x * pivotPoint.x, position.y - scaleSize.y * pivotPoint.x * border, scaleSize.x * 1f, scaleSize.y * 1f * border);
    }

    void Update()
    {
        if (visibility == false)
            return;

        // Hover starts only on a Down state inside the rectangle, so dragging into the rectangle
        // does not press the button.
        if (buttonRect.Contains(Control.touches[0].position) && (Control.touches[0].state == TouchState.Down || Control.touches[0].state == TouchState.Touch))
        {
            if (hover == false && Control.touches[0].state == TouchState.Down)
            {
                hover = true;
                activeSprite.visible = false;
                backSprite.visible = true;
            }
        }
        else
        {
            if (hover)
            {
                hover = false;
                activeSprite.visible = true;
                backSprite.visible = false;

                // Both receivers fire, if set, only when the touch reports End. A press cancelled
                // in any other way restores the sprites without calling them.
                if (Control.touches[0].state == TouchState.End)
                {
                    if (Action != null)
                    {
                        Action();
                    }
                    if (ActionWithTag != null) {
                        ActionWithTag(actionTag);
                    }
                }
            }
        }
    }
}
