/*
 * Builds a straight line drawn diagonally across the primitive's render rectangle, from one corner
 * to the opposite one, as a single textured quad whose width is twice Thickness. RenderSpecific
 * appends the quad's colors, vertices, UVs, secondary UVs and indices to the shared AgeMesh lists,
 * adding each channel only when its dirty flag is set. RenderSpecificGL hands the same endpoints
 * to the mesh builder's immediate GL line path instead. Ascending picks which diagonal is drawn,
 * and changing it marks the vertex and secondary UV channels dirty so the next render pass
 * rebuilds them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLineRectilinear : AgePrimitiveLine
{
    [SerializeField]
    private bool ascending = true;

    public bool Ascending
    {
        get
        {
            return this.ascending;
        }
        set
        {
            // Only a real change dirties the mesh. Color, UV and structure are left alone because
            // switching the diagonal moves the four corners without changing their count or
            // texture mapping.
            if (this.ascending != value)
            {
                this.ascending = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }

    /// <summary>
    /// The endpoints run from the rectangle's left edge to its right edge; only their vertical
    /// positions depend on Ascending.
    /// </summary>
    protected override void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {
        Vector2 start;
        start.x = renderInfo.RenderPosition.x;
        Vector2 end = default(Vector2);
        end.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width;
        // Ascending starts at the bottom edge (y + height) and ends at the top edge (y) in
        // RenderPosition space; descending is the reverse.
        if (this.Ascending)
        {
            start.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
            end.y = renderInfo.RenderPosition.y;
        }
        else
        {
            start.y = renderInfo.RenderPosition.y;
            end.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
        }
        Color tintColor = this.TintColor;
        // Mirrors both endpoints inside the render area before building geometry. For example,
        // with a RenderArea height of 100, a y of 10 becomes 91. The GL path below skips this
        // step.
        start.y = renderInfo.RenderArea.height + 1f - start.y;
        end.y = renderInfo.RenderArea.height + 1f - end.y;

        List<Vector3> vertexList = this.AgeMesh.VertexList;
        List<Color> colorList = this.AgeMesh.ColorList;
        List<Vector2> uvList = this.AgeMesh.UvList;
        List<Vector2> uv2List = this.AgeMesh.Uv2List;
        List<int> quadList = this.AgeMesh.QuadList;
        // Each channel is appended only when it is dirty, so lists that are not being rebuilt
        // receive nothing from this primitive.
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
            // The normal is perpendicular to end − start, normalized and scaled to Thickness, so
            // the quad reaches Thickness on each side of the line. For start (0,0) and end (10,0)
            // the normal is (0, Thickness). If both endpoints coincide, Normalize leaves a zero
            // vector and the quad collapses to a point.
            Vector2 normal = new Vector2(-(end.y - start.y), end.x - start.x);
            normal.Normalize();
            normal *= this.Thickness;
            // Corners go start−n, start+n, end+n, end−n, matching the UV order below.
            float x = start.x - normal.x;
            float y = start.y - normal.y;
            this.RenderVertex(renderInfo, vertexList, x, y, z);
            x = start.x + normal.x;
            y = start.y + normal.y;
            this.RenderVertex(renderInfo, vertexList, x, y, z);
            x = end.x + normal.x;
            y = end.y + normal.y;
            this.RenderVertex(renderInfo, vertexList, x, y, z);
            x = end.x - normal.x;
            y = end.y - normal.y;
            this.RenderVertex(renderInfo, vertexList, x, y, z);
        }
        // Insets by texelOffset on every side so sampling stays inside the texture's
        // sub-rectangle.
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
        {
            Vector2 uv = Vector2.zero;
            uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMin + texelOffset);
            uvList.Add(uv);
            uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMax - texelOffset);
            uvList.Add(uv);
            uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMax - texelOffset);
            uvList.Add(uv);
            uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMin + texelOffset);
            uvList.Add(uv);
        }
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
        {
            // Recomputes the same normal as the vertex block, so secondary UVs follow the quad
            // corners even when vertices are not rebuilt in this pass.
            Vector2 normal = new Vector2(-(end.y - start.y), end.x - start.x);
            normal.Normalize();
            normal *= this.Thickness;
            float xPos = start.x - normal.x;
            float yPos = start.y - normal.y;
            this.RenderUv2(renderInfo, uv2List, xPos, yPos);
            xPos = start.x + normal.x;
            yPos = start.y + normal.y;
            this.RenderUv2(renderInfo, uv2List, xPos, yPos);
            xPos = end.x + normal.x;
            yPos = end.y + normal.y;
            this.RenderUv2(renderInfo, uv2List, xPos, yPos);
            xPos = end.x - normal.x;
            yPos = end.y - normal.y;
            this.RenderUv2(renderInfo, uv2List, xPos, yPos);
        }
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
        {
            // Indexes the last four entries of the vertex list as this quad's corners.
            int index = vertexList.Count - 4;
            quadList.Add(index);
            quadList.Add(index + 1);
            quadList.Add(index + 2);
            quadList.Add(index + 3);
        }
    }

    protected override void RenderSpecificGL(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
    {
        Vector2 start;
        start.x = renderInfo.RenderPosition.x;
        Vector2 end = default(Vector2);
        end.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width;
        if (this.Ascending)
        {
            start.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
            end.y = renderInfo.RenderPosition.y;
        }
        else
        {
            start.y = renderInfo.RenderPosition.y;
            end.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
        }
        // Passes the endpoints without the vertical mirroring that RenderSpecific applies.
        renderInfo.MeshBuilder.RenderLineGL(renderInfo, z, start, end, this.Thickness, textureCoords, this.TintColor, alpha);
    }

    /// <summary>
    /// Adds Image to the atlas under this object's name; does nothing when Image is null.
    /// </summary>
    private void OnBuildAtlasImages(AgeAtlas atlas)
    {
        if (this.Image != null)
        {
            atlas.AddTexture(this.Image, this.name);
        }
    }
}
