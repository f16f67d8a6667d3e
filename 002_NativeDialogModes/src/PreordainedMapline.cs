/*
 * Keeps a fixed pool of sixteen map markers that are recycled as a level map is scrolled, so only
 * markers for positions being asked for are bound at any time. Init builds the root object, copies
 * the resource materials and creates every marker hidden. Show and Hide attach the root to a
 * caller's transform and detach it. The static blob call returns the marker already bound to a
 * position or rebinds the least recently requested one, and Switch then styles it as a numbered
 * level or a lock from InterfaceMapLine and Generator state.
 */
using UnityEngine;

public class PreordainedMapline : MonoBehaviour
{
    /// <summary>
    /// Size of the marker pool; blob and Refresh scan exactly this many elements, and when more
    /// positions are requested than this, the least recently requested markers are rebound.
    /// </summary>
    public const int mxcnt_blobs = 16;
    public static bool is_loading = false;
    public static bool isShowed = false;

    /// <summary>
    /// These are per-instance copies made in Init; the bg and halfwhite ones are retinted every
    /// frame by Update, while the text materials stay null until Switch first needs them.
    /// </summary>
    public Material mat_white;
    public Material mat_whitebg;
    public Material mat_halfwhite;
    public Material mat_lock_a;
    public Material mat_lock_abg;
    public Material mat_lock_b;
    public Material mat_lock_bbg;
    public Material mat_text;
    public Material mat_text_available;
    public Material mat_text_cosed;
    public Material mat_textbg;

    /// <summary>
    /// One pooled marker. vpos is the position it is bound to (-1 until the first Switch), and age
    /// counts blob lookups since it was last requested, which blob uses to choose the marker to
    /// recycle.
    /// </summary>
    public class MBlob : MonoBehaviour
    {
        public PreordainedMapline parent;
        public int vpos = -1;
        public bool is_available = false;
        public int type;    // 1 - ordinal, 2 - lock
        public int idx;

        public ButtonCollider bcoll;
        public Sprite sp_back_white;
        public Sprite sp_back_bg;
        public Sprite sp_lock_a;
        public Sprite sp_lock_b;
        public Label lb_text;
        public FriendlineLayout fline;

