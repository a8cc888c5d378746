/*
 * Draws a texture as one quad over the render rectangle, in play mode only. Render registers the
 * texture with the mesh builder as a dynamic texture. When any mesh channel is dirty,
 * RenderTexture fits the quad or its texture coordinates according to StretchMode and mirrors the
 * vertical bounds into the render area. It then appends colors, UVs, vertices, secondary UVs and
 * indices to the shared AgeMesh lists, each only when its flag is set. The Texture setter decides
 * how much of the mesh must be rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgePrimitiveTexture : AgePrimitive
{
    [SerializeField]
    private bool flipVertical;

    public AgeImageStretchMode StretchMode;

    [SerializeField]
    protected Texture texture;

    public virtual Texture Texture
    {
        get
        {
            return this.texture;
        }
        set
        {
            // Going between null and non-null adds or removes the quad, since Render draws only
            // with a texture, so the structure is marked dirty. Swapping one texture for another
            // only needs new UVs.
            if (this.texture != value)
            {
                bool flag = false;
                if ((this.texture == null) && (value != null))
                {
                    flag = true;
                }
                else if ((this.texture != null) && (value == null))
                {
                    flag = true;
                }
                this.texture = value;
                if (this.AgeMesh != null)
                {
                    if (flag)
                    {
                        this.AgeMesh.MarkDirtyStructure();
                    }
                    else
                    {
                        this.AgeMesh.MarkDirtyUv();
                    }
                }
            }
        }
    }

    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // Outside play mode nothing is drawn. z is negated for the mesh path, and the full 0..1
        // texture range is used.
        if ((this.Texture != null) && Application.isPlaying)
        {
            this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Texture, null), this);
            if (this.AgeMesh.DirtyFlags != 0)
            {
                this.RenderTexture(renderInfo, alpha, -z, Rect.MinMaxRect(0f, 0f, 1f, 1f));
            }
        }
    }

    private void RenderTexture(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
    {
        float xMin = renderInfo.RenderPosition.xMin;
        float xMax = renderInfo.RenderPosition.xMax;
        float yMin = renderInfo.RenderPosition.yMin;
        float yMax = renderInfo.RenderPosition.yMax;
        // NONE keeps the texture at its pixel size and centers it on each axis where the rectangle
        // is larger. A 200-wide area with a 100-wide texture is inset 50 on each side, and because
        // the inset is truncated, 201 versus 100 also gives 50. Where the texture is larger, the
        // quad keeps the rectangle's size.
        if (this.StretchMode == AgeImageStretchMode.NONE)
        {
            if (this.Texture.width < renderInfo.RenderPosition.width)
            {
                xMin += (int)((renderInfo.RenderPosition.width - this.Texture.width) * 0.5f);
                xMax -= (int)((renderInfo.RenderPosition.width - this.Texture.width) * 0.5f);
            }
            if (this.Texture.height < renderInfo.RenderPosition.height)
            {
                yMin += (int)((renderInfo.RenderPosition.height - this.Texture.height) * 0.5f);
                yMax -= (int)((renderInfo.RenderPosition.height - this.Texture.height) * 0.5f);
            }
        }
        else if (this.StretchMode == AgeImageStretchMode.PRESERVE_RATIO)
        {
            // PRESERVE_RATIO keeps the quad and crops the texture range instead, so the image
            // fills the rectangle without distortion. A zero height leaves the area ratio at 1.
            float areaRatio = 1f;
            if (renderInfo.RenderPosition.height != 0f)
            {
                areaRatio = renderInfo.RenderPosition.width / renderInfo.RenderPosition.height;
            }
            float textureRatio = 1f;
            if (this.Texture.height != 0f)
            {
                textureRatio = ((float)this.Texture.width) / ((float)this.Texture.height);
            }
            // For a 200×100 area (ratio 2) and a square texture (ratio 1), the margin is 0.5 × 1 ×
            // (1 − 0.5) = 0.25, so v runs from 0.25 to 0.75. A narrower area crops u in the same
            // way. Other modes leave both unchanged, stretching the texture over the rectangle.
            if (areaRatio > textureRatio)
            {
                float margin = (0.5f * (textureCoords.yMax - textureCoords.yMin)) * (1f - (textureRatio / areaRatio));
                textureCoords.yMax -= margin;
                textureCoords.yMin += margin;
            }
            else
            {
                float margin = (0.5f * (textureCoords.xMax - textureCoords.xMin)) * (1f - (areaRatio / textureRatio));
                textureCoords.xMax -= margin;
                textureCoords.xMin += margin;
            }
        }
        // Mirrors the vertical bounds within the render area, so yMax now holds the smaller value.
        // With height 100, yMin 10 and yMax 40 become 91 and 61.
        yMax = renderInfo.RenderArea.height + 1f - yMax;
        yMin = renderInfo.RenderArea.height + 1f - yMin;
        List<Vector3> vertexList = this.AgeMesh.VertexList;
        List<Color> colorList = this.AgeMesh.ColorList;
        List<Vector2> uvList = this.AgeMesh.UvList;
        List<Vector2> uv2List = this.AgeMesh.Uv2List;
        List<int> quadList = this.AgeMesh.QuadList;
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
        {
            Color tintColor = this.TintColor;
            tintColor.a *= alpha;
            colorList.Add(tintColor);
            colorList.Add(tintColor);
            colorList.Add(tintColor);
            colorList.Add(tintColor);
        }
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
        {
            // Unflipped, vMin lands on the corners mirrored from the rectangle's yMax and vMax on
            // those from yMin; flipVertical swaps them.
            if (!this.flipVertical)
            {
                Vector2 uv = Vector2.zero;
                uv.Set(textureCoords.xMin, textureCoords.yMin);
                uvList.Add(uv);
                uv.Set(textureCoords.xMin, textureCoords.yMax);
                uvList.Add(uv);
                uv.Set(textureCoords.xMax, textureCoords.yMax);
                uvList.Add(uv);
                uv.Set(textureCoords.xMax, textureCoords.yMin);
                uvList.Add(uv);
            }
            else
            {
                Vector2 uv = Vector2.zero;
                uv.Set(textureCoords.xMin, textureCoords.yMax);
                uvList.Add(uv);
                uv.Set(textureCoords.xMin, textureCoords.yMin);
                uvList.Add(uv);
                uv.Set(textureCoords.xMax, textureCoords.yMin);
                uvList.Add(uv);
                uv.Set(textureCoords.xMax, textureCoords.yMax);
                uvList.Add(uv);
            }
        }
        // Corner order matches the UV order above. Each channel has its own list, so the order in
        // which channels are appended does not matter.
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
        {
            this.RenderVertex(renderInfo, vertexList, xMin, yMax, z);
            this.RenderVertex(renderInfo, vertexList, xMin, yMin, z);
            this.RenderVertex(renderInfo, vertexList, xMax, yMin, z);
            this.RenderVertex(renderInfo, vertexList, xMax, yMax, z);
        }
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
        {
            this.RenderUv2(renderInfo, uv2List, xMin, yMax);
            this.RenderUv2(renderInfo, uv2List, xMin, yMin);
            this.RenderUv2(renderInfo, uv2List, xMax, yMin);
            this.RenderUv2(renderInfo, uv2List, xMax, yMax);
        }
        if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
        {
            // Indexes the last four vertices as this quad.
            int index = vertexList.Count - 4;
            quadList.Add(index);
            quadList.Add(index + 1);
            quadList.Add(index + 2);
            quadList.Add(index + 3);
        }
    }
}
