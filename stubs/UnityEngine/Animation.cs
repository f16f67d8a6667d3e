// Part of the Unity engine stand-in: legacy Animation, AnimationState and AnimationClip (curves applied each frame, events sent).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only four wrap modes. Unity's WrapMode also has Default, and Clamp as another name for Once.
    /// </summary>
    internal enum WrapMode { Once, Loop, PingPong, ClampForever }

    /// <summary>A legacy clip: length, wrap mode, linear curves and events (read from an .anim placeholder).</summary>
    public class AnimationClip : Object
    {
        internal float len;
        internal readonly List<Curve> curves = new List<Curve>();
        internal readonly List<(float time, string function, string argument)> events = new List<(float, string, string)>();

        internal WrapMode wrapMode = WrapMode.Once;

        internal sealed class Curve
        {
            public string path, component, member;
            public float[] times, values;

            /// <summary>
            /// Interpolates in straight lines between keys. Unity's AnimationCurve follows each
            /// key's tangents, so values between keys can differ from Unity's. For example, keys
            /// (0, 0) and (1, 10) give 5 at t = 0.5 here.
            /// </summary>
            public float Evaluate(float t)
            {
                int n = times.Length;
                if (n == 0) return 0;
                if (t <= times[0]) return values[0];
                if (t >= times[n - 1]) return values[n - 1];
                int i = 1;
                while (times[i] < t) i++;
                float span = times[i] - times[i - 1];
                return span <= 0 ? values[i] : values[i - 1] + (values[i] - values[i - 1]) * (t - times[i - 1]) / span;
            }

            /// <summary>Sets the animated member on the object at path below root.</summary>
            public void Apply(Transform root, float v)
            {
                Transform t = path == "." || path.Length == 0 ? root : root.Find(path);
                if (t == null) return;
                string[] m = member.Split('.');
                int axis = Axis(m[m.Length - 1]);
                if (component == "Transform" && m.Length == 2 && axis >= 0)
                {
                    switch (m[0])
                    {
                        case "localPosition": { Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p; return; }
                        case "localScale": { Vector3 p = t.localScale; p[axis] = v; t.localScale = p; return; }
                        case "localEulerAngles": { Vector3 p = t.localEulerAngles; p[axis] = v; t.localEulerAngles = p; return; }
                    }
                }
                Component c = null;
                foreach (Component x in t.gameObject.components)
                    for (Type ty = x.GetType(); ty != null && c == null; ty = ty.BaseType)
                        if (ty.Name == component) c = x;
                if (c == null) return;
                if (c is Renderer r && member.StartsWith("material.color.") && axis >= 4)
                {
                    if (r.sharedMaterial == null) return;
                    Color col = r.material.color; col[axis - 4] = v; r.material.color = col;
                    return;
                }
                SetMember(c, m[0], v);
            }

            static int Axis(string s) => s switch { "x" => 0, "y" => 1, "z" => 2, "r" => 4, "g" => 5, "b" => 6, "a" => 7, _ => -1 };

            static void SetMember(Component c, string name, float v)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type ty = c.GetType(); ty != null; ty = ty.BaseType)
                {
                    FieldInfo f = ty.GetField(name, all | BindingFlags.DeclaredOnly);
                    if (f != null) { f.SetValue(c, Convert(v, f.FieldType)); return; }
                    PropertyInfo p = ty.GetProperty(name, all | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) { p.SetValue(c, Convert(v, p.PropertyType)); return; }
                }
            }

            static object Convert(float v, Type t) =>
                t == typeof(bool) ? v >= 0.5f : t == typeof(int) ? (object)(int)Math.Round(v) : t == typeof(double) ? (double)v : (object)v;
        }
    }

    /// <summary>
    /// Holds only name, time, speed, length and normalizedTime. Unity's AnimationState also has
    /// members such as weight, wrapMode, enabled, layer and blendMode. Nothing here blends states
    /// by weight.
    /// </summary>
    public sealed class AnimationState
    {
        internal bool playing, justStarted;
        internal int playId;
        public string name { get; internal set; }
        internal AnimationClip clip;
        /// <summary>Seconds into the clip; a negative time delays the clip's start.</summary>
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.len : 0f;
        public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
    }

    /// <summary>Legacy Animation: Play keeps the state's time; a once clip stops and rewinds at its end, a clamp
    /// clip holds its last frame and goes on playing. Playing a state stops (and rewinds) the others.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip defaultClip;
        [SerializeField] List<AnimationClip> clipList = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get => defaultClip; set => defaultClip = value; }

        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip '" + newName + "' is null"); return; }
            clipList.Add(clip);
            clipNames.Add(newName);
            MakeState(clip, newName);
        }

        void MakeState(AnimationClip c, string n) => states[n] = new AnimationState { name = n, clip = c };

        public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.playing) return true; return false; } }
        public bool IsPlaying(string name) => this[name]?.playing ?? false;

        public bool Play() => defaultClip != null && Play(StateOf(defaultClip));
        public bool Play(string animation)
        {
            AnimationState st = this[animation];
            if (st == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState o in states.Values) if (o != st && o.playing) StopState(o);
            if (!st.playing) { st.playing = true; st.justStarted = true; st.playId++; }
            return true;
        }

        string StateOf(AnimationClip c)
        {
            foreach (AnimationState s in states.Values) if (s.clip == c) return s.name;
            MakeState(c, c.name);
            return c.name;
        }

        public void Stop() { foreach (AnimationState s in states.Values) StopState(s); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) StopState(s); }
        static void StopState(AnimationState s) { s.playing = false; s.time = 0; s.playId++; }

        /// <summary>
        /// Starts the default clip whenever one is set. Unity does this only when playAutomatically
        /// is on (the default), and this stub has no playAutomatically switch.
        /// </summary>
        internal override void EngineAwake()
        {
            if (defaultClip != null) Play();
        }

        internal override void AfterClone(Component source)
        {
            states.Clear();
            for (int i = 0; i < clipList.Count && i < clipNames.Count; i++)
                if (clipList[i] != null) MakeState(clipList[i], clipNames[i]);
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (Animation a in Engine.animations.ToArray())
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Advance(dt);
        }

        void Advance(float dt)
        {
            foreach (AnimationState st in new List<AnimationState>(states.Values))
            {
                if (!st.playing || destroyed) continue;
                AnimationClip c = st.clip;
                float len = c.len, prev = st.time;
                bool first = st.justStarted;
                st.justStarted = false;
                st.time += dt * st.speed;
                float t = st.time;
                WrapMode wm = c.wrapMode;
                if ((wm == WrapMode.Loop || wm == WrapMode.PingPong) && len > 0)
                {
                    Sample(c, wm == WrapMode.Loop ? (t < 0 ? 0 : Mathf.Repeat(t, len)) : Mathf.PingPong(Math.Max(t, 0), len));
                    for (int k = (int)Math.Floor(Math.Max(prev, 0) / len); k <= (int)Math.Floor(Math.Max(t, 0) / len) && st.playing; k++)
                        FireEvents(c, Math.Max(prev - k * len, 0), Math.Min(t - k * len, len), first && k == 0);
                    continue;
                }
                bool ended = st.speed >= 0 ? t >= len : t <= 0 && prev > 0;
                float at = Mathf.Clamp(t, 0, len);
                Sample(c, at);
                int id = st.playId;
                if (st.speed >= 0) FireEvents(c, prev, at, first);
                else FireEvents(c, at, prev, first);
                if (ended && wm != WrapMode.ClampForever && st.playId == id && st.playing) StopState(st);
            }
        }

        void Sample(AnimationClip c, float t)
        {
            foreach (AnimationClip.Curve cv in c.curves)
            {
                if (destroyed) return;
                cv.Apply(transform, cv.Evaluate(t));
            }
        }

        /// <summary>Sends the events with from &lt; time &lt;= to (from included on the first frame).</summary>
        void FireEvents(AnimationClip c, float from, float to, bool includeFrom)
        {
            foreach (var e in c.events.ToArray())
                if ((e.time > from || (includeFrom && e.time == from)) && e.time <= to && !destroyed && !gameObject.destroyed)
                    Engine.SendMessage(gameObject, e.function, e.argument);
        }
    }
}
