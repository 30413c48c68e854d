// Stand-in for UnityEngine.Screen: a 1920x1080 screen at 326 dpi whose safe area is the whole screen.
namespace UnityEngine
{
    public sealed class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 326f; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

        internal static void Reset() { s_Width = 1920; s_Height = 1080; }
    }
}
