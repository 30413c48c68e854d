// Stand-in runtime: Unity's serialization rules for fields (which fields are serialized, their non-null defaults, and copies for Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Serialization
    {
        internal const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        /// <summary>
        /// Unity's serializer warns and stops past a nesting depth of 10; this stub stops recursing
        /// once depth passes 8.
        /// </summary>
        const int MaxDepth = 8;

        internal static bool IsEngineType(Type t) { return t.Assembly == EngineAssembly; }

        static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (object a in f.GetCustomAttributes(true))
            {
                if (a.GetType().Name == name) return true;
            }
            return false;
        }

        // Public (or [SerializeField]) instance fields that are not readonly or [NonSerialized].
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || NotSerialized(f)) return false;
            return f.IsPublic || HasAttribute(f, "SerializeField");
        }

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        internal static bool IsHidden(FieldInfo f) { return HasAttribute(f, "HideInInspector"); }

        // A [Serializable] class of the game (or of a stand-in), not a BCL collection.
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        }

        // Types Unity keeps in a serialized field.
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(t);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool gameTypesOnly)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (gameTypesOnly && IsEngineType(t)) yield break;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (IsSerializedField(f)) yield return f;
                }
            }
        }

        internal static object EmptyCollection(Type t)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // What Unity's deserialization guarantees: serialized arrays and lists are never null (empty),
        // nor are fields of [Serializable] classes (new instances). Strings are left as they are.
        internal static void FillDefaults(object target) { FillDefaults(target, 0); }

        static void FillDefaults(object target, int depth)
        {
            if (target == null || depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType(), target is Object))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                Type elem = ElementType(t);
                if (elem != null)
                {
                    if (!IsSerializableType(elem) || ElementType(elem) != null) continue;
                    if (v == null) f.SetValue(target, EmptyCollection(t));
                    else if (IsSerializableClass(elem))
                    {
                        IList list = (IList)v;
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null) list[i] = NewInstance(elem);
                            FillDefaults(list[i], depth + 1);
                        }
                    }
                }
                else if (IsSerializableClass(t))
                {
                    if (v == null) { v = NewInstance(t); f.SetValue(target, v); }
                    FillDefaults(v, depth + 1);
                }
            }
        }

        // ---- copies for Instantiate ----

        // Copies the values Unity would serialize from src to dst: for game types their serialized
        // fields, for stand-in engine types every instance field; references to objects inside the
        // cloned tree are remapped to the clones.
        internal static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || NotSerialized(f)) continue;
                    if (!engine && !IsSerializedField(f)) continue;
                    object copy;
                    if (TryCopy(f.GetValue(src), map, 0, out copy)) f.SetValue(dst, copy);
                }
            }
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
        }

        // false: a value Unity would not serialize (delegates, dictionaries, plain classes); the
        // clone keeps its own initial value.
        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            if (v == null || v is string) return true;
            if (v is Object o)
            {
                Object mapped;
                if (map != null && map.TryGetValue(o, out mapped)) copy = mapped;
                return true;
            }
            Type t = v.GetType();
            if (t.IsValueType) return true;
            if (depth > MaxDepth) return false;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    na.SetValue(TryCopy(a.GetValue(i), map, depth + 1, out e) ? e : a.GetValue(i), i);
                }
                copy = na;
                return true;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in src)
                {
                    object e;
                    nl.Add(TryCopy(item, map, depth + 1, out e) ? e : item);
                }
                copy = nl;
                return true;
            }
            if (IsSerializableClass(t))
            {
                // The value's own runtime type is used, so a subclass instance stays a subclass;
                // Unity without [SerializeReference] rebuilds it as the field's declared type.
                object n = NewInstance(t);
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                {
                    foreach (FieldInfo f in k.GetFields(Declared))
                    {
                        // Private fields without [SerializeField] are copied too here; Unity's
                        // Instantiate copies only the serialized fields of a [Serializable] class.
                        if (f.IsInitOnly || f.IsLiteral || NotSerialized(f)) continue;
                        object e;
                        if (TryCopy(f.GetValue(v), map, depth + 1, out e)) f.SetValue(n, e);
                    }
                }
                copy = n;
                return true;
            }
            return false;
        }
    }
}
