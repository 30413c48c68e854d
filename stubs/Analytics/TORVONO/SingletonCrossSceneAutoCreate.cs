// Stand-in for the TORVONO Flurry plugin's SingletonCrossSceneAutoCreate<T>: Instance creates its object on first use and keeps it across scenes.
using UnityEngine;

namespace TORVONO
{
    public class SingletonCrossSceneAutoCreate<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        static SingletonCrossSceneAutoCreate()
        {
            StandIn.Engine.Resetting += () => instance = null;
        }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
