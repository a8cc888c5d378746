/*
 * Draws a textured ring segment between two angles as a strip of quads, either into a cached mesh
 * during play or immediately through the mesh builder's GL path in the editor. Property setters
 * mark only the mesh parts a change affects, and Render rebuilds nothing while the dirty flags are
 * clear. RenderArc fills the arc with visible quads and pads the rest with zero-size transparent
 * quads up to SegmentsPerRevolution, so the mesh layout changes only when SegmentsPerRevolution
 * does. The private OnApply methods take angle and radius values, and OnBuildAtlasImages registers
 * the image with an atlas.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveArc : AgePrimitive
{
	public Texture2D Image;

	[SerializeField]
	private float privateMinAngle;

	public bool ClockWise = true;

	[SerializeField]
	private int segmentsPerRevolution = 60;

	[SerializeField]
	private float privateMaxAngle = 45f;

	[SerializeField]
	private float privateRadius = 0.7f;

	[SerializeField]
	private float privateThickness = 0.7f;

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
				// Angle changes also mark colors dirty because they decide how many quads are
				// visible and which ones get alpha zero.
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyColor();
					base.AgeMesh.MarkDirtyVertex();
					base.AgeMesh.MarkDirtyUv();
					base.AgeMesh.MarkDirtyUv2();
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
			if (this.privateMaxAngle != value)
			{
				this.privateMaxAngle = value;
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyColor();
					base.AgeMesh.MarkDirtyVertex();
					base.AgeMesh.MarkDirtyUv();
					base.AgeMesh.MarkDirtyUv2();
				}
			}
		}
	}

	public float Radius
	{
		get
		{
			return this.privateRadius;
		}
		set
		{
			if (this.privateRadius != value)
			{
				this.privateRadius = value;
				// Radius moves vertices and their UVs but leaves the quad count and colors alone.
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyVertex();
					base.AgeMesh.MarkDirtyUv();
					base.AgeMesh.MarkDirtyUv2();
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
			if (this.segmentsPerRevolution != value)
			{
				this.segmentsPerRevolution = value;
				// The quad count depends on this value, so a structure rebuild is requested.
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyStructure();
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
		if (this.Image != null)
		{
			// Play mode writes into the batched mesh; outside play mode the arc is drawn
			// immediately on every call.
			if (Application.isPlaying)
			{
				bool inAtlas = renderInfo.Atlas.TextureMap.ContainsKey(this.Image);
				// Images in the atlas share the atlas material; other images get a material
				// registered for that single texture. CheckMaterialSwitch returns the mesh this
				// primitive writes into.
				if (inAtlas)
				{
					base.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
				}
				else
				{
					base.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), this);
				}
				// Nothing is rebuilt while no dirty flag is set.
				if (base.AgeMesh.DirtyFlags != 0)
				{
					Rect textureCoords;
					if (inAtlas)
					{
						textureCoords = renderInfo.Atlas.TextureMap[this.Image];
						// The offset from ComputeTexelOffset insets the first and last u of the
						// arc inside the image's atlas rectangle; a standalone texture uses the
						// full 0 to 1 range with no inset.
						this.RenderArc(renderInfo, alpha, -z, textureCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
					}
					else
					{
						textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
						this.RenderArc(renderInfo, alpha, -z, textureCoords, 0f);
					}
				}
			}
			else
			{
				Rect textureCoords2 = Rect.MinMaxRect(0f, 0f, 1f, 1f);
				renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image, null), null);
				// The GL path takes z as given, whereas the mesh path above passes it negated.
				renderInfo.MeshBuilder.RenderArcGL(renderInfo, this.MinAngle, this.MaxAngle, this.Radius, this.Thickness, this.SegmentsPerRevolution, this.TintColor, alpha, z, textureCoords2);
			}
		}
	}

	private void OnApplyMaxAngle(float maxAngle)
	{
		this.MaxAngle = maxAngle;
	}

	private void OnApplyMaxRadius(float maxRadius)
	{
		this.Radius = maxRadius;
	}

	private void OnApplyMinAngle(float minAngle)
	{
		this.MinAngle = minAngle;
	}

	private void OnApplyMinRadius(float minRadius)
	{
		this.Radius = minRadius;
	}

	private void OnBuildAtlasImages(AgeAtlas atlas)
	{
		if (this.Image != null)
		{
			atlas.AddTexture(this.Image, base.name);
		}
	}

	private void RenderArc(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
		Vector2 center;
		center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
		center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
		Vector2 innerRadius;
		// Radius is a fraction of half the render size and Thickness is added and subtracted in
		// absolute units, so the ring is 2 * Thickness wide: width 200, Radius 0.7 and Thickness
		// 0.7 give x radii 69.3 and 70.7. A non-square rectangle gives an elliptical ring.
		innerRadius.x = this.Radius * 0.5f * renderInfo.RenderPosition.width - this.Thickness;
		innerRadius.y = this.Radius * 0.5f * renderInfo.RenderPosition.height - this.Thickness;
		Vector2 outerRadius;
		outerRadius.x = this.Radius * 0.5f * renderInfo.RenderPosition.width + this.Thickness;
		outerRadius.y = this.Radius * 0.5f * renderInfo.RenderPosition.height + this.Thickness;
		// Repeat wraps the span into [0, 360): Min 350 and Max 10 give 20, while Min 0 and Max 360
		// give 0, which the next line turns into a full circle. Equal angles stay at 0 and give
		// one zero-width quad.
		float angleRange = Mathf.Repeat(this.MaxAngle - this.MinAngle, 360f);
		bool fullCircle = this.MaxAngle != this.MinAngle && Mathf.Repeat(this.MaxAngle - this.MinAngle, 360f) == 0f;
		if (fullCircle)
		{
			angleRange = 360f;
		}
		int segmentCount;
		if (fullCircle)
		{
			segmentCount = this.SegmentsPerRevolution;
		}
		else
		{
			// With 60 per revolution over 45 degrees this is 1 + 7 = 8 quads of 5.625 degrees; the
			// added 1 keeps at least one quad for very small spans.
			segmentCount = 1 + (int)(this.SegmentsPerRevolution * angleRange / 360f);
		}
		Color tintColor = this.TintColor;
		float angle;
		float segmentAngle = angleRange / segmentCount;
		// Mirrors y against the render area height, as the histogram does for its points.
		center.y = renderInfo.RenderArea.height + 1f - center.y;
		List<Vector3> vertexList = base.AgeMesh.VertexList;
		List<Color> colorList = base.AgeMesh.ColorList;
		List<Vector2> uvList = base.AgeMesh.UvList;
		List<Vector2> uv2List = base.AgeMesh.Uv2List;
		List<int> quadList = base.AgeMesh.QuadList;
		for (int i = 0; i < segmentCount; i++)
		{
			// Each list is appended only when its own flag is set, so the lists are rebuilt
			// independently of one another.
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
				// Subtracting from 90 swaps the axes, so with the flipped y 0 degrees lies on +y
				// and 90 degrees on +x.
				angle = Mathf.Deg2Rad * (90f - (this.MinAngle + i * segmentAngle));
				float x = center.x + innerRadius.x * Mathf.Cos(angle);
				float y = center.y + innerRadius.y * Mathf.Sin(angle);
				// Vertices go inner start, outer start, outer end, inner end; the UVs and UV2s
				// below follow the same order.
				base.RenderVertex(renderInfo, vertexList, x, y, z);
				x = center.x + outerRadius.x * Mathf.Cos(angle);
				y = center.y + outerRadius.y * Mathf.Sin(angle);
				base.RenderVertex(renderInfo, vertexList, x, y, z);
				angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i + 1) * segmentAngle));
				x = center.x + outerRadius.x * Mathf.Cos(angle);
				y = center.y + outerRadius.y * Mathf.Sin(angle);
				base.RenderVertex(renderInfo, vertexList, x, y, z);
				x = center.x + innerRadius.x * Mathf.Cos(angle);
				y = center.y + innerRadius.y * Mathf.Sin(angle);
				base.RenderVertex(renderInfo, vertexList, x, y, z);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
			{
				Vector2 uv = Vector2.zero;
				// u runs across the arc from xMin to xMax in equal steps per quad, with only the
				// first and last edges inset by the texel offset; v is yMin on the inner edge and
				// yMax on the outer.
				if (i == 0)
				{
					uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMin);
					uvList.Add(uv);
					uv.Set(textureCoords.xMin + texelOffset, textureCoords.yMax);
					uvList.Add(uv);
				}
				else
				{
					uv.Set(textureCoords.xMin + textureCoords.width * i / segmentCount, textureCoords.yMin);
					uvList.Add(uv);
					uv.Set(textureCoords.xMin + textureCoords.width * i / segmentCount, textureCoords.yMax);
					uvList.Add(uv);
				}
				if (i == segmentCount - 1)
				{
					uv.Set(textureCoords.xMin + (textureCoords.width - texelOffset), textureCoords.yMax);
					uvList.Add(uv);
					uv.Set(textureCoords.xMin + (textureCoords.width - texelOffset), textureCoords.yMin);
					uvList.Add(uv);
				}
				else
				{
					uv.Set(textureCoords.xMin + textureCoords.width * (i + 1) / segmentCount, textureCoords.yMax);
					uvList.Add(uv);
					uv.Set(textureCoords.xMin + textureCoords.width * (i + 1) / segmentCount, textureCoords.yMin);
					uvList.Add(uv);
				}
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
			{
				angle = Mathf.Deg2Rad * (90f - (this.MinAngle + i * segmentAngle));
				float x = center.x + innerRadius.x * Mathf.Cos(angle);
				float y = center.y + innerRadius.y * Mathf.Sin(angle);
				base.RenderUv2(renderInfo, uv2List, x, y);
				x = center.x + outerRadius.x * Mathf.Cos(angle);
				y = center.y + outerRadius.y * Mathf.Sin(angle);
				base.RenderUv2(renderInfo, uv2List, x, y);
				angle = Mathf.Deg2Rad * (90f - (this.MinAngle + (i + 1) * segmentAngle));
				x = center.x + outerRadius.x * Mathf.Cos(angle);
				y = center.y + outerRadius.y * Mathf.Sin(angle);
				base.RenderUv2(renderInfo, uv2List, x, y);
				x = center.x + innerRadius.x * Mathf.Cos(angle);
				y = center.y + innerRadius.y * Mathf.Sin(angle);
				base.RenderUv2(renderInfo, uv2List, x, y);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
			{
				// Indexes the four vertices appended just above, so it is only right when the
				// vertex block ran in the same pass.
				int firstVertex = vertexList.Count - 4;
				quadList.Add(firstVertex);
				quadList.Add(firstVertex + 1);
				quadList.Add(firstVertex + 2);
				quadList.Add(firstVertex + 3);
			}
		}
		// Quads past the arc are zero-size and fully transparent; they fill the mesh up to
		// SegmentsPerRevolution quads so its layout does not depend on the angles.
		tintColor.a = 0f;
		for (int j = segmentCount; j < this.SegmentsPerRevolution; j++)
		{
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
			{
				colorList.Add(tintColor);
				colorList.Add(tintColor);
				colorList.Add(tintColor);
				colorList.Add(tintColor);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
			{
				Vector3 emptyVertex = Vector3.zero;
				vertexList.Add(emptyVertex);
				vertexList.Add(emptyVertex);
				vertexList.Add(emptyVertex);
				vertexList.Add(emptyVertex);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
			{
				Vector2 emptyUv = Vector2.zero;
				uvList.Add(emptyUv);
				uvList.Add(emptyUv);
				uvList.Add(emptyUv);
				uvList.Add(emptyUv);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
			{
				Vector2 emptyUv2 = Vector2.zero;
				uv2List.Add(emptyUv2);
				uv2List.Add(emptyUv2);
				uv2List.Add(emptyUv2);
				uv2List.Add(emptyUv2);
			}
			if ((base.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
			{
				int firstVertex = vertexList.Count - 4;
				quadList.Add(firstVertex);
				quadList.Add(firstVertex + 1);
				quadList.Add(firstVertex + 2);
				quadList.Add(firstVertex + 3);
			}
		}
	}
}
