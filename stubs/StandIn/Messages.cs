// Stand-in runtime: finds Unity messages (Awake, Update, ...) by name through reflection and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The method of the most derived type (public or private) with that name and parameter count.
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (s_Cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Cache[key] = found;
            return found;
        }

        // For SendMessage / StartCoroutine(string): a method taking the value, else one taking nothing.
        internal static MethodInfo FindForSend(Type type, string name, object value)
        {
            MethodInfo one = Find(type, name, 1);
            if (one != null)
            {
                Type p = one.GetParameters()[0].ParameterType;
                if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) return one;
            }
            MethodInfo none = Find(type, name, 0);
            if (none != null) return none;
            return one != null && value == null ? one : null;
        }

        // Sends a message without arguments; an IEnumerator Start runs as a coroutine.
        internal static void Send(UnityEngine.Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return;
            object result = Invoke(target, m, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb) Coroutines.Start(mb, routine, null);
        }

        internal static void Send(UnityEngine.Object target, string name, bool value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m == null || m.GetParameters()[0].ParameterType != typeof(bool)) return;
            Invoke(target, m, new object[] { value });
        }

        // Calls the method; an exception is reported (logged) and the frame goes on, as in Unity.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Engine.ReportException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
