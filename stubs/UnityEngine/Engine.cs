// Part of the Unity engine stand-in: the internal scheduler (object registry, lifecycle messages, frame loop, destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animation> animations = new List<Animation>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();

        /// <summary>While set, new GameObjects are prefab templates: not in the scene, no Awake.</summary>
        internal static bool BuildingTemplate;
        internal static int frame;
        internal static float time, deltaTime, levelLoadTime;
        internal static bool inFrame;
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int pendingLevel = -1;

        class PendingDestroy { public Object obj; public float due; }
        class InvokeEntry { public MonoBehaviour target; public string method; public float due; public int minFrame; public bool dead; }
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // ---------------------------------------------------------------- registry

        internal static void RegisterObject(GameObject go)
        {
            if (!go.isTemplate) objects.Add(go);
        }

        static void RegisterComponent(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb: behaviours.Add(mb); break;
                case Animation a: animations.Add(a); break;
                case Animator an: animators.Add(an); break;
                case Rigidbody rb: rigidbodies.Add(rb); break;
                case Collider col: colliders.Add(col); break;
                case Camera cam: cameras.Add(cam); break;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (!go.isTemplate)
            {
                RegisterComponent(c);
                if (go.activeInHierarchy) Awaken(c);
            }
            return c;
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                CallMessage(mb, "Awake");
                if (mb.enabled && !mb.destroyed) CallMessage(mb, "OnEnable");
            }
            else c.EngineAwake();
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            if (go.activeInHierarchy != was) ActiveChanged(go, !was);
        }

        /// <summary>Awake/OnEnable or OnDisable (and coroutines stopped) down the hierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.isTemplate || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (now)
                {
                    if (!c.awoken) Awaken(c);
                    else if (c is MonoBehaviour mb && mb.enabled) CallMessage(mb, "OnEnable");
                }
                else if (c.awoken && c is MonoBehaviour mb)
                {
                    if (mb.enabled) CallMessage(mb, "OnDisable");
                    StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.go.activeSelfFlag) ActiveChanged(ch.go, now);
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out MethodInfo[] r)) return r;
            var list = new List<MethodInfo>();
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
                foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            r = list.ToArray();
            methodCache[(t, name)] = r;
            return r;
        }

        static MethodInfo Pick(MethodInfo[] ms, object value)
        {
            MethodInfo zero = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (value == null) return m; zero = zero ?? m; }
                else if (value == null || ps[0].ParameterType.IsInstanceOfType(value) || value is string) { if (value != null) return m; zero = zero ?? m; }
            }
            return zero;
        }

        static object Call(MonoBehaviour target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            try
            {
                if (ps.Length == 1) args = new[] { ConvertArg(value, ps[0].ParameterType) };
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        static object ConvertArg(object value, Type t)
        {
            if (value == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                if (t.IsEnum) return Enum.Parse(t, s, true);
                return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Calls a Unity message (no argument) if the script has it; returns its result.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name, object value = null)
        {
            MethodInfo m = Pick(Methods(mb.GetType(), name), value);
            return m == null ? null : Call(mb, m, value);
        }

        /// <summary>Calls a method by name for Invoke (an error is logged when there is none).</summary>
        static void InvokeByName(MonoBehaviour mb, string name)
        {
            MethodInfo m = Pick(Methods(mb.GetType(), name), null);
            if (m == null) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
            else Call(mb, m, null);
        }

        /// <summary>
        /// Calls scripts whether or not the object is active in the hierarchy, unlike Unity, which
        /// sends no messages to inactive objects.
        /// </summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) CallMessage(mb, name, value);
        }

        internal static void LogException(Exception e) => Debug.LogError(e.ToString());

        // ---------------------------------------------------------------- invoke and coroutines

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add(new InvokeEntry
            {
                target = mb, method = method, due = time + Math.Max(delay, 0f),
                minFrame = delay < 0 || !inFrame ? frame + 1 : frame
            });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.target == (object)mb && (method == null || e.method == method)) e.dead = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var c = new Coroutine(mb, routine);
            c.Advance();
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)mb && which(c)) c.done = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.dead || time < e.due || frame < e.minFrame) continue;
                if (e.target.destroyed) { e.dead = true; continue; }
                e.dead = true;
                InvokeByName(e.target, e.method);
            }
            invokes.RemoveAll(e => e.dead);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (endOfFrame ? c.waitFor is WaitForEndOfFrame : c.Ready()) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroys.Add(new PendingDestroy { obj = obj, due = time + t });
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                PendingDestroy d = destroys.Find(x => x.due <= time);
                if (d == null) break;
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj.destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray()) Teardown(c, active);
            foreach (Transform ch in go.transform.children.ToArray()) DestroyGameObject(ch.go);
            go.transform.parentT?.children.Remove(go.transform);
            go.transform.parentT = null;
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Teardown(c, c.go != null && c.go.activeInHierarchy);
            c.destroyed = true;
            c.go?.components.Remove(c);
        }

        static void Teardown(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.go.isTemplate)
            {
                if (active && mb.enabled) CallMessage(mb, "OnDisable");
                CallMessage(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            animations.RemoveAll(o => o.destroyed);
            animators.RemoveAll(o => o.destroyed);
            rigidbodies.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            cameras.RemoveAll(o => o.destroyed);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneGameObject(c.gameObject, map);
                return map[c];
            }
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject src, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool saved = BuildingTemplate;
            BuildingTemplate = false;
            var pairs = new List<(Component src, Component dst)>();
            GameObject root;
            try { root = CloneStructure(src, null, map, pairs); }
            finally { BuildingTemplate = saved; }
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs) { CopySerialized(s, d, map); d.AfterClone(s); }
            foreach (var (s, d) in pairs) RegisterComponent(d);
            if (root.activeInHierarchy) AwakenTree(root);
            return root;
        }

        static GameObject CloneStructure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            Transform st = src.transform, dt = dst.transform;
            if (parent != null) { dt.parentT = parent; parent.children.Add(dt); }
            // For the clone's root, where parent is null, these local values become its placement
            // in the world, unlike Unity, whose Instantiate keeps the source's world position and
            // rotation; a clone of a child object under a moved, rotated or scaled parent
            // therefore lands elsewhere here.
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform ch in st.children) CloneStructure(ch.gameObject, dt, map, pairs);
            return dst;
        }

        static void AwakenTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.go.activeSelfFlag) AwakenTree(ch.go);
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields of plain, struct, Object,
        /// array or List types; Object references inside the copied hierarchy point to the copies.</summary>
        static void CopySerialized(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any other class type fails this test. Fields of such types on the copy keep the
            // value its constructor gave them, unlike Unity, which also copies fields whose class
            // is marked [Serializable].
            return t.IsValueType;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(CopyValue(x, map));
                    return nl;
                default: return v;
            }
        }

        // ---------------------------------------------------------------- levels

        internal static void LoadLevel(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (inFrame) pendingLevel = index;
            else DoLoadLevel(index);
        }

        static void DoLoadLevel(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.dontDestroyOnLoad) DestroyNow(go);
            Compact();
            levelLoadTime = time;
            try { scenes[index].build(); }
            catch (Exception e) { LogException(e); }
        }

        // ---------------------------------------------------------------- frame

        internal static void Step(float dt)
        {
            if (dt < 0) dt = 0;
            frame++;
            deltaTime = dt;
            time += dt;
            inFrame = true;
            try
            {
                Input.BeginFrame();
                RunStarts();
                PhysicsWorld.Simulate(dt);
                RunUpdates();
                RunInvokes();
                RunCoroutines(false);
                Animation.AdvanceAll(dt);
                Animator.AdvanceAll(dt);
                RunCoroutines(true);
                ProcessDestroys();
                if (pendingLevel >= 0)
                {
                    int l = pendingLevel;
                    pendingLevel = -1;
                    DoLoadLevel(l);
                }
                Compact();
            }
            finally { inFrame = false; }
        }

        static bool Runnable(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;

        static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !Runnable(b)) continue;
                b.started = true;
                if (CallMessage(b, "Start") is IEnumerator e && !b.destroyed) b.StartCoroutine(e);
            }
        }

        static void RunUpdates()
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && Runnable(b)) CallMessage(b, "Update");
            }
        }

        internal static void Reset()
        {
            destroys.Clear();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); animations.Clear(); animators.Clear();
            rigidbodies.Clear(); colliders.Clear(); cameras.Clear();
            destroys.Clear(); invokes.Clear(); coroutines.Clear(); scenes.Clear();
            pendingLevel = -1;
            frame = 0; time = 0; deltaTime = 0; levelLoadTime = 0;
            inFrame = false; BuildingTemplate = false;
        }
    }
}
