/*
 * Runs a pooled school of fish along a fixed curved path. Awake turns the waypoints into Bezier
 * handles and segment lengths, and fills the shared fishlist pool of hidden fish. Update then
 * spawns fish at random intervals at the start of the path, moves each active fish forward, pushes
 * it sideways away from close neighbours, and places it on the curve. A touch near a fish, or a
 * call to Sjebali, sets is_sjobivat on that fish. From then on its own Sjobuet drives it instead
 * of the path. After Sjebali, no new fish are spawned.
 */
using UnityEngine;

public class SeaFishCrowd : MonoBehaviour
{
    private const int fish_cnt_min   = 30;
    /// <summary>
    /// Sets the size of the pool and the cap on active fish. Awake splits the pool into three equal
    /// groups of 20, one group per prefab form.
    /// </summary>
    private const int fish_cnt_max   = 60;

    public Material  f_mat;
    /// <summary>
    /// Each waypoint holds the x,y position, then the heading angle in radians in z, then the
    /// Bezier handle length in w.
    /// </summary>
    public Vector4[] pts = {
                               new Vector4 (-0.36f, -7.18f, 2f, 0.81f),
                               new Vector4 (-1.22f, -5.00f, 1.94f, 0.95f),

                               new Vector4 (-2.10f, -2.37f, 1.8f, 0.9f),
                               new Vector4 (-2.00f, 0.4f, 1.3f, 1.0f),

                               new Vector4 (0f, 1.7f, 0f, 1.0f),

                               new Vector4 (1.7f, 00f, -1.5f, 0.7f),
                               new Vector4 (-0.02f, -2.06f, -3.0f, 0.92f),

                               new Vector4 (-2.44f, -0.7f, -3.95f, 0.82f),
                               new Vector4 (-4.61f, 1.69f, -4.13f, 0.95f),
                               new Vector4 (-6.31f, 4.74f, -4.36f, 0.89f),
                               new Vector4 (-7.11f, 7.51f, -4.49f, 0.89f),
                           };

    /// <summary>
    /// Holds two control points per waypoint: index 2i is behind waypoint i along its heading, and
    /// index 2i+1 is ahead of it.
    /// </summary>
    private Vector2[] pts_e;
    /// <summary>
    /// Holds the straight-line distance from waypoint i to waypoint i+1. The last entry stays 0.
    /// </summary>
    private float[]   plens;
    /// <summary>
    /// Holds the total path length in the same units as fish.pos. A fish is deactivated once its
    /// pos reaches this value.
    /// </summary>
    private float     mx_pos;
    /// <summary>
    /// Counts down the seconds until the next spawn attempt.
    /// </summary>
    private float     tm_generate;

    public static SeaFishCrowd ins = null;

    /// <summary>
    /// The pool is static, so a new crowd overwrites the entries left by the previous one. Dissolve
    /// clears it to null.
    /// </summary>
    public static FishElemental[] fishlist = new FishElemental[fish_cnt_max];

    /// <summary>
    /// Once this is set, Update returns before the spawn timer runs, so no new fish appear.
    /// </summary>
    private bool  is_sjebali;
    private float tm_sjebali;

    /// <summary>
    /// Puts every pooled fish into the fast is_sjobivat state, the same one a touch triggers. Each
    /// entry must be non-null, so call this only between Awake and Dissolve.
    /// </summary>
    public void Sjebali ()
    {
        is_sjebali = true;
        foreach (FishElemental fde in fishlist)
        {
            fde.animator.speed = 3.5f;
            fde.is_sjobivat    = true;
        }
    }

    public void Dissolve ()
    {
        for (int i = 0; i < fish_cnt_max; i++)
        {
            fishlist [i] = null;
        }
    }

