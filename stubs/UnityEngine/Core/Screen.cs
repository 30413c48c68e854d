// Stand-in for UnityEngine.Screen: a 1920x1080 screen at 326 dpi whose safe area is the whole screen,
// unless a test sets a notched one (s_SafeArea).
namespace UnityEngine
{
    public sealed class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        internal static Rect? s_SafeArea;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 326f; } }
        public static Rect safeArea { get { return s_SafeArea ?? new Rect(0f, 0f, s_Width, s_Height); } }

        internal static void Reset() { s_Width = 1920; s_Height = 1080; s_SafeArea = null; }
    }
}
