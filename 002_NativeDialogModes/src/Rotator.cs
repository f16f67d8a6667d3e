/*
 * Draws a loading indicator of eight dots arranged in a circle: Show builds or moves the single
 * shared instance, Update animates it, and Hide starts the outro. The animation state is static
 * and goes through three phases: an intro that spins once while the dots grow in over 0.7 seconds,
 * a loop driven by timer, and an outro whose starting point is taken from timer when Hide runs.
 * During the outro the instance destroys its own GameObject once a dot's scale reaches exactly
 * zero.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    /// <summary>
    /// Sets maxTime; timer wraps back to 0 after half of it, so the loop phase never ends on its
    /// own.
    /// </summary>
    private const float TURN_TIME = 20f;
    /// <summary>
    /// Length in seconds of both the intro and the outro.
    /// </summary>
    private const float MAX_ANIMATION_TIME = 0.7f;

    public static Rotator instance;

    private Sprite[] sprite;

    private static float startAnimation;
    /// <summary>
    /// Starts just below MAX_ANIMATION_TIME, so while showed is false the outro branch runs one
    /// final step rather than a whole shrink.
    /// </summary>
    private static float endAnimation = MAX_ANIMATION_TIME - 0.01f;

    private static float maxTime = TURN_TIME;
    private static float timer = maxTime;
    private static bool showed = false;

    public bool is_ingame_only;
    public float size;
    int labelTimer = 0;

    public static void Show(GameObject parent, Vector3 _position, float _size = 1)
    {
        // A new loader is built whenever the requested parent differs; the previous instance is
        // destroyed.
        if (instance == null || instance.gameObject.transform.parent != parent.transform)
        {
            if (instance != null) Destroy(instance.gameObject);
            instance = new GameObject("Rotator", typeof(Rotator)).GetComponent<Rotator>();
            instance.gameObject.layer = 8;
            instance.gameObject.name = "rotator";

            // Each dot gets its own material copy; dots sit every 45 degrees at radius 1.5 (0.5 ×
            // 3) with size 0.75, and start at scale zero so the intro grows them.
            instance.sprite = new Sprite[8];

            for (int i = 0; i < 8; i++)
            {
                Material m = new Material(Resources.Load("Materials/checker") as Material);
                m.color = Color.white;
                instance.sprite[i] = Sprite.Create(instance.transform, Quaternion.Euler(0.0f, 0.0f, i * 45.0f) * new Vector3(0.0f, 0.5f, -0.2f) * 3, Vector2.one * 0.25f * 3, m, "sprite");
                instance.sprite[i].transform.localScale = Vector3.zero;
            }

            // Forcing showed false makes the block below restart the intro for the new instance.
            showed = false;
        }

        instance.gameObject.transform.parent = parent.transform;
        instance.transform.localPosition = _position;
        instance.size = _size;

        // Calling Show again while shown only moves and resizes the instance, without restarting
        // the animation.
        if (!showed)
        {
            timer = 0;
            startAnimation = 0f;
            showed = true;
        }
    }

    /// <summary>
    /// Starts the outro part-way, in proportion to timer: with maxTime 20 and timer 5, endAnimation
    /// becomes 5 / 20 × 0.7 = 0.175.
    /// </summary>
    public static void Hide()
    {
        if (showed)
        {
            showed = false;
            endAnimation = (timer / maxTime) * MAX_ANIMATION_TIME;
            timer = maxTime;

            if (endAnimation < 0) endAnimation = 0.001f;
        }
    }

    void Update()
    {
        // A superseded instance that has not yet been destroyed does nothing.
        if (instance != this) return;
        
        if (showed == true)
        {
            if (transform.localScale.x != size)
            {
                transform.localScale = Vector3.one * size;
            }

            if (startAnimation < MAX_ANIMATION_TIME)
            {
                startAnimation += Time.deltaTime;
                if (startAnimation > MAX_ANIMATION_TIME) startAnimation = MAX_ANIMATION_TIME;

                // The intro turns one full revolution over 0.7 seconds, offset by -22.5 degrees.
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -(startAnimation / MAX_ANIMATION_TIME * 360) - 22.5f);

                for (int i = 0; i < 8; i++)
                {
                    // Halfway through the intro the value is 4 - i + 1/6: dots 0 to 3 clamp to 1,
                    // dot 4 gets about 0.17, and later dots are negative and clamp to 0, since C#
                    // % keeps a negative operand's sign.
                    float localScale = ((startAnimation / MAX_ANIMATION_TIME * 8) - i + 0.16666666666666666666666666666667f) % 8;

                    // Values above 6 fold back, so 6.5 becomes about 0.67 and the oldest dots
                    // shrink again into a trailing tail.
                    if (localScale > 6) localScale = 8 - 0.83333333333333333333333333333333f - localScale;
                    if (localScale > 1) localScale = 1;
                    sprite[i].transform.localScale = Vector3.one * Mathf.Max(localScale, 0f);
                }
            }
            else
            {
                if (timer < maxTime)
                {
                    timer += Time.deltaTime;
                    if (timer > maxTime / 2) timer = 0f;

                    for (int i = 0; i < 8; i++)
                    {
                        // At timer 0, dot 7 gets 20 % 8 = 4, which is multiplied by 4 and clamped
                        // to 1; values above 6 take the same fold-back as the intro.
                        float localScale = (maxTime - timer - (7 -i )) % 8;

                        if (localScale > 6)
                        {
                            localScale = 8 - 0.83333333333333333333333333333333f - localScale;
                            if (localScale > 1) localScale = 1;
                        }
                        else
                        {
                            localScale *= 4;
                            if (localScale > 1) localScale = 1;
                        }

                        sprite[i].transform.localScale = Vector3.one * Mathf.Max(localScale, 0f);
                    }

                    // The ring turns 45 degrees per second, one dot spacing each second.
                    transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -timer * 45 - 90 - 22.5f);
                }
            }
        }
        else
        {

            if (endAnimation < MAX_ANIMATION_TIME)
            {
                endAnimation += Time.deltaTime;
                if (endAnimation > MAX_ANIMATION_TIME) endAnimation = MAX_ANIMATION_TIME;

                for (int i = 0; i < 8; i++)
                {
                    // At endAnimation 0.35 the value is 4 - (7 - i), so dots 0 to 3 are gone and
                    // dots 4 to 7 remain at full size.
                    float localScale = (1f - endAnimation / MAX_ANIMATION_TIME) * 8 - (7 - i);
                    if (localScale > 1) localScale = 1;

                    sprite[i].transform.localScale = Vector3.one * Mathf.Max(localScale, 0f);

                    // At the end of the outro dot 7 reaches exactly zero; after the destroy Unity
                    // compares instance equal to null, so the next Show builds a new one.
                    if(localScale == 0) Destroy(instance.gameObject);
                }

                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -endAnimation / MAX_ANIMATION_TIME * 360 + 45f);

            }
        }
    }
}
