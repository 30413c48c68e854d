// Stand-in for UnityEngine.Resources: loads Resources/<path>.json from the output folder (see StandIn.Assets).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return StandIn.Assets.Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return StandIn.Assets.Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return StandIn.Assets.Load(path, systemTypeInstance);
        }
    }
}