    /// <summary>
    /// Only one crowd is kept. ins is switched to this object before the old one's deferred
    /// OnDestroy runs, so the old OnDestroy does not null out the pool this Awake fills.
    /// </summary>
    void Awake ()
    {
        if (ins != null)
        {
            Destroy (ins.gameObject);
        }
        ins = this;

        //INITIALIZATION
        int ppc = pts.Length;

        pts_e = new Vector2 [ppc * 2];
        plens = new float [ppc];
        for (int i = 0; i < ppc; i++)
        {
            // The heading unit vector, scaled by w. For the first waypoint that is angle 2 rad and
            // length 0.81.
            Vector2 vs = new Vector2 (Mathf.Cos (pts [i].z), Mathf.Sin (pts [i].z)) * pts [i].w;
            pts_e [i * 2]     = (Vector2)pts [i] - vs;
            pts_e [i * 2 + 1] = (Vector2)pts [i] + vs;
        }

        //INIT PATH
        mx_pos = 0f;
        for (int i = 0; i < ppc - 1; i++)
        {
            Vector2 pt  = (pts_e [i * 2 + 1] + pts_e [i * 2 + 2]) * 0.5f;

            // These are chord lengths, not arc lengths along the curve. For example, waypoints 0
            // and 1 differ by (-0.86, 2.18), which gives about 2.34.
            plens [i] = ((Vector2)pts [i + 1] - (Vector2)pts [i]).magnitude;
            mx_pos   += plens [i];
        }

        //INIT
        tm_generate  = 0.1f + Random.value * 0.2f;

        for (int i = 0; i < fish_cnt_max; i++)
        {
            // i / 20 gives form 0 for fish 0–19, form 1 for fish 20–39 and form 2 for fish 40–59.
            // These map to the prefabs LF_part_1 to LF_part_3.
            int k = i / (fish_cnt_max / 3);

            fishlist [i] = FishElemental.Create (ins, k);

            // All fish share one material so that the single colour write in Update tints the
            // whole school. With no material set, the first fish's instanced material becomes the
            // shared one.
            if (f_mat == null)
            {
                f_mat = fishlist [i].transform.GetChild (0).renderer.material;
            }
            else
            {
                fishlist [i].transform.GetChild (0).renderer.sharedMaterial = f_mat;
            }
        }
    }
    public void UpdateAspect ()
    {
    }

    /// <summary>
    /// Evaluates a cubic Bezier with de Casteljau steps from waypoint pi to pi+1, using pi's
    /// forward handle and pi+1's backward handle. pk runs from 0 to 1 within the segment. pi must
    /// be at most pts.Length - 2.
    /// </summary>
    public Vector2 pos2vec (int pi, float pk)
    {
        Vector2 p00 = (Vector2)pts [pi];
        Vector2 p10 = pts_e [pi * 2 + 1];
        Vector2 p20 = pts_e [pi * 2 + 2];
        Vector2 p30 = (Vector2)pts [pi + 1];

        Vector2 p01 = p00 + (p10 - p00) * pk;
        Vector2 p11 = p10 + (p20 - p10) * pk;
        Vector2 p21 = p20 + (p30 - p20) * pk;

        Vector2 p02 = p01 + (p11 - p01) * pk;
        Vector2 p12 = p11 + (p21 - p11) * pk;

        Vector2 p03 = p02 + (p12 - p02) * pk;
        return p03;
    }

    /// <summary>
    /// Starts from a random slot and wraps around to find the first non-null inactive fish, so
    /// reuse is spread across forms. Callers check cnt_active first so that such a fish exists.
    /// </summary>
    private FishElemental MakeFish (float pos)
    {
        int mr = Random.Range (0, fish_cnt_max);

        FishElemental fde = null;

        for (int i = 0; i < fish_cnt_max && fde == null; i++)
        {
            int qq = (i + mr) % fish_cnt_max;

            if (fishlist [qq] != null && !fishlist [qq].is_active)
            {
                fde = fishlist [qq];
            }
        }

        fde.Activate ();
        fde.xshift = (Random.value * 2f - 1f);
        fde.pos = pos;

        // Parks the fish far off-screen until the path code in Update places it.
        fde.transform.localPosition = new Vector3 (-555f, -555f, -555f);

        return fde;
    }

