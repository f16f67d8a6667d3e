/*
 * Keeps one active screen plus at most one pending screen that waits for an animated switch.
 * Create<T> builds a new GameObject carrying component T, disables and clears the current screen,
 * then either shows the new one at once or parks it inactive as comingInterface until
 * SwitchInterface promotes it. actionOnSwitch runs once on whichever promotion happens and is then
 * cleared. UpdateInterfaceAspect recomputes the shared aspect values and passes them to the
 * current screen once it has started, and instances can pulse an object's scale with MakeBlink.
 */
using UnityEngine;
using System.Collections;

public class Interface : MonoBehaviour {
    public delegate void Action();
    public static Interface currentInterface;
    public static Interface comingInterface;
    
    public bool BackButtonEnabled;
    internal MenuAnimator animator;

    public static bool out_toLeft;
    public static bool toLeft;
    public static bool fromLeft;

    public static float whk = 1.0f;

    public bool is_started = false;

    public bool isConnected = false;

    public delegate void AfterInterfaceStarted();
    public AfterInterfaceStarted afterStart;

    public delegate void AfterAspectUpdated();
    public AfterAspectUpdated afterUpdateAspect;

    public static Action actionOnSwitch;

    public static float g_whk = 1.0f;

    /// <summary>
    /// Null and unrecognised names both fall back to InterfaceMainMenu.
    /// </summary>
    public static Interface Create(string interface_name) {
        if (interface_name == null)
            interface_name = string.Empty;

        Interface ifce = null;

        if (interface_name == "InterfaceBuyLife") {
            ifce = Create<InterfaceBuyLife>();
        } else if (interface_name == "InterfaceMapLine") {
            ifce = Create<InterfaceMapLine>();
        } else {
            ifce = Create<InterfaceMainMenu>();
        }

        return ifce;
    }

    /// <summary>
    /// With dontReplaceSimilar true, a current or pending screen already of type T is returned as
    /// is, so repeated requests do not rebuild it.
    /// </summary>
    public static T Create<T>(bool dontReplaceSimilar = true) where T : Interface {
        if (dontReplaceSimilar && currentInterface is T) {
            return currentInterface as T;
        }

        if (dontReplaceSimilar && comingInterface != null && comingInterface is T) {
            return comingInterface as T;
        }

        // Unity defers Destroy to the end of the frame, so after Clear the currentInterface
        // reference still passes the null check below.
        if (currentInterface != null) {
            currentInterface.BackButtonEnabled = false;
            ButtonCollider.StunButtonsOnChildren(currentInterface.transform);
            currentInterface.Clear();
        }

        // Keeps the direction flag as it stood when this switch began.
        out_toLeft = toLeft;

        GameObject newInterface = new GameObject();
        newInterface.name = typeof(T).Name;
        newInterface.transform.localPosition = Vector3.zero;
        newInterface.layer = 8;	
        var inter = newInterface.AddComponent<T>() as Interface;

        // Only one screen may wait at a time, so an older pending one is destroyed.
        if (comingInterface != null)
            GameObject.Destroy(comingInterface.gameObject);

        comingInterface = null;

        SchemsManager.PrepareChangeInterface(inter);

        // The switch is immediate when nothing is shown yet or SchemsManager is not switching with
        // animation; otherwise the new screen stays hidden until SwitchInterface.
        if (currentInterface == null || !SchemsManager.is_animated_switching)
        {
            currentInterface = inter;
            SchemsManager.AnimateInterface(currentInterface);
            
            if (actionOnSwitch != null)
            {
                actionOnSwitch();
                actionOnSwitch = null;
            }
        }
        else
        {
            comingInterface = inter;
            comingInterface.gameObject.SetActive(false);
        }

        // Set on both paths, so a pending screen already has its back button enabled when it
        // appears.
        inter.BackButtonEnabled = true;

        return inter as T;
    }

