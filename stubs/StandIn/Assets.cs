// Stand-in runtime: Resources.Load from Resources/<path>.json in the output folder (ScriptableObjects, prefabs, engine assets), blank placeholders for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Resources/&lt;path&gt;.json. A ScriptableObject: its fields from the JSON object, then Awake and OnEnable.
    /// A component type (or GameObject) is a prefab: a GameObject asset (in no scene, never updated) named
    /// after the file, carrying the requested component with its fields from the JSON object; the keys
    /// "components" ({"TypeName": {fields}, ...}: more components on the root) and "children"
    /// ([{"name", "active", "components", "children"}]) build the rest of the tree; then null fields are
    /// filled as Scenes.Wire does, within the prefab. Field names as in C#; Vector/Quaternion {"x",..},
    /// Color {"r","g","b","a"} or "#RRGGBB[AA]"; enums by number or name; a string in an Object-typed
    /// field is a Resources path. A component type named in "components" (e.g. a Shotgun for a Weapon) is
    /// what a Load of its base type gives. A Sprite or Texture reads Resources/&lt;path&gt;.png when there is
    /// one (its JSON, if any, sets import settings such as ppu and pivotPixels); any other engine asset
    /// (Sprite, AudioClip, ...) with no file is a blank placeholder.
    /// </summary>
    internal static class Assets
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly JsonDocumentOptions s_JsonOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Reset() { s_Cache.Clear(); }

        internal static bool IsEngineAsset(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !typeof(GameObject).IsAssignableFrom(t)
                && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(Object);
        }

        // A blank engine asset (Sprite, AudioClip, Material, ...); a Texture is a Texture2D, as an imported one is.
        internal static Object Placeholder(Type t, string name)
        {
            if (t == typeof(Texture)) t = typeof(Texture2D);
            if (t.IsAbstract) return null;
            Object o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        internal static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/');
            Object cached;
            if (s_Cache.TryGetValue(path, out cached) && !Object.IsNull(cached)) return Fit(cached, type);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file))
            {
                if (!IsEngineAsset(type)) return null;
                Object blank = Art(path, type, name);
                if (blank != null) s_Cache[path] = blank;
                return blank;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), s_JsonOptions))
            {
                JsonElement json = doc.RootElement;
                if (type.IsAbstract || type == typeof(Object) || type == typeof(ScriptableObject))
                {
                    Type named = FindType(name);
                    if (named != null && type.IsAssignableFrom(named)) type = named;
                    else if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty("components", out _)) type = typeof(GameObject);
                }
                else if (typeof(Component).IsAssignableFrom(type) && Names(json, type))
                {
                    return Fit(BuildPrefab(path, name, typeof(GameObject), json), type);
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    ScriptableObject so = ScriptableObject.Create(type, name);
                    s_Cache[path] = so;
                    Apply(so, json, null, path);
                    Serialization.FillDefaults(so);
                    ScriptableObject.Enable(so);
                    return so;
                }
                if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                {
                    return Fit(BuildPrefab(path, name, type, json), type);
                }
                if (IsEngineAsset(type))
                {
                    Object asset = Art(path, type, name);
                    if (asset == null) return null;
                    s_Cache[path] = asset;
                    Apply(asset, json, null, path);
                    return asset;
                }
            }
            return null;
        }

        // Engine art: Resources/<path>.png when there is one (a Texture2D, or a Sprite over all of it with
        // Unity's import defaults: pivot at the centre, 100 pixels per unit; a JSON file of the same
        // name may change those, as an import setting would), else a blank placeholder.
        static Object Art(string path, Type type, string name)
        {
            string png = Path.Combine(Folder, path + ".png");
            if ((type != typeof(Sprite) && !typeof(Texture).IsAssignableFrom(type)) || !File.Exists(png)) return Placeholder(type, name);
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.LoadImage(File.ReadAllBytes(png));
            texture.name = name;
            if (type != typeof(Sprite)) return texture;
            return new Sprite(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(texture.width, texture.height) * 0.5f, 100f) { name = name };
        }

        // Whether the prefab's "components" name a component of type t (a subclass, e.g. a Shotgun
        // for a Weapon): then the prefab is built from them and t is found among them.
        static bool Names(JsonElement json, Type t)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("components", out JsonElement e) || e.ValueKind != JsonValueKind.Object) return false;
            foreach (JsonProperty p in e.EnumerateObject())
            {
                Type named = FindType(p.Name);
                if (named != null && t.IsAssignableFrom(named)) return true;
            }
            return false;
        }

        static Object Fit(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (o is Component c && type == typeof(GameObject)) return c.gameObject;
            return null;
        }

        static readonly string[] s_PrefabKeys = { "name", "active", "components", "children" };

        static GameObject BuildPrefab(string path, string name, Type type, JsonElement json)
        {
            World.BeginHold();
            try
            {
                GameObject root = new GameObject(name);
                root.isAsset = true;
                root.ownScene = null;
                s_Cache[path] = root;
                List<GameObject> tree = new List<GameObject>();
                if (type == typeof(GameObject)) BuildObject(root, json, null, path, tree);
                else BuildObject(root, json, type, path, tree);
                Scenes.WireObjects(tree, tree);
                return root;
            }
            finally
            {
                World.EndHold();
            }
        }

        // Sets up go from a JSON object: the main component (its fields are the object's other keys),
        // "active", "components" and "children".
        static void BuildObject(GameObject go, JsonElement json, Type main, string path, List<GameObject> tree)
        {
            tree.Add(go);
            if (json.ValueKind != JsonValueKind.Object) return;
            JsonElement e;
            if (main != null)
            {
                Component c = go.AddComponent(main);
                if (c != null) Apply(c, json, s_PrefabKeys, path);
            }
            if (json.TryGetProperty("active", out e) && (e.ValueKind == JsonValueKind.False)) go.m_Active = false;
            if (json.TryGetProperty("components", out e) && e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    Type t = FindType(p.Name);
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) { Warn(path, "no component type " + p.Name); continue; }
                    Component c = typeof(Transform).IsAssignableFrom(t) ? go.AddComponent(t) ?? go.transform : go.AddComponent(t);
                    if (c != null) Apply(c, p.Value, null, path);
                }
            }
            if (json.TryGetProperty("children", out e) && e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in e.EnumerateArray())
                {
                    JsonElement n;
                    string childName = child.ValueKind == JsonValueKind.Object && child.TryGetProperty("name", out n) ? n.GetString() : "Child";
                    GameObject cgo = go.m_Transform is RectTransform ? new GameObject(childName, typeof(RectTransform)) : new GameObject(childName);
                    cgo.m_Transform.SetParent(go.m_Transform, false);
                    BuildObject(cgo, child, null, path, tree);
                }
            }
        }

        static void Warn(string path, string what)
        {
            Console.Error.WriteLine("Resources/" + path + ".json: " + what);
        }

        // ---- JSON to fields ----

        // Sets target's members from the JSON object's keys (skipping the given keys unless the type
        // has a member of that name).
        internal static void Apply(object target, JsonElement json, string[] skip, string path)
        {
            if (json.ValueKind != JsonValueKind.Object) { Warn(path, "expected an object for " + target.GetType().Name); return; }
            foreach (JsonProperty p in json.EnumerateObject())
            {
                Type memberType;
                Action<object, object> set = FindSetter(target.GetType(), p.Name, out memberType);
                if (set == null)
                {
                    if (skip == null || Array.IndexOf(skip, p.Name) < 0) Warn(path, target.GetType().Name + " has no field " + p.Name);
                    continue;
                }
                try
                {
                    set(target, Convert(p.Value, memberType, path));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is ArgumentException || ex is OverflowException)
                {
                    Warn(path, p.Name + ": " + ex.Message);
                }
            }
        }

        static Action<object, object> FindSetter(Type type, string name, out Type memberType)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Serialization.Declared);
                if (f != null && !f.IsInitOnly && !f.IsLiteral) { memberType = f.FieldType; return f.SetValue; }
                PropertyInfo p = t.GetProperty(name, Serialization.Declared);
                if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
                {
                    memberType = p.PropertyType;
                    return p.SetValue;
                }
            }
            memberType = null;
            return null;
        }

        internal static object Convert(JsonElement e, Type t, string path)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, e.GetInt64());
                return Enum.Parse(t, e.GetString(), true);
            }
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
                if (e.ValueKind == JsonValueKind.String) return bool.Parse(e.GetString());
                return e.GetBoolean();
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (e.ValueKind != JsonValueKind.String) { Warn(path, "a reference to a " + t.Name + " must be a Resources path"); return null; }
                Object o = Load(e.GetString(), t);
                if (o == null) Warn(path, "no " + t.Name + " at Resources/" + e.GetString());
                return o;
            }
            if (t == typeof(Color) && e.ValueKind == JsonValueKind.String) return ParseHtmlColor(e.GetString());
            Type elem = Serialization.ElementType(t);
            if (elem != null)
            {
                if (e.ValueKind != JsonValueKind.Array) throw new FormatException("expected an array for " + t.Name);
                List<object> items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(Convert(item, elem, path));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                object value = Serialization.NewInstance(t);
                if (t == typeof(Color)) value = new Color(0f, 0f, 0f, 1f);
                Apply(value, e, null, path);
                return value;
            }
            throw new FormatException("can't read " + e.GetRawText() + " as " + t.Name);
        }

        static Color ParseHtmlColor(string s)
        {
            s = s.TrimStart('#');
            if (s.Length != 6 && s.Length != 8) throw new FormatException("colour " + s);
            Func<int, float> part = i => int.Parse(s.Substring(i, 2), NumberStyles.HexNumber) / 255f;
            return new Color(part(0), part(2), part(4), s.Length == 8 ? part(6) : 1f);
        }

        static bool s_GameLoaded;

        // The game's assembly is loaded lazily by the runtime; type lookups by name need it loaded.
        internal static void LoadGameAssembly()
        {
            if (s_GameLoaded) return;
            s_GameLoaded = true;
            try { Assembly.Load("Game"); }
            catch (IOException) { }
        }

        // A Unity-object type of the game or the stand-ins by simple or full name.
        internal static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            LoadGameAssembly();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (Type t in types)
                {
                    if (t == null || !typeof(Object).IsAssignableFrom(t)) continue;
                    if (t.Name == name || t.FullName == name) { found = t; break; }
                }
                if (found != null) break;
            }
            s_Types[name] = found;
            return found;
        }
    }
}