        bool is_visible = false;
        float tm_lock_anim = 0f;
        public int age;
        /// <summary>
        /// Parks the marker far below the view at y -555 and leaves it inactive until Switch binds
        /// it. Background, label, friend line and lock sprites are children of the white sprite, so
        /// scaling that sprite in Switch scales them all.
        /// </summary>
        public static MBlob Create(PreordainedMapline _parent)
        {
            Sprite _spr = Sprite.Create(_parent.transform, Vector3.up * -555.0f + Vector3.forward * -0.1f, Vector3.one, _parent.mat_white, "sprite");
            MBlob rv = _spr.gameObject.AddComponent<MBlob>();
            rv.gameObject.name = "blob map";
            rv.parent = _parent;
            rv.sp_back_white = _spr;
            rv.sp_back_bg = Sprite.Create(rv.sp_back_white.transform, Vector3.forward * -0.05f, Vector3.one * 0.56f, _parent.mat_whitebg, "sprite");
            rv.sp_back_bg.gameObject.name = "back_sprite";
            rv.lb_text = Label.Create(rv.sp_back_white.transform, Vector3.zero, string.Empty, 0.07f, "lb_text");
            rv.lb_text.SetAnchor(TextAnchor.MiddleCenter);
            rv.fline = FriendlineLayout.Create(rv.sp_back_white.transform, Vector3.left * 1.20f + Vector3.forward * -0.2f);
            rv.sp_lock_a = Sprite.Create(rv.sp_back_white.transform, Vector3.forward * -0.2f, new Vector3(0.178f, 0.125f, 0.1f) * 1.5f, _parent.mat_lock_a, "sprite");
            rv.sp_lock_a.SetPivot(0.50f, 0.86f);
            rv.sp_lock_b = Sprite.Create(rv.sp_lock_a.transform, new Vector3(0.052f, 0.020f, -0.1f), new Vector3(0.150f, 0.085f, 0.1f) * 1.5f, _parent.mat_lock_a, "sprite");
            rv.sp_lock_b.SetPivot(0.73f, 0.06f);
            rv.gameObject.SetActive(false);
            return rv;
        }
        /// <summary>
        /// InterfaceMapLine.mredirect maps a position to a level index (zero or more) or to a lock
        /// (negative); idmp becomes the level number used for the availability checks.
        /// </summary>
        public void Switch(int _nvpos)
        {
            vpos = _nvpos;
            int rd = InterfaceMapLine.mredirect[vpos];
            this.type = rd >= 0 ? 1 : 2;
            this.idx = Mathf.Abs(rd);
            int idmp = this.idx;
            // For a lock, idmp comes from the position: vpos 10 with redirect -3 gives idx 3 and
            // idmp 10 - 3 + 1 = 8.
            if (this.type == 2) idmp = vpos - idx + 1;
            // A marker is available only below plevel; numbered levels must also be below the
            // paywall bound, locks need not be.
            this.is_available = idmp < InterfaceMapLine.plevel && (this.type == 2 || idmp < Generator.__paywall_bound);
            // The current marker is at level_available - 1; when that level sits exactly on the
            // paywall bound the lock is the current one, otherwise the numbered level is, so only
            // one of the two is enlarged.
            bool is_curreent = InterfaceMapLine.level_available - 1 == idmp && (Generator.__paywall_bound == idmp ? type == 2 : type == 1);
            this.gameObject.SetActive(true);
            this.sp_back_white.SetScale(Vector3.one * (is_curreent ? 0.8f : 0.63f));
            // The smaller background-colored disc covers the centre of the white sprite only on
            // unavailable markers.
            this.sp_back_bg.gameObject.SetActive(!is_available);
            // The collider is added once per pooled marker and reused; its action and tag are
            // reset on each rebind so a tap reports the new position.
            if (this.bcoll == null)
            {
                this.bcoll = ButtonCollider.AddToObject(this.sp_back_white.gameObject, Vector3.one * 1.2f, null, vpos, null);
            }
            bcoll.tag_action = new ButtonCollider.TagAction(InterfaceMapLine.ScrollToMapGlobal);
            bcoll.btag = this.vpos;
            Material mat_w = parent.mat_white;
            if (this.type == 1)
            {
                this.fline.gameObject.SetActive(true);
                this.fline.UpdateElements(idmp);
                this.lb_text.gameObject.SetActive(true);
                Material mat_text = null;
                // Available levels rejected by IsLevelAvailable get red text on a half-tinted
                // disc, accepted ones green text, and unavailable ones white text. Each text
                // material is cloned once from the label's shared material and then shared by
                // every marker through the parent.
                if (is_available)
                {
                    if (!InterfaceMapLine.IsLevelAvailable(idmp))
                    {
                        {
                            if (parent.mat_text_cosed == null)
                            {
                                parent.mat_text_cosed = new Material(lb_text.renderer.sharedMaterial);
                                parent.mat_text_cosed.color = new Color(0.8f, 0f, 0f, 1f);
                            }
                            mat_text = parent.mat_text_cosed;
                            mat_w = parent.mat_halfwhite;
                        }
                    }
                    else
                    {
                        if (parent.mat_text_available == null)
                        {
                            parent.mat_text_available = new Material(lb_text.renderer.sharedMaterial);
                            parent.mat_text_available.color = new Color(0.05f, 0.73f, 0.05f, 1f);
                        }
                        mat_text = parent.mat_text_available;
                    }
                }
                else
                {
                    if (parent.mat_text == null)
                    {
                        parent.mat_text = new Material(lb_text.renderer.sharedMaterial);
                        parent.mat_text.color = Color.white;
                    }
                    mat_text = parent.mat_text;
                }
                this.lb_text.renderer.material = mat_text;
                // Labels are 1-based: idx 99 shows "100" at y -0.07 but keeps size 0.09; only idx
                // above 100 drops to 0.07.
                this.lb_text.SetText(string.Empty + (idx + 1));
                this.lb_text.transform.localPosition = new Vector3(0f, idx >= 99 ? -0.07f : -0.1f, -0.1f);
                this.lb_text.SetSize(idx > 100 ? 0.07f : 0.09f);
                this.sp_lock_a.gameObject.SetActive(false);
                this.sp_lock_b.gameObject.SetActive(false);
            }
            else if (this.type == 2)
            {
                this.fline.gameObject.SetActive(false);
                this.lb_text.gameObject.SetActive(false);
                this.sp_lock_a.gameObject.SetActive(true);
                // Available locks use the bg variants, which Update tints with the background
                // color.
                this.sp_lock_a.SpriteMaterial = !is_available ? parent.mat_lock_a : parent.mat_lock_abg;
                this.sp_lock_b.gameObject.SetActive(true);
                this.sp_lock_b.SpriteMaterial = !is_available ? parent.mat_lock_b : parent.mat_lock_bbg;
                // sp_lock_b is turned to 320 degrees for locks below the paywall bound and left at
                // 0 otherwise.
                this.sp_lock_b.transform.eulerAngles = new Vector3(0f, 0f, idmp < Generator.__paywall_bound ? 360 - 40 : 0);
            }
            this.sp_back_white.SpriteMaterial = mat_w;
            // Rebinding always makes the marker visible again, keeping is_visible in step with the
            // renderers that Visible toggles.
            this.is_visible = true;
            this.sp_back_white.renderer.enabled = true;
            this.lb_text.renderer.enabled = true;
        }
        /// <summary>
        /// Touches the renderers only when the state changes; the GameObject stays active, so blob
        /// still finds the marker by position.
        /// </summary>
        public void Visible(bool is_vis)
        {
            if (this.is_visible != is_vis)
            {
                this.is_visible = is_vis;
                this.sp_back_white.renderer.enabled = is_visible;
                this.lb_text.renderer.enabled = is_visible;
            }
        }
    }

    MBlob[] elements = new MBlob[mxcnt_blobs];
    public int older = -1;

