// Part of the Unity engine stand-in: Resources, loading the plain text placeholder assets under Host.ResourcesRoot.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load(path) finds "path.ext" below Host.ResourcesRoot (case-insensitively if need be); the
    /// extension gives the type: .xml .txt .bytes .json TextAsset, .mat Material, .tex Texture2D (or a Sprite of
    /// it), .font Font, .audio AudioClip, .physmat PhysicMaterial, .anim AnimationClip, .prefab GameObject (a
    /// template that Instantiate copies). A path with no file gives null and is added to Host.MissingResources.
    /// Loaded assets are cached, so every Load of a path gives the same object.
    /// </summary>
    public static class Resources
    {
        static readonly string[] Extensions = { ".prefab", ".mat", ".tex", ".anim", ".font", ".audio", ".physmat", ".xml", ".txt", ".bytes", ".json" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Not part of Unity's Resources: after this, the next Load of any path reads its file
        /// again and gives a new object.
        /// </summary>
        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            foreach (string ext in Extensions)
            {
                string file = Resolve(path + ext);
                if (file == null) continue;
                Object asset = Asset(path, ext, file);
                // Any .tex file gives a Sprite when one is asked for. In Unity, Load<Sprite> finds
                // a sprite only for a texture imported as one.
                if (asset is Texture2D tex && systemTypeInstance == typeof(Sprite)) asset = SpriteOf(path, tex);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            lock (Host.MissingResources) Host.MissingResources.Add(path);
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            // A path that names a file rather than a directory gives an empty array here. Unity's
            // LoadAll returns the assets of that file.
            string dir = ResolveDir((path ?? "").Replace('\\', '/').Trim('/'));
            if (dir != null)
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (!Extensions.Contains(ext)) continue;
                    string rel = Path.GetRelativePath(Host.ResourcesRoot, f).Replace('\\', '/');
                    Object a = Load(rel.Substring(0, rel.Length - ext.Length), systemTypeInstance);
                    if (a != null && !list.Contains(a)) list.Add(a);
                }
            return list.ToArray();
        }

        // ------------------------------------------------------------ files

        static string Resolve(string rel)
        {
            string root = Host.ResourcesRoot;
            if (root == null) return null;
            string exact = Path.Combine(root, rel);
            if (File.Exists(exact)) return exact;
            string[] parts = rel.Split('/');
            string cur = root;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(cur)) return null;
                bool last = i == parts.Length - 1;
                string next = (last ? Directory.GetFiles(cur) : Directory.GetDirectories(cur))
                    .FirstOrDefault(p => string.Equals(Path.GetFileName(p), parts[i], StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        static string ResolveDir(string rel)
        {
            string root = Host.ResourcesRoot;
            if (root == null) return null;
            string cur = root;
            foreach (string part in rel.Split('/'))
            {
                if (part.Length == 0) continue;
                if (!Directory.Exists(cur)) return null;
                cur = Directory.GetDirectories(cur).FirstOrDefault(p => string.Equals(Path.GetFileName(p), part, StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return Directory.Exists(cur) ? cur : null;
        }

        static Object Asset(string path, string ext, string file)
        {
            string key = path + ext;
            if (cache.TryGetValue(key, out Object a) && a) return a;
            string name = Path.GetFileNameWithoutExtension(file);
            try { a = Parse(name, ext, file); }
            catch (Exception e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); a = null; }
            if (a != null) { a.name = name; cache[key] = a; }
            return a;
        }

        static Sprite SpriteOf(string path, Texture2D tex)
        {
            string key = path + ".tex#sprite";
            if (cache.TryGetValue(key, out Object s) && s) return (Sprite)s;
            var sp = new Sprite { tex = tex, name = tex.name };
            cache[key] = sp;
            return sp;
        }

        static IEnumerable<string[]> Lines(string file)
        {
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                yield return Tokenize(line);
            }
        }

        /// <summary>Splits on blanks; "double quotes" keep blanks inside a token.</summary>
        static string[] Tokenize(string line)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any) tokens.Add(sb.ToString());
                    sb.Clear(); any = false;
                    continue;
                }
                sb.Append(c); any = true;
            }
            if (any) tokens.Add(sb.ToString());
            return tokens.ToArray();
        }

        static float F(string s) => float.Parse(s, NumberStyles.Float, Inv);
        static string Rest(string[] t, int from) => string.Join(" ", t.Skip(from));

        static Object Parse(string name, string ext, string file)
        {
            switch (ext)
            {
                case ".xml": case ".txt": case ".bytes": case ".json":
                    // The file's raw bytes become the asset whatever the extension, so a .json or
                    // .xml file is not checked for valid content.
                    return new TextAsset(name, File.ReadAllBytes(file));
                case ".tex":
                {
                    // A .tex file holds only a size and has no pixels. With no line of at least
                    // two tokens the texture stays 64 by 64; if several lines have two tokens, the
                    // last one wins.
                    var tex = new Texture2D(64, 64);
                    foreach (string[] t in Lines(file))
                        if (t.Length >= 2) { tex.w = int.Parse(t[0], Inv); tex.h = int.Parse(t[1], Inv); }
                    return tex;
                }
                case ".mat":
                {
                    var m = new Material(Shader.Find("Diffuse"));
                    foreach (string[] t in Lines(file))
                        switch (t[0])
                        {
                            case "shader": m.shader = Shader.Find(Rest(t, 1)); break;
                            case "color": m.color = new Color(F(t[1]), F(t[2]), F(t[3]), t.Length > 4 ? F(t[4]) : 1f); break;
                            case "texture": m.mainTexture = Load<Texture2D>(t[1]); break;
                        }
                    return m;
                }
                case ".font":
                    // The file's contents are not read and the font keeps only its name. Unity
                    // loads font data from the asset.
                    return new Font(name);
                case ".audio":
                {
                    // The clip holds only the length from a "length" line, 0 if there is none, and
                    // has no sample data, unlike a Unity clip.
                    var c = new AudioClip();
                    foreach (string[] t in Lines(file)) if (t[0] == "length") c.len = F(t[1]);
                    return c;
                }
                case ".physmat":
                {
                    var pm = new PhysicMaterial(name);
                    foreach (string[] t in Lines(file))
                        switch (t[0])
                        {
                            case "bounciness": pm.bounciness = F(t[1]); break;
                            case "dynamicFriction": pm.dynamicFriction = F(t[1]); break;
                            case "staticFriction": pm.staticFriction = F(t[1]); break;
                            case "bounceCombine": pm.bounceCombine = (PhysicMaterialCombine)Enum.Parse(typeof(PhysicMaterialCombine), t[1], true); break;
                            case "frictionCombine": pm.frictionCombine = (PhysicMaterialCombine)Enum.Parse(typeof(PhysicMaterialCombine), t[1], true); break;
                        }
                    return pm;
                }
                case ".anim":
                    return ParseClip(file);
                case ".prefab":
                    return ParsePrefab(name, file);
            }
            return null;
        }

        static AnimationClip ParseClip(string file)
        {
            var clip = new AnimationClip();
            foreach (string[] t in Lines(file))
                switch (t[0])
                {
                    case "length": clip.len = F(t[1]); break;
                    case "wrap":
                        // Any wrap word other than loop, pingpong or clamp gives Once, and "clamp"
                        // maps to ClampForever, so a text file cannot ask for Unity's separate
                        // Clamp mode.
                        clip.wrapMode = t[1].ToLowerInvariant() switch
                        {
                            "loop" => WrapMode.Loop, "pingpong" => WrapMode.PingPong, "clamp" => WrapMode.ClampForever, _ => WrapMode.Once
                        };
                        break;
                    case "curve":
                    {
                        int dot = t[2].IndexOf('.');
                        var keys = t.Skip(3).Select(k => k.Split('=')).Select(kv => (time: F(kv[0]), value: F(kv[1]))).OrderBy(k => k.time).ToArray();
                        clip.curves.Add(new AnimationClip.Curve
                        {
                            path = t[1], component = t[2].Substring(0, dot), member = t[2].Substring(dot + 1),
                            times = keys.Select(k => k.time).ToArray(), values = keys.Select(k => k.value).ToArray()
                        });
                        break;
                    }
                    case "event":
                        clip.events.Add((F(t[1]), t[2], t.Length > 3 ? Rest(t, 3) : null));
                        break;
                }
            clip.events.Sort((a, b) => a.time.CompareTo(b.time));
            return clip;
        }

        // ------------------------------------------------------------ prefabs

        static Material defaultMaterial;
        /// <summary>What a prefab's renderer with no material= gets (shared, like an asset).</summary>
        static Material DefaultMaterial => defaultMaterial ??= new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };

        static GameObject ParsePrefab(string name, string file)
        {
            bool saved = Engine.BuildingTemplate;
            Engine.BuildingTemplate = true;
            try
            {
                var root = new GameObject(name);
                foreach (string[] t in Lines(file))
                {
                    if (t.Length < 2) continue;
                    GameObject go = Obj(root, t[1]);
                    switch (t[0])
                    {
                        case "object":
                            foreach (string opt in t.Skip(2))
                            {
                                string[] kv = opt.Split(new[] { '=' }, 2);
                                if (kv.Length < 2) continue;
                                switch (kv[0])
                                {
                                    case "pos": go.transform.localPosition = (Vector3)Convert(kv[1], typeof(Vector3)); break;
                                    case "rot": go.transform.localEulerAngles = (Vector3)Convert(kv[1], typeof(Vector3)); break;
                                    case "scale": go.transform.localScale = (Vector3)Convert(kv[1], typeof(Vector3)); break;
                                    case "active": go.activeSelfFlag = kv[1] != "0" && kv[1].ToLowerInvariant() != "false"; break;
                                    case "layer": go.layer = int.Parse(kv[1], Inv); break;
                                    case "tag": go.tag = kv[1]; break;
                                }
                            }
                            break;
                        case "component":
                        {
                            Type type = ComponentType(t[2]);
                            if (type == null) { Debug.LogWarning("Prefab " + name + ": unknown component " + t[2]); break; }
                            // A second component line for the same path and type sets more members
                            // on the existing component. Unity prefabs can hold several components
                            // of one type.
                            Component c = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
                            foreach (string opt in t.Skip(3))
                            {
                                string[] kv = opt.Split(new[] { '=' }, 2);
                                if (kv.Length == 2) SetMember(c, kv[0], kv[1], name);
                            }
                            break;
                        }
                        case "state":
                        {
                            Animator an = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
                            var def = new AnimatorStateDef { name = t[2], length = t.Length > 3 ? F(t[3]) : 1f };
                            foreach (string opt in t.Skip(4))
                            {
                                if (opt.StartsWith("next=")) def.next = opt.Substring(5);
                                else if (opt.StartsWith("loop=")) def.loop = opt.Substring(5) == "1" || opt.Substring(5).ToLowerInvariant() == "true";
                            }
                            an.AddState(def);
                            break;
                        }
                        case "clip":
                        {
                            Animation an = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
                            // The clip is loaded through Load, so a missing clip is also added to
                            // Host.MissingResources and the state is simply not added.
                            AnimationClip clip = Load<AnimationClip>(t[3]);
                            if (clip != null) an.AddClip(clip, t[2]);
                            break;
                        }
                    }
                }
                GiveMaterials(root.transform);
                return root;
            }
            finally { Engine.BuildingTemplate = saved; }
        }

        /// <summary>
        /// In Unity a renderer with no material has a null sharedMaterial. Here every prefab
        /// renderer left without material= gets the one shared Default-Diffuse material.
        /// </summary>
        static void GiveMaterials(Transform t)
        {
            foreach (Component c in t.gameObject.components)
                if (c is Renderer r && r.sharedMaterial == null) r.sharedMaterial = DefaultMaterial;
            foreach (Transform ch in t.children) GiveMaterials(ch);
        }

        /// <summary>The object at a slash path below root ("." is root); missing ones are made.</summary>
        static GameObject Obj(GameObject root, string path)
        {
            Transform cur = root.transform;
            if (path == "." || path.Length == 0) return root;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0 || part == ".") continue;
                Transform next = cur.Find(part);
                if (next == null)
                {
                    var go = new GameObject(part);
                    go.transform.SetParent(cur, false);
                    next = go.transform;
                }
                cur = next;
            }
            return cur.gameObject;
        }

        static Type ComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out Type t)) return t;
            t = typeof(Object).Assembly.GetType("UnityEngine." + name);
            if (t == null)
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
                    if (t != null) break;
                }
            if (t != null && !typeof(Component).IsAssignableFrom(t)) t = null;
            componentTypes[name] = t;
            return t;
        }

        /// <summary>A settable property, else a field (any visibility), set from the text value.</summary>
        static void SetMember(Component c, string member, string value, string prefab)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type ty = c.GetType(); ty != null && ty != typeof(Object); ty = ty.BaseType)
            {
                PropertyInfo p = ty.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
                FieldInfo f = ty.GetField(member, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType)); return; }
            }
            Debug.LogWarning("Prefab " + prefab + ": " + c.GetType().Name + " has no member " + member);
        }

        static object Convert(string v, Type t)
        {
            float[] Nums() => v.Split(',').Select(F).ToArray();
            if (t == typeof(string)) return v;
            if (t == typeof(bool)) return v == "1" || v.ToLowerInvariant() == "true";
            if (t == typeof(float)) return F(v);
            if (t == typeof(double)) return double.Parse(v, NumberStyles.Float, Inv);
            if (t == typeof(int)) return int.Parse(v, Inv);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Vector2)) { float[] n = Nums(); return new Vector2(n[0], n.Length > 1 ? n[1] : n[0]); }
            if (t == typeof(Vector3)) { float[] n = Nums(); return n.Length == 1 ? Vector3.one * n[0] : new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (t == typeof(Color)) { float[] n = Nums(); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
            if (typeof(Object).IsAssignableFrom(t)) return Load(v, t);
            return System.Convert.ChangeType(v, t, Inv);
        }
    }
}
