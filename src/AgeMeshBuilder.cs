/*
 * Draws textured UI primitives (nine-slice panels, stretched images, lines, radial sectors, arcs,
 * histograms and glyph text) as quads through Unity's immediate-mode GL API. Output has two paths.
 * Outside play mode, BeginGL/EndGL open a raw GL.QUADS batch. In play mode, BeginMesh/EndMesh walk
 * a reused pool of AgeMesh objects, one per material batch. CheckMaterialSwitch sits between each
 * primitive and the active batch: it closes and reopens the batch when the material changes or
 * RequestNewMesh was called. Every vertex goes through RenderVertexGL, which flips y, applies the
 * render info's matrix stack and writes a second UV set that samples ClipImage as a clip mask. A
 * second cache maps each texture to one cloned material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using Cyrotor;
using String = System.String;

public class AgeMeshBuilder : MonoBehaviour
{
	/// <summary>
	/// Exposes the live pool list, so callers see meshes being added, cleared or disposed by this
	/// builder.
	/// </summary>
	public List<AgeMesh> MeshList
	{
		get { return meshList; }
		private set { }
	}
    #region SHADERS

    /// <summary>
    /// Template that RegisterDynamicTexture clones when the caller passes no material of its own.
    /// </summary>
    public Material DynamicMaterialModel;
	/// <summary>
	/// Inset, in ClipImage pixels, that Init turns into ClipTexOffset and ClipTexSpan so mask
	/// lookups stay off the texture's outer pixels.
	/// </summary>
	public float ClipImageBorderPixels = 1;
	
	/// <summary>
	/// High-water mark of meshes drawn in one pass; EndMesh only ever raises it.
	/// </summary>
	public int MaxRenderCount;
	/// <summary>
	/// Live count of cached dynamic materials; MaxDynamicMaterialCount keeps its highest value.
	/// </summary>
	public int DynamicMaterialCount;
	public int MaxDynamicMaterialCount;
	/// <summary>
	/// In play mode, makes each mesh record the primitives that wrote into it in its
	/// DebugPrimitivesList.
	/// </summary>
	public bool DebugMode;

	/// <summary>
	/// Scratch buffers reused by RenderTextGL: colorFormat holds one 8-character color token and
	/// cleanLine holds the line being measured.
	/// </summary>
	StringBuilder colorFormat = new StringBuilder(8);
	StringBuilder cleanLine = new StringBuilder(512);
	
	/// <summary>
	/// One cloned material per texture, built on first request and destroyed only through the
	/// Release methods.
	/// </summary>
	private Dictionary<Texture, Material> dynamicMaterials;
	
	/// <summary>
	/// Pool of meshes reused across passes, indexed by currentMeshNumber; Init sets the index to -1
	/// to mean no mesh has been opened in this pass.
	/// </summary>
	private List<AgeMesh> meshList;
	private Material currentMaterial;
	private int currentMeshNumber;
	
	/// <summary>
	/// Editor path: makes material the current one if given, then opens a quad batch that must be
	/// closed by EndGL. A null material keeps whatever pass was set before.
	/// </summary>
	public void BeginGL(Material material)
	{
		if (material != null)	
		{
			currentMaterial = material;
			currentMaterial.SetPass(0);
		}
		
		GL.Begin(GL.QUADS);
	}
	
	/// <summary>
	/// Play-mode path: selects or creates the pool entry at currentMeshNumber and starts rebuilding
	/// it only if it is dirty. Clean meshes are reused as they are and only redrawn by EndMesh.
	/// </summary>
	public void BeginMesh(Material material)
	{
		// Clearing the request here means one RequestNewMesh call causes exactly one batch break.
		newMeshRequested = false;

        if (material != null)
        {
			currentMaterial = material;
            currentMaterial.SetPass(0);
		}
        
        // Make new AgeMesh if needed
		if (currentMeshNumber >= meshList.Count)
		{
			if (meshList.Count == meshList.Capacity)
			{
				meshList.Capacity *= 2;
			}

			AgeMesh newMesh = new AgeMesh();
			meshList.Add(newMesh);
		}

		// The debug list is rebuilt every pass because CheckMaterialSwitch appends to it for each
		// primitive.
		if (DebugMode)
		{
			meshList[currentMeshNumber].DebugPrimitivesList.Clear();
		}
        // Build if Mesh is dirty
        if (meshList[currentMeshNumber].DirtyFlags != 0)
        {
            meshList[currentMeshNumber].BeginBuilding();
        }
	}
	
	/// <summary>
	/// Called by each primitive before it emits vertices. Returns the mesh now being filled in play
	/// mode, and null in the editor.
	/// </summary>
	public AgeMesh CheckMaterialSwitch(Material material, AgePrimitive callingPrimitive = null)
	{
        // First primitive of a play-mode pass (Init left the index at -1): opens mesh 0 and
        // records the material, so the switch test below only breaks the batch if a new mesh was
        // requested.
        if (Application.isPlaying && currentMeshNumber == -1)
        {
            currentMeshNumber = 0;
            BeginMesh(material);
            currentMaterial = material;
        }

		if (currentMaterial != null)
		{
			// Reference comparison on materials, so two distinct material objects always split the
			// batch. Each split costs one extra mesh in play mode.
			if (currentMaterial != material || newMeshRequested)
			{
                // Only Use EndGL with Editor Update method
				if (!Application.isPlaying)
				{
					EndGL();
					BeginGL(material);
				}
                else
                {
                    EndMesh();
                    BeginMesh(material);
                }
			}
		}
        else if (material != null)
		{
			currentMaterial = material;
			currentMaterial.SetPass(0);
		}

		if (Application.isPlaying && DebugMode)
		{
			meshList[currentMeshNumber].DebugPrimitivesList.Add(callingPrimitive);
		}

        // Callers must handle the null returned outside play mode.
        return Application.isPlaying ? meshList[currentMeshNumber] : null;
	}
	
	public void EndGL()
	{
		GL.End();
	}

    /// <summary>
    /// Finishes and draws the current mesh, then moves the pool index to the next entry. In play
    /// mode it does nothing if no mesh was opened this pass.
    /// </summary>
    public void EndMesh()
    {
        if (Application.isPlaying && currentMeshNumber == -1)
		{
			return;
		}
        
        // Only "Build" if is dirty.
        if (meshList[currentMeshNumber].DirtyFlags != 0)
        {
            meshList[currentMeshNumber].EndBuilding();
        }
        
        meshList[currentMeshNumber].Draw();

		// After the increment, currentMeshNumber equals the number of meshes drawn so far, which
		// is the value the high-water mark is compared against.
		currentMeshNumber++;
		if (currentMeshNumber > MaxRenderCount)
        {
            MaxRenderCount = currentMeshNumber;
        }
    }
	
	/// <summary>
	/// Set by RequestNewMesh and read by CheckMaterialSwitch to force a batch break even when the
	/// material is unchanged.
	/// </summary>
	bool newMeshRequested;
	public void RequestNewMesh()
	{
		newMeshRequested = true;
	}
    
    #endregion

	/// <summary>
	/// Mask UV mapping derived by Init. For example, with ClipImageBorderPixels = 1 and a
	/// 64-pixel-wide ClipImage, ClipTexOffset = 1/64 = 0.015625 and ClipTexSpan = 1 - 2/64 =
	/// 0.96875.
	/// </summary>
	public float ClipTexOffset;
	public float ClipTexSpan;
	
    /// <summary>
    /// Prepares a render pass and must run before the first primitive. In the editor it empties the
    /// material cache; in play mode it resets the pool index. Both paths read ClipImage.width, so
    /// ClipImage must be assigned.
    /// </summary>
    public void Init()
    {
		// The editor path destroys every cached material on each Init, so editor draws rebuild
		// them on demand.
		if (!Application.isPlaying)
		{
			if (dynamicMaterials == null)
			{
				dynamicMaterials = new Dictionary<Texture, Material>();
			}
			ReleaseAllDynamicTextures();
		}
		else
		{
			bool bClean = true;
			
			// If any mesh reports a structural change, the whole pool is dropped rather than only
			// that mesh.
			for (int i=0; i<meshList.Count; i++)
			{
				if ((meshList[i].DirtyFlags & AgeMesh.DirtyStructure) != 0)
				{
					bClean = false;
					break;
				}
			}
			
			if (!bClean)
			{
				NotifyStructureChange();
			}

			// -1 tells CheckMaterialSwitch and EndMesh that no mesh has been opened yet in this
			// pass.
			currentMeshNumber = -1;
			newMeshRequested = false;
		}
        
		// ClipImageBorderPixels is a float, so these divisions are floating point even though
		// width is an int.
		ClipTexOffset = ClipImageBorderPixels / ClipImage.width;
		ClipTexSpan = 1.0f - (2 * ClipImageBorderPixels) / ClipImage.width;
	}

	/// <summary>
	/// Disposes and forgets every pooled mesh; BeginMesh then creates new ones on demand in the
	/// next pass.
	/// </summary>
	public void NotifyStructureChange()
	{
		if (meshList.Count > 0)
		{
			for (int i=0; i<meshList.Count; i++)
			{
				meshList[i].Dispose();
			}
			meshList.Clear();
		}
	}
	
	/// <summary>
	/// Returns the one material tied to texture, creating it on first use. On later calls the
	/// material argument is ignored and the first registration's clone is returned.
	/// </summary>
	public Material RegisterDynamicTexture(Texture texture, Material material = null)
	{
		if (dynamicMaterials.ContainsKey(texture))
		{
			Material existingMaterial = dynamicMaterials[texture];
			
			return existingMaterial;
		}
		
		// The clone copies the base material's shader and properties; only its name and main
		// texture are changed.
		Material baseMaterial = material != null ? material : DynamicMaterialModel;
		Material newMaterial = new Material(baseMaterial);
		newMaterial.name = String.Format("Dynamic_{0}_{1}", baseMaterial.name, texture.name);

		newMaterial.mainTexture = texture;
		dynamicMaterials.Add(texture, newMaterial);
		
		// Counts only new entries, because the cached path above returns early.
		DynamicMaterialCount++;
		if (DynamicMaterialCount > MaxDynamicMaterialCount)
		{
			MaxDynamicMaterialCount = DynamicMaterialCount;
		}
		
		return newMaterial;
	} 

	/// <summary>
	/// Unknown textures are ignored. Destroy defers the material's removal until the end of the
	/// frame while the cache entry is removed at once.
	/// </summary>
	public void ReleaseDynamicTexture(Texture texture)
	{
		if (dynamicMaterials.ContainsKey(texture))
		{
			Destroy(dynamicMaterials[texture]);
			dynamicMaterials.Remove(texture);
			DynamicMaterialCount--;
		}
	}
	
	/// <summary>
	/// Empties the cache and resets the live count; MaxDynamicMaterialCount is left as it was.
	/// </summary>
	public void ReleaseAllDynamicTextures()
	{
		foreach (Material dynamicMaterial in dynamicMaterials.Values)
		{
			// Unity does not allow Destroy in edit mode, so the editor path uses DestroyImmediate.
			if (Application.isPlaying)
			{
				Destroy(dynamicMaterial);
			}
			else
			{
				DestroyImmediate(dynamicMaterial);
			}
		}
		dynamicMaterials.Clear();
		DynamicMaterialCount = 0;
	}

	/// <summary>
	/// Mask texture sampled through the second UV set written by RenderVertexGL; its width also
	/// feeds the inset computed in Init.
	/// </summary>
	public Texture2D ClipImage;

    /// <summary>
    /// Creates both collections before any Init or draw call. The pool starts with room for 32
    /// meshes.
    /// </summary>
    protected virtual void Awake()
	{
		dynamicMaterials = new Dictionary<Texture, Material>();
		meshList = new List<AgeMesh>();
		// BeginMesh doubles this capacity each time the pool is full.
		meshList.Capacity = 32;
    }

    #region RAW_RENDERING

	/// <summary>
	/// Scratch outputs filled by font.GetCharInfo for each glyph in RenderTextGL and shared between
	/// calls.
	/// </summary>
	private Vector2 offset;
	private Vector2 dimension;
	private Rect textureCoordinates;
	private float advance;

    /// <summary>
    /// Draws a nine-slice image as 9 quads (36 vertices): the corners keep their pixel size and the
    /// edges and centre stretch. The border is in pixels and is turned into UV with the texture
    /// size.
    /// </summary>
    public void RenderSlicedTexturedRectangleGL(AgeRenderInfo renderInfo, Color tintColor, RectOffset border,
                                                float alpha, float z, Rect textureCoords, float textureWidth,
                                                float textureHeight)
    {
        float minX = renderInfo.RenderPosition.xMin;
        float maxX = renderInfo.RenderPosition.xMax;
        float minY = renderInfo.RenderPosition.yMin;
        float maxY = renderInfo.RenderPosition.yMax;

        float minU = textureCoords.xMin;
        float maxU = textureCoords.xMax;
        // V is taken from yMax for the top and yMin for the bottom, so inner V values move
        // opposite to the inner y positions.
        float minV = textureCoords.yMax;
        float maxV = textureCoords.yMin;

        float minXi = minX + border.left;
        float maxXi = maxX - border.right;
        float minYi = minY + border.top;
        float maxYi = maxY - border.bottom;

        // Converts pixel borders to UV. For example, border.left = 4 on a 64-pixel texture moves
        // minUi in by 0.0625.
        float minUi = minU + border.left / textureWidth;
        float maxUi = maxU - border.right / textureWidth;
        float minVi = minV - border.top / textureHeight;
        float maxVi = maxV + border.bottom / textureHeight;

        // Converts top-down positions to the bottom-up GL space: y becomes RenderArea.height + 1 -
        // y. This is done after the insets, so the borders are applied in top-down terms.
        minY = renderInfo.RenderArea.height + 1 - minY;
        maxY = renderInfo.RenderArea.height + 1 - maxY;
        minYi = renderInfo.RenderArea.height + 1 - minYi;
        maxYi = renderInfo.RenderArea.height + 1 - maxYi;

        // Set tint and alpha values
        Color localColor = tintColor;
        // Alpha scales only the tint's alpha; GL.Color then applies to every vertex emitted until
        // the next color change.
        localColor.a *= alpha;
        GL.Color(localColor);
		
		// Row 1
		RenderVertexGL(renderInfo, minX, minYi, z, minU, minVi);
		RenderVertexGL(renderInfo, minX, minY, z, minU, minV);
		RenderVertexGL(renderInfo, minXi, minY, z, minUi, minV);
		RenderVertexGL(renderInfo, minXi, minYi, z, minUi, minVi);
		
		RenderVertexGL(renderInfo, minXi, minYi, z, minUi, minVi);
		RenderVertexGL(renderInfo, minXi, minY, z, minUi, minV);
		RenderVertexGL(renderInfo, maxXi, minY, z, maxUi, minV);
		RenderVertexGL(renderInfo, maxXi, minYi, z, maxUi, minVi);
		
		RenderVertexGL(renderInfo, maxXi, minYi, z, maxUi, minVi);
		RenderVertexGL(renderInfo, maxXi, minY, z, maxUi, minV);
		RenderVertexGL(renderInfo, maxX, minY, z, maxU, minV);
		RenderVertexGL(renderInfo, maxX, minYi, z, maxU, minVi);
		
		// Row 2
		RenderVertexGL(renderInfo, minX, maxYi, z, minU, maxVi);
		RenderVertexGL(renderInfo, minX, minYi, z, minU, minVi);
		RenderVertexGL(renderInfo, minXi, minYi, z, minUi, minVi);
		RenderVertexGL(renderInfo, minXi, maxYi, z, minUi, maxVi);
		
		RenderVertexGL(renderInfo, minXi, maxYi, z, minUi, maxVi);
		RenderVertexGL(renderInfo, minXi, minYi, z, minUi, minVi);
		RenderVertexGL(renderInfo, maxXi, minYi, z, maxUi, minVi);
		RenderVertexGL(renderInfo, maxXi, maxYi, z, maxUi, maxVi);
		
		RenderVertexGL(renderInfo, maxXi, maxYi, z, maxUi, maxVi);
		RenderVertexGL(renderInfo, maxXi, minYi, z, maxUi, minVi);
		RenderVertexGL(renderInfo, maxX, minYi, z, maxU, minVi);
		RenderVertexGL(renderInfo, maxX, maxYi, z, maxU, maxVi);
		
		// Row 3
		RenderVertexGL(renderInfo, minX, maxY, z, minU, maxV);
		RenderVertexGL(renderInfo, minX, maxYi, z, minU, maxVi);
		RenderVertexGL(renderInfo, minXi, maxYi, z, minUi, maxVi);
		RenderVertexGL(renderInfo, minXi, maxY, z, minUi, maxV);
		
		RenderVertexGL(renderInfo, minXi, maxY, z, minUi, maxV);
		RenderVertexGL(renderInfo, minXi, maxYi, z, minUi, maxVi);
		RenderVertexGL(renderInfo, maxXi, maxYi, z, maxUi, maxVi);
		RenderVertexGL(renderInfo, maxXi, maxY, z, maxUi, maxV);
		
		RenderVertexGL(renderInfo, maxXi, maxY, z, maxUi, maxV);
		RenderVertexGL(renderInfo, maxXi, maxYi, z, maxUi, maxVi);
		RenderVertexGL(renderInfo, maxX, maxYi, z, maxU, maxVi);
		RenderVertexGL(renderInfo, maxX, maxY, z, maxU, maxV);
    }

	/// <summary>
	/// Draws one quad for an image. AUTO centres a smaller texture at its own size; PRESERVE_RATIO
	/// crops the UV rect so the aspect ratio fits; other modes stretch it to fill. flipImage swaps
	/// the V values.
	/// </summary>
	public void RenderTexturedRectangleGL(AgeRenderInfo renderInfo, Color tintColor, AgeImageStretchMode stretchMode,
                                          float alpha, float z, Rect textureCoords, float textureWidth, float textureHeight, bool flipImage)
	{
        float minX = renderInfo.RenderPosition.xMin;
        float maxX = renderInfo.RenderPosition.xMax;
        float minY = renderInfo.RenderPosition.yMin;
        float maxY = renderInfo.RenderPosition.yMax;

        // If stretchMode is auto, adjust texture aspect ratio to container aspect ratio
        if (stretchMode == AgeImageStretchMode.AUTO)
		{
			// AUTO only shrinks the quad on an axis where the texture is smaller. For example, a
			// 100-wide area and a 60-wide texture give an inset of (int)(40 * 0.5) = 20 on each
			// side.
			if (textureWidth < renderInfo.RenderPosition.width)
			{
				minX += (int)((renderInfo.RenderPosition.width - textureWidth) * 0.5f);
				maxX -= (int)((renderInfo.RenderPosition.width - textureWidth) * 0.5f);
			}
			if (textureHeight < renderInfo.RenderPosition.height)
			{
				minY += (int)((renderInfo.RenderPosition.height - textureHeight) * 0.5f);
				maxY -= (int)((renderInfo.RenderPosition.height - textureHeight) * 0.5f);
			}
		}
        else if (stretchMode == AgeImageStretchMode.PRESERVE_RATIO)
        {
            float widget_aspect = 1;
            if (renderInfo.RenderPosition.height != 0)
                widget_aspect = renderInfo.RenderPosition.width / renderInfo.RenderPosition.height;
            float tex_aspect = 1;
            if (textureHeight != 0)
                tex_aspect = textureWidth / textureHeight;

            // Crops UVs rather than shrinking the quad, so the area is filled. For example, an
            // area of 200x100 (aspect 2) and a square texture (aspect 1) give tileSpan = (1 - 0.5)
            // * 0.5 * 1 = 0.25 when the V range is 1, so V runs 0.25 to 0.75.
            if (widget_aspect > tex_aspect)
            {
                // Widget is wider
                float tileSpan = (1 - tex_aspect / widget_aspect) * 0.5f * (textureCoords.yMax - textureCoords.yMin);
                textureCoords.yMax -= tileSpan;
                textureCoords.yMin += tileSpan;
            }
            else
            {
                // Taller or equal-aspect area: the same crop applied to the U range instead.
                float tileSpan = (1 - widget_aspect / tex_aspect) * 0.5f * (textureCoords.xMax - textureCoords.xMin);
                textureCoords.xMax -= tileSpan;
                textureCoords.xMin += tileSpan;
            }
        }

        // Flip happens after the AUTO insets, which are measured in top-down space.
        minY = renderInfo.RenderArea.height + 1 - minY;
        maxY = renderInfo.RenderArea.height + 1 - maxY;

        // Set tint and alpha values
        Color localColor = tintColor;
        localColor.a *= alpha;
        GL.Color(localColor);

        // Vertices go bottom-left, top-left, top-right, bottom-right; flipped mode swaps yMin and
        // yMax, mirroring the image vertically.
        if(!flipImage)
        {
		    RenderVertexGL(renderInfo, minX, maxY, z, textureCoords.xMin, textureCoords.yMin);
		    RenderVertexGL(renderInfo, minX, minY, z, textureCoords.xMin, textureCoords.yMax);
		    RenderVertexGL(renderInfo, maxX, minY, z, textureCoords.xMax, textureCoords.yMax);
		    RenderVertexGL(renderInfo, maxX, maxY, z, textureCoords.xMax, textureCoords.yMin);
        }
        else
        {
		    RenderVertexGL(renderInfo, minX, maxY, z, textureCoords.xMin, textureCoords.yMax);
		    RenderVertexGL(renderInfo, minX, minY, z, textureCoords.xMin, textureCoords.yMin);
		    RenderVertexGL(renderInfo, maxX, minY, z, textureCoords.xMax, textureCoords.yMin);
		    RenderVertexGL(renderInfo, maxX, maxY, z, textureCoords.xMax, textureCoords.yMax);
        }
    }
   
   // Render line with minX and minY defined as origin minus or plus (orthogonal vector * thickness * 0.5f)
    public void RenderLineGL(AgeRenderInfo renderInfo, float z, Vector2 origin, Vector2 destination, float thickness, 
                             Rect textureCoords, Color localColor, float localAlpha)
    {
        // Both endpoints are flipped to GL space before the direction is taken, so the
        // perpendicular below is computed in GL space.
        destination.y = renderInfo.RenderArea.height + 1 - destination.y;
        origin.y = renderInfo.RenderArea.height + 1 - origin.y;

		Color localColor2;

        // If origin equals destination, Normalize leaves a zero vector and the quad collapses to a
        // point.
        Vector2 v = destination - origin;
        v.Normalize();

        // Rotates the unit direction by 90 degrees to (-y, x) and scales it by the full thickness,
        // so the quad is 2 * thickness wide.
        float tempX = v.x;
        v.x = -v.y * thickness;
        v.y = tempX * thickness;

		localColor2 = localColor;
        localColor2.a *= localAlpha;
        GL.Color(localColor2);

		// U runs from origin to destination and V across the width of the line.
		RenderVertexGL(renderInfo, origin.x - v.x, origin.y - v.y, z, textureCoords.xMin, textureCoords.yMin);
        RenderVertexGL(renderInfo, origin.x + v.x, origin.y + v.y, z, textureCoords.xMin, textureCoords.yMax);
		RenderVertexGL(renderInfo, destination.x + v.x, destination.y + v.y, z, textureCoords.xMax, textureCoords.yMax);
		RenderVertexGL(renderInfo, destination.x - v.x, destination.y - v.y, z, textureCoords.xMax, textureCoords.yMin);
    }


    /// <summary>
    /// Draws one thick spoke from minRadius to maxRadius at an angle about the centre of the area.
    /// The radii are fractions of half the width and half the height, so 1 reaches the edge and the
    /// spoke follows an ellipse in a non-square area.
    /// </summary>
    public void RenderLineRadialGL(AgeRenderInfo renderInfo, float angle, float minRadius, float maxRadius, float thickness, 
                                   Color tintColor, float alpha, float z, Rect textureCoords,
                                   float textureWidth, float textureHeight)
    {
        // General data
        Vector2 center;
        // The centre is taken in top-down space and flipped below; the corner vectors are
        // half-extents and need no flip.
        center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
        Vector2 corner1;
        corner1.x = minRadius * 0.5f * renderInfo.RenderPosition.width;
        corner1.y = minRadius * 0.5f * renderInfo.RenderPosition.height;
        Vector2 corner2;
        corner2.x = maxRadius * 0.5f * renderInfo.RenderPosition.width;
        corner2.y = maxRadius * 0.5f * renderInfo.RenderPosition.height;

        // Flip y position
        center.y = renderInfo.RenderArea.height + 1 - center.y;

        // Set tint and alpha
        Color localColor = tintColor;
        // Tint is set once for the whole spoke.
        localColor.a *= alpha;
        GL.Color(localColor);

        // Adapt uv coordinates to be halfway of the edge pixels.
        float halftexelWidth = 0.5f / textureWidth;
        // For example, a 64-pixel-wide texture moves each U edge in by 0.5/64 = 0.0078125, so
        // sampling stays on the edge texel centres.
        float halftexelHeight = 0.5f / textureHeight;
        textureCoords.xMin += halftexelWidth;
        textureCoords.xMax -= halftexelWidth;
        textureCoords.yMin += halftexelHeight;
        textureCoords.yMax -= halftexelHeight;
		
        // Convert to radian angle : 0 -> Right, 90 -> up
        angle = Mathf.Deg2Rad * (90 - angle);

        // Compute radial position for vertices
        float cos = Mathf.Cos(angle);
        // Because the angle becomes 90 - angle, an input of 0 points up and larger inputs turn
        // clockwise.
        float sin = Mathf.Sin(angle);
        float rotX, rotY;

        // Build the primitive
		rotX = center.x + corner1.x * cos - thickness * sin;  
        rotY = center.y + corner1.y * sin + thickness * cos;
        RenderVertexGL(renderInfo, rotX, rotY, z, textureCoords.xMin, textureCoords.yMax);
		
		rotX = center.x + corner2.x * cos - thickness * sin;  
        rotY = center.y + corner2.y * sin + thickness * cos;
        RenderVertexGL(renderInfo, rotX, rotY, z, textureCoords.xMax, textureCoords.yMax);

		rotX = center.x + corner2.x * cos + thickness * sin;  
        rotY = center.y + corner2.y * sin - thickness * cos;
        RenderVertexGL(renderInfo, rotX, rotY, z, textureCoords.xMax, textureCoords.yMin);
        
		rotX = center.x + corner1.x * cos + thickness * sin;  
        rotY = center.y + corner1.y * sin - thickness * cos;
        RenderVertexGL(renderInfo, rotX, rotY, z, textureCoords.xMin, textureCoords.yMin);
    }

    // Render a textured sector with the specified value.
    public void RenderTexturedSectorGL(AgeRenderInfo renderInfo, float minAngle, float maxAngle, float minRadius, float maxRadius, int segmentsPerRevolution,
                                       AgeSectorMappingMode mappingMode, Color tintColor, float alpha, float z, Rect textureCoords)
    {
        // General data
        Vector2 center;
        // Same elliptical centre and radius scheme as RenderLineRadialGL, with an inner and an
        // outer ring.
        center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
        Vector2 minCorner;
        minCorner.x = minRadius * 0.5f * renderInfo.RenderPosition.width;
        minCorner.y = minRadius * 0.5f * renderInfo.RenderPosition.height;
        Vector2 maxCorner;
        maxCorner.x = maxRadius * 0.5f * renderInfo.RenderPosition.width;
        maxCorner.y = maxRadius * 0.5f * renderInfo.RenderPosition.height;

        // Exact float equality picks the segment count from segmentsPerRevolution itself instead
        // of from the angle range.
        bool same = (minAngle == maxAngle);

        int numSegments;

        if (same)
        {
            numSegments = segmentsPerRevolution;
        }
        else
        {
            // Make sure different angles have at least two primitives.
            numSegments = 1 + (int)(segmentsPerRevolution * (maxAngle - minAngle) / 360.0f);
        }

        float angle;
        // For example, segmentsPerRevolution = 36 over 0 to 90 degrees gives 1 + (int)(36 * 90 /
        // 360) = 10 segments of 9 degrees each.
        float angleStep = (maxAngle - minAngle) / numSegments;

        // Flip y position
        center.y = renderInfo.RenderArea.height + 1 - center.y;

        // Set tint and alpha
        Color localColor = tintColor;
        localColor.a *= alpha;
        GL.Color(localColor);

        // Each segment emits one quad: inner and outer points at its start angle, then outer and
        // inner points at its end angle.
        for (int i = 0; i < numSegments; i++)
        {
            // Convert to radian angle : 0 -> Right, 90 -> up
            angle = Mathf.Deg2Rad * (90 - (minAngle + i * angleStep));

            // Compute radial position for vertices
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            // Build the primitive
            float rotX = center.x + minCorner.x * cos;
            float rotY = center.y + minCorner.y * sin;

            // Compute UV
            float u;
            float v;

            // PER_CIRCLE_SEPARATION spreads U across the segments and puts yMin on the inner ring
            // and yMax on the outer ring.
            if (mappingMode == AgeSectorMappingMode.PER_CIRCLE_SEPARATION)
            {
                u = textureCoords.xMin + textureCoords.width * i / numSegments;
                v = textureCoords.yMin;
            }
            else
            {
                // Other modes map the texture as a disc: the centre of the UV rect plus radius
                // times half the rect size along the same angle, so radius 1 reaches the rect's
                // edge.
                u = 0.5f * (textureCoords.xMin + textureCoords.xMax) + minRadius * 0.5f * textureCoords.width * Mathf.Cos(angle);
                v = 0.5f * (textureCoords.yMin + textureCoords.yMax) + minRadius * 0.5f * textureCoords.height * Mathf.Sin(angle);
            }

            RenderVertexGL(renderInfo, rotX, rotY, z, u, v);

            rotX = center.x + maxCorner.x * cos;
            rotY = center.y + maxCorner.y * sin;

            if (mappingMode == AgeSectorMappingMode.PER_CIRCLE_SEPARATION)
            {
                u = textureCoords.xMin + textureCoords.width * i / numSegments;
                v = textureCoords.yMax;
            }
            else
            {
                u = 0.5f * (textureCoords.xMin + textureCoords.xMax) + maxRadius * 0.5f * textureCoords.width * Mathf.Cos(angle);
                v = 0.5f * (textureCoords.yMin + textureCoords.yMax) + maxRadius * 0.5f * textureCoords.height * Mathf.Sin(angle);
            }
            RenderVertexGL(renderInfo, rotX, rotY, z, u, v);

            // Next vertex
            angle = Mathf.Deg2Rad * (90 - (minAngle + (i + 1) * angleStep));

            // Compute radial position for vertices
            cos = Mathf.Cos(angle);
            // Angle is recomputed for the end of this segment, which is also the start of the next
            // one, so neighbouring quads share edges.
            sin = Mathf.Sin(angle);

            // Build the primitive
            rotX = center.x + maxCorner.x * cos;
            rotY = center.y + maxCorner.y * sin;

            if (mappingMode == AgeSectorMappingMode.PER_CIRCLE_SEPARATION)
            {
                u = textureCoords.xMin + textureCoords.width * (i + 1) / numSegments;
                v = textureCoords.yMax;
            }
            else
            {
                u = 0.5f * (textureCoords.xMin + textureCoords.xMax) + maxRadius * 0.5f * textureCoords.width * Mathf.Cos(angle);
                v = 0.5f * (textureCoords.yMin + textureCoords.yMax) + maxRadius * 0.5f * textureCoords.height * Mathf.Sin(angle);
            }
            RenderVertexGL(renderInfo, rotX, rotY, z, u, v);

            // Uses the same end angle as the outer vertex above, closing the quad on the inner
            // ring.
            angle = Mathf.Deg2Rad * (90 - (minAngle + (i + 1) * angleStep));

            // Compute radial position for vertices
            cos = Mathf.Cos(angle);
            sin = Mathf.Sin(angle);

            rotX = center.x + minCorner.x * cos;
            rotY = center.y + minCorner.y * sin;

            if (mappingMode == AgeSectorMappingMode.PER_CIRCLE_SEPARATION)
            {
                u = textureCoords.xMin + textureCoords.width * (i + 1) / numSegments;
                v = textureCoords.yMin;
            }
            else
            {
                u = 0.5f * (textureCoords.xMin + textureCoords.xMax) + minRadius * 0.5f * textureCoords.width * Mathf.Cos(angle);
                v = 0.5f * (textureCoords.yMin + textureCoords.yMax) + minRadius * 0.5f * textureCoords.height * Mathf.Sin(angle);
            }
            RenderVertexGL(renderInfo, rotX, rotY, z, u, v);
        }
    }

    // Short description : Make line interval texture pieces
    public void RenderLinearHistogramGL(AgeRenderInfo renderInfo, float thickness, float[] values, Color tintColor,
                                            float alpha, float z, Rect textureCoords)
    {
        // Fewer than two values cannot form a segment, so nothing is drawn.
        if (values == null || values.Length <= 1)
        {
            return;
        }

        // Compute the position of the vertices for the pieces
        float pieceWidth = renderInfo.RenderPosition.width / (values.Length - 1);

        // Set tint and alpha values
        Color localColor = tintColor;
        // Tint is set once for all pieces.
        localColor.a *= alpha;
        GL.Color(localColor);

        Vector2 origin;
        Vector2 origin2;

        // Each pair of neighbouring values becomes its own thick segment; the quads are not joined
        // at the shared points.
        for (int i = 0; i < values.Length - 1; i++)
        {
            origin.x = renderInfo.RenderPosition.x + pieceWidth * i;
            // Values are fractions of the height measured from the bottom of the area: 0 sits on
            // the bottom edge and 1 on the top, before the GL flip.
            origin.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height - values[i] * renderInfo.RenderPosition.height;
            origin.y = renderInfo.RenderArea.height + 1 - origin.y;
            origin2.x = renderInfo.RenderPosition.x + pieceWidth * (i + 1);
            origin2.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height - values[i + 1] * renderInfo.RenderPosition.height;
            origin2.y = renderInfo.RenderArea.height + 1 - origin2.y;

            // Same perpendicular construction as RenderLineGL, so each piece is 2 * thickness
            // wide.
            Vector2 v = origin2 - origin;
            v.Normalize();

            float tempX = v.x;
            v.x = -v.y * thickness;
            v.y = tempX * thickness;

            RenderVertexGL(renderInfo, origin.x - v.x, origin.y - v.y, z, textureCoords.xMin, textureCoords.yMin);
			RenderVertexGL(renderInfo, origin.x + v.x, origin.y + v.y, z, textureCoords.xMin, textureCoords.yMax);
			RenderVertexGL(renderInfo, origin2.x + v.x, origin2.y + v.y, z, textureCoords.xMax, textureCoords.yMax);
			RenderVertexGL(renderInfo, origin2.x - v.x, origin2.y - v.y, z, textureCoords.xMax, textureCoords.yMin);
        }
    }

    // Short description : Make radial histogram borders, using the vertex color to display values
    public void RenderRadialHistogramGL(AgeRenderInfo renderInfo, float startAngle, float[] values, Color tintColor,
                                            float alpha, float z, Rect textureCoords)
    {
        // At least three values are needed to enclose an area around the centre.
        if (values == null || values.Length <= 2)
        {
            return;
        }

        Vector2 center;
        center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
		
		Color localColor;
		float angle;
		// Values are spread evenly round the full circle; for example, 8 values are 45 degrees
		// apart.
		float angleStep = 360.0f / values.Length;

        // Flip y position
        center.y = renderInfo.RenderArea.height + 1 - center.y;

        // Set tint and alpha
		localColor = tintColor;
		localColor.a *= alpha;
        GL.Color(localColor);

		// Each iteration draws a wedge from the centre to value i and value i+1. The modulo wraps
		// the last value back to the first so the shape closes.
		for (int i = 0; i < values.Length; i ++)
		{
			// Data
			Vector2 corner1;
			// Each value is a fraction of half the width or height, like the radii in the radial
			// methods.
			corner1.x = values[i] * 0.5f * renderInfo.RenderPosition.width;
			corner1.y = values[i] * 0.5f * renderInfo.RenderPosition.height;
			Vector2 corner2;
			corner2.x = values[(i+1) % values.Length] * 0.5f * renderInfo.RenderPosition.width;
			corner2.y = values[(i+1) % values.Length] * 0.5f * renderInfo.RenderPosition.height;

			// Convert to radian angle : 0 -> Right, 90 -> up
			
			angle = Mathf.Deg2Rad * (90 - (startAngle + i * angleStep));
			
			// Compute radial position for vertices
			float rotX;
			float rotY;
			
			// LEFT vertex of line
			rotX = center.x;  
			rotY = center.y;
			// The centre is emitted twice per quad, so each GL quad forms a triangle.
			RenderVertexGL(renderInfo, rotX, rotY, z, 0.5f * (textureCoords.xMin + textureCoords.xMax), 0.5f * (textureCoords.yMin + textureCoords.yMax));
			rotX = center.x + corner1.x * Mathf.Cos(angle);
			rotY = center.y + corner1.y * Mathf.Sin(angle);
			RenderVertexGL(renderInfo, rotX, rotY, z,
			               0.5f * (textureCoords.xMin + textureCoords.xMax) + values[i] * 0.5f * textureCoords.width * Mathf.Cos(angle),
						   0.5f * (textureCoords.yMin + textureCoords.yMax) + values[i] * 0.5f * textureCoords.height * Mathf.Sin(angle));

			angle = Mathf.Deg2Rad * (90 - (startAngle + (i+1) * angleStep));
			rotX = center.x + corner2.x * Mathf.Cos(angle);
			rotY = center.y + corner2.y * Mathf.Sin(angle);
			RenderVertexGL(renderInfo, rotX, rotY, z,
			               0.5f * (textureCoords.xMin + textureCoords.xMax) + values[(i+1) % values.Length] * 0.5f * textureCoords.width * Mathf.Cos(angle),
						   0.5f * (textureCoords.yMin + textureCoords.yMax) + values[(i+1) % values.Length] * 0.5f * textureCoords.height * Mathf.Sin(angle));

			// Fourth vertex repeats the centre to complete the four-vertex quad.
			rotX = center.x;
			rotY = center.y;
			RenderVertexGL(renderInfo, rotX, rotY, z, 0.5f * (textureCoords.xMin + textureCoords.xMax), 0.5f * (textureCoords.yMin + textureCoords.yMax));
		}
    }

    // Render an arc. Supports segment painting to allow dynamic arcs.
    public void RenderArcGL(AgeRenderInfo renderInfo, float minAngle, float maxAngle, float radius, float thickness, int segmentsPerRevolution,
                          Color tintColor, float alpha, float z, Rect textureCoords)
    {
        // General data
        Vector2 center;
        // Draws a ring of segments around a centre radius. Thickness is in pixels on each side of
        // the radius, so the band is 2 * thickness wide.
        center.x = renderInfo.RenderPosition.x + 0.5f * renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f * renderInfo.RenderPosition.height;
        Vector2 minCorner;
        minCorner.x = radius * 0.5f * renderInfo.RenderPosition.width - thickness;
        minCorner.y = radius * 0.5f * renderInfo.RenderPosition.height - thickness;
        Vector2 maxCorner;
        maxCorner.x = radius * 0.5f * renderInfo.RenderPosition.width + thickness;
        maxCorner.y = radius * 0.5f * renderInfo.RenderPosition.height + thickness;

        // Same segment-count rule as RenderTexturedSectorGL.
        bool same = (minAngle == maxAngle);

        int numSegments;

        if (same)
        {
            numSegments = segmentsPerRevolution;
        }
        else
        {
            // Make sure different angles have at least two primitives.
            numSegments = 1 + (int)(segmentsPerRevolution * (maxAngle - minAngle) / 360.0f);
        }

        float angle;
        float angleStep = (maxAngle - minAngle) / numSegments;

        // Flip y position
        center.y = renderInfo.RenderArea.height + 1 - center.y;

        // Set tint and alpha
        Color localColor = tintColor;
        localColor.a *= alpha;
        GL.Color(localColor);
		
		// Computing constant values for the loop
		float cos;
		float sin;
		float rotX;
		float rotY;
		float u;
		float v;
		// The loop counter is a float so it can be used directly in the angle and U products
		// without a cast on each pass.
		float maxCoef = (float) numSegments;
		float invMaxCoef = 1.0f / maxCoef;
		// Each pass emits inner-start, outer-start, outer-end and inner-end, so neighbouring
		// segments share edges.
		for (float i=0; i<maxCoef; i+=1.0f)
		{
			// Convert to radian angle : 0 -> Right, 90 -> up
			angle = Mathf.Deg2Rad * (90 - (minAngle + i * angleStep));
			
			// Compute radial position for vertices
			cos = Mathf.Cos(angle);
			sin = Mathf.Sin(angle);
			
			// Build the primitive
			rotX = center.x + minCorner.x * cos;
			rotY = center.y + minCorner.y * sin;
			// U advances by width / numSegments per segment; V is yMin on the inner edge and yMax
			// on the outer edge.
			u = textureCoords.xMin + textureCoords.width * i * invMaxCoef;
			v = textureCoords.yMin;

			RenderVertexGL(renderInfo, rotX, rotY, z, u, v);
			
			rotX = center.x + maxCorner.x * cos;
			rotY = center.y + maxCorner.y * sin;
			v = textureCoords.yMax;
			
			RenderVertexGL(renderInfo, rotX, rotY, z, u, v);

			// Next vertex
			angle = Mathf.Deg2Rad * (90 - (minAngle + (i + 1) * angleStep));
			
			// Compute radial position for vertices
			cos = Mathf.Cos(angle);
			sin = Mathf.Sin(angle);
			
			// Build the primitive
			rotX = center.x + maxCorner.x * cos;
			rotY = center.y + maxCorner.y * sin;
			u = textureCoords.xMin + textureCoords.width * (i+1) * invMaxCoef;
			v = textureCoords.yMax;
			
			RenderVertexGL(renderInfo, rotX, rotY, z, u, v);
			
			rotX = center.x + minCorner.x * cos;
			rotY = center.y + minCorner.y * sin;
			v = textureCoords.yMin;

			RenderVertexGL(renderInfo, rotX, rotY, z, u, v);
		}
    }

    /// <summary>
    /// Draws each line of text as one quad per glyph. Lines are aligned in the area by the anchor;
    /// a cursor character is optionally placed on the last line; inline 8-character color tokens
    /// and backslash-delimited character codes are read from the text.
    /// </summary>
    public void RenderTextGL(AgeFont font, AgeRenderInfo renderInfo, Color textColor, AgeTextAnchor alignment,
                             int currentChar, int numTextLines, List<String> textLines, char cursorChar, float alpha, float z,
                             string controlName)
    {
        // colorReverted chooses between textColor and the last color parsed from a token; it
        // persists across lines within one call.
        Color activeTextColor = textColor;
        bool colorReverted = false;
        Color tempColorReverted = textColor;

		float lines = (float) numTextLines;

        float localPosY = renderInfo.RenderPosition.y;
        // Upper anchors need no adjustment: text starts at the top of the area.
        if (alignment == AgeTextAnchor.LowerLeft || alignment == AgeTextAnchor.LowerCenter || alignment == AgeTextAnchor.LowerRight)
        {
            localPosY += renderInfo.RenderPosition.height - lines * font.LineHeight;
        }
        else if (alignment == AgeTextAnchor.MiddleLeft || alignment == AgeTextAnchor.MiddleCenter || alignment == AgeTextAnchor.MiddleRight)
        {
            localPosY += renderInfo.RenderPosition.height * 0.5f - lines * font.LineHeight * 0.5f;
        }
        else if (alignment == AgeTextAnchor.AscendMiddleLeft || alignment == AgeTextAnchor.AscendMiddleCenter || alignment == AgeTextAnchor.AscendMiddleRight)
        {
            // Ascend-middle anchors centre the first line on the font ascender instead of the full
            // line height.
            localPosY += renderInfo.RenderPosition.height * 0.5f - font.Ascender * 0.5f - (lines - 1) * font.LineHeight * 0.5f;
        }

        // Moves the pen from the top of the line to its baseline.
        localPosY += font.LineHeight - font.Descender - 1;

        // Snaps to whole pixels. For example, 10.3 rounds to 10 and then becomes 9; whole values
        // are left untouched.
        if (localPosY != Mathf.Round(localPosY))
        {
            localPosY = Mathf.Round(localPosY);
            localPosY--;
        }

        for (int i = 0; i < numTextLines; i++)
        {
            // Each line restarts at the area's left edge before horizontal alignment.
            float localPosX = renderInfo.RenderPosition.x;

            // Clean the line to measure its width, using only active characters.
            AgeUtils.CleanLine(textLines[i], ref cleanLine);

            // Width is measured on cleanLine, not on the raw line, so alignment uses cleanLine's
            // width rather than the raw text's.
            float widthToAlign = font.ComputeTextWidth(cleanLine, false);

            // Right anchors put the line's measured width flush with the right edge.
            if (alignment == AgeTextAnchor.LowerRight || alignment == AgeTextAnchor.MiddleRight || alignment == AgeTextAnchor.AscendMiddleRight || alignment == AgeTextAnchor.UpperRight)
            {
                localPosX += renderInfo.RenderPosition.width - widthToAlign;
            }
            else if (alignment == AgeTextAnchor.LowerCenter || alignment == AgeTextAnchor.MiddleCenter || alignment == AgeTextAnchor.AscendMiddleCenter || alignment == AgeTextAnchor.UpperCenter)
            {
                localPosX += (renderInfo.RenderPosition.width - widthToAlign) * 0.5f;
            }

            // Rounding the start keeps each glyph on whole pixels, because advance values are
            // added from here.
            localPosX = Mathf.Round(localPosX);

            // When a cursor is shown, characters after currentChar on the last line are not drawn.
            int charCount;
            // Show cursor if last line
            if (i == numTextLines - 1 && currentChar >= 0 && textLines[i].Length > 0)
            {
                // For example, currentChar = 3 draws indexes 0 to 2 from the text and the cursor
                // at index 3.
                charCount = currentChar + 1;
            }
            else
            {
                charCount = textLines[i].Length;
            }

            for (int j = 0; j < charCount; j++)
            {
                char localChar;
                // The final drawn index on the last line is replaced by cursorChar instead of the
                // text character.
                if (currentChar >= 0 && i == numTextLines - 1 && j >= charCount - 1)
                {
                    localChar = cursorChar;
                }
                else
                {
					// Reached when currentChar runs past the line's end: a warning is logged and
					// the index is treated as a space.
					if(j >= textLines[i].Length)
					{
						Diagnostics.LogWarning("Current length : " + charCount + ", Current line " + i + 
						                       " Invalid char fetched number " + j + " in line length " + textLines[i].Length + 
						                       " = " + textLines[i]);
						localChar = ' ';
					}
					else
					{
						localChar = textLines[i][j];
					}
					// Search color format descriptor
					while (localChar == '#'
						&& j < textLines[i].Length - 8 + 1 
						&& textLines[i][j + 8 - 1] == '#')
					{
						// A token is 8 characters that begin and end with '#'. It is consumed and
						// skipped, and the loop runs again so back-to-back tokens are all read
						// before a glyph is drawn.
						colorFormat.Length = 0;
						colorFormat.Append(textLines[i], j, 8);
						j += 8;

						// If the token ends the line, localChar keeps the '#', but j is now past
						// the end so the check below draws nothing.
						if (j < textLines[i].Length)
						{
							localChar = textLines[i][j];
						}

						// A revert token goes back to textColor, a parsable token switches to its
						// color, and anything else also falls back to textColor.
						if (AgeUtils.IsColorFormatRevert(colorFormat))
						{
							colorReverted = false;
						}
						else if (AgeUtils.HexaKeyToColor(colorFormat, out tempColorReverted))
						{
							colorReverted = true;
						}
						else
						{
							colorReverted = false;
						}
					}

					// A backslash starts a character code that ends at the next backslash.
					if (localChar == '\\')
					{
						int level = textLines[i].IndexOf('\\', j + 1);
						// Needs at least one character between the two backslashes; otherwise the
						// backslash is drawn as itself.
						if (level != -1 && level > (j + 1))
						{
							// A code of 0 means parsing failed, and the backslash is then drawn
							// literally.
							char localCode = AgeUtils.ParseCharCode(textLines[i], j, level);
							if (localCode > 0)
							{
								localChar = localCode;
								// Jumps j to the closing backslash; the for loop's j++ then moves
								// past it.
								j += level - j;
							}
						}
					}
                }

                // Indexes at or past the line end draw nothing, including a cursor placed after
                // the last character.
                if (j < textLines[i].Length)
                {
                    // The following character, or '\0' at the line end, is passed with the glyph
                    // to GetCharInfo.
                    char nextChar = j + 1 < textLines[i].Length ? textLines[i][j + 1] : '\0';

                    // If the font has no info for the character, no quad is emitted and the pen
                    // does not advance.
                    if (font.GetCharInfo(localChar, nextChar, out dimension, out offset, out textureCoordinates, out advance))
                    {
                        float minTextureCoordsX = textureCoordinates.xMin;
                        float maxTextureCoordsX = textureCoordinates.xMax;
                        float maxTextureCoordsY = textureCoordinates.yMax;
                        float minTextureCoordsY = textureCoordinates.yMin;

                        // Glyph box = pen position plus the font's offset, extended by its
                        // dimension, in top-down space.
                        float minPosX = localPosX + offset.x;
                        float maxPosX = localPosX + offset.x + dimension.x;
                        float maxPosY = localPosY + offset.y + dimension.y;
                        float minPosY = localPosY + offset.y;

                        // Flips to GL space just as the other primitives do.
                        minPosY = renderInfo.RenderArea.height + 1 - minPosY;
                        maxPosY = renderInfo.RenderArea.height + 1 - maxPosY;

                        // Color is set before every glyph because tokens can change it in the
                        // middle of a line.
                        if (!colorReverted)
                        {
                            activeTextColor = textColor;
                        }
                        else
                        {
                            activeTextColor = tempColorReverted;
                        }
                        activeTextColor.a *= alpha;
                        GL.Color(activeTextColor);

                        // Same corner order as RenderTexturedRectangleGL: bottom-left, top-left,
                        // top-right, bottom-right.
                        RenderVertexGL(renderInfo, minPosX, maxPosY, z, minTextureCoordsX, minTextureCoordsY);
                        RenderVertexGL(renderInfo, minPosX, minPosY, z, minTextureCoordsX, maxTextureCoordsY);
                        RenderVertexGL(renderInfo, maxPosX, minPosY, z, maxTextureCoordsX, maxTextureCoordsY);
                        RenderVertexGL(renderInfo, maxPosX, maxPosY, z, maxTextureCoordsX, minTextureCoordsY);

                        // Only drawn glyphs move the pen; skipped tokens and unknown characters do
                        // not.
                        localPosX += advance;
                    }
                }
            }

            // Next Line
            localPosY += font.LineHeight;
        }
    }
	
	//----------------------------------------------------------
	// Vertex Management
	//----------------------------------------------------------
	
    private float FetchUMask(float x, AgeRenderInfo renderInfo)
    {
		// Maps x from the clip rect's left edge into the inset range of the mask texture. For
		// example, Clip.x = 100, InvClipWidth = 1/200 and x = 200 give 0.5 * 0.96875 + 0.015625 =
		// 0.5. The inset values come from renderInfo.MeshBuilder, not from this instance.
		return (x - renderInfo.Clip.x) * renderInfo.InvClipWidth * renderInfo.MeshBuilder.ClipTexSpan 
			+ renderInfo.MeshBuilder.ClipTexOffset;
    }

    private float FetchVMask(float y, AgeRenderInfo renderInfo)
    {
		// y arrives flipped, so RenderArea.height + 1 - y turns it back into a top-down value
		// before subtracting Clip.y; V therefore grows downward from the clip rect's top.
		return (renderInfo.RenderArea.height + 1 - renderInfo.Clip.y - y) * renderInfo.InvClipHeight 
			* renderInfo.MeshBuilder.ClipTexSpan
			+ renderInfo.MeshBuilder.ClipTexOffset;
    }

	/// <summary>
	/// Every primitive's vertex goes through here: optional matrix transform, then the texture UV
	/// on channel 0, the clip-mask UV on channel 1, and finally the position.
	/// </summary>
	private void RenderVertexGL(AgeRenderInfo renderInfo, float sourceX, float sourceY, 
	                            float sourceZ, float u, float v)
	{
		// Apply current matrix
		float posX = sourceX;
		float posY = sourceY;
		
		// Matrices apply from the last in the list to the first, each using only its 2D linear
		// part and its column-2 translation. An empty list leaves the position unchanged.
		if (renderInfo.LocalMatrix)
		{
			// FROM SCREEN TO WIDGET
			for (int i = renderInfo.MatrixList.Count - 1; i >= 0; i--)
			{
				Matrix4x4 matrix = renderInfo.MatrixList[i];
				
				posX = matrix[0, 0] * sourceX + matrix[0, 1] * sourceY + matrix[0, 2];
				posY = matrix[1, 0] * sourceX + matrix[1, 1] * sourceY + matrix[1, 2];
				sourceX = posX;
				sourceY = posY;
			}
		}
		
		// Apply mask to second texture coordinate
		GL.MultiTexCoord2(0, u, v);
		// The mask UV uses the transformed position, so clipping follows the final on-screen
		// location.
		GL.MultiTexCoord2(1, FetchUMask(posX, renderInfo), FetchVMask(posY, renderInfo));
		// GL.Vertex3 submits the vertex with the texture coordinates set just before it, so the
		// two MultiTexCoord2 calls must come first. Z is passed through untransformed.
		GL.Vertex3(posX, posY, sourceZ);
	}

    #endregion

}
