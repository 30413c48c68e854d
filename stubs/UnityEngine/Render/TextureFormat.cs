// Stand-in for UnityEngine.TextureFormat and RenderTextureFormat: the values the scripts name, with Unity's numbers.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }
}
