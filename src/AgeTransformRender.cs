/*
 * The render pass of the Age GUI tree. Render draws a visible element and then its visible
 * children, in order, each at its Position from its parent's render position. An element is
 * clipped to the clip rectangle it inherits and to its own rectangle, which its children inherit;
 * an OverrideClip element leaves its parent's clip and takes the whole render area instead. The
 * alpha multiplies down the tree and the depth adds up. A LocalMatrix element tilts and scales
 * its subtree about its centre by TiltAngle and UniformScale. StartNewMesh makes the element's
 * primitives begin a new mesh. The atlas builds send their message down the whole tree.
 */
using UnityEngine;

public partial class AgeTransform
{
	public void Render(AgeRenderInfo renderInfo, Vector2 offset, float alpha, float z, float zBias)
	{
		alpha *= Alpha;
		if (!Visible || alpha <= 0f || !gameObject.activeInHierarchy)
		{
			return;
		}
		Rect position = Position;
		Rect renderPosition = new Rect(offset.x + position.x, offset.y + position.y, position.width, position.height);
		Rect parentClip = renderInfo.Clip;
		Rect clip = OverrideClip ? renderInfo.RenderArea : parentClip;
		clip = Rect.MinMaxRect(Mathf.Max(clip.xMin, renderPosition.xMin), Mathf.Max(clip.yMin, renderPosition.yMin), Mathf.Min(clip.xMax, renderPosition.xMax), Mathf.Min(clip.yMax, renderPosition.yMax));
		clip.width = Mathf.Max(0f, clip.width);
		clip.height = Mathf.Max(0f, clip.height);
		if (LocalMatrix)
		{
			Vector3 centre = new Vector3(renderPosition.center.x, renderInfo.RenderArea.height + 1f - renderPosition.center.y, 0f);
			renderInfo.MatrixList.Add(Matrix4x4.TRS(centre, Quaternion.Euler(0f, 0f, TiltAngle), Vector3.one * UniformScale) * Matrix4x4.Translate(-centre));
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
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			if (primitive.enabled)
			{
				renderInfo.RenderPosition = renderPosition;
				renderInfo.Clip = clip;
				primitive.Render(renderInfo, alpha, z, zBias);
			}
		}
		foreach (AgeTransform child in GetChildren())
		{
			renderInfo.Clip = clip;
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
