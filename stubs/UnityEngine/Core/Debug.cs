// Stand-in for UnityEngine.Debug: each line goes to StandIn.Engine.Log and standard output.
namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) { StandIn.Engine.WriteLog(Text(message)); }
        public static void LogWarning(object message) { StandIn.Engine.WriteLog("Warning: " + Text(message)); }
        public static void LogError(object message) { StandIn.Engine.WriteLog("Error: " + Text(message)); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
