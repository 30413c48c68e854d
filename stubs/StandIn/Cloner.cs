// Stand-in runtime: Object.Instantiate (clones a GameObject tree with its components' serialized fields).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool hasParent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldSpace, hasParent, null);
            if (original is Component c) return CloneTree(c.gameObject, parent, worldSpace, hasParent, c);
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.Create(so.GetType(), so.name + "(Clone)");
                Serialization.CopyFields(so, copy, null);
                ScriptableObject.Enable(copy);
                return copy;
            }
            // Other assets get a shallow MemberwiseClone, so reference fields stay shared with the
            // original; Unity's Instantiate makes an independent copy of the asset.
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object asset = (Object)clone.Invoke(original, null);
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static Object CloneTree(GameObject src, Transform parent, bool worldSpace, bool hasParent, Component wanted)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root;
            World.BeginHold();
            try
            {
                root = Copy(src, map, sources);
                root.name = src.name + "(Clone)";
                foreach (Component s in sources) Serialization.CopyFields(s, (Component)map[s], map);

                Transform st = src.m_Transform, rt = root.m_Transform;
                if (hasParent && parent != null && !worldSpace)
                {
                    rt.SetParent(parent, false);
                }
                else
                {
                    if (st.m_Parent != null)
                    {
                        rt.position = st.position;
                        rt.rotation = st.rotation;
                    }
                    if (hasParent && parent != null) rt.SetParent(parent, true);
                }
                World.Refresh(root);
            }
            finally
            {
                World.EndHold();
            }
            return wanted == null ? root : (Object)map[wanted];
        }

        // The object and its children with new, unattached components (fields are copied later).
        static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
        {
            Transform st = src.m_Transform;
            GameObject go = st is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.m_Active = src.m_Active;
            go.layer = src.layer;
            Transform t = go.m_Transform;
            if (st is RectTransform srt) ((RectTransform)t).CopyRectFrom(srt);
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.components.Add(n);
                n.Attached();
                map[c] = n;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = Copy(child.m_GameObject, map, sources);
                cc.m_Transform.m_Parent = t;
                cc.ownScene = null;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