    /// <summary>
    /// Does nothing without a pending screen; otherwise activates it, animates it and fires the
    /// one-shot callback, mirroring the immediate path in Create&lt;T&gt;.
    /// </summary>
    public static void SwitchInterface()
    {
        if (comingInterface != null) {
            comingInterface.gameObject.SetActive(true);
            currentInterface = comingInterface;
            comingInterface = null;

            SchemsManager.AnimateInterface(currentInterface);

            if (actionOnSwitch != null)
            {
                actionOnSwitch();
                actionOnSwitch = null;
            }
        }
    }

    public static void UpdateInterface()
    {
        if (currentInterface != null) {
            currentInterface.UpdateState();
        }
    }

    public virtual void UpdateState() {

    }

    public static bool is_wide;

    public static float wX;

    public static float wY;

    public static void UpdateInterfaceAspect()
    {
        is_wide = MainCamera.mainCamera.aspect > 1.0f;

        wX = InterfaceCamera.worldSpace.x;
        wY = InterfaceCamera.worldSpace.y;

        // If the interface world space is 16 by 9 while the main camera is wide, whk is about
        // 1.78; a non-wide camera always gives 1.
        whk = is_wide ? wX / wY : 1;

        // Screens that have not started are skipped.
        if (currentInterface != null && currentInterface.is_started) {
            currentInterface.UpdateAspect();
        }

        TextEffect.UpdateAspect();
    }

    public virtual void UpdateAspect() {

    }

    internal Label CreateLabel(int pivotNum, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter, string name = "label") {
        return this.CreateLabel(animator.pivots[pivotNum].transform, position, text, size, anchor, name);
    }

    internal Label CreateLabel(Transform _parent, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter, string name = "label") {
        var label = Label.Create(_parent, position, text, size, name);
        label.SetAnchor(anchor);
        label.SetColor(Settings.buttonColor);

        return label;
    }

    internal void SetButtonColor(Label label, bool hover = false) {
        if (!hover) {
            label.SetSharedColor(Settings.buttonColor);
        } else {
            label.SetSharedColor(Settings.touchedButtonColor);
        }
    }

    private static Receiver lb;

    private void RemoveMainCamera() {
        MainCamera.Remove(new Receiver(delegate () {
            return;
        }), true);
    }

    public virtual void Clear() {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Also runs when Clear destroys the screen, so SchemsManager is told about every removal.
    /// </summary>
    void OnDestroy() {
        SchemsManager.RemoveBGInterface(this);
    }

    private float blinkTime;

    private Vector3 scaleBeforeBlink;

    public GameObject blinkIt;

    public void MakeBlink(GameObject whatToBlink) {
        // The base scale is captured only for a new target, so calling again on the same object
        // mid-pulse resets the timer without taking the enlarged scale as the base.
        if (blinkIt == null || (blinkIt != null && blinkIt != whatToBlink)) {
            blinkIt = whatToBlink;

            scaleBeforeBlink = whatToBlink.transform.localScale;
        }

        blinkTime = 0.7f;

        StartCoroutine(blink());
    }

    IEnumerator blink() {
        while (blinkTime > 0) {
            // A destroyed or cleared target ends the loop by zeroing the timer.
            if (blinkIt != null) {
                blinkTime -= Time.deltaTime;

                // Progress runs from 0 to 1 as blinkTime falls from 0.7; the bump value times 0.2
                // is added to 1, so a bump of 1 gives 1.2 times the stored scale.
                float s_scl = 1.0f + Generator.GetBumpLine(1.0f - blinkTime / 0.7f, 0.18f, 0.7f, 0.2f, 0.34f) * 0.2f;

                blinkIt.transform.localScale = scaleBeforeBlink * s_scl;
            } else blinkTime = 0f;

            yield return new WaitForEndOfFrame();
        }
        
        // Clearing the target makes the next MakeBlink capture a fresh base scale.
        blinkIt = null;
    }


}
