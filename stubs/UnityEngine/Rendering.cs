// Part of the stand-in for the Unity engine: textures, materials, meshes and the immediate-mode GL calls that the Age
// GUI's primitives, mesh builder and atlas make. Textures hold their pixels and meshes their arrays; nothing is drawn.
namespace UnityEngine
{
    using System;

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Bilinear = 1,
    }

    public enum TextureWrapMode
    {
        Clamp = 1,
    }

    public partial class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        private Color[] pixels;

        /// <summary>
        /// Unity gives a texture made this way mipmaps; this stub makes it with a single mip level.
        /// </summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false)
        {
        }

        /// <summary>
        /// The format is ignored: every texture keeps Color values, where Unity stores pixels in
        /// the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.Resize(width, height);
            this.mipmapCount = mipmap ? 1 + (int)Math.Log(Math.Max(width, height), 2) : 1;
        }

        public int mipmapCount { get; private set; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(this.pixels, ((y + row) * this.width) + x, block, row * blockWidth, blockWidth);
            }

            return block;
        }

        public void SetPixels(Color[] colors)
        {
            this.SetPixels(0, 0, this.width, this.height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, this.pixels, ((y + row) * this.width) + x, blockWidth);
            }
        }

        /// <summary>
        /// Empty here; in Unity Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Packs the textures in rows, tallest first, into a square of the smallest power of two that holds them (at
        /// most maximumAtlasSize), copies their pixels and returns their rectangles in UV space, in the given order.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            // makeNoLongerReadable is ignored here; in Unity it frees the atlas's readable copy of
            // its pixels.
            Rect[] rects = new Rect[textures.Length];
            int[] order = new int[textures.Length];
            for (int index = 0; index < order.Length; index++)
            {
                order[index] = index;
            }

            Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
            int size = 1;
            while (!Place(textures, order, padding, size, rects) && size < maximumAtlasSize)
            {
                size *= 2;
            }

            this.Resize(size, size);
            for (int index = 0; index < textures.Length; index++)
            {
                Texture2D texture = textures[index];
                this.SetPixels((int)rects[index].x, (int)rects[index].y, texture.width, texture.height, texture.GetPixels(0, 0, texture.width, texture.height));
                rects[index] = new Rect(rects[index].x / size, rects[index].y / size, (float)texture.width / size, (float)texture.height / size);
            }

            return rects;
        }

        private static bool Place(Texture2D[] textures, int[] order, int padding, int size, Rect[] rects)
        {
            int x = 0, y = 0, rowHeight = 0;
            foreach (int index in order)
            {
                if (x + textures[index].width > size)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }

                if (x + textures[index].width > size || y + textures[index].height > size)
                {
                    return false;
                }

                rects[index] = new Rect(x, y, textures[index].width, textures[index].height);
                x += textures[index].width + padding;
                rowHeight = Math.Max(rowHeight, textures[index].height);
            }

            return true;
        }

        private void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.pixels = new Color[width * height];
        }
    }

    public partial class Material : Object
    {
        public Material(Material source)
        {
            this.name = source.name;
            this.mainTexture = source.mainTexture;
        }

        public Texture mainTexture { get; set; }

        /// <summary>The pass that the following GL calls and DrawMeshNow use.</summary>
        public bool SetPass(int pass)
        {
            // Always true here; Unity returns false when the pass should not be rendered.
            return true;
        }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
    }

    public partial class Mesh : Object
    {
        private int[] indices = new int[0];

        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Color[] colors { get; set; } = new Color[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Vector2[] uv2 { get; set; } = new Vector2[0];

        public int vertexCount
        {
            get { return this.vertices.Length; }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // The submesh argument is ignored: the mesh keeps a single index list.
            this.indices = (int[])indices.Clone();
            this.topology = topology;
        }

        public void Clear()
        {
            this.indices = new int[0];
            this.vertices = new Vector3[0];
            this.colors = new Color[0];
            this.uv = new Vector2[0];
            this.uv2 = new Vector2[0];
        }
    }

    public static partial class Graphics
    {
        /// <summary>Nothing is drawn.</summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }

    /// <summary>Immediate-mode drawing: the calls are accepted and nothing is drawn.</summary>
    public static partial class GL
    {
        public const int QUADS = 7;

        /// <summary>
        /// Not a member of Unity's GL: it collects what Vertex3 receives.
        /// </summary>
        public static readonly System.Collections.Generic.List<Vector3> Vertices = new System.Collections.Generic.List<Vector3>();

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color color)
        {
        }

        public static void MultiTexCoord2(int unit, float x, float y)
        {
        }

        /// <summary>Nothing is drawn: the vertex is kept in Vertices, which the host may read and clear.</summary>
        public static void Vertex3(float x, float y, float z)
        {
            Vertices.Add(new Vector3(x, y, z));
        }
    }
}
