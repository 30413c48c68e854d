// Stand-in for UnityEngine.Application: data path, version, platform, Quit (ends the host run) and OpenURL (logged).
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public class Application
    {
        internal static string s_DataPath = ".";
        internal static int s_TargetFrameRate = -1;

        public static string persistentDataPath { get { return s_DataPath; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.shooter"; } }
        /// <summary>
        /// Always Android here, whatever the host runs on, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        public static void Quit()
        {
            StandIn.Engine.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
