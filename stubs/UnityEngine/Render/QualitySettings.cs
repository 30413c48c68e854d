// Stand-in for UnityEngine.QualitySettings: three quality levels (the highest at start) and a texture mip limit, kept
// in memory and set back at Engine.Reset.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        private static readonly string[] levelNames = { "Low", "Medium", "High" };
        private static int level = levelNames.Length - 1;
        private static int textureLimit;

        static QualitySettings()
        {
            StandIn.Engine.Resetting += () =>
            {
                level = levelNames.Length - 1;
                textureLimit = 0;
            };
        }

        private QualitySettings() { }

        public static string[] names { get { return (string[])levelNames.Clone(); } }

        public static int masterTextureLimit
        {
            get { return textureLimit; }
            set { textureLimit = value; }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void IncreaseLevel()
        {
            if (level < levelNames.Length - 1) level++;
        }

        public static void DecreaseLevel()
        {
            if (level > 0) level--;
        }
    }
}