    void Update ()
    {
        float dt = Time.deltaTime;
        int ppc  = pts.Length;
        {
            // Tints the school 20% darker than the camera background every frame.
            Color fc = Color.Lerp (MainCamera.mainCamera.backgroundColor, Color.black, 0.2f);

            if (f_mat != null)
            {
                f_mat.color = fc;
            }
        }

        foreach (TouchInfo ti in Control.touches)
        {
            if (ti.state == TouchState.Begin)
            {
                Vector2 pos = MainCamera.mainCamera.ScreenToWorldPoint (ti.screenPosition);
                foreach (FishElemental fde in fishlist)
                {
                    Vector2 dv = fde.transform.position - (Vector3)pos; 
                    // Only a fish whose position, ignoring z, is within 0.6 world units of the
                    // touch start can be triggered, and then only with a 90% chance.
                    if (fde.is_active && !fde.is_sjobivat && Random.value < 0.9f && dv.magnitude < 0.6f)
                    {
                        fde.animator.speed = 3.5f;
                        fde.is_sjobivat    = true;
                    }
                }
            }
        }

        foreach (FishElemental fde in fishlist)
        {
            float pk = 0f;
            if (fde.is_active)
            {
                // pk is the fraction of the path covered before this frame's step. Speed, sideways
                // spread, depth and scale all grow with it.
                pk = fde.pos / mx_pos;

                // d_an is last frame's heading change, so while turning, fish on one side of the
                // centre line speed up and fish on the other side slow down.
                float p_vel = 1f + (8f * fde.xshift * fde.d_an); 
                // The base speed rises from 0.7 at the start to 2.2 at the end. For example, at pk
                // 0.5 with vel 1 and no turn, a fish moves 1.45 units/s.
                fde.pos += dt * (0.7f + pk * 1.5f) * fde.vel * p_vel;
                if (fde.pos >= mx_pos)
                {
                    fde.Disactivate ();
                }
            }
            if (!fde.is_active)
            {
                continue;
            }

            if (fde.is_sjobivat)
            {
                fde.Sjobuet ();
            }
            else
            {
                // Uses a look-ahead window of 0.7 to 1.0 path units and a lane width of 0.4. Only
                // the first close fish found pushes this one.
                float o_dt     = 0.7f + (pk * 0.3f);
                float o_xshift = 0.4f;

                foreach (FishElemental fd0 in fishlist)
                {
                    if (fd0 != fde && 
                        Mathf.Abs (fd0.pos - fde.pos) < o_dt &&
                        Mathf.Abs (fd0.xshift - fde.xshift) < o_xshift)
                    {
                        float ff = (fd0.xshift < fde.xshift) ? 1f : -1f;
                        // The push fades with lane distance. A gap of 0.1 gives 0.75 xshift per
                        // second, away from the neighbour.
                        ff *= 1f - Mathf.Abs(fd0.xshift - fde.xshift)/o_xshift;

                        // The fish in front gets only 40% of the push, so mostly the fish behind
                        // moves aside.
                        if (fde.pos > fd0.pos)
                        {
                            ff *= 0.4f;
                        }
    
                        fde.xshift += ff * dt;

                        break;
                    }
                }

                if (fde.pos < mx_pos)
                {
                    int pi = 0;
                    float pos = fde.pos;
                    // Walks segments until the remainder fits. With pos 3.0 and plens[0] of about
                    // 2.34, pi becomes 1 and the fraction is 0.66/2.77, about 0.24. Because pos <
                    // mx_pos, pi+1 stays in range.
                    for (; pos > plens [pi]; pos -= plens [pi], pi++);
                    pos /= plens[pi];

                    Vector2 vf = pos2vec (pi, pos);
                    // The heading is interpolated linearly between the two waypoint angles,
                    // separately from the curve's own tangent.
                    float ang  = pts [pi].z + (pts [pi + 1].z - pts [pi].z) * pos;

                    fde.d_an = (ang - fde.ang0);
                    fde.ang0 = ang;

                    // Shifts the fish sideways, perpendicular to the heading. The lane spread
                    // widens from 0.2 to 0.9 times xshift along the path.
                    Vector2 vt = new Vector2 (Mathf.Cos (ang + Mathf.PI * 0.5f), Mathf.Sin (ang + Mathf.PI * 0.5f)) * (fde.xshift * (0.2f + 0.7f * pk));
                    // z moves from 11 to 9 over the path, which brings fish closer as they
                    // progress.
                    fde.transform.localPosition = new Vector3 (vf.x + vt.x, vf.y + vt.y, 11f - pk * 2f);

                    fde.transform.localEulerAngles = new Vector3 (0f, 0f, 180f + ang / Mathf.PI * 180f);

                    // Size grows from 0.1 to 0.5 times the fish's random scale.
                    fde.transform.localScale = Vector3.one * fde.scale * (0.1f + 0.4f * pk);
                }
            }
        }

        if (is_sjebali)
        {
            return;
        }

        tm_generate -= dt;
        if (tm_generate <= 0f)
        {
            // After the first spawn, attempts come every 0.2–0.9 s. An attempt is skipped while
            // all 60 fish are active.
            tm_generate = 0.2f + Random.value * 0.7f;

            if (FishElemental.cnt_active < fish_cnt_max)
            {
                MakeFish (0f);
            }
        }
    }

    void OnDestroy ()
    {
        // Only the current instance clears the pool, so a crowd that is being replaced leaves the
        // new crowd's fish alone.
        if (ins == this)
        {
            Dissolve ();
        }
    }

    /// <summary>
    /// One pooled fish. It is created once, then switched between active and parked with Activate
    /// and Disactivate. Its own Update varies vel, which the crowd's Update reads.
    /// </summary>
    public class FishElemental : MonoBehaviour
    {
        public int           form_n;
        public Animator      animator;
        public bool          is_active;
        public float         vel = 1f;

        private SeaFishCrowd brood;

        public  float        tm_outlive;

        public float scale;
        private float avel;
        private float tm_avel;

        public float ang0;
        public float d_an;

        public float xshift;
        public float pos;
        public bool  is_sjobivat;
        public float tm_sjebal;

