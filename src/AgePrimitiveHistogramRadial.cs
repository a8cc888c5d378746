/*
 * Builds a radial histogram mesh in which each entry of Values becomes one wedge around the center
 * of the render position, with its radius scaled by that value. In play mode Render picks a
 * material through the mesh builder: the atlas material when the image is packed into the atlas,
 * and a dynamically registered texture otherwise. It rebuilds only when the mesh has dirty flags,
 * and RenderRadialHistogram appends colors, vertices, UVs, UV2s and quad indices only for the
 * channels whose dirty bit is set. Outside play mode it draws at once through the mesh builder's
 * GL path. Changing StartAngle marks the vertex and both UV channels dirty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Primitive Histogram (Radial)
/// </summary>
[ExecuteInEditMode]
public class AgePrimitiveHistogramRadial : AgePrimitiveHistogramBase
{
	[SerializeField]
	private float privateStartAngle = 0.0f;

	/// <summary>
	/// Gets or sets the start angle.
	/// </summary>
	/// <value>The start angle.</value>
	public float StartAngle
	{
		get
		{
			return privateStartAngle;
		}
		set
		{
			// Only a real change marks the mesh dirty. Colors and structure are left alone because
			// the number of wedges does not depend on the angle.
			if (privateStartAngle != value)
			{
				privateStartAngle = value;
				// AgeMesh stays null until Render assigns one, so an angle set earlier is picked
				// up when the mesh is first built.
				if (AgeMesh != null)
				{
					AgeMesh.MarkDirtyVertex();
					AgeMesh.MarkDirtyUv();
					AgeMesh.MarkDirtyUv2();
				}
			}
		}
	}

	/// <summary>
	/// Move clockwise or counter clockwise
	/// </summary>
	public bool ClockWise = true;

	/// <summary>
	/// Render the primitive
	/// </summary>
	/// <param name="renderInfo">Render info of the avatar</param>
	/// <param name="alpha">Alpha mask, which used for fade in/out animation</param>
	/// <param name="z">Z value of vertices</param>
	/// <param name="zBias">Z Bias value of vertices. Defines z-order of primitive between its sublings and parents.</param>
	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (Image != null)
		{
			if (Application.isPlaying)
			{
				// This one test decides both the material and the texture rect used below.
				bool isInAtlas = renderInfo.Atlas.TextureMap.ContainsKey(Image);
				if (isInAtlas)
				{
					AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
				}
				else
				{
					AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image, null), this);
				}

				// With no dirty flags, the data built on an earlier frame is still valid and
				// nothing is appended.
				if (AgeMesh.DirtyFlags != 0)
				{
					Rect textureCoords;
					if (isInAtlas)
					{
						textureCoords = renderInfo.Atlas.TextureMap[Image];
						// Packed images take their sub-rect from the atlas map and a texel offset
						// based on the atlas page width. The z value is negated for the mesh path
						// only.
						RenderRadialHistogram(renderInfo, alpha, -z, textureCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
					}
					else
					{
						// A loose texture covers the whole 0..1 UV range and needs no texel
						// offset.
						textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
						RenderRadialHistogram(renderInfo, alpha, -z, textureCoords, 0.0f);
					}
				}
			}
			else
			{
				Rect textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
				// In the editor, the result of the material switch is discarded, and the GL call
				// receives the unnegated z and the raw StartAngle.
				renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image, null), null);
				renderInfo.MeshBuilder.RenderRadialHistogramGL(renderInfo, StartAngle, Values, TintColor, alpha, z, textureCoords);
			}
		}
	}

	/// <summary>
	/// Render radial histogram
	/// </summary>
	/// <param name="renderInfo"></param>
	/// <param name="alpha">Alpha value of the Avatar</param>
	/// <param name="z">Z coordinate of vertex</param>
	/// <param name="textureCoords">Texture coordinates of the image from atlas. Remember that (0,0) point is top left corner in regular space. But in UV space (0,0) is bottom left corner</param>
	/// <param name="texelOffset">Texel offset of the image. Compensate Unity 3.x's texture sampling error.</param>
	private void RenderRadialHistogram(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
		// At least three values are needed; with fewer, this call appends nothing to any list.
		if (Values != null && Values.Length > 2)
		{
			Vector2 center;
			center.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width * 0.5f;
			center.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height * 0.5f;

			Color color = TintColor;
			float radian;

			// Each wedge spans 360/N degrees, negative when counter-clockwise. For example, 4
			// values give 90 per wedge, or -90.
			float angleOffset = (ClockWise ? 360.0f : -360.0f) / (Values.Length);

			// flip vertical
			center.y = renderInfo.RenderArea.height + 1.0f - center.y;

			// These lists are only appended to, so every dirty channel adds exactly four entries
			// per wedge, in step with the four vertices.
			List<Vector3> vertices = AgeMesh.VertexList;
			List<Color> colors = AgeMesh.ColorList;
			List<Vector2> uvs = AgeMesh.UvList;
			List<Vector2> uv2s = AgeMesh.Uv2List;
			List<int> quads = AgeMesh.QuadList;

			// Wedge i uses Values[i] on its leading edge and the next value on its trailing edge.
			// The last wedge wraps back to Values[0], which closes the outline.
			for (int i = 0; i < Values.Length; i++)
			{
				Vector2 offsetCurrent;
				// A value of 1 reaches half the width and height, which is the edge of the render
				// rect. For example, width 200 and value 0.5 give an x offset of 50.
				offsetCurrent.x = Values[i] * 0.5f * renderInfo.RenderPosition.width;
				offsetCurrent.y = Values[i] * 0.5f * renderInfo.RenderPosition.height;

				Vector2 offsetNext;
				offsetNext.x = Values[(i + 1) % Values.Length] * 0.5f * renderInfo.RenderPosition.width;
				offsetNext.y = Values[(i + 1) % Values.Length] * 0.5f * renderInfo.RenderPosition.height;

				float x, y;
				if ((AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
				{
					// The alpha from Render scales the tint alpha, and the same color is given to
					// all four corners.
					color.a = TintColor.a * alpha;
					colors.Add(color);
					colors.Add(color);
					colors.Add(color);
					colors.Add(color);
				}

				// The angle is taken as 90 - (StartAngle + i*offset), so angle 0 points straight
				// up in the flipped space. For example, StartAngle 0 and i = 0 give radian = pi/2
				// and a point at (center.x, center.y + offsetCurrent.y).
				if ((AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
				{
					// (0,0)
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + i * angleOffset));
					// The center is emitted first and again fourth, so the triangle fits the
					// four-index quad layout.
					x = center.x;
					y = center.y;
					RenderVertex(renderInfo, vertices, x, y, z);

					// (1,0)
					x = center.x + offsetCurrent.x * Mathf.Cos(radian);
					y = center.y + offsetCurrent.y * Mathf.Sin(radian);
					RenderVertex(renderInfo, vertices, x, y, z);

					// (0,1)
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + (i + 1) * angleOffset));
					x = center.x + offsetNext.x * Mathf.Cos(radian);
					y = center.y + offsetNext.y * Mathf.Sin(radian);
					RenderVertex(renderInfo, vertices, x, y, z);

					// (0,0)
					x = center.x;
					y = center.y;
					RenderVertex(renderInfo, vertices, x, y, z);
				}

				// The UVs follow the vertex pattern inside textureCoords: the rect center, then
				// two points at the same angles, scaled by the value and by half the rect size
				// minus the texel offset.
				if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
				{
					Vector2 uvCoords = Vector2.zero;
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + i * angleOffset));
					uvCoords.Set(0.5f * (textureCoords.xMin + textureCoords.xMax), 0.5f * (textureCoords.yMin + textureCoords.yMax));
					uvs.Add(uvCoords);
					uvCoords.Set(
						0.5f * (textureCoords.xMin + textureCoords.xMax) + Values[i] * 0.5f * (textureCoords.width - texelOffset) * Mathf.Cos(radian),
						0.5f * (textureCoords.yMin + textureCoords.yMax) + Values[i] * 0.5f * (textureCoords.height - texelOffset) * Mathf.Sin(radian)
						);
					uvs.Add(uvCoords);
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + (i + 1) * angleOffset));
					uvCoords.Set(
						0.5f * (textureCoords.xMin + textureCoords.xMax) + Values[(i + 1) % Values.Length] * 0.5f * (textureCoords.width - texelOffset) * Mathf.Cos(radian),
						0.5f * (textureCoords.yMin + textureCoords.yMax) + Values[(i + 1) % Values.Length] * 0.5f * (textureCoords.height - texelOffset) * Mathf.Sin(radian)
						);
					uvs.Add(uvCoords);
					uvCoords.Set(0.5f * (textureCoords.xMin + textureCoords.xMax), 0.5f * (textureCoords.yMin + textureCoords.yMax));
					uvs.Add(uvCoords);
				}

				// UV2 receives the same four screen positions as the vertices, in the same order.
				if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
				{
					// (0,0)
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + i * angleOffset));
					x = center.x;
					y = center.y;
					RenderUv2(renderInfo, uv2s, x, y);

					// (1,0)
					x = center.x + offsetCurrent.x * Mathf.Cos(radian);
					y = center.y + offsetCurrent.y * Mathf.Sin(radian);
					RenderUv2(renderInfo, uv2s, x, y);

					// (0,1)
					radian = Mathf.Deg2Rad * (90.0f - (StartAngle + (i + 1) * angleOffset));
					x = center.x + offsetNext.x * Mathf.Cos(radian);
					y = center.y + offsetNext.y * Mathf.Sin(radian);
					RenderUv2(renderInfo, uv2s, x, y);

					// (0,0)
					x = center.x;
					y = center.y;
					RenderUv2(renderInfo, uv2s, x, y);
				}

				if ((AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
				{
					// This points at the four vertices appended in this same iteration, so the
					// vertex block has to run before this one in the pass.
					int triangleIndex = vertices.Count - 4;

					// 0, 1, 2, 0
					quads.Add(triangleIndex);
					quads.Add(triangleIndex + 1);
					quads.Add(triangleIndex + 2);
					quads.Add(triangleIndex + 3);
				}
			}
		}
	}
}
