/*
 * Shows a camera's output as a textured quad inside the Age UI. The component keeps a
 * RenderTexture the size of its AgeTransform, points the camera at it, and registers that texture
 * with the mesh builder as a dynamic texture. Visibility drives the texture's lifetime: OnVisible
 * enables the camera and creates the texture, or frees it on hide, while OnPositionRecomputed
 * resizes it when visible. Render rebuilds the texture if the wanted antialiasing changed, then
 * writes one quad, refilling only the mesh parts whose dirty flags are set.
 */
using System;
using Cyrotor;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AgePrimitiveViewport : AgePrimitive
{
    public Camera ViewportCamera { get; private set; }

    public bool DisableAntialiasing;

    public RenderTexture RenderTexture
    {
        get { return renderTexture; }
    }


    public override void OnPositionRecomputed(bool forceUpdate = false)
    {
        base.OnPositionRecomputed();

        if (ViewportCamera != null && visible)
        {
            // UpdateOrCreateRenderTexture returns early when size and antialiasing still match, so
            // calling it on every recompute only reallocates after a real change.
            UpdateOrCreateRenderTexture();
            Diagnostics.Assert(RenderTexture != null);
            Diagnostics.Assert(RenderTexture.width == AgeTransform.Width);
            Diagnostics.Assert(RenderTexture.height == AgeTransform.Height);
            Diagnostics.Assert(usedAntialiasing == GetWantedAntialiasing());
            Diagnostics.Assert(ViewportCamera.targetTexture == RenderTexture);
            // The tolerance allows rounding only: a 300x200 texture gives 1.5, so the camera
            // aspect must fall between 1.49 and 1.51. The ResetAspect call after the target is
            // assigned is what makes this hold.
            Diagnostics.Assert(Math.Abs(ViewportCamera.aspect - (float)RenderTexture.width / RenderTexture.height) < 0.01f, string.Format("ViewportCamera.aspect = {0}, w({1})/h({2} = {3}", ViewportCamera.aspect, RenderTexture.width, RenderTexture.height, ((float)RenderTexture.width / RenderTexture.height)));
        }
    }

    public override void OnVisible(bool visible)
    {
        // Stored before anything else so the field already holds the new state for the rest of
        // this method.
        this.visible = visible;

        base.OnVisible(visible);

        if (ViewportCamera != null)
        {
            ViewportCamera.enabled = this.visible;
        }

        if (!this.visible)
        {
            // Hiding frees the texture and unregisters it from the mesh builder. It is rebuilt on
            // the next show.
            CleanRenderTarget();
        }
        else
        {
            // This path asserts a camera, so showing requires Awake or SetCamera to have set one
            // first.
            UpdateOrCreateRenderTexture();
            Diagnostics.Assert(RenderTexture != null);
            Diagnostics.Assert(RenderTexture.width == AgeTransform.Width);
            Diagnostics.Assert(RenderTexture.height == AgeTransform.Height);
            Diagnostics.Assert(usedAntialiasing == GetWantedAntialiasing());
            Diagnostics.Assert(ViewportCamera.targetTexture == RenderTexture);
            Diagnostics.Assert(Math.Abs(ViewportCamera.aspect - (float)RenderTexture.width / RenderTexture.height) < 0.01f, string.Format("ViewportCamera.aspect = {0}, w({1})/h({2} = {3}", ViewportCamera.aspect, RenderTexture.width, RenderTexture.height, ((float)RenderTexture.width / RenderTexture.height)));
        }
    }

    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if (renderTexture != null)
        {
            // Both DisableAntialiasing and QualitySettings.antiAliasing can change between frames.
            // Rebuilding keeps the texture's sample count equal to the wanted value.
            if (usedAntialiasing != GetWantedAntialiasing())
            {
                //We need to update our render texture because antiAliasing state changed
                UpdateOrCreateRenderTexture();
            }

            if (Application.isPlaying)
            {
                // The texture must stay registered with a single builder, because
                // CleanRenderTarget releases it only from the one remembered here.
                Diagnostics.Assert(ageMeshBuilderWhereRenderTextureIsRegistered == null || renderInfo.MeshBuilder == ageMeshBuilderWhereRenderTextureIsRegistered); 
                AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(renderTexture, null), this);
                ageMeshBuilderWhereRenderTextureIsRegistered = renderInfo.MeshBuilder;

                // Zero flags mean the mesh data from an earlier frame is still valid, so nothing
                // is appended.
                if (AgeMesh.DirtyFlags != 0)
                {
                    Rect uvRect = Rect.MinMaxRect(0f, 0f, 1f, 1f);
                    // The full 0..1 rectangle maps the whole texture onto the quad.
                    RenderViewport(renderInfo, alpha, -z, uvRect);
                }
            }
        }
    }

    public void SetCamera(Camera camera)
    {
        // A camera can only be swapped while hidden and with no texture. This way no camera is
        // left with its target pointing at a texture this component owns.
        Diagnostics.Assert(!visible);
        Diagnostics.Assert(renderTexture == null);


        if (ViewportCamera != camera && ViewportCamera != null)
        {
            // The camera being replaced is disabled so it stops rendering once detached.
            ViewportCamera.enabled = false;
        }

        ViewportCamera = camera;
    }


    protected override void Awake()
    {
        base.Awake();

        // A camera given through SetCamera before Awake takes priority. Otherwise the required
        // Camera component is used, kept disabled until OnVisible.
        if (ViewportCamera == null)
        {
            ViewportCamera = GetComponent<Camera>();
            ViewportCamera.enabled = false;
        }
    }

    protected void UpdateOrCreateRenderTexture()
    {
        Diagnostics.Assert(ViewportCamera != null);
        if (renderTexture != null)
        {
            if (usedAntialiasing == GetWantedAntialiasing() && renderTexture.width == AgeTransform.Width && renderTexture.height == AgeTransform.Height)
            {
                return;
            }

            CleanRenderTarget();
            Diagnostics.Assert(renderTexture == null);
        }

        usedAntialiasing = GetWantedAntialiasing();
        // Uses a 24-bit depth buffer. The float transform size is cast, so the fraction is
        // dropped.
        renderTexture = new RenderTexture((int)AgeTransform.Width, (int)AgeTransform.Height, 24, RenderTextureFormat.ARGB32);
        renderTexture.name = string.Format("AgePrimitiveViewPort_{0}", createdRenderTextureIndex);
        createdRenderTextureIndex++;

        // A value of 1 means no multisampling, so the property is only set above 1.
        if (usedAntialiasing > 1)
        {
            renderTexture.antiAliasing = usedAntialiasing;
        }
        renderTexture.Create();

        ViewportCamera.targetTexture = renderTexture;

        // Makes the camera derive its aspect from the new target size, which the visibility
        // assertions check.
        ViewportCamera.ResetAspect();
    }
    private int GetWantedAntialiasing()
    {
        return DisableAntialiasing ? 1 : QualitySettings.antiAliasing;
    }

    private void CleanRenderTarget()
    {
        if (renderTexture != null)
        {
            //Camera not Rendering anymore
            if (ViewportCamera != null)
            {
                // The camera is detached before the texture is destroyed so it never renders into
                // a destroyed target.
                ViewportCamera.targetTexture = null;
            }

            if (ageMeshBuilderWhereRenderTextureIsRegistered != null)
            {
                ageMeshBuilderWhereRenderTextureIsRegistered.ReleaseDynamicTexture(renderTexture);
                ageMeshBuilderWhereRenderTextureIsRegistered = null;
            }

            // The second argument lets DestroyImmediate destroy the texture even if it is treated
            // as an asset.
            DestroyImmediate(renderTexture, true);
            renderTexture = null;
        }
    }

    private void RenderViewport(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
    {
        float minX = renderInfo.RenderPosition.xMin;
        float maxX = renderInfo.RenderPosition.xMax;
        float minY = renderInfo.RenderPosition.yMin;
        float maxY = renderInfo.RenderPosition.yMax;

        //renderTexture doesn't Keep Aspect ratio if not equal to renderInfo.RenderPosition
        if (renderTexture.width < renderInfo.RenderPosition.width)
        {
            // The quad is centred at the texture's own size when the area is wider. For example,
            // an area 110 wide with a texture 100 wide moves each edge in by 5. With a difference
            // of 11, the truncated 5 per side leaves a quad 101 wide.
            minX += (int)((renderInfo.RenderPosition.width - renderTexture.width) * 0.5f);
            maxX -= (int)((renderInfo.RenderPosition.width - renderTexture.width) * 0.5f);
        }

        if (renderTexture.height < renderInfo.RenderPosition.height)
        {
            minY += (int)((renderInfo.RenderPosition.height - renderTexture.height) * 0.5f);
            maxY -= (int)((renderInfo.RenderPosition.height - renderTexture.height) * 0.5f);
        }

        // Flips Y against the area height. For example, with a height of 600 a minY of 100 becomes
        // 501.
        minY = (renderInfo.RenderArea.height + 1) - minY;
        maxY = (renderInfo.RenderArea.height + 1) - maxY;

        var vertices = AgeMesh.VertexList;
        var colors = AgeMesh.ColorList;
        var uvs = AgeMesh.UvList;
        var uvs2 = AgeMesh.Uv2List;
        var quads = AgeMesh.QuadList;

        // Each dirty section appends exactly four entries, one per corner in a shared order, so
        // colors, UVs, vertices and UV2 stay index-aligned.
        if ((AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
        {
            Color color = TintColor;
            color.a *= alpha;

            colors.Add(color);
            colors.Add(color);
            colors.Add(color);
            colors.Add(color);
        }

        if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
        {
            Vector2 uv = new Vector2();
            uv.Set(textureCoords.xMin, textureCoords.yMin);
            uvs.Add(uv);

            uv.Set(textureCoords.xMin, textureCoords.yMax);
            uvs.Add(uv);

            uv.Set(textureCoords.xMax, textureCoords.yMax);
            uvs.Add(uv);

            uv.Set(textureCoords.xMax, textureCoords.yMin);
            uvs.Add(uv);
        }

        if ((AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
        {
            // The corner order here matches the UV order above, which ties each texture corner to
            // a screen corner.
            RenderVertex(renderInfo, vertices, minX, maxY, z);
            RenderVertex(renderInfo, vertices, minX, minY, z);
            RenderVertex(renderInfo, vertices, maxX, minY, z);
            RenderVertex(renderInfo, vertices, maxX, maxY, z);
        }

        if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
        {
            RenderUv2(renderInfo, uvs2, minX, maxY);
            RenderUv2(renderInfo, uvs2, minX, minY);
            RenderUv2(renderInfo, uvs2, maxX, minY);
            RenderUv2(renderInfo, uvs2, maxX, maxY);
        }

        if ((AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
        {
            // The indices refer to the last four vertices in the list, assuming this quad's
            // vertices were just appended.
            int offset = vertices.Count - 4;
            quads.Add(offset);
            quads.Add(offset + 1);
            quads.Add(offset + 2);
            quads.Add(offset + 3);
        }
    }

    //State and rendering
    RenderTexture renderTexture;
    /// <summary>
    /// Sample count the current texture was created with, compared against GetWantedAntialiasing to
    /// detect changes.
    /// </summary>
    private int usedAntialiasing;
    private bool visible;

    /// <summary>
    /// Remembered so release happens on the same builder that registered the texture. It is null
    /// when the texture is not registered.
    /// </summary>
    private AgeMeshBuilder ageMeshBuilderWhereRenderTextureIsRegistered;
    /// <summary>
    /// Shared by all instances so each created texture gets a distinct name.
    /// </summary>
    private static int createdRenderTextureIndex = 0;
}
