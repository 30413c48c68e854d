// Stand-in runtime: the registry of live objects, Unity's message order (Awake/OnEnable/Start/Update/...), and destruction.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class World
    {
        // Every GameObject (scene objects and prefab assets) in creation order.
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static long s_NextOrder;
        static long s_Pass;

        // While held (scene building, Instantiate, Wire), Awake/OnEnable wait until the hold ends.
        static int s_Hold;
        static readonly List<GameObject> s_Held = new List<GameObject>();

        internal static long NextOrder { get { return s_NextOrder; } }
        internal static SceneData CurrentScene { get { return Scenes.Building ?? Scenes.Active; } }

        internal static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            foreach (ScriptableObject so in ScriptableObjects) so.destroyed = true;
            Objects.Clear();
            ScriptableObjects.Clear();
            s_PendingDestroy.Clear();
            s_Held.Clear();
            s_Hold = 0;
        }

        internal static void Register(GameObject go)
        {
            go.order = s_NextOrder++;
            go.ownScene = CurrentScene;
            Objects.Add(go);
        }

        // Active in the hierarchy, not destroyed, not part of a prefab asset.
        internal static bool IsLive(GameObject go)
        {
            return go != null && !go.destroyed && go.activeInHierarchy && !go.IsAsset;
        }

        internal static void BeginHold() { s_Hold++; }

        internal static void EndHold()
        {
            if (--s_Hold > 0) return;
            s_Hold = 0;
            while (s_Held.Count > 0)
            {
                GameObject[] held = s_Held.ToArray();
                s_Held.Clear();
                Array.Sort(held, (a, b) => a.order.CompareTo(b.order));
                foreach (GameObject go in held) RefreshTree(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Hold > 0) { s_Held.Add(c.m_GameObject); return; }
            RefreshComponent(c);
        }

        // Sends what the state of the object's tree calls for: Awake, OnEnable or OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (s_Hold > 0) { s_Held.Add(go); return; }
            RefreshTree(go);
        }

        static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) RefreshTree(child.m_GameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c is Transform || c.m_GameObject == null) return;
            if (s_Hold > 0) { s_Held.Add(c.m_GameObject); return; }
            bool live = IsLive(c.m_GameObject);
            if (live && !c.awoken)
            {
                c.awoken = true;
                Messages.Send(c, "Awake");
                if (c.destroyed) return;
                live = IsLive(c.m_GameObject);
            }
            bool enable = live && c is Behaviour b && b.m_Enabled;
            if (enable && !c.enableSent)
            {
                c.enableSent = true;
                c.enabledInPass = s_Pass;
                Messages.Send(c, "OnEnable");
            }
            else if (!enable && c.enableSent)
            {
                c.enableSent = false;
                Messages.Send(c, "OnDisable");
            }
            if (!live && c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        // ---- the frame ----

        internal static void RunStart()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!IsLive(go)) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && c.enableSent && !c.started && !c.destroyed)
                    {
                        c.started = true;
                        Messages.Send(c, "Start");
                    }
                }
            }
        }

        // Update or LateUpdate on every started, enabled MonoBehaviour of an active object. As in Unity, one
        // enabled during this pass (by an earlier one's Update) waits for the next pass.
        internal static void RunUpdate(string message)
        {
            long pass = ++s_Pass;
            foreach (GameObject go in Objects.ToArray())
            {
                if (!IsLive(go)) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && c.enableSent && c.started && !c.destroyed && c.enabledInPass < pass) Messages.Send(c, message);
                }
            }
        }

        // OnApplicationPause/Focus/Quit to every enabled MonoBehaviour of an active object.
        internal static void Broadcast(string message, bool? value)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!IsLive(go)) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || !c.enableSent || c.destroyed) continue;
                    if (value.HasValue) Messages.Send(c, message, value.Value);
                    else Messages.Send(c, message);
                }
            }
        }

        // ---- finding ----

        internal static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = Find(type, includeInactive, true, null);
            return found.Count > 0 ? found[0] : null;
        }

        internal static List<Object> FindObjectsOfType(Type type, bool includeInactive)
        {
            return Find(type, includeInactive, false, null);
        }

        // Scene objects (never prefab assets), optionally only those in the given list.
        internal static List<Object> Find(Type type, bool includeInactive, bool firstOnly, IList<GameObject> among)
        {
            List<Object> result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in ScriptableObjects)
                {
                    if (!so.destroyed && type.IsInstanceOfType(so)) { result.Add(so); if (firstOnly) break; }
                }
                return result;
            }
            foreach (GameObject go in among ?? Objects)
            {
                if (go.destroyed || go.IsAsset) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { result.Add(go); if (firstOnly) break; continue; }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                        if (firstOnly) return result;
                    }
                }
            }
            return result;
        }

        // ---- scenes ----

        internal static void MarkDontDestroyOnLoad(GameObject go)
        {
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (!go.isAsset) go.ownScene = Scenes.DontDestroy;
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object o)
        {
            if (!s_PendingDestroy.Contains(o)) s_PendingDestroy.Add(o);
        }

        internal static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go) DestroyTree(go);
            else if (o is Transform t) DestroyTree(t.m_GameObject);
            else if (o is Component c) DestroyComponent(c);
            else if (o is ScriptableObject so)
            {
                if (so.enableSent) { so.enableSent = false; Messages.Send(so, "OnDisable"); }
                Messages.Send(so, "OnDestroy");
                so.destroyed = true;
                ScriptableObjects.Remove(so);
            }
            else o.destroyed = true;
        }

        /// <summary>
        /// No [RequireComponent] check here; Unity refuses to destroy a component that another
        /// component on the object requires, and logs an error.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enableSent) { c.enableSent = false; Messages.Send(c, "OnDisable"); }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.awoken) Messages.Send(c, "OnDestroy");
            c.destroyed = true;
            c.m_GameObject.components.Remove(c);
        }

        // OnDisable on the whole tree, then OnDestroy, then the objects are gone.
        static void DestroyTree(GameObject root)
        {
            if (root.destroyed) return;
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (c.enableSent) { c.enableSent = false; Messages.Send(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (c.awoken) Messages.Send(c, "OnDestroy");
                    c.destroyed = true;
                }
            }
            Transform parent = root.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(root.m_Transform);
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
                Objects.Remove(go);
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, tree);
        }

        // Destroys at once every root object of the given scenes (Single load, unload).
        internal static void DestroyScene(Func<SceneData, bool> which)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.destroyed || go.m_Transform.m_Parent != null || go.isAsset) continue;
                if (which(go.ownScene)) DestroyTree(go);
            }
        }
    }
}
