// Stand-in for the Unity engine (not Unity's code): Resources over the output's merged Resources/
// folder, the prefab description reader, and the assets the project loads.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
    }

    /// <summary>Art is a blank placeholder: only its name, and a texture's size, are kept.</summary>
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        internal static readonly Material Default = new Material { name = "Default UI Material" };
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public float GetFloat(string name) { object v; return m_Values.TryGetValue(name, out v) ? (float)v : 0f; }
        public Vector4 GetVector(string name) { object v; return m_Values.TryGetValue(name, out v) ? (Vector4)v : new Vector4(); }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public int advance;
    }

    /// <summary>A plain font: each ASCII character advances half the font size, any other the
    /// whole size; a line is the size rounded up by a fifth.</summary>
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public static int Advance(char c, int size)
        {
            return c < 128 ? size / 2 : size;
        }

        public static int LineHeight(int size)
        {
            return size + (size + 4) / 5;
        }

        /// <summary>
        /// Does nothing in this stub; Unity renders the requested glyphs into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }

        /// <summary>
        /// Always succeeds here with the stub's advance, whereas Unity returns false for a
        /// character not yet requested into the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { index = ch, size = size, advance = Advance(ch, size) };
            return true;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Find(path, type);
                if (asset != null)
                {
                    s_Loaded[key] = asset;
                }
            }
            return asset;
        }

        /// <summary>
        /// Only drops cache entries that hold this object; Unity also rejects GameObjects and
        /// components with an error, which this stub does not.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
            {
                if (ReferenceEquals(pair.Value, asset))
                {
                    s_Loaded.Remove(pair.Key);
                }
            }
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExtensions)
                {
                    if (File.Exists(file + ext))
                    {
                        return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
                    }
                }
            }
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".prefab.json"))
            {
                return ReadPrefab(File.ReadAllText(file + ".prefab.json"));
            }
            // Load(path) without a type asks for Object, which is none of these, so a sprite or
            // texture file gives null there, whereas Unity returns the asset whatever its type.
            bool blank = type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Font) || type == typeof(Material);
            string dir = Path.GetDirectoryName(file);
            if (blank && Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Length > 0)
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                // The name is the whole Resources path here; Unity names a loaded asset by its
                // file name alone.
                asset.name = path;
                Texture texture = asset as Texture;
                if (texture != null && File.Exists(file + ".png"))
                {
                    // A PNG's header holds its width and height, big-endian, at bytes 16 and 20.
                    byte[] png = File.ReadAllBytes(file + ".png");
                    texture.width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
                    texture.height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
                }
                return asset;
            }
            return null;
        }

        // ---- prefab descriptions ----------------------------------------------------------

        /// <summary>Reads a prefab description into a tree of objects kept out of the scene.</summary>
        static GameObject ReadPrefab(string json)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            List<KeyValuePair<Component, JsonElement>> members = new List<KeyValuePair<Component, JsonElement>>();
            GameObject root;
            EnginePlayer.s_LoadingPrefab++;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, options))
                {
                    root = ReadObject(doc.RootElement.Clone(), null, members);
                }
            }
            finally
            {
                EnginePlayer.s_LoadingPrefab--;
            }
            foreach (KeyValuePair<Component, JsonElement> pair in members)
            {
                foreach (JsonProperty p in pair.Value.EnumerateObject())
                {
                    if (p.Name != "type")
                    {
                        SetMember(pair.Key, p.Name, p.Value, root);
                    }
                }
            }
            return root;
        }

        static GameObject ReadObject(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> members)
        {
            JsonElement v;
            GameObject obj = new GameObject(e.GetProperty("name").GetString(), e.TryGetProperty("rect", out v) && v.GetBoolean());
            obj.m_ActiveSelf = !e.TryGetProperty("active", out v) || v.GetBoolean();
            obj.transform.Attach(parent);
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    Type type = FindType(c.GetProperty("type").GetString());
                    Component comp = typeof(Transform).IsAssignableFrom(type) ? obj.transform : obj.AddComponent(type);
                    members.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    ReadObject(c, obj.transform, members);
                }
            }
            return obj;
        }

        static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new ArgumentException("Unknown component type " + fullName);
        }

        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, ToValue(value, field.FieldType, root));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, ToValue(value, property.PropertyType, root));
                    return;
                }
            }
            throw new ArgumentException("No member " + name + " on " + target.GetType());
        }

        static object ToValue(JsonElement v, Type type, GameObject root)
        {
            if (type == typeof(string))
            {
                return v.GetString();
            }
            if (type == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(v.GetDouble(), type);
            }
            if (type == typeof(GameObject))
            {
                return FindPath(root, v.GetString());
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return FindPath(root, v.GetString()).GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Load(v.GetString(), type);
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                float[] f = new float[v.GetArrayLength()];
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    f[i++] = item.ValueKind == JsonValueKind.Number ? item.GetSingle() : 0;
                }
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
                if (type == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
                Array array = Array.CreateInstance(type.GetElementType(), f.Length);
                i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    array.SetValue(ToValue(item, type.GetElementType(), root), i++);
                }
                return array;
            }
            object result = Activator.CreateInstance(type, true);
            foreach (JsonProperty p in v.EnumerateObject())
            {
                SetMember(result, p.Name, p.Value, root);
            }
            return result;
        }

        static GameObject FindPath(GameObject root, string path)
        {
            Transform t = root.transform;
            if (path.Length > 0)
            {
                foreach (string part in path.Split('/'))
                {
                    Transform next = null;
                    foreach (Transform child in t.m_Children)
                    {
                        if (child.name == part)
                        {
                            next = child;
                            break;
                        }
                    }
                    if (next == null)
                    {
                        throw new ArgumentException("No object " + path + " in prefab " + root.name);
                    }
                    t = next;
                }
            }
            return t.gameObject;
        }
    }
}