    public static PreordainedMapline ins = null;
    /// <summary>
    /// Creates the root on layer 8 and copies each resource material with new Material so tinting a
    /// copy leaves the shared asset unchanged; the bg copies start from the same asset as their
    /// plain counterparts and differ only by the color Update gives them.
    /// </summary>
    public static void Init()
    {
        ins = Utils.Create<PreordainedMapline>(null, "Preordained Mapline");
        ins.gameObject.layer = 8;
        ins.mat_white = new Material(Resources.Load("Materials/checker") as Material);
        ins.mat_white.color = new Color(1f, 1f, 1f, 1f);
        ins.mat_whitebg = new Material(Resources.Load("Materials/checker") as Material);
        ins.mat_halfwhite = new Material(Resources.Load("Materials/checker") as Material);
        ins.mat_lock_a = new Material(Resources.Load("Materials/lock_a") as Material);
        ins.mat_lock_abg = new Material(Resources.Load("Materials/lock_a") as Material);
        ins.mat_lock_b = new Material(Resources.Load("Materials/lock_b") as Material);
        ins.mat_lock_bbg = new Material(Resources.Load("Materials/lock_b") as Material);
        ins.mat_text = null;
        ins.mat_text_available = null;
        ins.mat_text_cosed = null;
        ins.mat_textbg = null;
        for (int i = 0; i < mxcnt_blobs; i++)
        {
            ins.elements[i] = MBlob.Create(ins);
        }
        ins.gameObject.SetActive(false);
    }
    /// <summary>
    /// Creates the pool on first use and attaches it with identity local position and scale. On a
    /// change from hidden to shown, every marker's friend line is cleared, every marker is
    /// deactivated and every friend line element is detached, so blob rebinds all positions afresh;
    /// repeated calls while shown keep the bindings.
    /// </summary>
    public static void Show(Transform parent = null)
    {
        if (ins == null) Init();
        ins.transform.parent = parent;
        ins.transform.localPosition = Vector3.zero;
        ins.transform.localScale = Vector3.one;
        ins.gameObject.SetActive(true);
        ins.enabled = true;
        if (!isShowed)
        {
            foreach (var x in PreordainedMapline.ins.elements)
            {
                x.fline.UpdateElements(-1);
                x.gameObject.SetActive(false);
            }
            foreach (var x in FriendlineLayout.FriendlineElement.list)
            {
                x.Attach(null);
            }
        }
        isShowed = true;
    }
    /// <summary>
    /// Does nothing while World.is_stoping is set. Given _fromp, it hides only when the pool is
    /// attached to that transform. isShowed is cleared even when the pool was never created.
    /// </summary>
    public static void Hide(Transform _fromp = null)
    {
        if (World.is_stoping) return;
        if (ins != null)
        {
            if (_fromp != null && ins.transform.parent != _fromp) return;
            ins.transform.parent = null;
            ins.gameObject.SetActive(false);
        }
        isShowed = false;
    }
    /// <summary>
    /// Every frame the bg materials take the current background color and mat_halfwhite takes the
    /// midpoint between white and it.
    /// </summary>
    void Update()
    {
        Color mc = ColoredBackground.GetCurrentColor();
        if (mat_whitebg != null)
        {
            mat_whitebg.color = mc;
        }
        if (mat_lock_abg != null) mat_lock_abg.color = mc;
        if (mat_lock_bbg != null) mat_lock_bbg.color = mc;
        if (mat_textbg != null)
        {
            mat_textbg.color = mc;
        }
        if (mat_halfwhite != null)
        {
            mat_halfwhite.color = Color.Lerp(Color.white, mc, 0.5f);
        }
    }
    /// <summary>
    /// Ages every marker not bound to pn by one. If none is bound, the one with the greatest age is
    /// rebound with Switch; the returned marker's age is reset to 0 so it is recycled last.
    /// Example: unmatched ages 0, 5 and 2 become 1, 6 and 3, and the one at 6 is rebound.
    /// </summary>
    public static MBlob blob(int pn)
    {
        MBlob rv = null;
        int ige = 0;
        for (int i = 0; i < mxcnt_blobs; i++)
        {
            MBlob cur = ins.elements[i];
            if (cur.gameObject.activeSelf && cur.vpos == pn)
            {
                rv = cur;
            }
            else
            {
                cur.age++;
                if (cur.age > ins.elements[ige].age) ige = i;
            }
        }
        if (rv == null)
        {
            rv = ins.elements[ige];
            rv.Switch(pn);
        }
        rv.age = 0;
        return rv;
    }
    /// <summary>
    /// Re-runs Switch on the active marker bound to pn so it picks up changed level state; a
    /// position with no bound marker is ignored rather than claiming one.
    /// </summary>
    public static void Refresh(int pn)
    {
        for (int i = 0; i < mxcnt_blobs; i++)
        {
            MBlob cur = ins.elements[i];
            if (cur.gameObject.activeSelf && cur.vpos == pn)
            {
                cur.Switch(pn);
                break;
            }
        }
    }
}
