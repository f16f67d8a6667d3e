/*
 * Shows a centred two-line connection status message with a Rotator spinner while the network or
 * server is unavailable. Attach creates the single instance and its labels, and must run before
 * the other statics do anything. Each frame, Update derives a Condition from ConnectionManager and
 * passes it to SetCondition. SetCondition rewrites the text and shows or hides the labels and
 * Rotator only when the condition changes, then calls UpdateAspect to fit and lay everything out
 * on screen.
 */
using UnityEngine;
using WinPlugin;

public class ServerNotResponds : MonoBehaviour 
{
    /// <summary>
    /// Set to true whenever the current condition is anything other than Allright.
    /// </summary>
    public static bool  is_shown;
    public static float centerPos;

    public static float textSize;
    public static float textBounds;

    public static ServerNotResponds ins = null;

    private Sprite[] sp_dots;
    private float    tm_anim_dots;
    /// <summary>
    /// anim_dots_delay is an idle gap, in animation units, between dot pulse cycles.
    /// check_inet_interval is the number of seconds between network availability checks.
    /// </summary>
    private float    anim_dots_delay = 2f, check_inet_interval = 2f;
    private bool     is_dots;

    private Label    lb_line1, lb_line2;

    private Condition cond;

    public enum Condition
    {
        Allright = 0,
        NoInternet,
        NoServer,
        ServerReset,
    }

    /// <summary>
    /// Creates the instance under _parent, with both labels hidden and three dot sprites parked
    /// off-screen as children of line1. The Update at the end evaluates the connection state
    /// straight away instead of waiting a frame.
    /// </summary>
    public static void Attach (Transform _parent)
    {
        ins = Utils.Create <ServerNotResponds> (_parent, "ServerNotResponds");

        centerPos  = 0f;
        textSize   = 0.26f;
        textBounds = 1.8f;

        ins.lb_line1 = Label.Create (ins.transform, Vector3.zero, string.Empty, textSize);
        ins.lb_line1.SetAnchor (TextAnchor.MiddleCenter);
        ins.lb_line1.SetColor (Settings.buttonColor);
        ins.lb_line1.visible = false;

        ins.lb_line2 = Label.Create (ins.transform, Vector3.zero, string.Empty, textSize);
        ins.lb_line2.SetAnchor (TextAnchor.MiddleCenter);
        ins.lb_line2.SetColor (Settings.buttonColor);
        ins.lb_line2.visible = false;

        int   mx_dots = 3;
        ins.sp_dots   = new Sprite [mx_dots];
        for (int i = 0; i < mx_dots; i++)
        {
            ins.sp_dots [i] = Sprite.Create (ins.lb_line1.transform, new Vector3 (0f, 0f, -0.1f), Vector2.one * 0.08f, new Material (Resources.Load ("Materials/checker") as Material));
            ins.sp_dots [i].SetColor (Color.white);

            ins.sp_dots [i].transform.localPosition = Vector3.one * 5555f;
        }
        ins.is_dots = false;

        Rotator.instance = null;

        ins.cond = Condition.Allright;
        ins.Update ();
    }

    /// <summary>
    /// Does nothing before Attach or when the condition has not changed, so calling it every frame
    /// costs little. The ServerReset message uses both lines; the other conditions use only line1.
    /// </summary>
    public static void SetCondition (Condition _ncond)
    {
        if (ins != null) 
        {
            if (ins.cond != _ncond)
            {
                ins.cond = _ncond;
                is_shown = (ins.cond != Condition.Allright);

                ins.is_dots = false;

                if (ins.cond == Condition.Allright)
                {
                    ins.lb_line1.visible = false;
                    ins.lb_line2.visible = false;
                    Rotator.Hide ();
                }
                else
                {
                    ins.lb_line1.visible = true;
                    ins.lb_line2.visible = true;
                    ins.r_pos = new Vector3 (0f, -0.6f, 0f);

                    if (ins.cond == Condition.NoInternet)
                    {
                        ins.lb_line1.SetText (Localization.GetString ("_NETWORK_ERROR") + "    \\ ");
                        ins.lb_line2.SetText (string.Empty);
                    }
                    else
                    if (ins.cond == Condition.ServerReset)
                    {
                        ins.lb_line1.SetText (Localization.GetString ("_RESET_SERVER1") + "    \\ ");
                        ins.lb_line2.SetText (Localization.GetString ("_RESET_SERVER2") + "    \\ ");
                        ins.r_pos = new Vector3 (0f, -1.2f, 0f);
                    }
                    else
                    {
                        ins.lb_line1.SetText (Localization.GetString ("_CONNECTING_SERVER") + "    \\ ");
                        ins.lb_line2.SetText (string.Empty);
                    }

                    Rotator.Show (ins.gameObject, Vector3.zero, 0.18f);
                }

                UpdateAspect ();
            }
        }
    }

    private static float wX, wY, whk;

