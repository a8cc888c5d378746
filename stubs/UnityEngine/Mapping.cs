// Part of the stand-in for the Unity engine: what the view mapping add-ins call on renderers,
// materials, shaders and textures. Nothing is drawn; a material only keeps its shader and textures.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    public partial class Shader : Object
    {
        /// <summary>The texture properties that the shader declares, as its source file would.</summary>
        public string[] properties = new string[0];
    }

    public partial class Material : Object
    {
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public bool HasProperty(string propertyName)
        {
            return this.shader != null && Array.IndexOf(this.shader.properties, propertyName) >= 0;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return this.textures.TryGetValue(propertyName, out texture) ? texture : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            this.textures[propertyName] = texture;
        }
    }

    public partial class Renderer : Component
    {
        [SerializeField]
        private Material[] materialArray = new Material[0];

        /// <summary>The engine hands out copies; the stand-in hands out and takes the array itself.</summary>
        public Material[] materials
        {
            get { return this.materialArray; }
            set { this.materialArray = value; }
        }
    }
}
