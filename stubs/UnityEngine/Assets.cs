// Part of the Unity engine stand-in: asset types (TextAsset, Texture, Texture2D, Material, Shader, Font, AudioClip, Sprite); art is blank.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        /// <summary>The file as UTF-8 (a byte order mark is dropped).</summary>
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => data;
    }

    public class Texture : Object
    {
        internal int w = 64, h = 64;
        public int width => w;
        public int height => h;
    }

    /// <summary>A blank texture: a name and a size.</summary>
    public class Texture2D : Texture
    {
        internal Texture2D(int width, int height) { w = width; h = height; }

        /// <summary>Reads the size from PNG or JPEG data; the pixels are not kept.</summary>
        internal void ReadSize(byte[] data)
        {
            if (data == null || data.Length < 24) return;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return;
            }
            for (int i = 2; i + 8 < data.Length; i++)
                if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                {
                    h = (data[i + 5] << 8) | data[i + 6];
                    w = (data[i + 7] << 8) | data[i + 8];
                    return;
                }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader(string name) { this.name = name; }
        /// <summary>A shader of that name (always found).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader(name);
                return s;
            }
        }
    }

    /// <summary>Colour (white by default), main texture and shader.</summary>
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Font : Object
    {
        public Material material;
        internal Font(string name) { this.name = name; material = new Material(Shader.Find("GUI/Text Shader")) { name = name }; }
    }

    /// <summary>A silent clip with a length.</summary>
    public class AudioClip : Object
    {
        internal float len = 1f;
    }

    /// <summary>UnityEngine.Sprite: a whole texture at 100 pixels per unit, pivot in the middle.</summary>
    public class Sprite : Object
    {
        internal Texture2D tex;
        public Texture2D texture => tex;
        internal Vector2 Size => tex != null ? new Vector2(tex.width / 100f, tex.height / 100f) : Vector2.one;
    }
}