    /// <summary>
    /// Fits the text to the screen width. For example, with wX 5, whk 1 and a line width of 12,
    /// which is more than 10, the size 0.26 shrinks to 0.26*9/12, about 0.195. Line2 then sits
    /// 1.5*0.195/0.26, about 1.13, below line1.
    /// </summary>
    public static void UpdateAspect ()
    {
        if (ins != null)
        {
            wX = InterfaceCamera.worldSpace.x;
            wY = InterfaceCamera.worldSpace.y;

            whk = Interface.whk;
            if (whk == 0)
            {
                // When Interface gives no ratio, landscape screens use the world width/height
                // ratio and portrait screens use 1.
                whk = (MainCamera.mainCamera.aspect > 1f) ? wX / wY : 1;
            }

            float ts = textSize / whk;
            ins.lb_line1.SetSize(ts);
            ins.lb_line2.SetSize(ts);

            float tm = ins.lb_line1.renderer.bounds.size.x;
            if (tm / ins.transform.localScale.x > wX * 2f)
            {
                ts = ts * (wX * textBounds) / tm;
                ins.lb_line1.SetSize (ts);
                ins.lb_line2.SetSize (ts);
            }

            if (textSize > 0f)
            {
                ins.lb_line2.transform.localPosition = new Vector3 (0f, -1.5f * (ts / textSize), 0f);
            }

            // With dots off, they are placed at 5555, off-screen. Otherwise they start just past
            // line1's right edge, spaced 0.25 apart.
            float doff = (ins.is_dots) ? ins.lb_line1.labelMesh.renderer.bounds.extents.x / whk : 5555;

            for (int i = 0; i < 3; i++)
            {
                ins.sp_dots [i].transform.localPosition = new Vector3 (doff * 0.87f + 0.25f * (0f + i), -0.1f, -0.1f);
            }

            ins.transform.localPosition = new Vector3 (- wX / whk * centerPos, -6f + (wY - 0.8f) / whk, 0f);

            if (Rotator.instance != null)
            {
                // The spinner is smaller, 0.14, only for two-line messages on a non-wide
                // interface. It is placed just right of line1.
                Rotator.instance.size = (ins.lb_line2.Text.Length > 0) ? (Interface.is_wide ? 0.18f : 0.14f) : 0.18f;
                Rotator.instance.transform.localPosition = new Vector3 (
                    ins.lb_line1.labelMesh.renderer.bounds.extents.x / whk + ((ins.lb_line2.Text.Length > 0) ? 0.1f : -0.1f),
                    ((ins.lb_line2.Text.Length > 0) ? -0.15f : 0.10f),
                    0f);
            }
        }
    }

    private float       tm_check_inet;
    /// <summary>
    /// Caches the last availability check and reuses it between checks. It starts as NoServer, and
    /// tm_check_inet starts at 0, so the first disconnected frame performs a real check.
    /// </summary>
    private Condition   inet_state = Condition.NoServer;

    private Vector3     r_pos;

    /// <summary>
    /// Only the registered instance polls the connection. A soft reset takes priority over a lost
    /// connection, and a connected state maps to Allright.
    /// </summary>
    public void Update ()
    {
        if (World.useInternet && ins == this)
        {
            Condition mcond = Condition.Allright;
            if (ConnectionManager.isSoftReset)
            {
                mcond = Condition.ServerReset;
            }
            else
            if (!ConnectionManager.IsConnected)
            {
                // The timer only counts down while disconnected. After a reconnect, the next
                // outage reuses the stale cached state until the leftover interval runs out.
                tm_check_inet -= Time.deltaTime;
                if (tm_check_inet < 0f)
                {
                    mcond       = BaseFunctions.IsNetworkAvailable () ? Condition.NoServer : Condition.NoInternet;
                    inet_state  = mcond;

                    tm_check_inet = check_inet_interval;
                }
                else
                {
                    mcond = inet_state;
                }
            }

            SetCondition (mcond);
        }

        if (is_dots)
        {
            // One cycle is 3 dots plus a gap of 2, which makes 5 units. At 3.5 units/s, that is
            // about 1.43 s.
            tm_anim_dots += Time.deltaTime * 3.5f;
            int pm_anim  = sp_dots.Length;
            if (tm_anim_dots > pm_anim + anim_dots_delay)
            {
                tm_anim_dots -= (pm_anim + anim_dots_delay);
            }

            for (int i = 0; i < pm_anim; i++)
            {
                // Each dot pulses for 1.3 units, starting i units after the previous one. Its
                // scale goes 1 → 1.6 → 1; at nf 0.5, for example, the scale is 1 + 1*0.6 = 1.6.
                float nf = (tm_anim_dots - i) / 1.3f;
                float mt = 1f;
                if (nf >= 0 && nf < 1f)
                {
                    mt = 1f + (0.5f - Mathf.Cos (nf * Mathf.PI * 2f) * 0.5f) * 0.6f;
                }

                sp_dots [i].transform.localScale = Vector3.one * mt;
            }
        }
    }

    void OnDestroy ()
    {
        // Resetting to Allright hides the Rotator and clears is_shown when the active instance
        // goes away.
        if (ins == this)
        {
            SetCondition (Condition.Allright);
        }
    }
}
