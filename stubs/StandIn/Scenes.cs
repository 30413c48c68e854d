// Stand-in runtime: scenes as registered builder methods, loaded at the end of the frame, and Wire (Unity's serialized scene references, filled generically).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool loaded;

        internal SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    /// <summary>
    /// Scenes are builder methods registered by the host (name and build index, as in the build settings;
    /// registrations survive Engine.Reset). SceneManager.LoadScene runs at the end of the frame: Single
    /// destroys every object not marked DontDestroyOnLoad; the builder runs with Awake/OnEnable held back,
    /// then Wire fills what the builder left null, then the held Awake/OnEnable run, then sceneLoaded fires.
    /// </summary>
    public static class Scenes
    {
        sealed class Entry
        {
            internal string name;
            internal int buildIndex;
            internal Action build;
        }

        sealed class Op
        {
            internal Entry load;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation operation;
        }

        const int MaxWireDepth = 6;

        static readonly List<Entry> s_Registered = new List<Entry>();
        static readonly List<Op> s_Pending = new List<Op>();
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1);
        internal static SceneData Active;
        internal static SceneData Building;
        static long s_BuildStart;
        static readonly HashSet<(Component, string)> s_LeftEmpty = new HashSet<(Component, string)>();

        public static void Register(string name, int buildIndex, Action build)
        {
            s_Registered.RemoveAll(e => e.name == name || e.buildIndex == buildIndex);
            s_Registered.Add(new Entry { name = name, buildIndex = buildIndex, build = build });
        }

        public static bool IsRegistered(int buildIndex) { return s_Registered.Exists(e => e.buildIndex == buildIndex); }

        // A field the scene leaves empty, as a scene file may: Wire does not fill it (during this load).
        public static void LeaveEmpty(Component c, string field) { s_LeftEmpty.Add((c, field)); }

        internal static void Reset()
        {
            s_LeftEmpty.Clear();
            foreach (SceneData s in Loaded) s.loaded = false;
            Loaded.Clear();
            s_Pending.Clear();
            Active = null;
            Building = null;
            SceneManager.ClearEvents();
        }

        internal static void Queue(string name, int buildIndex, LoadSceneMode mode)
        {
            Entry entry = s_Registered.Find(e => name != null ? e.name == name : e.buildIndex == buildIndex);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_Pending.Add(new Op { load = entry, mode = mode });
        }

        internal static AsyncOperation Unload(string name)
        {
            SceneData scene = Loaded.Find(s => s.name == name);
            if (scene == null || Loaded.Count < 2)
            {
                Debug.LogError(scene == null ? "Scene to unload is invalid" : "Unloading the last loaded scene is not supported");
                return null;
            }
            Op op = new Op { unload = scene, operation = new AsyncOperation() };
            s_Pending.Add(op);
            return op.operation;
        }

        // End of frame: the loads and unloads asked for until now.
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            Op[] ops = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Op op in ops)
            {
                if (op.unload != null) DoUnload(op);
                else DoLoad(op.load, op.mode);
            }
        }

        static void DoUnload(Op op)
        {
            SceneData scene = op.unload;
            if (scene.loaded)
            {
                World.DestroyScene(s => s == scene);
                Loaded.Remove(scene);
                scene.loaded = false;
                if (Active == scene) Active = Loaded.Count > 0 ? Loaded[0] : null;
            }
            op.operation.m_Done = true;
        }

        static void DoLoad(Entry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                World.DestroyScene(s => s != DontDestroy);
                foreach (SceneData s in Loaded) s.loaded = false;
                Loaded.Clear();
            }
            SceneData scene = new SceneData(entry.name, entry.buildIndex) { loaded = true };
            Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || Active == null) Active = scene;
            Building = scene;
            s_BuildStart = World.NextOrder;
            World.BeginHold();
            try
            {
                if (entry.build != null) entry.build();
                Wire();
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
            finally
            {
                Building = null;
                s_LeftEmpty.Clear();
                World.EndHold();
            }
            SceneManager.RaiseSceneLoaded(scene, mode);
        }

        // ---- Wire ----

        /// <summary>
        /// Fills the null fields of the game's components as a scene file would: on every object made since
        /// the running builder started (or, outside a builder, on every scene object, active or not), every
        /// public field still null gets: for a game component type, the scene's existing component of that
        /// type (else one on a new child object); for GameObject, Transform, RectTransform or an engine
        /// component, a new child object of its own named after the field (with a RectTransform when its
        /// parent has one); for an engine asset, a blank placeholder; for a ScriptableObject type,
        /// Resources.Load of the type's name. Null arrays and lists become empty and null [Serializable]
        /// class fields new instances (Unity never leaves those null); existing arrays, strings,
        /// [HideInInspector] fields and those given to LeaveEmpty are left as they are. Components made
        /// here are wired too.
        /// </summary>
        public static void Wire()
        {
            List<GameObject> scope = new List<GameObject>();
            foreach (GameObject go in World.Objects)
            {
                if (go.destroyed || go.IsAsset) continue;
                if (Building == null || go.order >= s_BuildStart) scope.Add(go);
            }
            WireObjects(scope, null);
        }

        // Wires the objects' components; a game component is looked up among `among` (a prefab's tree)
        // or, when among is null, among the scope first and then every scene object.
        internal static void WireObjects(List<GameObject> scope, List<GameObject> among)
        {
            List<GameObject> first = new List<GameObject>(scope);
            Func<Type, Component, Component> find = (t, self) =>
            {
                if (among != null) return FindInAssetTree(t, self, among);
                Component found = FirstOther(World.Find(t, true, false, first), self);
                return found ?? FirstOther(World.Find(t, true, false, null), self);
            };
            World.BeginHold();
            try
            {
                foreach (GameObject go in scope.ToArray())
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed && !Serialization.IsEngineType(c.GetType())) WireComponent(c, 0, find, among);
                    }
                }
            }
            finally
            {
                World.EndHold();
            }
        }

        static Component FirstOther(List<Object> found, Component self)
        {
            foreach (Object o in found)
            {
                if (o != self) return (Component)o;
            }
            return null;
        }

        static Component FindInAssetTree(Type t, Component self, List<GameObject> tree)
        {
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    if (c != self && !c.destroyed && t.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        static void WireComponent(Component c, int depth, Func<Type, Component, Component> find, List<GameObject> among)
        {
            Serialization.FillDefaults(c);
            foreach (FieldInfo f in Serialization.SerializedFields(c.GetType(), true))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) || Serialization.IsHidden(f) || s_LeftEmpty.Contains((c, f.Name))) continue;
                if (!ReferenceEquals(f.GetValue(c), null)) continue;
                Object value = Make(f.FieldType, f.Name, c, depth, find, among);
                if (!ReferenceEquals(value, null)) f.SetValue(c, value);
            }
        }

        static Object Make(Type t, string fieldName, Component owner, int depth, Func<Type, Component, Component> find, List<GameObject> among)
        {
            if (t == typeof(GameObject)) return NewChild(owner, fieldName, false, among);
            if (t == typeof(Transform)) return NewChild(owner, fieldName, false, among).transform;
            if (t == typeof(RectTransform)) return NewChild(owner, fieldName, true, among).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                bool game = !Serialization.IsEngineType(t);
                if (game)
                {
                    Component existing = find(t, owner);
                    if (existing != null) return existing;
                    if (depth >= MaxWireDepth) return null;
                }
                if (t.IsAbstract) return null;
                GameObject child = NewChild(owner, fieldName, false, among);
                Component c = child.AddComponent(t);
                if (c != null && game) WireComponent(c, depth + 1, find, among);
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return t.IsAbstract ? null : Assets.Load(t.Name, t);
            if (Assets.IsEngineAsset(t)) return Assets.Placeholder(t, fieldName);
            return null;
        }

        static GameObject NewChild(Component owner, string name, bool rect, List<GameObject> among)
        {
            rect |= owner.transform is RectTransform;
            GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.m_Transform.SetParent(owner.transform, false);
            if (among != null) among.Add(go);
            return go;
        }
    }
}
