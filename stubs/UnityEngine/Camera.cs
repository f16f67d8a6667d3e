// Part of the Unity engine stand-in: Camera (orthographic projection math for screen/world conversion; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        [SerializeField] bool ortho;
        [SerializeField] float orthoSize = 5f;
        [SerializeField] float fixedAspect = -1f;
        [SerializeField] Rect viewport = new Rect(0, 0, 1, 1);
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        /// <summary>Orthographic or not; the conversions below always use orthographic math.</summary>
        public bool orthographic { get => ortho; set => ortho = value; }
        public bool isOrthoGraphic { get => ortho; set => ortho = value; }
        public float orthographicSize { get => orthoSize; set => orthoSize = value; }
        /// <summary>Width over height of the viewport in pixels, unless set.</summary>
        public float aspect
        {
            get => fixedAspect > 0 ? fixedAspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            set => fixedAspect = value;
        }
        /// <summary>Normalized viewport rectangle.</summary>
        public Rect rect { get => viewport; set => viewport = value; }
        Rect pixelRect => new Rect(viewport.x * Screen.width, viewport.y * Screen.height, viewport.width * Screen.width, viewport.height * Screen.height);
        int pixelWidth => (int)(viewport.width * Screen.width);
        int pixelHeight => (int)(viewport.height * Screen.height);

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Engine.cameras)
                {
                    if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    first = first ?? c;
                }
                return first;
            }
        }
        /// <summary>The camera rendering now: none, as nothing is rendered.</summary>
        public static Camera current => null;

        /// <summary>Pixel (x, y) and z = distance in front of the camera, to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect pr = pixelRect;
            float vx = pr.width > 0 ? (p.x - pr.x) / pr.width : 0, vy = pr.height > 0 ? (p.y - pr.y) / pr.height : 0;
            return ViewportToWorldPoint(new Vector3(vx, vy, p.z));
        }
        Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 local = new Vector3((v.x * 2f - 1f) * orthoSize * aspect, (v.y * 2f - 1f) * orthoSize, v.z);
            return transform.position + transform.rotation * local;
        }
        Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthoSize, wdt = orthoSize * aspect;
            return new Vector3(wdt != 0 ? (local.x / wdt + 1f) * 0.5f : 0, h != 0 ? (local.y / h + 1f) * 0.5f : 0, local.z);
        }
        /// <summary>World point to pixel (x, y); z = distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            Rect pr = pixelRect;
            return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
        }
        /// <summary>Ray from the near plane at the pixel, along the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }
}
