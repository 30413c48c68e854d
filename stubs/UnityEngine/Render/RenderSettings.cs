// Stand-in for UnityEngine.RenderSettings: keeps the ambient colours set, cleared at Engine.Reset.
namespace UnityEngine
{
    public sealed class RenderSettings
    {
        private static Color sky, equator, ground;

        static RenderSettings()
        {
            StandIn.Engine.Resetting += () => sky = equator = ground = default(Color);
        }

        private RenderSettings() { }

        public static Color ambientSkyColor { get { return sky; } set { sky = value; } }
        public static Color ambientEquatorColor { get { return equator; } set { equator = value; } }
        public static Color ambientGroundColor { get { return ground; } set { ground = value; } }
    }
}
