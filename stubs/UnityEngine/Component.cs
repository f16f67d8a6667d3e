// Part of the Unity engine stand-in: Component and Behaviour (with the Unity 4 shortcut properties).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        /// <summary>
        /// Relays to Engine.SendMessage, which skips a method that no script on the object has
        /// without any message, unlike Unity, whose default SendMessage logs an error when nothing
        /// receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
            => Engine.SendMessage(go, methodName, value);

        // Unity 4 shortcut properties.
        public Renderer renderer => go.GetComponent<Renderer>();
        public Collider collider => go.GetComponent<Collider>();
        public Rigidbody rigidbody => go.GetComponent<Rigidbody>();
        public Animation animation => go.GetComponent<Animation>();
        public AudioSource audio => go.GetComponent<AudioSource>();
        public Camera camera => go.GetComponent<Camera>();

        /// <summary>Engine components' stand-in for Awake (AudioSource.playOnAwake and the like).</summary>
        internal virtual void EngineAwake() { }
        /// <summary>After Instantiate copied the serialized fields: rebuild runtime state.</summary>
        internal virtual void AfterClone(Component source) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && go != null && !go.isTemplate && go.activeInHierarchy && this is MonoBehaviour mb)
                    Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }
}
