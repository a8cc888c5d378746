// Part of the stand-in for the Unity engine: cameras and their render pass, render textures, shaders, renderers,
// the GL state calls and the machine's graphics facts. A camera renders nothing: once a frame, after LateUpdate,
// each enabled camera of an active object sends OnPostRender to the behaviours beside it.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        R8 = 16,
    }

    public partial class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the target texture, else of the screen.</summary>
        public float aspect
        {
            get { return this.targetTexture != null ? (float)this.targetTexture.width / this.targetTexture.height : (float)Screen.width / Screen.height; }
        }

        /// <summary>The aspect always follows the target: nothing to reset.</summary>
        public void ResetAspect()
        {
        }
    }

    public static partial class EngineLoop
    {
        /// <summary>The cameras' pass: OnPostRender on the behaviours of each enabled camera's object.</summary>
        public static void RenderCameras()
        {
            foreach (Camera camera in SceneObjects.ToArray().Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.GetComponents<Camera>()).ToArray())
            {
                if (camera.enabled && !camera.IsDestroyed)
                {
                    foreach (MonoBehaviour behaviour in camera.gameObject.GetComponents<MonoBehaviour>())
                    {
                        if (behaviour.enabled)
                        {
                            Invoke(behaviour, "OnPostRender");
                        }
                    }
                }
            }

            MovieTexture.AdvanceAll();
        }
    }

    public partial class Texture : Object
    {
        private static int nextNativeId = 1;
        private int nativeId;

        public int GetNativeTextureID()
        {
            return this.nativeId != 0 ? this.nativeId : (this.nativeId = nextNativeId++);
        }

        public IntPtr GetNativeTexturePtr()
        {
            return new IntPtr(this.GetNativeTextureID());
        }
    }

    public partial class Texture2D : Texture
    {
        public Color32[] GetPixels32()
        {
            return this.pixels.Select(color => (Color32)color).ToArray();
        }

        public void SetPixels32(Color32[] colors)
        {
            this.SetPixels(colors.Select(color => (Color)color).ToArray());
        }
    }

    /// <summary>A texture a camera renders into: its size and settings; it holds no pixels.</summary>
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.antiAliasing = 1;
        }

        public int antiAliasing { get; set; }

        public bool isPowerOfTwo { get; set; }

        public bool Create()
        {
            return true;
        }

        /// <summary>Holds no pixels, so there is nothing to free.</summary>
        public void Release()
        {
        }
    }

    /// <summary>A shader known by name: Shader.Find makes it on the first call and hands the same one after.</summary>
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            if (!Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                Shaders.Add(name, shader);
            }

            return shader;
        }
    }

    public partial class Renderer : Component
    {
        /// <summary>The first of the materials.</summary>
        public Material material
        {
            get { return this.materials.Length > 0 ? this.materials[0] : null; }
            set { this.materials = new[] { value }; }
        }
    }

    public static partial class GL
    {
        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }

        public static void Viewport(Rect pixelRect)
        {
        }

        public static void IssuePluginEvent(int eventID)
        {
        }
    }

    public static partial class QualitySettings
    {
        public static int antiAliasing = 0;
    }

    public static partial class SystemInfo
    {
        public static string graphicsDeviceVersion
        {
            get { return "OpenGL 2.1 (stand-in: nothing is drawn)"; }
        }
    }
}
