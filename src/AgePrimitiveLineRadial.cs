/*
 * Draws a textured segment lying on a ray from the center of the render rect, between two radii
 * given as fractions of the rect's half width and half height, turned by Angle and widened by
 * Thickness. The angle and radius setters mark the mesh dirty, and the master events feed them.
 * RenderSpecific writes one quad in play mode, while RenderSpecificGL hands the same values to the
 * mesh builder in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLineRadial : AgePrimitiveLine 
{
	#region private
	[SerializeField]
	private float			privateAngle = 0.0f;
	/// <summary>
	/// Fractions of half the rect size: 1 reaches the rect edge, so the defaults span from 20% to
	/// 70% of the way out.
	/// </summary>
	[SerializeField]
	private float			privateMinRadius = 0.2f;
    [SerializeField]
	private float			privateMaxRadius = 0.7f;
	#endregion

	#region Properties

	public float Angle
	{
		get { return this.privateAngle; }

		set
		{
			if (this.privateAngle != value)
			{
				this.privateAngle = value;

				// Unlike the radius setters, an angle change also marks colors dirty.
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
		get { return this.privateMinRadius; }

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

	public float MaxRadius
	{
		get { return this.privateMaxRadius; }

		set
		{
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

	#endregion

	#region Age57 logic
	protected override void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
		Vector2	center;
		center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
		center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
		
		Vector2	minPoint;
		// Radii are taken per axis, so on a non-square rect the ends lie on ellipses. Width 200,
		// height 100 and MinRadius 0.2 give (20, 10), and MaxRadius 0.7 gives (70, 35).
		minPoint.x = this.MinRadius * 0.5f * renderInfo.RenderPosition.width;
		minPoint.y = this.MinRadius * 0.5f * renderInfo.RenderPosition.height;
		
		Vector2	maxPoint;
		maxPoint.x = this.MaxRadius * 0.5f * renderInfo.RenderPosition.width;
		maxPoint.y = this.MaxRadius * 0.5f * renderInfo.RenderPosition.height;

		Color	color = this.TintColor;

		center.y = renderInfo.RenderArea.height + 1 - center.y;	// On Inverse le repere en Y pour le suite
		
		// Geometry
		System.Collections.Generic.List<Vector3>	vertexList = this.AgeMesh.VertexList;
		System.Collections.Generic.List<Color>		colorList = this.AgeMesh.ColorList;
		System.Collections.Generic.List<Vector2>	uvList = this.AgeMesh.UvList;
		System.Collections.Generic.List<Vector2>	uv2List = this.AgeMesh.Uv2List;
		System.Collections.Generic.List<int>		quadList = this.AgeMesh.QuadList;

		// Colors
		if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
		{
			color.a = this.TintColor.a * alpha;
			colorList.Add(color);
			colorList.Add(color);
			colorList.Add(color);
			colorList.Add(color);
		}
		
		// Vertices
		if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
		{
			// 90 - Angle makes Angle 0 point along (0, 1) and Angle 90 along (1, 0) in the flipped
			// space. Each end is offset by Thickness along the perpendicular (-sin, cos), so the
			// quad is 2 × Thickness wide. With Angle 90 and the sizes above, the first corner is
			// about (center.x + 20, center.y + Thickness).
			float	angleRad = Mathf.Deg2Rad * (90.0f - this.Angle);
			float	cosAngle = Mathf.Cos(angleRad);
			float	sinAngle = Mathf.Sin(angleRad);
			float	px = center.x + minPoint.x * cosAngle - this.Thickness * sinAngle;
			float	py = center.y + minPoint.y * sinAngle + this.Thickness * cosAngle;

			this.RenderVertex(renderInfo, vertexList, px, py, z);
			
			px = center.x + maxPoint.x * cosAngle - this.Thickness * sinAngle;
		 	py = center.y + maxPoint.y * sinAngle + this.Thickness * cosAngle;
		 	
			this.RenderVertex(renderInfo, vertexList, px, py, z);

			px = center.x + maxPoint.x * cosAngle + this.Thickness * sinAngle;
			py = center.y + maxPoint.y * sinAngle - this.Thickness * cosAngle;
			
			this.RenderVertex(renderInfo, vertexList, px, py, z);

			px = center.x + minPoint.x * cosAngle + this.Thickness * sinAngle;
		 	py = center.y + minPoint.y * sinAngle - this.Thickness * cosAngle;
		 	
			this.RenderVertex(renderInfo, vertexList, px, py, z);
		}

		// Uvs
		if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
		{
			Vector2	uv = Vector2.zero;

			// U runs from the inner end (xMin) to the outer end (xMax) and V across the thickness.
			// Each is inset by texelOffset, which is zero for textures outside the atlas.
			uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMax - texelOffset);
			uvList.Add(uv);
			
			uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMax - texelOffset);
			uvList.Add(uv);
			
			uv.Set(textureCoords.xMax - texelOffset, textureCoords.yMin + texelOffset);
			uvList.Add(uv);
			
			uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMin + texelOffset);
			uvList.Add(uv);
		}

		// Uv2
		if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
		{
			// Repeats the corner computation so UV2 matches the positions even when only this
			// channel is dirty.
			float	angleRad = Mathf.Deg2Rad * (90.0f - this.Angle);
			float	cosAngle = Mathf.Cos(angleRad);
			float	sinAngle = Mathf.Sin(angleRad);
			float	px = center.x + minPoint.x * cosAngle - this.Thickness * sinAngle;
			float	py = center.y + minPoint.y * sinAngle + this.Thickness * cosAngle;

			this.RenderUv2(renderInfo, uv2List, px, py);
			
			px = center.x + maxPoint.x * cosAngle - this.Thickness * sinAngle;
		 	py = center.y + maxPoint.y * sinAngle + this.Thickness * cosAngle;
		 	
			this.RenderUv2(renderInfo, uv2List, px, py);

			px = center.x + maxPoint.x * cosAngle + this.Thickness * sinAngle;
			py = center.y + maxPoint.y * sinAngle - this.Thickness * cosAngle;
			
			this.RenderUv2(renderInfo, uv2List, px, py);

			px = center.x + minPoint.x * cosAngle + this.Thickness * sinAngle;
		 	py = center.y + minPoint.y * sinAngle - this.Thickness * cosAngle;
		 	
			this.RenderUv2(renderInfo, uv2List, px, py);
		}
		
		// Quads
		if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
		{
			// Indexes the four corners appended just above.
			int	startIndex = vertexList.Count - 4;
            quadList.Add(startIndex);
            quadList.Add(startIndex + 1);
            quadList.Add(startIndex + 2);
            quadList.Add(startIndex + 3);
		}
	}

	/// <summary>
	/// Passes the image size along with the line settings; Render only calls this when Image is
	/// set.
	/// </summary>
	protected override void RenderSpecificGL(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
	{
		renderInfo.MeshBuilder.RenderLineRadialGL(renderInfo,
			this.Angle,
			this.MinRadius,
			this.MaxRadius,
			this.Thickness,
			this.TintColor,
			alpha,
			z,
			textureCoords,
			this.Image.width,
			this.Image.height);
	}
	#endregion

	#region master events
	/// <summary>
	/// Both angle events write the single Angle, so whichever runs last decides the direction.
	/// </summary>
	private void OnApplyMaxAngle(float maxAngle)
	{
		this.Angle = maxAngle;
	}

	private void OnApplyMaxRadius(float maxRadius)
	{
		this.MaxRadius = maxRadius;
	}

	private void OnApplyMinAngle(float minAngle)
	{
		this.Angle = minAngle;	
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
	#endregion
}
