/*
 * Builds nine child pivots and drives a menu's slide-in and slide-out with the legacy Animation
 * component. Start plays a slide-in clip from the left or right side. PlayToEnd plays a slide-out
 * clip, or stores it in StopAnimation while another clip is still running. EndAction runs the
 * stored callback and then destroys the menu object.
 */
using UnityEngine;

public class MenuAnimator : MonoBehaviour
{

    private const int MaxPivots = 9;
    /// <summary>
    /// Filled in Awake, so any value assigned in the Inspector is replaced.
    /// </summary>
    public GameObject[] pivots = null;
    private Receiver endAction = null;

    public bool startFromLeft;
    /// <summary>
    /// Start time, in seconds, written into the slide-in clip before it plays, so the menu can
    /// begin part-way through its entrance.
    /// </summary>
    public float timeToStart;

    /// <summary>
    /// Deferred slide-out, set by PlayToEnd while a clip is playing and run later by
    /// EndStartAnimation.
    /// </summary>
    private Receiver StopAnimation;

    private void Awake()
    {
        pivots = new GameObject[MaxPivots];
        for (int i = 0; i < MaxPivots; i++)
        {
            pivots[i] = new GameObject();
            pivots[i].name = "pivot_" + i;
            pivots[i].transform.parent = gameObject.transform;
            pivots[i].layer = 8;
            // Pivots sit at x 20 and are spaced 2 units apart vertically: i 0 gives y 8, i 4 gives
            // y 0 and i 8 gives y -8.
            pivots[i].transform.localPosition = new Vector3(20, -(((i + 0.5f) - 4.5f) * 2f), 0);
        }

        gameObject.AddComponent<Animation>();

        animation.AddClip(Resources.Load("Animations/menuStartFromRightAnimation") as AnimationClip, "menuStartFromRightAnimation");
        animation.AddClip(Resources.Load("Animations/menuStartFromLeftAnimation") as AnimationClip, "menuStartFromLeftAnimation");
        animation.AddClip(Resources.Load("Animations/menuEndToLeftAnimation") as AnimationClip, "menuEndToLeftAnimation");
        animation.AddClip(Resources.Load("Animations/menuEndToRightAnimation") as AnimationClip, "menuEndToRightAnimation");
        animation["menuStartFromRightAnimation"].speed = 1.2f;
        animation["menuStartFromLeftAnimation"].speed = 1.2f;
        animation["menuEndToLeftAnimation"].speed = 1.2f;
        animation["menuEndToRightAnimation"].speed = 1.2f;
    }

    private void Start()
    {
        if (startFromLeft)
        {
            animation["menuStartFromLeftAnimation"].time = timeToStart;
            animation.Play("menuStartFromLeftAnimation");
        }
        else
        {
            animation["menuStartFromRightAnimation"].time = timeToStart;
            animation.Play("menuStartFromRightAnimation");
        }
    }

    public bool IsPlaying()
    {
        return animation.isPlaying;
    }

    /// <summary>
    /// The callback is stored even when the slide-out is deferred, so EndAction can still run it
    /// later.
    /// </summary>
    public void PlayToEnd(Receiver action, bool toLeft = true)
    {
        endAction = action;

        if (!animation.isPlaying)
        {
            if (toLeft)
                animation.Play("menuEndToLeftAnimation");
            else
                animation.Play("menuEndToRightAnimation");
        }
        else
        {
            // The closure captures toLeft, so the direction chosen now is used when the deferred
            // clip starts.
            StopAnimation = delegate()
            {
                if (toLeft)
                    animation.Play("menuEndToLeftAnimation");
                else
                    animation.Play("menuEndToRightAnimation");
            };
        }
    }
    private void EndStartAnimation()
    {
        if (StopAnimation != null)
            StopAnimation();
    }

    private void EndAction()
    {
        if (endAction != null)
            endAction();
        Destroy(gameObject);
    }
}
