// Stand-in for UnityEngine.SystemInfo: fixed answers naming the stand-in device.
namespace UnityEngine
{
    public sealed class SystemInfo
    {
        private SystemInfo() { }

        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }
}
