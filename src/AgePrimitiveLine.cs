/*
 * Base class for textured line primitives. It owns the image and thickness and marks the mesh
 * dirty when they change. In Render it picks the texture source and hands geometry to
 * RenderSpecific in play mode or RenderSpecificGL in the editor. Both are empty here, so this
 * class draws nothing by itself.
 */
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLine : AgePrimitive
{
	#region private
	[SerializeField]
	private Texture2D			image = null;
	[SerializeField]
	private float				privateThickness = 1.0f;
	#endregion

	#region Public properties
	public virtual Texture2D Image
	{
		get
		{
			return this.image;
		}

		set
		{
			if (this.image != value)
			{
				if (Application.isPlaying)
				{
					this.CheckImageChange(this.image, value);
				}

				// Gaining or losing an image changes the mesh structure, while swapping one image
				// for another only needs new UVs.
				bool changeGeometry = (this.image == null && value != null) || (this.image != null && value == null);
				this.image = value;

				if (this.AgeMesh != null)
				{
					if (changeGeometry)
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

	public float Thickness
	{
		get { return this.privateThickness; }

		set
		{
			if (this.privateThickness != value)
			{
				this.privateThickness = value;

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

	#region Age events
	private void OnBuildAtlasImages(AgeAtlas atlas)
	{
		if (this.Image != null)
		{
			atlas.AddTexture(this.Image, this.name);
		}
	}
	#endregion

	#region Age logic
	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		// Without an image nothing is drawn and no mesh is requested.
		if (this.Image != null)
		{
			if (Application.isPlaying)
			{
				// Atlas textures use the atlas material, their sub-rectangle and a texel offset
				// from the atlas width. Any other texture is registered as a dynamic texture and
				// mapped 0 to 1 with no offset. Geometry is rebuilt only when a dirty flag is set.
				bool textureFromAtlas = renderInfo.Atlas.TextureMap.ContainsKey(this.Image);
				if (textureFromAtlas)
				{
					this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
				}
				else
				{
					this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image), this);
				}
	
					if (this.AgeMesh.DirtyFlags != 0)
					{
						Rect textureCoords;
					
						if (textureFromAtlas)
						{
							textureCoords = renderInfo.Atlas.TextureMap[this.Image];
							this.RenderSpecific(renderInfo, alpha, -z, textureCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
						} 
						else
						{
							textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
							this.RenderSpecific(renderInfo, alpha, -z, textureCoords, 0.0f);
						}
					}
			}
			else
			{
				Rect textureCoords = Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f);
				renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image), null);
				this.RenderSpecificGL(renderInfo, alpha, -z, textureCoords);
			}
		}
	}

	protected virtual void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
	}

	protected virtual void RenderSpecificGL(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
	{
	}
	#endregion
}
