/*
 * Draws a texture as a rectangle mesh, either plain or nine-sliced, with Border giving the sliced
 * margins in pixels. A plain rectangle can be stretched, centered at its pixel size, or kept at
 * its aspect ratio by cropping UVs. In play mode Render chooses the material in this order: a
 * custom material registered with the image, then the atlas material when the image is packed,
 * otherwise a dynamically registered texture. It rebuilds only when the mesh has dirty flags,
 * appending data per dirty channel. Outside play mode it draws through the GL helpers. The
 * property setters mark the mesh dirty, and OnBuildAtlasImages packs the image only when no custom
 * material is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Primitive Image. Tightly bound to atlas generator.
/// </summary>
[ExecuteInEditMode]
public class AgePrimitiveImage : AgePrimitive
{
	#region Unity Editor
	/// <summary>
	/// Border is used for sliced type stretch
	/// </summary>
	public RectOffset Border = new RectOffset();

	/// <summary>
	/// Stretch mode for image
	/// </summary>
	public AgeImageStretchMode StretchMode;
	#endregion

	#region Serialized Members
	/// <summary>
	/// Gets or sets the flip vertical.
	/// </summary>
	/// <value>The flip vertical.</value>
	public bool FlipVertical
	{
		get
		{
			return flipVertical;
		}
		set
		{
			// Flipping only reorders UVs, so a real change marks just the UV channel dirty.
			if (flipVertical != value)
			{
				flipVertical = value;
				if (AgeMesh != null)
				{
					AgeMesh.MarkDirtyUv();
				}
			}
		}
	}

	/// <summary>
	/// Unity Texture2D
	/// </summary>
	/// <value>The image.</value>
	public virtual Texture2D Image
	{
		get
		{
			return image;
		}
		set
		{
			if (image != value)
			{
                // The old and new images are handed to CheckImageChange only at play time, before
                // the field is overwritten.
                if ( Application.isPlaying)
				    CheckImageChange(image, value);

				bool needUpdateMesh = false;
				// Going between null and non-null toggles whether Render emits any geometry, so
				// the structure is rebuilt. Swapping one texture for another only needs new UVs.
				if ((image == null && value != null) || (image != null && value == null))
				{
					needUpdateMesh = true;
				}

				image = value;

				if (AgeMesh != null)
				{
					if (needUpdateMesh)
					{
						AgeMesh.MarkDirtyStructure();
					}
					else
					{
						AgeMesh.MarkDirtyUv();
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets or sets the custom material.
	/// </summary>
	/// <value>The custom material.</value>
	public virtual Material CustomMaterial
	{
		get
		{
			return customMaterial;
		}
		set
		{
			// A new material rebuilds the whole structure, since CustomMaterial decides in Render
			// between the atlas path and a dynamic texture.
			if (customMaterial != value)
			{
				bool needUpdateMesh = true;
				customMaterial = value;

				if (AgeMesh != null)
				{
					if (needUpdateMesh)
					{
						AgeMesh.MarkDirtyStructure();
					}
					else
					{
						AgeMesh.MarkDirtyUv();
					}
				}
			}
		}
	}

	/// <summary>
	/// These are the serialized backing fields. Writing them directly skips the dirty marking done
	/// by the properties.
	/// </summary>
	[SerializeField]
	private bool flipVertical = false;

	[SerializeField]
	private Texture2D image = null;

	[SerializeField]
	private Material customMaterial = null;
	#endregion

	#region Overriden Methods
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
				// A custom material forces the non-atlas path even when the image is packed. Full
				// 0..1 UVs are then used, and the material is registered together with the image.
				bool isInAtlas = CustomMaterial == null && renderInfo.Atlas.TextureMap.ContainsKey(Image);
				if (CustomMaterial != null)
				{
					AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image, CustomMaterial), this);
				}
				else
				{
					if (isInAtlas)
					{
						AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
					}
					else
					{
						AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image, null), this);
					}
				}

				// With no dirty flags, the lists from an earlier build stay valid and nothing is
				// appended.
				if (AgeMesh.DirtyFlags != 0)
				{
					Rect textureCoords;
					if (isInAtlas)
					{
						textureCoords = renderInfo.Atlas.TextureMap[Image];
					}
					else
					{
						textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
					}

					// Slicing needs a pixel size to turn Border into UV units: the atlas page size
					// for a packed image, the image size otherwise.
					if (StretchMode == AgeImageStretchMode.STRETCH_BORDER)
					{
						if (isInAtlas)
						{
							RenderSlicedTexturedRectangle(renderInfo, alpha, -z, textureCoords, renderInfo.Atlas.MegaTexture.width, renderInfo.Atlas.MegaTexture.height);
						}
						else
						{
							RenderSlicedTexturedRectangle(renderInfo, alpha, -z, textureCoords, Image.width, Image.height);
						}
					}
					else
					{
						// Stretch, center and preserve-ratio modes all go through the plain
						// rectangle path.
						RenderTexturedRectangle(renderInfo, alpha, -z, textureCoords);
					}
				}
			}
			else
			{
				Rect textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
				// In the editor the full texture is always used. FlipVertical reaches only the
				// non-sliced GL call.
				renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image, null), null);
				if (StretchMode == AgeImageStretchMode.STRETCH_BORDER)
				{
					renderInfo.MeshBuilder.RenderSlicedTexturedRectangleGL(renderInfo, TintColor, Border, alpha, z, textureCoords, Image.width, Image.height);
				}
				else
				{
					renderInfo.MeshBuilder.RenderTexturedRectangleGL(renderInfo, TintColor, StretchMode, alpha, z, textureCoords, Image.width, Image.height, FlipVertical);
				}
			}
		}
	}

	/// <summary>
	/// Assigns through the property, so the dirty marking and the play-time CheckImageChange call
	/// both apply.
	/// </summary>
	void OnApplyImage(Texture2D newImage)
	{
		Image = newImage;
	}

	void OnBuildAtlasImages(AgeAtlas atlas)
	{
		// Images with a custom material are left out of the atlas, which matches Render ignoring
		// the atlas whenever CustomMaterial is set.
		if (Image != null && CustomMaterial == null)
		{
			atlas.AddTexture(Image, name);
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Render textured rectangle with borders
	/// </summary>
	/// <param name="renderInfo"></param>
	/// <param name="alpha">Alpha value of the Avatar</param>
	/// <param name="z">Z coordinate of vertex</param>
	/// <param name="textureCoords">Texture coordinates of the image from atlas. Remember that (0,0) point is top left corner in regular space. But in UV space (0,0) is bottom left corner</param>
	/// <param name="textureWidth">Width of the texture page or the image, depends on isInAtlas parameter</param>
	/// <param name="textureHeight">Height of the texture page or the image, depends on isInAtlas parameter</param>
	void RenderSlicedTexturedRectangle(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float textureWidth, float textureHeight)
	{
		// Setup regular space (UI space) coordinates
		float left1 = renderInfo.RenderPosition.xMin;
		// Outer edges are left1 and right2, inner edges left2 and right1, each inset by the border
		// in pixels. For example, xMin 10, width 100, left 8 and right 12 give 10, 18, 98 and 110.
		float left2 = left1 + Border.left;
		float right2 = renderInfo.RenderPosition.xMax;
		float right1 = right2 - Border.right;

		float top1 = renderInfo.RenderPosition.yMin;
		float top2 = top1 + Border.top;
		float bottom2 = renderInfo.RenderPosition.yMax;
		float bottom1 = bottom2 - Border.bottom;

		// Setup uv coordinates
		float u1 = textureCoords.xMin;
		// UV insets are border pixels divided by texture size. For example, a left border of 8 on
		// a 256-wide page gives 0.03125.
		float u2 = u1 + Border.left / textureWidth;
		float u4 = textureCoords.xMax;
		float u3 = u4 - Border.right / textureWidth;

		// UI top maps to the higher V because the UV origin is bottom-left, so v1 belongs to the
		// top row and v4 to the bottom.
		float v1 = textureCoords.yMax;
		float v2 = v1 - Border.top / textureHeight;
		float v4 = textureCoords.yMin;
		float v3 = v4 + Border.bottom / textureHeight;

		// Flip Y
		top1 = renderInfo.RenderArea.height + 1.0f - top1;
		// Each y becomes RenderArea.height + 1 - y, which turns top-down UI coordinates into
		// bottom-up mesh space. For example, height 300 turns 20 into 281.
		bottom2 = renderInfo.RenderArea.height + 1.0f - bottom2;
		top2 = renderInfo.RenderArea.height + 1.0f - top2;
		bottom1 = renderInfo.RenderArea.height + 1.0f - bottom1;

		List<Vector3> vertices = AgeMesh.VertexList;
		List<Color> colors = AgeMesh.ColorList;
		List<Vector2> uvs = AgeMesh.UvList;
		List<Vector2> uv2s = AgeMesh.Uv2List;
		List<int> quads = AgeMesh.QuadList;

		// Sixteen colors are added, one for each grid vertex.
		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
		{
			Color color = TintColor;
			color.a *= alpha;
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
		}

		// Rows run top1, top2, bottom1, bottom2 and columns run left1 to right2, so a vertex's
		// index is row*4 + column. The UV and UV2 blocks use the same order.
		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
		{
			/* 
				12 *--* 13 *--* 14 *--* 15
				   |      |      |      |
				   |      |      |      |
				8  *--* 9 *--* 10*--* 11 *
				   |      |      |      |
				   |      |      |      |
				4  *--* 5 *--* 6 *--*  7 *
				   |      |      |      |
				   |      |      |      |
				0  *--* 1 *--* 2 *--*  3 *
			*/
			RenderVertex(renderInfo, vertices, left1, top1, z);
			RenderVertex(renderInfo, vertices, left2, top1, z);
			RenderVertex(renderInfo, vertices, right1, top1, z);
			RenderVertex(renderInfo, vertices, right2, top1, z);

			RenderVertex(renderInfo, vertices, left1, top2, z);
			RenderVertex(renderInfo, vertices, left2, top2, z);
			RenderVertex(renderInfo, vertices, right1, top2, z);
			RenderVertex(renderInfo, vertices, right2, top2, z);

			RenderVertex(renderInfo, vertices, left1, bottom1, z);
			RenderVertex(renderInfo, vertices, left2, bottom1, z);
			RenderVertex(renderInfo, vertices, right1, bottom1, z);
			RenderVertex(renderInfo, vertices, right2, bottom1, z);

			RenderVertex(renderInfo, vertices, left1, bottom2, z);
			RenderVertex(renderInfo, vertices, left2, bottom2, z);
			RenderVertex(renderInfo, vertices, right1, bottom2, z);
			RenderVertex(renderInfo, vertices, right2, bottom2, z);
		}

		// u1..u4 against v1..v4 in the same row-major order gives every grid vertex its matching
		// texture point. Corner cells keep their border texels at fixed size.
		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
		{
			Vector2 uvCoords = Vector2.zero;

			uvCoords.Set(u1, v1);
			uvs.Add(uvCoords);
			uvCoords.Set(u2, v1);
			uvs.Add(uvCoords);
			uvCoords.Set(u3, v1);
			uvs.Add(uvCoords);
			uvCoords.Set(u4, v1);
			uvs.Add(uvCoords);

			uvCoords.Set(u1, v2);
			uvs.Add(uvCoords);
			uvCoords.Set(u2, v2);
			uvs.Add(uvCoords);
			uvCoords.Set(u3, v2);
			uvs.Add(uvCoords);
			uvCoords.Set(u4, v2);
			uvs.Add(uvCoords);

			uvCoords.Set(u1, v3);
			uvs.Add(uvCoords);
			uvCoords.Set(u2, v3);
			uvs.Add(uvCoords);
			uvCoords.Set(u3, v3);
			uvs.Add(uvCoords);
			uvCoords.Set(u4, v3);
			uvs.Add(uvCoords);

			uvCoords.Set(u1, v4);
			uvs.Add(uvCoords);
			uvCoords.Set(u2, v4);
			uvs.Add(uvCoords);
			uvCoords.Set(u3, v4);
			uvs.Add(uvCoords);
			uvCoords.Set(u4, v4);
			uvs.Add(uvCoords);
		}

		// UV2 gets the same sixteen screen positions in the same order as the vertices.
		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
		{
			/* 
				12 *--* 13 *--* 14 *--* 15
				   |      |      |      |
				   |      |      |      |
				8  *--* 9 *--* 10*--* 11 *
				   |      |      |      |
				   |      |      |      |
				4  *--* 5 *--* 6 *--*  7 *
				   |      |      |      |
				   |      |      |      |
				0  *--* 1 *--* 2 *--*  3 *
			*/
			RenderUv2(renderInfo, uv2s, left1, top1);
			RenderUv2(renderInfo, uv2s, left2, top1);
			RenderUv2(renderInfo, uv2s, right1, top1);
			RenderUv2(renderInfo, uv2s, right2, top1);

			RenderUv2(renderInfo, uv2s, left1, top2);
			RenderUv2(renderInfo, uv2s, left2, top2);
			RenderUv2(renderInfo, uv2s, right1, top2);
			RenderUv2(renderInfo, uv2s, right2, top2);

			RenderUv2(renderInfo, uv2s, left1, bottom1);
			RenderUv2(renderInfo, uv2s, left2, bottom1);
			RenderUv2(renderInfo, uv2s, right1, bottom1);
			RenderUv2(renderInfo, uv2s, right2, bottom1);

			RenderUv2(renderInfo, uv2s, left1, bottom2);
			RenderUv2(renderInfo, uv2s, left2, bottom2);
			RenderUv2(renderInfo, uv2s, right1, bottom2);
			RenderUv2(renderInfo, uv2s, right2, bottom2);
		}

		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
		{
			// This is the index of the first of the sixteen vertices just appended. Each of the
			// nine quads lists (row+1,col), (row,col), (row,col+1), (row+1,col+1) relative to it.
			int triangleIndex = vertices.Count - 16;

			/* 
				12 *--* 13 *--* 14 *--* 15
				   |      |      |      |
				   |      |      |      |
				8  *--* 9 *--* 10*--* 11 *
				   |      |      |      |
				   |      |      |      |
				4  *--* 5 *--* 6 *--*  7 *
				   |      |      |      |
				   |      |      |      |
				0  *--* 1 *--* 2 *--*  3 *
			*/

			// Bottom-left
			quads.Add(triangleIndex + 4);
			quads.Add(triangleIndex + 0);
			quads.Add(triangleIndex + 1);
			quads.Add(triangleIndex + 5);

			// Bottom-center
			quads.Add(triangleIndex + 5);
			quads.Add(triangleIndex + 1);
			quads.Add(triangleIndex + 2);
			quads.Add(triangleIndex + 6);

			// Bottom-right
			quads.Add(triangleIndex + 6);
			quads.Add(triangleIndex + 2);
			quads.Add(triangleIndex + 3);
			quads.Add(triangleIndex + 7);

			// Middle-left
			quads.Add(triangleIndex + 8);
			quads.Add(triangleIndex + 4);
			quads.Add(triangleIndex + 5);
			quads.Add(triangleIndex + 9);

			// Middle-center
			quads.Add(triangleIndex + 9);
			quads.Add(triangleIndex + 5);
			quads.Add(triangleIndex + 6);
			quads.Add(triangleIndex + 10);

			// Middle-right
			quads.Add(triangleIndex + 10);
			quads.Add(triangleIndex + 6);
			quads.Add(triangleIndex + 7);
			quads.Add(triangleIndex + 11);

			// Top-left
			quads.Add(triangleIndex + 12);
			quads.Add(triangleIndex + 8);
			quads.Add(triangleIndex + 9);
			quads.Add(triangleIndex + 13);

			// Top-center
			quads.Add(triangleIndex + 13);
			quads.Add(triangleIndex + 9);
			quads.Add(triangleIndex + 10);
			quads.Add(triangleIndex + 14);

			// Top-right
			quads.Add(triangleIndex + 14);
			quads.Add(triangleIndex + 10);
			quads.Add(triangleIndex + 11);
			quads.Add(triangleIndex + 15);
		}
	}

	/// <summary>
	/// Render textured rectangle
	/// </summary>
	/// <param name="renderInfo"></param>
	/// <param name="alpha">Alpha value of the Avatar</param>
	/// <param name="z">Z coordinate of vertex</param>
	/// <param name="textureCoords">Texture coordinates of the image from atlas. Remember that (0,0) point is top left corner in regular space. But in UV space (0,0) is bottom left corner</param>
	void RenderTexturedRectangle(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
	{
		// Setup regular space (UI space) coordinates
		float x1 = renderInfo.RenderPosition.xMin;
		float x2 = renderInfo.RenderPosition.xMax;
		float y1 = renderInfo.RenderPosition.yMin;
		float y2 = renderInfo.RenderPosition.yMax;

		// When the image is smaller than the area, the rect is inset symmetrically to the image's
		// pixel size, rounded down. For example, width 100 and image width 60 give a 20-unit inset
		// per side. A larger image keeps the full rect.
		if (StretchMode == AgeImageStretchMode.CENTER)
		{
			// If image is smaller than drawing area, center it, then user will see actual image size.
			if (Image.width < renderInfo.RenderPosition.width)
			{
				x1 += (int)((renderInfo.RenderPosition.width - Image.width) * 0.5f);
				x2 -= (int)((renderInfo.RenderPosition.width - Image.width) * 0.5f);
			}
			if (Image.height < renderInfo.RenderPosition.height)
			{
				y1 += (int)((renderInfo.RenderPosition.height - Image.height) * 0.5f);
				y2 -= (int)((renderInfo.RenderPosition.height - Image.height) * 0.5f);
			}
		}
		else if (StretchMode == AgeImageStretchMode.PRESERVE_RATIO)
		{
			// Preserve-ratio keeps the full rect and crops UVs instead. A zero height on either
			// side falls back to a ratio of 1.
			float areaAspectRatio = 1.0f;
			if (renderInfo.RenderPosition.height != 0)
			{
				areaAspectRatio = renderInfo.RenderPosition.width / renderInfo.RenderPosition.height;
			}
			float imageAspectRatio = 1.0f;
			if (Image.height != 0)
			{
				imageAspectRatio = Image.width / (float)Image.height;
			}

			// Draw area is wider than image
			if (areaAspectRatio > imageAspectRatio)
			{
				// A wider area crops V so the image fills the width. For example, an area of
				// 200x100 (ratio 2) with a square image gives shrink 0.5*1*(1-0.5) = 0.25, so V
				// runs from 0.25 to 0.75.
				float shrink = 0.5f * (textureCoords.yMax - textureCoords.yMin) * (1.0f - imageAspectRatio / areaAspectRatio);
				textureCoords.yMax -= shrink;
				textureCoords.yMin += shrink;
			}
			else
			{
				// A taller or equal area crops U in the same way, using the inverse ratio.
				float shrink = 0.5f * (textureCoords.xMax - textureCoords.xMin) * (1.0f - areaAspectRatio / imageAspectRatio);
				textureCoords.xMax -= shrink;
				textureCoords.xMin += shrink;
			}

		}

		float u1 = textureCoords.xMin;
		float u2 = textureCoords.xMax;
		float v1 = textureCoords.yMin;
		float v2 = textureCoords.yMax;

		// Flip Y
		y1 = renderInfo.RenderArea.height + 1.0f - y1;
		// After the flip, y1 (UI top) holds the larger value, so (x1,y2) is the bottom-left corner
		// in mesh space.
		y2 = renderInfo.RenderArea.height + 1.0f - y2;

		List<Vector3> vertices = AgeMesh.VertexList;
		List<Color> colors = AgeMesh.ColorList;
		List<Vector2> uvs = AgeMesh.UvList;
		List<Vector2> uv2s = AgeMesh.Uv2List;
		List<int> quads = AgeMesh.QuadList;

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
			Vector2 uvCoords = Vector2.zero;

			// Corners go bottom-left, top-left, top-right, bottom-right, so unflipped UVs pair v1
			// (yMin) with the bottom. Flipping swaps v1 and v2.
			if (FlipVertical == false)
			{
				uvCoords.Set(u1, v1);
				uvs.Add(uvCoords);
				uvCoords.Set(u1, v2);
				uvs.Add(uvCoords);
				uvCoords.Set(u2, v2);
				uvs.Add(uvCoords);
				uvCoords.Set(u2, v1);
				uvs.Add(uvCoords);
			}
			else
			{
				uvCoords.Set(u1, v2);
				uvs.Add(uvCoords);
				uvCoords.Set(u1, v1);
				uvs.Add(uvCoords);
				uvCoords.Set(u2, v1);
				uvs.Add(uvCoords);
				uvCoords.Set(u2, v2);
				uvs.Add(uvCoords);
			}
		}

		// UVs are appended before vertices here, which is harmless because each channel has its
		// own list. Within a channel, though, entries must follow the same corner order.
		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
		{
			/*
				0 *--* 3
				  |    |
				  |    |
				1 *--* 2
			*/
			RenderVertex(renderInfo, vertices, x1, y2, z);
			RenderVertex(renderInfo, vertices, x1, y1, z);
			RenderVertex(renderInfo, vertices, x2, y1, z);
			RenderVertex(renderInfo, vertices, x2, y2, z);
		}

		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
		{
			/*
				0 *--* 3
				  |    |
				  |    |
				1 *--* 2
			*/
			RenderUv2(renderInfo, uv2s, x1, y2);
			RenderUv2(renderInfo, uv2s, x1, y1);
			RenderUv2(renderInfo, uv2s, x2, y1);
			RenderUv2(renderInfo, uv2s, x2, y2);
		}

		if ((AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
		{
			// This is the index of the four vertices appended just above, so structure has to be
			// built in the same pass as the vertices.
			int triangleIndex = vertices.Count - 4;
			/*
				0 *--* 3
				  |    |
				  |    |
				1 *--* 2
			*/
			quads.Add(triangleIndex);
			quads.Add(triangleIndex + 1);
			quads.Add(triangleIndex + 2);
			quads.Add(triangleIndex + 3);
		}
	}
	#endregion
}
