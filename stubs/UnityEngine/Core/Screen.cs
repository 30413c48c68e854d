// Stand-in for UnityEngine.Screen: a 1920x1080 screen at 326 dpi whose safe area is the whole screen,
// unless a test sets a notched one (s_SafeArea) or another dpi (s_Dpi; 0 when the device can't tell).
namespace UnityEngine
{
    public sealed class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        internal static Rect? s_SafeArea;
        internal static float s_Dpi = 326f;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return s_Dpi; } }
        public static Rect safeArea { get { return s_SafeArea ?? new Rect(0f, 0f, s_Width, s_Height); } }

        internal static void Reset() { s_Width = 1920; s_Height = 1080; s_SafeArea = null; s_Dpi = 326f; }
    }
}
