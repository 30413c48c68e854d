// Stand-in for UnityEngine.Material, Shader and MaterialPropertyBlock: they keep the values set on them; nothing renders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Shader shader;
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        // A blank placeholder material.
        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture
        {
            get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { textures["_MainTex"] = value; }
        }

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }

    public sealed class Shader : Object
    {
        // A blank placeholder shader.
        private Shader() { }

        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public MaterialPropertyBlock() { }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }
}
