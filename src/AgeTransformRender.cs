/*
 * The render pass of the Age GUI tree. Render draws a visible element and then its visible
 * children, in order, each at its Position from its parent's render position. An element is
 * clipped to the clip rectangle it inherits, and its children to that clip and its own rectangle;
 * an OverrideClip element leaves its parent's clip and takes the whole render area instead. The
 * alpha multiplies down the tree and the depth adds up. A LocalMatrix element tilts and scales
 * its subtree about its centre by TiltAngle and UniformScale. StartNewMesh makes the element's
 * primitives begin a new mesh. The atlas builds send their message down the whole tree.
 *
 * A mesh is only rebuilt where it is marked dirty, and marks made while it is being built would be
 * lost, so the pass notes what changed since the last one and marks it for the next: an element
 * that is shown, hidden or newly drawn, or a primitive that starts drawing or draws into another
 * mesh, rebuilds the meshes of its renderer, unless the new mesh is itself being built; the mesh
 * a primitive left is rebuilt in its place (after a full rebuild it is gone and no longer drawn).
 * One whose alpha, place or matrix changed rebuilds the colours or vertices of its meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AgeTransform
{
	private static readonly Dictionary<AgeMesh, int> PendingMarks = new Dictionary<AgeMesh, int>();
	private static readonly HashSet<AgeMeshBuilder> PendingRebuilds = new HashSet<AgeMeshBuilder>();
	private static int renderDepth;

	private bool rendered;
	private float renderedAlpha;
	private Rect renderedPosition;
	private Matrix4x4 renderedMatrix;

	public void Render(AgeRenderInfo renderInfo, Vector2 offset, float alpha, float z, float zBias)
	{
		if (renderDepth == 0 && Application.isPlaying)
		{
			ApplyPendingMarks(renderInfo.MeshBuilder);
		}
		renderDepth++;
		try
		{
			RenderTree(renderInfo, offset, alpha, z, zBias);
		}
		finally
		{
			renderDepth--;
		}
	}

	private static void ApplyPendingMarks(AgeMeshBuilder meshBuilder)
	{
		if (PendingRebuilds.Remove(meshBuilder))
		{
			meshBuilder.NotifyStructureChange();
		}
		foreach (KeyValuePair<AgeMesh, int> mark in PendingMarks)
		{
			if ((mark.Value & AgeMesh.DirtyStructure) != 0)
			{
				mark.Key.MarkDirtyStructure();
			}
			if ((mark.Value & AgeMesh.DirtyColor) != 0)
			{
				mark.Key.MarkDirtyColor();
			}
			if ((mark.Value & AgeMesh.DirtyVertex) != 0)
			{
				mark.Key.MarkDirtyVertex();
			}
		}
		PendingMarks.Clear();
	}

	/// <summary>
	/// Notes the marks the primitive's mesh lacked in this pass, for the next one.
	/// </summary>
	private static void Defer(AgeRenderInfo renderInfo, AgePrimitive primitive, int marks)
	{
		if (primitive.AgeMesh == null || (marks & ~primitive.AgeMesh.DirtyFlags) == 0)
		{
			return;
		}
		if ((marks & AgeMesh.DirtyStructure) != 0)
		{
			PendingRebuilds.Add(renderInfo.MeshBuilder);
		}
		int pending;
		PendingMarks.TryGetValue(primitive.AgeMesh, out pending);
		PendingMarks[primitive.AgeMesh] = pending | marks;
	}

	/// <summary>
	/// The subtree drawn in the last pass is gone from this one: its meshes are rebuilt.
	/// </summary>
	private void Hide(AgeRenderInfo renderInfo)
	{
		if (!rendered)
		{
			return;
		}
		rendered = false;
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			Defer(renderInfo, primitive, AgeMesh.DirtyStructure);
		}
		GetChildren().ForEach(child => child.Hide(renderInfo));
	}

	private void RenderTree(AgeRenderInfo renderInfo, Vector2 offset, float alpha, float z, float zBias)
	{
		alpha *= Alpha;
		if (!Visible || alpha <= 0f || !gameObject.activeInHierarchy)
		{
			Hide(renderInfo);
			return;
		}
		Rect position = Position;
		Rect renderPosition = new Rect(offset.x + position.x, offset.y + position.y, position.width, position.height);
		Rect parentClip = renderInfo.Clip;
		Rect clip = OverrideClip ? renderInfo.RenderArea : parentClip;
		Rect childClip = Rect.MinMaxRect(Mathf.Max(clip.xMin, renderPosition.xMin), Mathf.Max(clip.yMin, renderPosition.yMin), Mathf.Min(clip.xMax, renderPosition.xMax), Mathf.Min(clip.yMax, renderPosition.yMax));
		childClip.width = Mathf.Max(0f, childClip.width);
		childClip.height = Mathf.Max(0f, childClip.height);
		if (LocalMatrix)
		{
			// A 2D affine step, its translation in column 2 as the primitives read it.
			Vector2 centre = new Vector2(renderPosition.center.x, renderInfo.RenderArea.height + 1f - renderPosition.center.y);
			float cos = Mathf.Cos(TiltAngle * Mathf.Deg2Rad) * UniformScale, sin = Mathf.Sin(TiltAngle * Mathf.Deg2Rad) * UniformScale;
			Matrix4x4 step = Matrix4x4.identity;
			step[0, 0] = cos;
			step[0, 1] = -sin;
			step[0, 2] = centre.x - (cos * centre.x) + (sin * centre.y);
			step[1, 0] = sin;
			step[1, 1] = cos;
			step[1, 2] = centre.y - (sin * centre.x) - (cos * centre.y);
			renderInfo.MatrixList.Add(step);
			renderInfo.LocalMatrix = true;
		}
		if (StartNewMesh && Application.isPlaying)
		{
			renderInfo.MeshBuilder.RequestNewMesh();
		}
		z += Z;
		if (!Application.isPlaying && AgeControl != null)
		{
			AgeControl.EditorRender(renderInfo, alpha, z, zBias);
		}
		Matrix4x4 matrix = Matrix4x4.identity;
		renderInfo.MatrixList.ForEach(each => matrix = matrix * each);
		int marks = (rendered ? 0 : AgeMesh.DirtyStructure) | (alpha != renderedAlpha ? AgeMesh.DirtyColor : 0) | (renderPosition != renderedPosition || matrix != renderedMatrix ? AgeMesh.DirtyVertex : 0);
		rendered = Application.isPlaying;
		renderedAlpha = alpha;
		renderedPosition = renderPosition;
		renderedMatrix = matrix;
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			if (primitive.enabled)
			{
				renderInfo.RenderPosition = renderPosition;
				renderInfo.Clip = clip;
				AgeMesh drawnMesh = primitive.AgeMesh;
				primitive.Render(renderInfo, alpha, z, zBias);
				if (Application.isPlaying)
				{
					Defer(renderInfo, primitive, drawnMesh == null || drawnMesh != primitive.AgeMesh ? marks | AgeMesh.DirtyStructure : marks);
					if (drawnMesh != null && drawnMesh != primitive.AgeMesh)
					{
						PendingMarks[drawnMesh] = AgeMesh.DirtyStructure;
					}
				}
			}
		}
		foreach (AgeTransform child in GetChildren())
		{
			renderInfo.Clip = childClip;
			child.Render(renderInfo, renderPosition.position, alpha, z, zBias);
		}
		if (LocalMatrix)
		{
			renderInfo.MatrixList.RemoveAt(renderInfo.MatrixList.Count - 1);
			renderInfo.LocalMatrix = renderInfo.MatrixList.Count > 0;
		}
		renderInfo.Clip = parentClip;
	}

	public void BuildAtlasImages(AgeAtlas atlas)
	{
		BroadcastMessage("OnBuildAtlasImages", atlas, SendMessageOptions.DontRequireReceiver);
	}

	public void BuildAtlasFonts(AgeAtlas atlas)
	{
		BroadcastMessage("OnBuildAtlasFonts", atlas, SendMessageOptions.DontRequireReceiver);
	}
}
