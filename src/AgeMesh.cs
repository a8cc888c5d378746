/*
 * Keeps a Unity mesh in step with vertex, color, UV, second-UV and quad-index lists that callers
 * fill through the list properties. A caller runs BeginBuilding, which clears only the lists whose
 * dirty bits are set, then refills those lists, then runs EndBuilding, which copies each dirty
 * list into a cached array, assigns it to the mesh and resets the flags to zero. A structure
 * change implies every channel is dirty, and a vertex change implies uv2 is dirty.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using UnityEngine;

public class AgeMesh
{
	// Consts

	public const int DirtyStructure = 1;
	public const int DirtyVertex = 2;
	public const int DirtyColor = 4;
	public const int DirtyUv = 8;
	public const int DirtyUv2 = 16;

	// Instance variables

	private int dirtyFlags;
	private Mesh mesh;
	private List<Vector3> vertexList;
	private List<Color> colorList;
	private List<Vector2> uvList;
	private List<Vector2> uv2List;
	private List<int> quadList;
	private List<AgePrimitive> debugPrimitivesList;
	private Vector3[] vertexArray;
	private Color[] colorArray;
	private Vector2[] uvArray;
	private Vector2[] uv2Array;
	private int[] quadArray;

	// Constructors

	public AgeMesh()
	{
		// Starting with the structure bit makes the first build clear and fill every channel.
		dirtyFlags = DirtyStructure;
		mesh = new Mesh();
		vertexList = new List<Vector3>();
		colorList = new List<Color>();
		uvList = new List<Vector2>();
		uv2List = new List<Vector2>();
		quadList = new List<int>();
	}

	// Properties

	public int DirtyFlags
	{
		get { return dirtyFlags; }
		private set {}
	}

	public List<Vector3> VertexList
	{
		get { return vertexList; }
		private set {}
	}

	public List<Color> ColorList
	{
		get { return colorList; }
		private set {}
	}

	public List<Vector2> UvList
	{
		get { return uvList; }
		private set {}
	}

	public List<Vector2> Uv2List
	{
		get { return uv2List; }
		private set {}
	}

	public List<int> QuadList
	{
		get { return quadList; }
		private set {}
	}

	public List<AgePrimitive> DebugPrimitivesList
	{
		get
		{
			// Created lazily on first access, so meshes that never use it allocate no list.
			if (debugPrimitivesList == null)
			{
				debugPrimitivesList = new List<AgePrimitive>();
			}

			return debugPrimitivesList;
		}

		private set {}
	}

	// Methods

	public void BeginBuilding()
	{
		// The structure bit sets every channel bit before the checks below, so all lists are
		// cleared; quadList is cleared only here, so indices survive vertex-only rebuilds.
		if ((this.dirtyFlags & AgeMesh.DirtyStructure) != 0)
		{
			this.dirtyFlags |= AgeMesh.DirtyVertex;
			this.dirtyFlags |= AgeMesh.DirtyColor;
			this.dirtyFlags |= AgeMesh.DirtyUv;
			this.dirtyFlags |= AgeMesh.DirtyUv2;
			this.quadList.Clear();
			this.mesh.Clear();
		}

		if ((this.dirtyFlags & AgeMesh.DirtyVertex) != 0)
		{
			// Runs before the uv2 check below, so uv2List is cleared in this same call.
			this.dirtyFlags |= AgeMesh.DirtyUv2;
			this.vertexList.Clear();
		}

		if ((this.dirtyFlags & AgeMesh.DirtyColor) != 0)
		{
			this.colorList.Clear();
		}

		if ((this.dirtyFlags & AgeMesh.DirtyUv) != 0)
		{
			this.uvList.Clear();
		}

		if ((this.dirtyFlags & AgeMesh.DirtyUv2) != 0)
		{
			this.uv2List.Clear();
		}
	}

	public void Dispose()
	{
		if (this.mesh != null)
		{
			// Nulling the field makes a second Dispose do nothing.
			GameObject.DestroyImmediate(this.mesh);
			this.mesh = null;
		}
	}

	public virtual void Draw()
	{
		Graphics.DrawMeshNow(this.mesh, Matrix4x4.identity);
	}

	public void EndBuilding()
	{
		if (this.dirtyFlags == 0)
		{
			return;
		}

		int quadIndic = 0;

		// When the rebuilt list is shorter than the mesh, for example 4 vertices against 8,
		// indices are set before the vertices, and quadIndic stops them being set again at the
		// end.
		if (((this.dirtyFlags & AgeMesh.DirtyVertex) != 0) && ((this.dirtyFlags & AgeMesh.DirtyStructure) != 0))
		{
			// Check if we removed some mesh
			int verticesCount = this.vertexList.Count;
			int meshVerticesCount = this.mesh.vertexCount;

			if (verticesCount < meshVerticesCount)
			{
				this.UpdateArray<int>(ref this.quadArray, this.quadList);
				this.mesh.SetIndices(this.quadArray, MeshTopology.Quads, 0);

				quadIndic = 1;
			}
		}

		if ((this.dirtyFlags & AgeMesh.DirtyVertex) != 0)
		{
			// Asserts that vertices never shrink unless the indices were already replaced above.
			Diagnostics.Assert((this.vertexList.Count >= this.mesh.vertexCount) || (quadIndic == 1));

			this.UpdateArray<Vector3>(ref this.vertexArray, this.vertexList);
			this.mesh.vertices = this.vertexArray;
		}

		if ((this.dirtyFlags & AgeMesh.DirtyColor) != 0)
		{
			// A count mismatch only logs a warning; the array is still assigned.
			if (this.colorList.Count != this.vertexList.Count)
			{
				Diagnostics.LogWarning("Invalid number of color");
			}

			this.UpdateArray<Color>(ref this.colorArray, this.colorList);
			this.mesh.colors = this.colorArray;
		}

		if ((this.dirtyFlags & AgeMesh.DirtyUv) != 0)
		{
			if (this.uvList.Count != this.vertexList.Count)
			{
				Diagnostics.LogWarning("Invalid number of uv");
			}

			this.UpdateArray<Vector2>(ref this.uvArray, this.uvList);
			this.mesh.uv = this.uvArray;
		}

		if ((this.dirtyFlags & AgeMesh.DirtyUv2) != 0)
		{
			if (this.uv2List.Count != this.vertexList.Count)
			{
				Diagnostics.LogWarning("Invalid number of uv2");
			}

			this.UpdateArray<Vector2>(ref this.uv2Array, this.uv2List);
			this.mesh.uv2 = this.uv2Array;
		}

		// The usual structure path sets indices after all vertex data has been assigned.
		if (((this.dirtyFlags & AgeMesh.DirtyStructure) != 0) && (quadIndic == 0))
		{
			this.UpdateArray<int>(ref this.quadArray, this.quadList);
			this.mesh.SetIndices(this.quadArray, MeshTopology.Quads, 0);
		}

		// With the flags cleared, an EndBuilding with no new marks returns at once.
		this.dirtyFlags = 0;
	}

	public void MarkDirtyStructure()
	{
		this.dirtyFlags |= AgeMesh.DirtyStructure;
	}

	public void MarkDirtyColor()
	{
		this.dirtyFlags |= AgeMesh.DirtyColor;
	}

	public void MarkDirtyVertex()
	{
		this.dirtyFlags |= AgeMesh.DirtyVertex;
	}

	public void MarkDirtyUv()
	{
		this.dirtyFlags |= AgeMesh.DirtyUv;
	}

	public void MarkDirtyUv2()
	{
		this.dirtyFlags |= AgeMesh.DirtyUv2;
	}

	private float FetchUMask(float x, AgeRenderInfo renderInfo)
	{
		// Maps x to the clip texture: offset from the clip's left edge, times the inverse width,
		// scaled by span, plus offset; x halfway across gives 0.5 × span + offset.
		return (((x - renderInfo.Clip.x) * renderInfo.InvClipWidth) * renderInfo.MeshBuilder.ClipTexSpan) + renderInfo.MeshBuilder.ClipTexOffset;
	}

	private float FetchVMask(float y, AgeRenderInfo renderInfo)
	{
		// Measures from RenderArea.height + 1 minus the clip's y, so v falls as y grows.
		return (((renderInfo.RenderArea.height + 1f - renderInfo.Clip.y - y) * renderInfo.InvClipHeight) * renderInfo.MeshBuilder.ClipTexSpan) + renderInfo.MeshBuilder.ClipTexOffset;
	}

	private void UpdateArray<T>(ref T[] array, List<T> list)
	{
		// Reuses the cached array, copying in place, when its length matches; otherwise allocates
		// a new one.
		if (array == null)
		{
			array = list.ToArray();
		}
		else if (list.Count != array.Length)
		{
			array = list.ToArray();
		}
		else
		{
			for (int i = 0; i < list.Count; i++)
			{
				array[i] = list[i];
			}
		}
	}
}
