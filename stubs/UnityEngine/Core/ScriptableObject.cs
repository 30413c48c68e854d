// Stand-in for UnityEngine.ScriptableObject: CreateInstance sends Awake and OnEnable.
using System;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool enableSent;

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Create(type, "");
            Enable(so);
            return so;
        }

        // A new instance with Unity's serialized defaults, registered but not yet enabled.
        internal static ScriptableObject Create(Type type, string name)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            Serialization.FillDefaults(so);
            World.ScriptableObjects.Add(so);
            return so;
        }

        internal static void Enable(ScriptableObject so)
        {
            Messages.Send(so, "Awake");
            if (so.destroyed) return;
            so.enableSent = true;
            Messages.Send(so, "OnEnable");
        }
    }
}
