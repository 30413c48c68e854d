// Stand-in for UnityEngine.UI.VertexHelper: collects the vertices and triangles a Graphic makes.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        /// <summary>
        /// Unity keeps private per-channel lists; these are assembly-visible UIVertex lists.
        /// </summary>
        internal readonly List<UIVertex> vertices = new List<UIVertex>();
        internal readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }
    }
}
