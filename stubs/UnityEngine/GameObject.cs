// Part of the Unity engine stand-in: GameObject (components, activity, lookup, Unity 4 shortcut properties).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isTemplate;
        internal bool dontDestroyOnLoad;
        readonly Transform tr;

        /// <summary>
        /// Any int is stored here, unlike Unity, whose layer setter rejects values outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isTemplate = Engine.BuildingTemplate;
            tr = new Transform();
            tr.gameObject = this;
            components.Add(tr);
            Engine.RegisterObject(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentT)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }
        /// <summary>Unity 4's obsolete form: reads activeInHierarchy, writes SetActive.</summary>
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default; }
        /// <summary>This object's and its active descendants' components of the type (inactive ones skipped).</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var l = new List<T>();
            CollectInChildren(tr, l);
            return l.ToArray();
        }
        static void CollectInChildren<T>(Transform t, List<T> l)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T x) l.Add(x);
            foreach (Transform ch in t.children.ToArray()) CollectInChildren(ch, l);
        }

        /// <summary>Calls the method on every MonoBehaviour of this object that has it (0 or 1 argument).</summary>
        public void SendMessage(string methodName, object value = null)
            => Engine.SendMessage(this, methodName, value);

        /// <summary>First active object with this name, or with this path ("a/b").</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (!name.Contains("/")) { if (go.name == name) return go; continue; }
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                if (go.tr.parentT == null && go.name == path.Substring(0, slash))
                {
                    Transform t = go.tr.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        // Unity 4 shortcut properties.
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
    }
}
