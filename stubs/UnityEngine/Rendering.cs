// Part of the Unity engine stand-in: Renderer, MeshRenderer, SpriteRenderer, TextMesh, MeshFilter and Mesh (no drawing; bounds for layout).
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    /// <summary>
    /// Draws nothing. Its bounds are the world box of a local rectangle: the mesh of a MeshFilter on the same object,
    /// else a TextMesh's text box, else a SpriteRenderer's sprite (texture pixels / 100), else the local size (prefab field size=w,h;
    /// default 1 by 1), centred. An inactive object's bounds are empty.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] bool enabledFlag = true;
        [SerializeField] Material mat;
        [SerializeField] internal Vector2 size;
        Material ownInstance;

        public bool enabled { get => enabledFlag; set => enabledFlag = value; }

        /// <summary>Like Unity: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (mat != null && !ReferenceEquals(mat, ownInstance))
                {
                    ownInstance = new Material(mat) { name = mat.name + " (Instance)" };
                    mat = ownInstance;
                }
                return mat;
            }
            set => mat = value;
        }
        public Material sharedMaterial { get => mat; set => mat = value; }

        /// <summary>The local rectangle (min, max in x/y) before the transform.</summary>
        internal virtual void LocalRect(out Vector2 min, out Vector2 max)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) { Bounds mb = mf.sharedMesh.bounds; min = mb.min; max = mb.max; return; }
            TextMesh tm = GetComponent<TextMesh>();
            if (tm != null) { tm.LocalRect(out min, out max); return; }
            Vector2 s = size.x > 0 || size.y > 0 ? size : Vector2.one;
            min = -s * 0.5f; max = s * 0.5f;
        }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (!gameObject.activeInHierarchy) return new Bounds(t.position, Vector3.zero);
                LocalRect(out Vector2 mn, out Vector2 mx);
                var b = new Bounds(t.TransformPoint(new Vector3(mn.x, mn.y, 0)), Vector3.zero);
                b.Encapsulate(t.TransformPoint(new Vector3(mx.x, mn.y, 0)));
                b.Encapsulate(t.TransformPoint(new Vector3(mn.x, mx.y, 0)));
                b.Encapsulate(t.TransformPoint(new Vector3(mx.x, mx.y, 0)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Holds the mesh its object's renderer takes its bounds from.</summary>
    public class MeshFilter : Component
    {
        [SerializeField] Mesh shared;
        Mesh ownInstance;

        public Mesh sharedMesh { get => shared; set => shared = value; }

        /// <summary>Like Unity: the first read makes this filter its own copy of the shared mesh (a new mesh if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (shared == null || !ReferenceEquals(shared, ownInstance))
                {
                    ownInstance = new Mesh();
                    if (shared != null) { ownInstance.name = shared.name + " Instance"; ownInstance.vertices = shared.vertices; }
                    shared = ownInstance;
                }
                return shared;
            }
            set => shared = value;
        }
    }

    /// <summary>Vertices only (nothing is drawn); setting them recalculates the bounds, as in Unity.</summary>
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set
            {
                verts = (Vector3[])value.Clone();
                var b = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
                foreach (Vector3 v in verts) b.Encapsulate(v);
                bounds = b;
            }
        }

        public Bounds bounds { get; set; }
    }

    /// <summary>Starts with Unity's shared default sprite material.</summary>
    public class SpriteRenderer : Renderer
    {
        static Material spritesDefault;
        public Sprite sprite;

        public SpriteRenderer()
        {
            sharedMaterial = spritesDefault ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
        }

        internal override void LocalRect(out Vector2 min, out Vector2 max)
        {
            if (size.x <= 0 && size.y <= 0 && sprite != null) { min = -sprite.Size * 0.5f; max = sprite.Size * 0.5f; }
            else base.LocalRect(out min, out max);
        }
    }

    /// <summary>
    /// Text with no glyphs drawn. Its box (what the MeshRenderer's bounds report): each character
    /// 0.8 × characterSize wide (the longest line counts), each line 1.6 × characterSize high, placed
    /// around the object by the anchor.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        const float CharWidth = 0.8f, LineHeight = 1.6f;
        public string text = string.Empty;
        public Font font;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public float characterSize = 1f;
        public Color color = Color.white;

        internal void LocalRect(out Vector2 min, out Vector2 max)
        {
            string[] lines = (text ?? string.Empty).Replace("\r", "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            float w = longest * CharWidth * characterSize, h = lines.Length * LineHeight * characterSize;
            int col = (int)anchor % 3, row = (int)anchor / 3;
            float x0 = col == 0 ? 0 : col == 1 ? -w / 2 : -w;
            float y1 = row == 0 ? 0 : row == 1 ? h / 2 : h;
            min = new Vector2(x0, y1 - h);
            max = new Vector2(x0 + w, y1);
        }
    }
}
