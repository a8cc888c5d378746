/*
 * Draws an AgeTransform hierarchy after its camera renders, into the camera's target texture if it
 * has one and onto the screen otherwise. Awake caches the sibling components, and the properties
 * return those caches in play mode but look the components up again in the editor. OnPostRender
 * sizes the shared AgeManager render info to the target and hands it to DoRender. DoRender sets a
 * pixel projection and viewport, renders the tree through the mesh builder, and then restores the
 * GL matrix.
 */
using UnityEngine;

public class AgeRenderer : MonoBehaviour
{
    public AgeTransform AgeTransform
    {
        get
        {
            if (Application.isPlaying)
            {
                return privateTransform;
            }
            else
            {
                return gameObject.GetComponent<AgeTransform>();
            }
        }
        private set
        {
        }
    }
    public Camera UnityCamera
    {
        get
        {
            if (Application.isPlaying)
            {
                return unityCamera;
            }
            else
            {
                return gameObject.GetComponent<Camera>();
            }
        }
        private set
        {
        }
    }
    public AgeMeshBuilder MeshBuilder
    {
        get
        {
            if (Application.isPlaying)
            {
                return meshBuilder;
            }
            else
            {
                return gameObject.GetComponent<AgeMeshBuilder>();
            }
        }
        private set
        {
        }
    }

    private AgeMeshBuilder meshBuilder = null;
    private AgeRenderInfo renderInfo = null;
    private AgeTransform privateTransform = null;
    private Camera unityCamera = null;
    private RenderTexture renderTexture = null;

    public void BuildAtlasImages(AgeAtlas atlas)
    {
        this.AgeTransform.BuildAtlasImages(atlas);
    }

    public void BuildAtlasFonts(AgeAtlas atlas)
    {
        this.AgeTransform.BuildAtlasFonts(atlas);
    }

    /// <summary>
    /// The render area always starts at the origin, and its size comes from the target texture when
    /// there is one: a 512x256 texture gives a 512x256 area whatever the screen size.
    /// </summary>
    public void OnPostRender()
    {
        renderInfo = AgeManager.Instance.RenderInfo;
        renderInfo.RenderArea.x = 0;
        renderInfo.RenderArea.y = 0;
        if (renderTexture != null)
        {
            renderInfo.RenderArea.width = renderTexture.width;
            renderInfo.RenderArea.height = renderTexture.height;
        }
        else
        {
            renderInfo.RenderArea.width = Screen.width;
            renderInfo.RenderArea.height = Screen.height;
        }
        DoRender(renderInfo, 0);
    }

    private Vector2 startOffset;
    /// <summary>
    /// yOffset shifts the whole tree vertically from the render area's corner; OnPostRender passes
    /// 0.
    /// </summary>
    public void DoRender(AgeRenderInfo renderInfo, float yOffset)
    {
        if (
                AgeTransform.Visible
            )
        {
            renderInfo.MeshBuilder = MeshBuilder;
            renderInfo.MeshBuilder.Init();

            GL.PushMatrix();
            // Clip starts as the full render area, which also refreshes the inverse clip sizes
            // before anything is drawn.
            renderInfo.Clip = renderInfo.RenderArea;
            renderInfo.FieldOfView = UnityCamera.fieldOfView;
            GL.LoadPixelMatrix(renderInfo.RenderArea.x, renderInfo.RenderArea.x + renderInfo.RenderArea.width, renderInfo.RenderArea.y, renderInfo.RenderArea.y + renderInfo.RenderArea.height); // replaces gluOrtho2D
            GL.Viewport(renderInfo.RenderArea);
            // Outside play mode the mesh builder draws directly through GL with the atlas
            // material, and EndGL closes that below. In play mode the geometry is collected
            // instead, and EndMesh finishes it.
            if (!Application.isPlaying)
            {
                renderInfo.MeshBuilder.BeginGL(renderInfo.Atlas.AtlasMaterial);
            }
            
            startOffset.x = renderInfo.RenderArea.x;
            startOffset.y = renderInfo.RenderArea.y + yOffset;
            // In play mode the tree is drawn only when the manager exists and ShowGui is set, but
            // EndMesh still runs.
            if (!Application.isPlaying || (AgeManager.Instance != null && AgeManager.Instance.ShowGui))
            {
                AgeTransform.Render(renderInfo, startOffset, AgeTransform.Alpha, 0, 0);
            }

            if (Application.isPlaying)
            {
                renderInfo.MeshBuilder.EndMesh();
            }
            else
            {
                renderInfo.MeshBuilder.EndGL();
            }
            GL.PopMatrix();
        }
    }

    private void Awake()
    {
        privateTransform = gameObject.GetComponent<AgeTransform>();
        meshBuilder = gameObject.GetComponent<AgeMeshBuilder>();
        unityCamera = gameObject.GetComponent<Camera>();
        if (unityCamera != null)
        {
            renderTexture = unityCamera.targetTexture;
            // Without auto-init, an on-screen camera that clears to a solid color is switched to
            // depth-only clearing, which keeps the color already drawn beneath it.
            if (!AgeManager.AutoInit && unityCamera.clearFlags == CameraClearFlags.SolidColor && renderTexture == null)
            {
                unityCamera.clearFlags = CameraClearFlags.Depth;
            }
            // A camera that renders to a texture gives the root transform a fixed size.
            this.AgeTransform.FixedSize = renderTexture != null;
        }
    }
}
