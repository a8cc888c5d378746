/*
 * Draws a textured ring segment, an annulus between two radii and two angles, inside the render
 * rectangle. In play mode, Render binds the image through the atlas or as a dynamic texture. When
 * the mesh has dirty channels, RenderTexturedSector then appends one quad per angular step to the
 * shared AgeMesh lists. Outside play mode, the whole sector goes to the mesh builder's immediate
 * GL path instead. Property setters mark only the mesh channels their value affects, and the
 * OnApply methods route values through those setters. For a positive SegmentsPerRevolution,
 * transparent padding quads keep the quad count at that value whatever the angles, so only
 * SegmentsPerRevolution marks the structure dirty.
 */
using System.Collections.Generic;
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveSector : AgePrimitive
{
    public bool ClockWise = true;

    [SerializeField]
    private AgeSectorMappingMode mappingMode;

    /// <summary>
    /// Angles are in degrees. 0 points along +y of the mirrored render space, and larger values
    /// turn toward +x.
    /// </summary>
    [SerializeField]
    private float privateMaxAngle = 45f;

    /// <summary>
    /// Radii are fractions of half the rectangle's size on each axis, so 1 reaches the rectangle's
    /// edge and the defaults span 70% to 80% of that.
    /// </summary>
    [SerializeField]
    private float privateMaxRadius = 0.8f;

    [SerializeField]
    private float privateMinAngle;

    [SerializeField]
    private float privateMinRadius = 0.7f;

    /// <summary>
    /// Sets the total number of quads; a partial sector uses a proportional share of them as
    /// visible segments.
    /// </summary>
    [SerializeField]
    private int segmentsPerRevolution = 60;

    public Texture2D Image;

    public AgeSectorMappingMode MappingMode
    {
        get
        {
            return this.mappingMode;
        }
        set
        {
            // Only texture coordinates depend on the mapping mode, so UVs alone are marked dirty.
            if (this.mappingMode != value)
            {
                this.mappingMode = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyUv();
                }
            }
        }
    }

    public float MaxAngle
    {
        get
        {
            return this.privateMaxAngle;
        }
        set
        {
            // Angles also mark colors dirty because they change how many quads are visible and how
            // many are transparent padding.
            if (this.privateMaxAngle != value)
            {
                this.privateMaxAngle = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyColor();
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }

    public float MaxRadius
    {
        get
        {
            return this.privateMaxRadius;
        }
        set
        {
            // Radii move vertices and UVs but leave the split between visible and padding quads
            // unchanged, so colors stay valid.
            if (this.privateMaxRadius != value)
            {
                this.privateMaxRadius = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }

    public float MinAngle
    {
        get
        {
            return this.privateMinAngle;
        }
        set
        {
            if (this.privateMinAngle != value)
            {
                this.privateMinAngle = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyColor();
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }

    public float MinRadius
    {
        get
        {
            return this.privateMinRadius;
        }
        set
        {
            if (this.privateMinRadius != value)
            {
                this.privateMinRadius = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }

    public int SegmentsPerRevolution
    {
        get
        {
            return this.segmentsPerRevolution;
        }
        set
        {
            // Changes the total quad count, so the whole mesh structure must be rebuilt.
            if (this.segmentsPerRevolution != value)
            {
                this.segmentsPerRevolution = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyStructure();
                }
            }
        }
    }

    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // Nothing is drawn without an Image.
        if (this.Image != null)
        {
            if (Application.isPlaying)
            {
                // Atlas images sample their sub-rectangle of the atlas with a texel inset. Other
                // images are registered as dynamic textures and use the full 0..1 range with no
                // inset.
                bool inAtlas = renderInfo.Atlas.TextureMap.ContainsKey(this.Image);
                if (inAtlas)
                {
                    this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
                }
                else
                {
                    this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), this);
                }
                // Skips rebuilding when no channel is dirty; z is negated for the mesh path.
                if (this.AgeMesh.DirtyFlags != 0)
                {
                    Rect textureCoords;
                    if (inAtlas)
                    {
                        textureCoords = renderInfo.Atlas.TextureMap[this.Image];
                        this.RenderTexturedSector(renderInfo, alpha, -z, textureCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
                    }
                    else
                    {
                        textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
                        this.RenderTexturedSector(renderInfo, alpha, -z, textureCoords, 0f);
                    }
                }
            }
            else
            {
                // Outside play mode, the sector is rendered immediately through GL with the full
                // texture range and the unnegated z, and no AgeMesh is assigned.
                Rect textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
                renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), null);
                renderInfo.MeshBuilder.RenderTexturedSectorGL(renderInfo, this.MinAngle, this.MaxAngle, this.MinRadius, this.MaxRadius, this.SegmentsPerRevolution, this.MappingMode, this.TintColor, alpha, z, textureCoords);
            }
        }
    }

    /// <summary>
    /// Assigning through the property keeps the setter's dirty marking.
    /// </summary>
    private void OnApplyMaxAngle(float maxAngle)
    {
        this.MaxAngle = maxAngle;
    }
    private void OnApplyMaxRadius(float maxRadius)
    {
        this.MaxRadius = maxRadius;
    }
    private void OnApplyMinAngle(float minAngle)
    {
        this.MinAngle = minAngle;
    }
    private void OnApplyMinRadius(float minRadius)
    {
        this.MinRadius = minRadius;
    }
    private void OnBuildAtlasImages(AgeAtlas atlas)
    {
        if (this.Image != null)
        {
            atlas.AddTexture(this.Image, this.name);
        }
    }

    private void RenderTexturedSector(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {
        // The sector is centered on the rectangle, and the radii scale by width and height
        // separately. For example, a 200×100 rectangle with MinRadius 0.7 gives an inner ellipse
        // with radii 70 and 35.
        Vector2 center;
        center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
        Vector2 innerRadius = default(Vector2);
        innerRadius.x = this.MinRadius * 0.5f * renderInfo.RenderPosition.width;
        innerRadius.y = this.MinRadius * 0.5f * renderInfo.RenderPosition.height;
        Vector2 outerRadius = default(Vector2);
        outerRadius.x = this.MaxRadius * 0.5f * renderInfo.RenderPosition.width;
        outerRadius.y = this.MaxRadius * 0.5f * renderInfo.RenderPosition.height;
        // Wraps the angle span into [0, 360). MaxAngle 45 with MinAngle 0 gives 45, and MinAngle
        // 30 with MaxAngle −30 gives 300.
        float angleRange = Mathf.Repeat(this.MaxAngle - this.MinAngle, 360f);
        // A nonzero difference that wraps to 0, such as 360 − 0, counts as a full ring. Equal
        // angles instead give a span of 0 and a single zero-width segment.
        bool fullRevolution = (this.MaxAngle != this.MinAngle) && (Mathf.Repeat(this.MaxAngle - this.MinAngle, 360f) == 0f);
        if (fullRevolution)
        {
            angleRange = 360f;
        }
        int segmentCount;
        if (fullRevolution)
        {
            segmentCount = this.SegmentsPerRevolution;
        }
        else
        {
            // Partial sectors use 1 + floor(SegmentsPerRevolution × span / 360) segments. With 60
            // per revolution, a 45° span gives 1 + 7 = 8 segments of 5.625° each. For spans under
            // 360, this never exceeds SegmentsPerRevolution.
            segmentCount = 1 + ((int)((this.SegmentsPerRevolution * angleRange) / 360f));
        }
        // The count is clamped to 1024 before the step is computed, so the clamped segments still
        // cover the whole span.
        if (segmentCount > 0x400)
        {
            Diagnostics.LogError("Number of segments too high ({0}), clamping to 1024", new object[] { segmentCount });
            segmentCount = 0x400;
        }
        Color tintColor = this.TintColor;
        float angleStep = angleRange / segmentCount;
        // Only the center is mirrored; the radii then apply in the mirrored space.
        center.y = renderInfo.RenderArea.height + 1f - center.y;
        List<Vector3> vertexList = this.AgeMesh.VertexList;
        List<Color> colorList = this.AgeMesh.ColorList;
        List<Vector2> uvList = this.AgeMesh.UvList;
        List<Vector2> uv2List = this.AgeMesh.Uv2List;
        List<int> quadList = this.AgeMesh.QuadList;
        for (int i = 0; i < segmentCount; i++)
        {
            // For each segment, every dirty channel receives four entries in the same corner
            // order.
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
            {
                tintColor.a = this.TintColor.a * alpha;
                colorList.Add(tintColor);
                colorList.Add(tintColor);
                colorList.Add(tintColor);
                colorList.Add(tintColor);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
            {
                // Corners go inner then outer at the segment's start angle, then outer then inner
                // at its end angle. Using 90 − angle converts the degree convention into the
                // standard cosine/sine angle, so 90° maps to (1, 0).
                float angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i * angleStep)));
                float x = center.x + (innerRadius.x * Mathf.Cos(angle));
                float y = center.y + (innerRadius.y * Mathf.Sin(angle));
                this.RenderVertex(renderInfo, vertexList, x, y, z);
                x = center.x + (outerRadius.x * Mathf.Cos(angle));
                y = center.y + (outerRadius.y * Mathf.Sin(angle));
                this.RenderVertex(renderInfo, vertexList, x, y, z);
                angle = Mathf.Deg2Rad * (90f - (this.MinAngle + ((i + 1) * angleStep)));
                x = center.x + (outerRadius.x * Mathf.Cos(angle));
                y = center.y + (outerRadius.y * Mathf.Sin(angle));
                this.RenderVertex(renderInfo, vertexList, x, y, z);
                x = center.x + (innerRadius.x * Mathf.Cos(angle));
                y = center.y + (innerRadius.y * Mathf.Sin(angle));
                this.RenderVertex(renderInfo, vertexList, x, y, z);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
            {
                Vector2 uv = Vector2.zero;
                float angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i * angleStep)));
                // RECT mapping unrolls the sector into the texture. u grows linearly with segment
                // index across the texture width, and v runs from yMin at the inner radius to yMax
                // at the outer one. With 8 segments and a 0..1 range, segment 3 spans u 0.375 to
                // 0.5.
                if (this.MappingMode == AgeSectorMappingMode.RECT)
                {
                    // Only the first and last edges are inset by texelOffset; inner edges fall
                    // exactly on i / segmentCount.
                    if (i == 0)
                    {
                        uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMin);
                        uvList.Add(uv);
                        uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMax);
                        uvList.Add(uv);
                    }
                    else
                    {
                        uv.Set(textureCoords.xMin + ((textureCoords.width * i) / segmentCount), textureCoords.yMin);
                        uvList.Add(uv);
                        uv.Set(textureCoords.xMin + ((textureCoords.width * i) / segmentCount), textureCoords.yMax);
                        uvList.Add(uv);
                    }
                    if (i == (segmentCount - 1))
                    {
                        uv.Set(textureCoords.xMin + (textureCoords.width - texelOffset), textureCoords.yMax);
                        uvList.Add(uv);
                        uv.Set(textureCoords.xMin + (textureCoords.width - texelOffset), textureCoords.yMin);
                        uvList.Add(uv);
                    }
                    else
                    {
                        uv.Set(textureCoords.xMin + ((textureCoords.width * (i + 1)) / segmentCount), textureCoords.yMax);
                        uvList.Add(uv);
                        uv.Set(textureCoords.xMin + ((textureCoords.width * (i + 1)) / segmentCount), textureCoords.yMin);
                        uvList.Add(uv);
                    }
                }
                else
                {
                    // Other modes sample the texture as a disk. Each corner's UV sits at the
                    // texture rectangle's center, offset by the same radius fraction and angle as
                    // its vertex, with the extent reduced by texelOffset.
                    angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i * angleStep)));
                    uv.Set(0.5f * (textureCoords.xMin + textureCoords.xMax) + (((this.MinRadius * 0.5f) * (textureCoords.width - texelOffset)) * Mathf.Cos(angle)), 0.5f * (textureCoords.yMin + textureCoords.yMax) + (((this.MinRadius * 0.5f) * (textureCoords.height - texelOffset)) * Mathf.Sin(angle)));
                    uvList.Add(uv);
                    uv.Set(0.5f * (textureCoords.xMin + textureCoords.xMax) + (((this.MaxRadius * 0.5f) * (textureCoords.width - texelOffset)) * Mathf.Cos(angle)), 0.5f * (textureCoords.yMin + textureCoords.yMax) + (((this.MaxRadius * 0.5f) * (textureCoords.height - texelOffset)) * Mathf.Sin(angle)));
                    uvList.Add(uv);
                    angle = Mathf.Deg2Rad * (90f - (this.MinAngle + ((i + 1) * angleStep)));
                    uv.Set(0.5f * (textureCoords.xMin + textureCoords.xMax) + (((this.MaxRadius * 0.5f) * (textureCoords.width - texelOffset)) * Mathf.Cos(angle)), 0.5f * (textureCoords.yMin + textureCoords.yMax) + (((this.MaxRadius * 0.5f) * (textureCoords.height - texelOffset)) * Mathf.Sin(angle)));
                    uvList.Add(uv);
                    uv.Set(0.5f * (textureCoords.xMin + textureCoords.xMax) + (((this.MinRadius * 0.5f) * (textureCoords.width - texelOffset)) * Mathf.Cos(angle)), 0.5f * (textureCoords.yMin + textureCoords.yMax) + (((this.MinRadius * 0.5f) * (textureCoords.height - texelOffset)) * Mathf.Sin(angle)));
                    uvList.Add(uv);
                }
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
            {
                // Secondary UVs follow the vertex positions of the same four corners.
                float angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i * angleStep)));
                float xPos = center.x + (innerRadius.x * Mathf.Cos(angle));
                float yPos = center.y + (innerRadius.y * Mathf.Sin(angle));
                this.RenderUv2(renderInfo, uv2List, xPos, yPos);
                xPos = center.x + (outerRadius.x * Mathf.Cos(angle));
                yPos = center.y + (outerRadius.y * Mathf.Sin(angle));
                this.RenderUv2(renderInfo, uv2List, xPos, yPos);
                angle = Mathf.Deg2Rad * (90f - (this.MinAngle + ((i + 1) * angleStep)));
                xPos = center.x + (outerRadius.x * Mathf.Cos(angle));
                yPos = center.y + (outerRadius.y * Mathf.Sin(angle));
                this.RenderUv2(renderInfo, uv2List, xPos, yPos);
                xPos = center.x + (innerRadius.x * Mathf.Cos(angle));
                yPos = center.y + (innerRadius.y * Mathf.Sin(angle));
                this.RenderUv2(renderInfo, uv2List, xPos, yPos);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
            {
                // Indexes the last four entries in the vertex list as this segment's quad.
                int index = vertexList.Count - 4;
                quadList.Add(index);
                quadList.Add(index + 1);
                quadList.Add(index + 2);
                quadList.Add(index + 3);
            }
        }
        // Padding quads are fully transparent, sit at the origin and use zero UVs, so they add
        // nothing visible. With 60 per revolution, 8 visible segments leave 52 padding quads.
        tintColor.a = 0f;
        for (int j = segmentCount; j < this.SegmentsPerRevolution; j++)
        {
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
            {
                colorList.Add(tintColor);
                colorList.Add(tintColor);
                colorList.Add(tintColor);
                colorList.Add(tintColor);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
            {
                Vector3 item = Vector3.zero;
                vertexList.Add(item);
                vertexList.Add(item);
                vertexList.Add(item);
                vertexList.Add(item);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
            {
                Vector2 zeroUv = Vector2.zero;
                uvList.Add(zeroUv);
                uvList.Add(zeroUv);
                uvList.Add(zeroUv);
                uvList.Add(zeroUv);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
            {
                Vector2 zeroUv2 = Vector2.zero;
                uv2List.Add(zeroUv2);
                uv2List.Add(zeroUv2);
                uv2List.Add(zeroUv2);
                uv2List.Add(zeroUv2);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
            {
                int index = vertexList.Count - 4;
                quadList.Add(index);
                quadList.Add(index + 1);
                quadList.Add(index + 2);
                quadList.Add(index + 3);
            }
        }
    }
}