        public Vector2 run_dir;

        /// <summary>
        /// Shared count of active fish across all crowds. Fish still swimming when their crowd is
        /// destroyed are never Disactivated, so each takes itself off the count in OnDestroy.
        /// </summary>
        public static int cnt_active = 0;

        /// <summary>
        /// Loads the prefab for form_n + 1, parents it under the crowd, and parks it off-screen.
        /// The prefab is expected to have an Animator.
        /// </summary>
        public static FishElemental Create (SeaFishCrowd _parent, int form_n)
        {
            GameObject go = Instantiate (Resources.Load ("Themes/Sea/prefabs/LF_part_" + (form_n + 1))) as GameObject;
            go.transform.parent = _parent.transform;
            go.transform.localPosition = Vector3.one * 555f;

            FishElemental fde = go.AddComponent <FishElemental>();
            fde.animator = go.GetComponent <Animator> ();
            fde.brood = _parent;
            fde.form_n = form_n;

            return fde;
        }

        /// <summary>
        /// Resets the per-run state and increments cnt_active. Pair every call with exactly one
        /// Disactivate or OnDestroy, or the spawn cap drifts.
        /// </summary>
        public void Activate ()
        {
            is_active = true;
            cnt_active ++;

            scale     = 0.7f + Random.value * 0.3f;
            vel       = 1f;
            avel      = 0f;
            tm_avel   = 1.3f + Random.value * 5f;

            is_sjobivat = false;
            tm_sjebal   = 0f;

            animator.speed = 2f;
            animator.Play ("float", 0, Random.value * 0.7f);
            transform.localScale = Vector3.one * scale;
        }

        /// <summary>
        /// Parks the fish at 555 and decrements cnt_active. Call it only on an active fish.
        /// </summary>
        public void Disactivate ()
        {
            transform.localPosition = Vector3.one * 555f;
            is_active = false;
            cnt_active --;
            animator.StopPlayback ();
        }

        void OnDestroy ()
        {
            if (is_active)
            {
                is_active = false;
                cnt_active --;
            }
        }

        void Start ()
        {
            animator.StopPlayback ();
        }

        /// <summary>
        /// Gives each active fish small random speed surges, read by the crowd as fde.vel.
        /// </summary>
        void Update ()
        {
            if (!is_active)
            {
                return;
            }

            float dt = Time.deltaTime;

            tm_avel -= dt;
            if (tm_avel < 0f)
            {
                tm_avel = 2.3f + Random.value * 7f;
                // (1.5 - value) * 0.4 lies between 0.2 and 0.6. For example, an avel of 0.6 decays
                // to 0 in 2 s and raises vel by about 0.12, after which vel eases back to 1 at
                // 0.5/s.
                avel    = (1.5f - Random.value) * 0.4f;
            }

            if (avel != 0f)
            {
                vel += avel * dt * 0.2f;
                if (vel < 0.8f)
                {
                    vel = 0.8f;
                }
                if (vel > 1.2f)
                {
                    vel = 1.2f;
                }

                if (avel > 0f)
                {
                    avel -= dt * 0.3f;
                    if (avel < 0f)
                    {
                        avel = 0f;
                    }
                }
                else
                {
                    avel += dt * 0.3f;
                    if (avel > 0f)
                    {
                        avel = 0f;
                    }
                }
            }
            else
            if (vel != 1f)
            {
                // This runs only once the surge has decayed, and returns vel exactly to 1.
                if (vel > 1f)
                {
                    vel -= dt * 0.5f;
                    if (vel < 1f)
                    {
                        vel = 1f;
                    }
                }
                else
                {
                    vel += dt * 0.5f;
                    if (vel > 1f)
                    {
                        vel = 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces path movement for a fish with is_sjobivat set. Each frame it randomly turns the
        /// fish by up to 260°/s and moves it against its current rotation direction. The speed
        /// grows from 0.7 up to 76.7 units/s as tm_sjebal approaches its cap of 4.
        /// </summary>
        public void Sjobuet ()
        {
            if (!is_active)
            {
                return;
            }

            float dt = Time.deltaTime;

            tm_sjebal += dt * Random.Range (0.7f, 1.1f);
            if (tm_sjebal > 4f)
            {
                tm_sjebal = 4f;
            }

            float ang = transform.localEulerAngles.z;
            Vector3 pos = transform.localPosition;

            ang += Random.Range (-260f, 260f) * dt;

            transform.localEulerAngles = new Vector3 (0f, 0f, ang);

            ang *= Mathf.Deg2Rad;

            transform.localPosition = pos - new Vector3 (Mathf.Cos (ang), Mathf.Sin (ang)) * (0.7f + tm_sjebal * 19) * dt;
        }
    }
}
