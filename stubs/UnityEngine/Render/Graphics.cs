// Stand-in for UnityEngine.Graphics: Blit copies pixels (nearest pixel, the material ignored); DrawMesh draws nothing.
namespace UnityEngine
{
    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            // A null dest does nothing here, while Unity's Blit draws to the screen.
            if (source == null || dest == null) return;
            Color32[] src = source.Pixels;
            Color32[] dst = dest.Pixels;
            for (int y = 0; y < dest.h; y++)
            {
                int sy = y * source.h / dest.h;
                for (int x = 0; x < dest.w; x++)
                {
                    int sx = x * source.w / dest.w;
                    dst[y * dest.w + x] = src[sy * source.w + sx];
                }
            }
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
    }
}
