/*
 * Draws Values as a thick textured polyline across the render rectangle, one quad per pair of
 * neighbouring values, with value 0 at the rectangle's bottom edge and 1 at its top. Render picks
 * the atlas or a standalone texture material in play mode and rebuilds only dirty mesh parts,
 * while outside play mode it draws through the mesh builder's GL path on every call.
 * RenderLinearHistogram computes each segment's endpoints, offsets them sideways by Thickness, and
 * appends four colors, vertices, UVs, UV2s and quad indices per segment as the dirty flags ask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveHistogramLinear : AgePrimitiveHistogramBase
{
	[SerializeField]
	private float privateStartAngle;

	public bool ClockWise = true;

	[SerializeField]
	private float privateThickness = 0.7f;

	public float StartAngle
	{
		get
		{
			return this.privateStartAngle;
		}
		set
		{
			if (this.privateStartAngle != value)
			{
				this.privateStartAngle = value;
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyVertex();
					base.AgeMesh.MarkDirtyUv();
					base.AgeMesh.MarkDirtyUv2();
				}
			}
		}
	}

	public float Thickness
	{
		get
		{
			return this.privateThickness;
		}
		set
		{
			if (this.privateThickness != value)
			{
				this.privateThickness = value;
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyVertex();
					base.AgeMesh.MarkDirtyUv();
					base.AgeMesh.MarkDirtyUv2();
				}
			}
		}
	}

	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (this.Image != null && this.Values != null)
		{
			if (Application.isPlaying)
			{
				bool inAtlas = renderInfo.Atlas.TextureMap.ContainsKey(this.Image);
				if (inAtlas)
				{
					base.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
				}
				else
				{
					base.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), this);
				}
				if (base.AgeMesh.DirtyFlags != 0)
				{
					Rect textureCoords;
					if (inAtlas)
					{
						textureCoords = renderInfo.Atlas.TextureMap[this.Image];
						// Points are spaced evenly, so n values give n - 1 segments of this width.
						float segmentWidth = renderInfo.RenderPosition.width / (float)(this.Values.Length - 1);
						float texelScale = 1f;
						if (segmentWidth > 0f)
						{
							// Scales the atlas texel inset by the number of image texels per
							// segment, capped at the image width and raised to at least 1: a
							// 64-texel image over 16-unit segments gives 4, and over 100-unit
							// segments gives 0.64, raised to 1.
							texelScale = Mathf.Min((float)this.Image.width, (float)this.Image.width / segmentWidth);
						}
						if (texelScale < 1f)
						{
							texelScale = 1f;
						}
						this.RenderLinearHistogram(renderInfo, alpha, -z, textureCoords, texelScale * AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
					}
					else
					{
						textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
						this.RenderLinearHistogram(renderInfo, alpha, -z, textureCoords, 0f);
					}
				}
			}
			else
			{
				Rect textureCoords2 = Rect.MinMaxRect(0f, 0f, 1f, 1f);
				renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), null);
				// The GL path takes z as given, whereas the mesh path above passes it negated.
				renderInfo.MeshBuilder.RenderLinearHistogramGL(renderInfo, this.Thickness, this.Values, this.TintColor, alpha, z, textureCoords2);
			}
		}
	}

	private void RenderLinearHistogram(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
		// Fewer than two values give no segment, so nothing is appended.
		if (this.Values != null && this.Values.Length > 1)
		{
			float segmentWidth = renderInfo.RenderPosition.width / (float)(this.Values.Length - 1);
			Color tintColor = this.TintColor;
			tintColor.a *= alpha;
			GL.Color(tintColor);
			List<Vector3> vertexList = base.AgeMesh.VertexList;
			List<Color> colorList = base.AgeMesh.ColorList;
			List<Vector2> uvList = base.AgeMesh.UvList;
			List<Vector2> uv2List = base.AgeMesh.Uv2List;
			List<int> quadList = base.AgeMesh.QuadList;
			for (int i = 0; i < this.Values.Length - 1; i++)
			{
				Vector2 start;
				start.x = renderInfo.RenderPosition.x + segmentWidth * (float)i;
				// Values are fractions of the height measured up from the bottom: with y 10 and
				// height 100, value 0.25 gives 85 before the flip against the render area height.
				start.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height - this.Values[i] * renderInfo.RenderPosition.height;
				start.y = (float)renderInfo.RenderArea.height + 1f - start.y;
				Vector2 end;
				end.x = renderInfo.RenderPosition.x + segmentWidth * (float)(i + 1);
				end.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height - this.Values[i + 1] * renderInfo.RenderPosition.height;
				end.y = (float)renderInfo.RenderArea.height + 1f - end.y;
				// The unit direction is turned a quarter turn to (-dy, dx) and scaled by
				// Thickness, so each quad is 2 * Thickness wide across the line; equal start and
				// end points leave a zero normal and a flat quad.
				Vector2 normal = end - start;
				normal.Normalize();
				float directionX = normal.x;
				normal.x = -normal.y * this.Thickness;
				normal.y = directionX * this.Thickness;
				if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
				{
					tintColor.a = this.TintColor.a * alpha;
					colorList.Add(tintColor);
					colorList.Add(tintColor);
					colorList.Add(tintColor);
					colorList.Add(tintColor);
				}
				if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
				{
					base.RenderVertex(renderInfo, vertexList, start.x - normal.x, start.y - normal.y, z);
					base.RenderVertex(renderInfo, vertexList, start.x + normal.x, start.y + normal.y, z);
					base.RenderVertex(renderInfo, vertexList, end.x + normal.x, end.y + normal.y, z);
					base.RenderVertex(renderInfo, vertexList, end.x - normal.x, end.y - normal.y, z);
				}
				if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
				{
					// Each segment maps the whole texture width, inset by the texel offset at both
					// ends; v goes from yMin on the minus-normal side to yMax on the plus side.
					Vector2 uv = Vector2.zero;
					uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMin);
					uvList.Add(uv);
					uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMax);
					uvList.Add(uv);
					uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMax);
					uvList.Add(uv);
					uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMin);
					uvList.Add(uv);
				}
				if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
				{
					base.RenderUv2(renderInfo, uv2List, start.x - normal.x, start.y - normal.y);
					base.RenderUv2(renderInfo, uv2List, start.x + normal.x, start.y + normal.y);
					base.RenderUv2(renderInfo, uv2List, end.x + normal.x, end.y + normal.y);
					base.RenderUv2(renderInfo, uv2List, end.x - normal.x, end.y - normal.y);
				}
				if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
				{
					// Indexes the four vertices appended above, so it is only right when the
					// vertex flag was set in the same pass.
					int firstVertex = vertexList.Count - 4;
					quadList.Add(firstVertex);
					quadList.Add(firstVertex + 1);
					quadList.Add(firstVertex + 2);
					quadList.Add(firstVertex + 3);
				}
			}
		}
	}
}
