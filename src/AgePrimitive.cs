/*
 * Base for components that draw an element's mesh. It holds the element's tint and its AgeMesh and
 * marks that mesh dirty when the tint, position or image changes. It also gives subclasses helpers
 * that push vertices through the render matrix stack and map positions into clip-mask texture
 * coordinates. Modifiers reach it through the OnApplyColor message.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic basic component to be attached to objects that carry a buildable mesh.
/// </summary>
[RequireComponent(typeof(AgeTransform))]
[ExecuteInEditMode]
public class AgePrimitive : MonoBehaviour
{
	/// <summary>
	/// Assigned from outside through AgeMesh; while it is null, the dirty marks below are skipped.
	/// </summary>
	private AgeMesh ageMesh;
	private AgeTransform privateTransform;

	/// <summary>
	/// Serialized so that a tint set in the inspector is saved with the object.
	/// </summary>
	[SerializeField]
	private Color tintColor = Color.white;

	/// <summary>
	/// Copy of this object's AgeTransform, or its current AgeTransform if no copy available.
	/// </summary>
	///
	public AgeTransform AgeTransform
	{
		get => Application.isPlaying ? privateTransform : GetComponent<AgeTransform>();
		private set { }
	}

	/// <summary>
	/// The AgeMesh buildable for this component
	/// </summary>
	///
	public AgeMesh AgeMesh
	{
		get => ageMesh;
		set => ageMesh = value;
	}

	/// <summary>
	/// Tint color applied to the render, which multiplies the image color to create a solid color
	/// </summary>
	///
	public Color TintColor
	{
		get => tintColor;
		set
		{
			// Only a real change marks the colours dirty, so setting the same tint every frame
			// causes no rebuild.
			if (tintColor != value)
			{
				tintColor = value;

				if (AgeMesh != null)
				{
					AgeMesh.MarkDirtyColor();
				}
			}
		}
	}

	/// <summary>
	/// Called when this object's position is recomputed by its AgeTransform
	/// </summary>
	/// <param name="forceUpdate">If true, the component should recompute its position regardless of its ageMesh == null, in case the position changed before this was set.</param>
	///
	public virtual void OnPositionRecomputed(bool forceUpdate = false)
	{
		// Vertices are marked dirty only when a mesh exists.
		if (ageMesh != null)
		{
			ageMesh.MarkDirtyVertex();
		}
	}

	/// <summary>
	/// Called when this object's visibility is changed, generally by its AgeControl
	/// </summary>
	/// <param name="visible">New visible state</param>
	///
	public virtual void OnVisible(bool visible)
	{
	}

	/// <summary>
	/// Empty here; subclasses that draw override it.
	/// </summary>
	public virtual void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
	}

	/// <summary>
	/// Called by Unity at initialization
	/// </summary>
	protected virtual void Awake()
	{
		privateTransform = GetComponent<AgeTransform>();
	}

	/// <summary>
	/// Checks if the image of this component changed its image, e.g. AgePrimitiveImage.imageTexture, and marks its mesh
	/// as dirty above all if its possible to change the UVs instead, so it prevents rebuilds
	/// </summary>
	/// <param name="oldImage">The image before being assigned a new value</param>
	/// <param name="newImage">The new image to be assigned</param>
	///
	protected void CheckImageChange(Texture2D oldImage, Texture2D newImage)
	{
		// Adding or removing an image changes the mesh layout, so a full structure rebuild is
		// marked.
		if (oldImage == null || newImage == null)
		{
			if (AgeMesh != null)
			{
				AgeMesh.MarkDirtyStructure();
			}

			return;
		}

		// When both images are in the atlas nothing is marked here; when either is missing from
		// it, the structure is rebuilt. Without an atlas nothing is marked.
		var atlas = AgeTransform.AgeAtlas;
		if (atlas != null)
		{
			var oldInAtlas = atlas.TextureMap.ContainsKey(oldImage);
			var newInAtlas = atlas.TextureMap.ContainsKey(newImage);

			if (!oldInAtlas || !newInAtlas)
			{
				if (AgeMesh != null)
				{
					AgeMesh.MarkDirtyStructure();
				}
			}
		}
	}

	protected float FetchUMask(float x, AgeRenderInfo renderInfo)
	{
		// Maps x into the clip mask's texture range. Example: Clip.x 100, InvClipWidth 1/200,
		// ClipTexSpan 1, ClipTexOffset 0 and x 150 give 0.25.
		return (x - renderInfo.Clip.x) * renderInfo.InvClipWidth * renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
	}

	protected float FetchVMask(float y, AgeRenderInfo renderInfo)
	{
		// Same mapping for y, measured from the render area's height so that the axis is flipped.
		return (renderInfo.RenderArea.height + 1 - renderInfo.Clip.y - y) * renderInfo.InvClipHeight * renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
	}

	protected void RenderVertex(AgeRenderInfo renderInfo, List<Vector3> vertice, float sourceX, float sourceY, float sourceZ)
	{
		var targetVertex = new Vector3();
		targetVertex.x = sourceX;
		targetVertex.y = sourceY;
		targetVertex.z = sourceZ;

		// Without a local matrix the vertex is added as given.
		if (renderInfo.LocalMatrix)
		{
			// Multiplying the matrix stack
			for (var k = renderInfo.MatrixList.Count - 1; k >= 0; k--)
			{
				// Matrices apply from the last entry to the first, each as a 2D affine step with
				// column 2 as the translation; z is never changed.
				var matrix = renderInfo.MatrixList[k];

				targetVertex.x = matrix[0, 0] * sourceX + matrix[0, 1] * sourceY + matrix[0, 2];
				targetVertex.y = matrix[1, 0] * sourceX + matrix[1, 1] * sourceY + matrix[1, 2];

				// The inputs are updated only after both outputs are computed, so y is computed
				// from the x before this step.
				sourceX = targetVertex.x;
				sourceY = targetVertex.y;
			}
		}

		vertice.Add(targetVertex);
	}

	protected void RenderUv2(AgeRenderInfo renderInfo, List<Vector2> uv2s, float sourceX, float sourceY)
	{
		float targetX = sourceX;
		float targetY = sourceY;

		if (renderInfo.LocalMatrix)
		{
			// Multiplying the matrix stack
			for (var k = renderInfo.MatrixList.Count - 1; k >= 0; k--)
			{
				var matrix = renderInfo.MatrixList[k];

				targetX = matrix[0, 0] * sourceX + matrix[0, 1] * sourceY + matrix[0, 2];
				targetY = matrix[1, 0] * sourceX + matrix[1, 1] * sourceY + matrix[1, 2];

				sourceX = targetX;
				sourceY = targetY;
			}
		}

		// The transformed position is then expressed in clip-mask coordinates, so the second UV
		// set follows the same matrix stack as the vertices.
		var targetUv = new Vector2();
		targetUv.x = FetchUMask(targetX, renderInfo);
		targetUv.y = FetchVMask(targetY, renderInfo);
		uv2s.Add(targetUv);
	}

	// Generic callback from AgeModifierColor
	private void OnApplyColor(Color newColor)
	{
		// Goes through the TintColor setter so that the mesh colours are marked dirty.
		TintColor = newColor;
	}
}
