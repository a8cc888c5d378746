/*
 * Collects debug drawing requests and turns them into real meshes. Requests are queued as small
 * command structs. Draw replays them into two pools of reusable mesh objects: one drawn with line
 * topology for lines, wire cubes and wire spheres, and one with triangles for filled spheres. Each
 * command asks its pool for a holder with room, writes vertices and indices at the holder's
 * cursors and advances them. Each Draw call recycles the objects from the previous call, replays
 * and empties the queues, then uploads the arrays and shows the objects that received geometry.
 */
using System;
using System.Collections.Generic;

using Cyrotor;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Cyrotor.Unity.Debug
{
	using Math = System.Math;

	[Diagnostics.Tag("Debug")]
	public class UnityEngineGeometryDebugManager : I3DDebugService
	{

		/// <summary>
		/// Pool for filled, triangle-topology geometry. It is a mutable struct kept in a field, so
		/// calls made through the field update the pool in place; the commands rely on this through
		/// debugManager.FilledGameObjectAndMeshHolders. Copying the pool into a local first would
		/// leave the field's current-holder reference stale.
		/// </summary>
		public UnityEngineGeometryDebugManager.GameObjectAndMeshHolders FilledGameObjectAndMeshHolders;

		/// <summary>
		/// Queued line, wire cube, wire sphere and icon requests, replayed in the order they were
		/// added at the next Draw.
		/// </summary>
		private List<UnityEngineGeometryDebugManager.IDebugCommand> debugCommands;

		/// <summary>
		/// Filled-sphere requests are kept in their own typed list because DrawSphereDebugCommand
		/// does not implement IDebugCommand. Draw replays them after all other commands.
		/// </summary>
		private List<UnityEngineGeometryDebugManager.DrawSphereDebugCommand> drawSphereDebugCommands;

		/// <summary>
		/// Vertical offset for the test pattern. Each TestUnitaire call adds 0.01 and subtracts 1
		/// once the value passes 1.
		/// </summary>
		private float valueForTestUnitaire;

		/// <summary>
		/// Pool for line-topology geometry; it follows the same in-place struct rules as the filled
		/// pool.
		/// </summary>
		public UnityEngineGeometryDebugManager.GameObjectAndMeshHolders WireGameObjectAndMeshHolders;

		/// <summary>
		/// Init must run on both pools before any Draw, since it creates their lists. Capacities
		/// apply per mesh object: a wire holder takes 25000 vertices and 50000 indices, a filled
		/// one 32000 and 100002, and another object is added when a request would not fit. Both
		/// vertex counts stay below 65536, the limit of a Unity mesh's default 16-bit index format.
		/// </summary>
		public UnityEngineGeometryDebugManager(Material wireMaterial, Material filledMaterial, Transform parentTransform)
		{
			this.debugCommands = new List<UnityEngineGeometryDebugManager.IDebugCommand>();
			this.drawSphereDebugCommands = new List<UnityEngineGeometryDebugManager.DrawSphereDebugCommand>();
			this.WireGameObjectAndMeshHolders.Init(parentTransform, "Wire", 25000, 50000, wireMaterial, MeshTopology.Lines);
			this.FilledGameObjectAndMeshHolders.Init(parentTransform, "Filled", 32000, 100002, filledMaterial, MeshTopology.Triangles);
			this.valueForTestUnitaire = 0f;
		}

		/// <summary>
		/// The order matters. Last call's holders are recycled first so cursors start at zero, then
		/// every queued command writes geometry, then Close zeroes unused indices, uploads the
		/// arrays and activates the objects. Requests added after this returns are drawn by the
		/// next call, and an empty queue still hides last call's objects.
		/// </summary>
		public void Draw(bool testUnitaire)
		{
			if (testUnitaire)
			{
				// Test requests are queued here, before replay, so they appear in this same call.
				this.TestUnitaire();
			}
			this.WireGameObjectAndMeshHolders.Clear();
			this.FilledGameObjectAndMeshHolders.Clear();
			if (this.debugCommands.Count > 0)
			{
				Diagnostics.Assert(this.debugCommands != null);
				foreach (UnityEngineGeometryDebugManager.IDebugCommand debugCommand in this.debugCommands)
				{
					Diagnostics.Assert(debugCommand != null);
					// Each command fetches a holder from the wire or filled pool through this
					// manager and advances that holder's cursors.
					debugCommand.DrawDebug(this);
				}
				// The queue is emptied after replay, so each request is drawn by exactly one Draw
				// call.
				this.debugCommands.Clear();
			}
			if (this.drawSphereDebugCommands.Count > 0)
			{
				Diagnostics.Assert(this.drawSphereDebugCommands != null);
				foreach (UnityEngineGeometryDebugManager.DrawSphereDebugCommand drawSphereDebugCommand in this.drawSphereDebugCommands)
				{
					drawSphereDebugCommand.DrawDebug(this);
				}
				this.drawSphereDebugCommands.Clear();
			}
			// Closing after all commands makes sure the last partly filled holder is also uploaded
			// and shown.
			this.WireGameObjectAndMeshHolders.Close();
			this.FilledGameObjectAndMeshHolders.Close();
		}

		public void DrawIcon(Vector3 center, string name, bool allowScaling = true)
		{
			Diagnostics.Assert(this.debugCommands != null);
			this.debugCommands.Add(new UnityEngineGeometryDebugManager.DrawIconDebugCommand(center, name, allowScaling));
		}

		public void DrawLine(Vector3 from, Vector3 to, Color color)
		{
			Diagnostics.Assert(this.debugCommands != null);
			this.debugCommands.Add(new UnityEngineGeometryDebugManager.DrawLineDebugCommand(from, to, color));
		}

		/// <summary>
		/// Filled spheres use 5 steps: 5 x 6 = 30 vertices and 5 x 5 x 6 = 150 indices each.
		/// </summary>
		public void DrawSphere(Vector3 center, float radius, Color color)
		{
			Diagnostics.Assert(this.drawSphereDebugCommands != null);			
			this.drawSphereDebugCommands.Add(new UnityEngineGeometryDebugManager.DrawSphereDebugCommand(center, radius, color, 5));
		}

		public void DrawWireCube(Vector3 center, Vector3 size, Color color)
		{
			Diagnostics.Assert(this.debugCommands != null);
			this.debugCommands.Add(new UnityEngineGeometryDebugManager.DrawWireCubeDebugCommand(center, size, color));
		}

		/// <summary>
		/// Wire spheres use 10 steps: 10 x 11 = 110 vertices and 10 x 10 x 2 + 9 x 10 x 2 = 380
		/// indices each.
		/// </summary>
		public void DrawWireSphere(Vector3 center, float radius, Color color)
		{
			Diagnostics.Assert(this.debugCommands != null);
			this.debugCommands.Add(new UnityEngineGeometryDebugManager.DrawWireSphereDebugCommand(center, radius, color, 10));
		}

		/// <summary>
		/// Swaps the wire pool's material only when it differs; the pool's SetMaterial then applies
		/// it to its free, current and used holders.
		/// </summary>
		public void SetWireMaterialIFN(Material material)
		{
			if (material != WireGameObjectAndMeshHolders.Material)
				WireGameObjectAndMeshHolders.SetMaterial(material);
		}

		public void SetFilledMaterialIFN(Material material)
		{
			if (material != FilledGameObjectAndMeshHolders.Material)
				FilledGameObjectAndMeshHolders.SetMaterial(material);
		}

		/// <summary>
		/// Queues a 10 x 10 grid of green spheres of radius 0.1, spaced 2 units apart (20 / 10), in
		/// the z = 0 plane. It also queues a 10 x 10 grid of 2 x 1 x 1 green wire cubes at z = 2.
		/// Both grids are lifted by valueForTestUnitaire, so they slide upward and jump back each
		/// time the offset wraps. The red line marks the unit y axis from the origin. The 100
		/// spheres need 3000 vertices, so they fit one filled holder.
		/// </summary>
		private void TestUnitaire()
		{
			this.DrawLine(new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f), Color.red);
			int num = 10;
			float num2 = 20f / (float)num;
			float radius = 0.1f;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num; j++)
				{
					this.DrawSphere(new Vector3((float)j * num2, (float)i * num2 + this.valueForTestUnitaire, 0f), radius, Color.green);
				}
			}
			int num3 = 10;
			Vector3 size = new Vector3(2f, 1f, 1f);
			float num4 = 20f / (float)num3;
			for (int k = 0; k < num3; k++)
			{
				for (int l = 0; l < num3; l++)
				{
					this.DrawWireCube(new Vector3((float)l * num4, (float)k * num4 + this.valueForTestUnitaire, 2f), size, Color.green);
				}
			}
			this.valueForTestUnitaire += 0.01f;
			if (this.valueForTestUnitaire > 1f)
			{
				this.valueForTestUnitaire -= 1f;
			}
		}


		/// <summary>
		/// Pool of mesh holders for one topology. A holder moves from the free list to current
		/// while it is being filled, then to the used list when closed, and back to free on Clear.
		/// Only used holders are uploaded and shown.
		/// </summary>
		public struct GameObjectAndMeshHolders
		{
			public Material Material;

			private Transform parentTransform;

			private List<UnityEngineGeometryDebugManager.GameObjectAndMeshHolder> notUsedGameObjectAndMeshHolders;

			private List<UnityEngineGeometryDebugManager.GameObjectAndMeshHolder> usedGameObjectAndMeshHolders;

			/// <summary>
			/// The holder that commands are writing into, or null. Close, or a request that would
			/// overflow it, moves it to the used list.
			/// </summary>
			private UnityEngineGeometryDebugManager.GameObjectAndMeshHolder currentGameObjectAndMeshHolder;

			private int gameObjectAndMeshHolderVertexCapacity;

			private int gameObjectAndMeshHolderIndexCapacity;

			private MeshTopology meshTopology;

			private string gameObjectName;

			/// <summary>
			/// Only records settings; mesh objects are created later, on demand, by
			/// GetOrCreateGameObjectAndMeshHolder.
			/// </summary>
			public void Init(Transform parentTransform, string gameObjectName, int vertexCapacity, int indexCapacity, Material material, MeshTopology meshTopology)
			{
				this.gameObjectName = gameObjectName;
				this.notUsedGameObjectAndMeshHolders = new List<UnityEngineGeometryDebugManager.GameObjectAndMeshHolder>();
				this.usedGameObjectAndMeshHolders = new List<UnityEngineGeometryDebugManager.GameObjectAndMeshHolder>();
				this.parentTransform = parentTransform;
				this.gameObjectAndMeshHolderVertexCapacity = vertexCapacity;
				this.gameObjectAndMeshHolderIndexCapacity = indexCapacity;
				this.meshTopology = meshTopology;
				this.Material = material;
			}

			/// <summary>
			/// Rewinds each used holder's cursors and hides it while it waits in the free list. The
			/// array contents are left for the next commands to overwrite.
			/// </summary>
			public void Clear()
			{
				foreach (UnityEngineGeometryDebugManager.GameObjectAndMeshHolder gameObjectAndMeshHolder in this.usedGameObjectAndMeshHolders)
				{
					gameObjectAndMeshHolder.Clear();
					gameObjectAndMeshHolder.SetActive(false);
					this.notUsedGameObjectAndMeshHolders.Add(gameObjectAndMeshHolder);
				}
				this.usedGameObjectAndMeshHolders.Clear();
			}

			/// <summary>
			/// Uploads every used holder before activating any of them.
			/// </summary>
			public void Close()
			{
				if (currentGameObjectAndMeshHolder != null)
				{
					this.CloseCurrentGameObjectAndMeshHolder();
				}
				foreach (UnityEngineGeometryDebugManager.GameObjectAndMeshHolder gameObjectAndMeshHolder in this.usedGameObjectAndMeshHolders)
				{
					gameObjectAndMeshHolder.ApplyToUnityMesh();
				}
				foreach (UnityEngineGeometryDebugManager.GameObjectAndMeshHolder gameObjectAndMeshHolder2 in this.usedGameObjectAndMeshHolders)
				{
					gameObjectAndMeshHolder2.SetActive(true);
				}
			}

			/// <summary>
			/// Updates the pool's Material, which holders created later will use, and every
			/// existing holder in each of the three states.
			/// </summary>
			public void SetMaterial(Material material)
			{
				if (material != this.Material)
				{
					this.Material = material;
					foreach (UnityEngineGeometryDebugManager.GameObjectAndMeshHolder gameObjectAndMeshHolder in this.notUsedGameObjectAndMeshHolders)
					{
						gameObjectAndMeshHolder.SetMaterial(material);
					}
					if (currentGameObjectAndMeshHolder != null)
					{
						currentGameObjectAndMeshHolder.SetMaterial(material);
					}
					foreach (UnityEngineGeometryDebugManager.GameObjectAndMeshHolder gameObjectAndMeshHolder2 in this.usedGameObjectAndMeshHolders)
					{
						gameObjectAndMeshHolder2.SetMaterial(material);
					}
				}
			}

			/// <summary>
			/// Returns the current holder if it can still take the request; otherwise it closes
			/// that holder and takes the last free one or creates a new one. The test uses &gt;=,
			/// so a holder is never filled up to its exact capacity. For example, a wire holder at
			/// vertex cursor 24998 asked for 2 more gives 25000 &gt;= 25000, and a new holder is
			/// taken. The returned object is shared, so the caller writes into it and advances its
			/// cursors directly. A single request must be smaller than a holder's capacity, which
			/// the asserts check.
			/// </summary>
			public UnityEngineGeometryDebugManager.GameObjectAndMeshHolder GetOrCreateGameObjectAndMeshHolder(int neededVertex, int neededIndex)
			{
				if (currentGameObjectAndMeshHolder != null)
				{
					if (currentGameObjectAndMeshHolder.FirstIndexIndex + neededIndex >= currentGameObjectAndMeshHolder.IndexCapacity || currentGameObjectAndMeshHolder.FirstVertexIndex + neededVertex >= currentGameObjectAndMeshHolder.VertexCapacity)
					{
						this.CloseCurrentGameObjectAndMeshHolder();
						Diagnostics.Assert(currentGameObjectAndMeshHolder == null);
					}
				}
				if (currentGameObjectAndMeshHolder == null)
				{
					if (this.notUsedGameObjectAndMeshHolders.Count > 0)
					{
						// Takes from the end of the free list so the removal does not shift
						// elements.
						this.currentGameObjectAndMeshHolder = this.notUsedGameObjectAndMeshHolders[this.notUsedGameObjectAndMeshHolders.Count - 1];
						this.notUsedGameObjectAndMeshHolders.RemoveRange(this.notUsedGameObjectAndMeshHolders.Count - 1, 1);
					}
					else
					{
						// New holders use the pool's current Material and capacities.
						this.currentGameObjectAndMeshHolder = new UnityEngineGeometryDebugManager.GameObjectAndMeshHolder(this.parentTransform, this.gameObjectName, this.gameObjectAndMeshHolderVertexCapacity, this.gameObjectAndMeshHolderIndexCapacity, this.meshTopology, Material);
					}
				}
				Diagnostics.Assert(currentGameObjectAndMeshHolder != null);
				Diagnostics.Assert((currentGameObjectAndMeshHolder.FirstIndexIndex + neededIndex < currentGameObjectAndMeshHolder.IndexCapacity));
				Diagnostics.Assert((currentGameObjectAndMeshHolder.FirstVertexIndex + neededVertex < currentGameObjectAndMeshHolder.VertexCapacity));
				return this.currentGameObjectAndMeshHolder;
			}

			/// <summary>
			/// Zeroes the holder's unwritten indices, files it as used and clears current so the
			/// next request picks another holder.
			/// </summary>
			private void CloseCurrentGameObjectAndMeshHolder()
			{
				Diagnostics.Assert(currentGameObjectAndMeshHolder != null);
				currentGameObjectAndMeshHolder.Close();
				this.usedGameObjectAndMeshHolders.Add(currentGameObjectAndMeshHolder);
				currentGameObjectAndMeshHolder = null;
			}
		}

		private struct DrawIconDebugCommand : UnityEngineGeometryDebugManager.IDebugCommand
		{

			public DrawIconDebugCommand(Vector3 center, string name, bool allowScaling)
			{
			}

			public void DrawDebug(UnityEngineGeometryDebugManager debugManager)
			{
			}
		}

		private struct DrawLineDebugCommand : UnityEngineGeometryDebugManager.IDebugCommand
		{

			private readonly Color color;

			private readonly Vector3 from;

			private readonly Vector3 to;

			public DrawLineDebugCommand(Vector3 from, Vector3 to, Color color)
			{
				this.from = from;
				this.to = to;
				this.color = color;
			}

			/// <summary>
			/// Writes one segment: two vertices sharing the color and two indices pointing at them,
			/// then advances both cursors by 2.
			/// </summary>
			public void DrawDebug(UnityEngineGeometryDebugManager debugManager)
			{
				UnityEngineGeometryDebugManager.GameObjectAndMeshHolder orCreateGameObjectAndMeshHolder = debugManager.WireGameObjectAndMeshHolders.GetOrCreateGameObjectAndMeshHolder(2, 2);
				int firstVertexIndex = orCreateGameObjectAndMeshHolder.FirstVertexIndex;
				int firstIndexIndex = orCreateGameObjectAndMeshHolder.FirstIndexIndex;
				orCreateGameObjectAndMeshHolder.Vertices[firstVertexIndex] = this.from;
				orCreateGameObjectAndMeshHolder.Vertices[firstVertexIndex + 1] = this.to;
				orCreateGameObjectAndMeshHolder.Colors[firstVertexIndex] = this.color;
				orCreateGameObjectAndMeshHolder.Colors[firstVertexIndex + 1] = this.color;
				orCreateGameObjectAndMeshHolder.Indices[firstIndexIndex] = firstVertexIndex;
				orCreateGameObjectAndMeshHolder.Indices[firstIndexIndex + 1] = firstVertexIndex + 1;
				orCreateGameObjectAndMeshHolder.FirstVertexIndex += 2;
				orCreateGameObjectAndMeshHolder.FirstIndexIndex += 2;
			}
		}

		private struct DrawWireCubeDebugCommand : UnityEngineGeometryDebugManager.IDebugCommand
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly Vector3 size;

			public DrawWireCubeDebugCommand(Vector3 center, Vector3 size, Color color)
			{
				this.center = center;
				this.size = size;
				this.color = color;
			}

			/// <summary>
			/// Corner n = i*4 + j*2 + k takes -half or +half of size on x, y and z as i, j and k
			/// are 0 or 1. Each corner whose bit on an axis is 0 gets an edge to the corner with
			/// that bit set. That gives 4 edges per axis, 12 edges and 24 indices: corner 0 links
			/// to 4, 2 and 1, and corner 7 adds none.
			/// </summary>
			public void DrawDebug(UnityEngineGeometryDebugManager debugManager)
			{
				// Create game object
				int vertexCount = 8;
				int indexCount = 24;
				var orCreateGameObjectAndMeshHolder = debugManager.WireGameObjectAndMeshHolders.GetOrCreateGameObjectAndMeshHolder(vertexCount, indexCount);

				// Create vertices
				int firstVertexIndex = orCreateGameObjectAndMeshHolder.FirstVertexIndex;
				int vertexIndex = firstVertexIndex;
				for (int i = 0; i < 2; i++)
					for (int j = 0; j < 2; j++)
						for (int k = 0; k < 2; k++)
						{
							// (i - 0.5) is -0.5 or +0.5, so a 2 x 1 x 1 cube at the origin spans x
							// from -1 to 1 and y and z from -0.5 to 0.5.
							orCreateGameObjectAndMeshHolder.Vertices[vertexIndex] = center + new Vector3((i - 0.5f) * size.x, (j - 0.5f) * size.y, (k - 0.5f) * size.z);
							orCreateGameObjectAndMeshHolder.Normales[vertexIndex] = Vector3.zero;
							orCreateGameObjectAndMeshHolder.Colors[vertexIndex] = color;
							orCreateGameObjectAndMeshHolder.Uvs[vertexIndex] = Vector2.zero;
							vertexIndex++;
						}

				// Create lines
				int firstIndexIndex = orCreateGameObjectAndMeshHolder.FirstIndexIndex;
				int indexIndex = firstIndexIndex;
				for (int i = 0; i < 2; i++)
					for (int j = 0; j < 2; j++)
						for (int k = 0; k < 2; k++)
						{
							int currentVertex = i * 4 + j * 2 + k;
							if (i == 0)
							{
								orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + currentVertex;
								// With i == 0, (1 - i) * 4 is 4, so this links the corner to the
								// one 4 further on along the x axis. The j and k branches below do
								// the same with offsets 2 and 1.
								orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + (1 - i) * 4 + j * 2 + k;
								indexIndex += 2;
							}
							if (j == 0)
							{
								orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + currentVertex;
								orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + i * 4 + (1 - j) * 2 + k;
								indexIndex += 2;
							}
							if (k == 0)
							{
								orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + currentVertex;
								orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + i * 4 + j * 2 + (1 - k);
								indexIndex += 2;
							}
						}
				
				Diagnostics.Assert((vertexIndex - firstVertexIndex) == (vertexCount));
				Diagnostics.Assert((indexIndex - firstIndexIndex) == (indexCount));
				orCreateGameObjectAndMeshHolder.FirstVertexIndex = vertexIndex;
				orCreateGameObjectAndMeshHolder.FirstIndexIndex = indexIndex;
			}
		}

		private struct DrawWireSphereDebugCommand : UnityEngineGeometryDebugManager.IDebugCommand
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly float radius;
			
			private readonly int stepCount;

			public DrawWireSphereDebugCommand(Vector3 center, float radius, Color color, int stepCount)
			{
				this.center = center;
				this.radius = radius;
				this.color = color;
				this.stepCount = Math.Max(3, stepCount);
			}

			/// <summary>
			/// Builds stepCount meridians of stepCount + 1 points each, from the top pole to the
			/// bottom one. theta and phi are unit vectors advanced by a 2D rotation per step,
			/// instead of calling sin and cos for each vertex. phi starts at (0, 1), so phi.x is
			/// the sine and phi.y the cosine of the angle from the +y pole, and phi reaches (0, -1)
			/// after stepCount steps of pi / stepCount. Pole points are repeated on every meridian.
			/// </summary>
			public void DrawDebug(UnityEngineGeometryDebugManager debugManager)
			{
				int horizontalStepCount = stepCount;
				int verticalStepCount = stepCount;
				float deltaTheta = (float)(2 * Math.PI) / horizontalStepCount;
				float cosDeltaTheta = (float)Math.Cos(deltaTheta);
				float sinDeltaTheta = (float)Math.Sin(deltaTheta);
				float deltaPhi = Mathf.PI / verticalStepCount;
				float cosDeltaPhi = (float)Math.Cos(deltaPhi);
				float sinDeltaPhi = (float)Math.Sin(deltaPhi);
				// Create game object
				int vertexCount = (horizontalStepCount) * (verticalStepCount + 1);
				// Meridian segments come to stepCount per meridian. Ring segments come to one per
				// meridian on each of the stepCount - 1 inner rows, skipping the poles, where a
				// ring would collapse to a point. With 10 steps this gives 200 + 180 = 380
				// indices.
				int indexCount = verticalStepCount * horizontalStepCount * 2 + (verticalStepCount - 1) * horizontalStepCount * 2;
				var orCreateGameObjectAndMeshHolder = debugManager.WireGameObjectAndMeshHolders.GetOrCreateGameObjectAndMeshHolder(vertexCount, indexCount);

				// Create vertices
				int firstVertexIndex = orCreateGameObjectAndMeshHolder.FirstVertexIndex;
				var theta = new Vector2(1, 0);
				int vertexIndex = firstVertexIndex;
				for (int x = 0; x < horizontalStepCount; ++x)
				{
					var phi = new Vector2(0, 1);
					for (int y = 0; y <= verticalStepCount; ++y)
					{
						var vertexCenter = new Vector3(phi.x * theta.x, phi.y, phi.x * theta.y);
						orCreateGameObjectAndMeshHolder.Vertices[vertexIndex] = center + radius * vertexCenter;
						// Normals are the unit direction from the center and do not depend on
						// radius.
						orCreateGameObjectAndMeshHolder.Normales[vertexIndex] = vertexCenter;
						orCreateGameObjectAndMeshHolder.Colors[vertexIndex] = color;
						orCreateGameObjectAndMeshHolder.Uvs[vertexIndex] = Vector2.zero;
						vertexIndex++;
						var saved_phi = phi;
						phi.x = saved_phi.x * cosDeltaPhi + saved_phi.y * sinDeltaPhi;
						phi.y = -saved_phi.x * sinDeltaPhi + saved_phi.y * cosDeltaPhi;
					}
					var saved_theta = theta;
					theta.x = saved_theta.x * cosDeltaTheta + saved_theta.y * sinDeltaTheta;
					theta.y = -saved_theta.x * sinDeltaTheta + saved_theta.y * cosDeltaTheta;
				}

				// Create lines
				int firstIndexIndex = orCreateGameObjectAndMeshHolder.FirstIndexIndex;
				int indexIndex = firstIndexIndex;
				for (int x = 0; x < horizontalStepCount; ++x)
				{
					for (int y = 0; y < verticalStepCount; ++y)
					{
						orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + x * (verticalStepCount + 1) + y;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + x * (verticalStepCount + 1) + y + 1;

						indexIndex += 2;
					}
				}
				// Only rows 1 to stepCount - 1 get rings. (x + 1) % horizontalStepCount closes
				// each ring by linking the last meridian back to the first.
				for (int y = 1; y < verticalStepCount; ++y)
				{
					for (int x = 0; x < horizontalStepCount; ++x)
					{
						orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + x * (verticalStepCount + 1) + y;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + ((x + 1) % horizontalStepCount) * (verticalStepCount + 1) + y;
						indexIndex += 2;
					}
				}
				Diagnostics.Assert((vertexIndex - firstVertexIndex) == (vertexCount));
				Diagnostics.Assert((indexIndex - firstIndexIndex) == (indexCount));
				orCreateGameObjectAndMeshHolder.FirstVertexIndex = vertexIndex;
				orCreateGameObjectAndMeshHolder.FirstIndexIndex = indexIndex;
			}
		}

		private struct DrawSphereDebugCommand
		{
			private readonly Vector3 center;

			private readonly Color color;

			private readonly float radius;

			private readonly int stepCount;

			public DrawSphereDebugCommand(Vector3 center, float radius, Color color, int stepCount)
			{
				this.center = center;
				this.radius = radius;
				this.color = color;
				this.stepCount = stepCount;
			}

			/// <summary>
			/// Builds the same vertex grid as the wire sphere but writes it to the filled pool.
			/// Each cell between meridian x, the next meridian (wrapping through nextX) and rows y
			/// and y + 1 becomes two triangles, 6 indices. On the pole rows, one triangle of each
			/// pair has zero area because neighboring meridians share the pole's position. With 5
			/// steps this gives 30 vertices and 150 indices.
			/// </summary>
			public void DrawDebug(UnityEngineGeometryDebugManager debugManager)
			{
				int horizontalStepCount = stepCount;
				int verticalStepCount = stepCount;
				float deltaTheta = (float)(2 * Math.PI) / horizontalStepCount;
				float cosDeltaTheta = (float)Math.Cos(deltaTheta);
				float sinDeltaTheta = (float)Math.Sin(deltaTheta);
				float deltaPhi = Mathf.PI / verticalStepCount;
				float cosDeltaPhi = (float)Math.Cos(deltaPhi);
				float sinDeltaPhi = (float)Math.Sin(deltaPhi);
				// Create game object
				int vertexCount = (horizontalStepCount) * (verticalStepCount + 1);
				int indexCount = verticalStepCount * horizontalStepCount * 6;
				var orCreateGameObjectAndMeshHolder = debugManager.FilledGameObjectAndMeshHolders.GetOrCreateGameObjectAndMeshHolder(vertexCount, indexCount);

				// Create vertices
				int firstVertexIndex = orCreateGameObjectAndMeshHolder.FirstVertexIndex;
				var theta = new Vector2(1, 0);
				int vertexIndex = firstVertexIndex;
				for (int x = 0; x < horizontalStepCount; ++x)
				{
					var phi = new Vector2(0, 1);
					for (int y = 0; y <= verticalStepCount; ++y)
					{
						var vertexCenter = new Vector3(phi.x * theta.x, phi.y, phi.x * theta.y);
						orCreateGameObjectAndMeshHolder.Vertices[vertexIndex] = center + radius * vertexCenter;
						orCreateGameObjectAndMeshHolder.Normales[vertexIndex] = vertexCenter;
						orCreateGameObjectAndMeshHolder.Colors[vertexIndex] = color;
						orCreateGameObjectAndMeshHolder.Uvs[vertexIndex] = Vector2.zero;

						vertexIndex++;
						var saved_phi = phi;
						phi.x = saved_phi.x * cosDeltaPhi + saved_phi.y * sinDeltaPhi;
						phi.y = -saved_phi.x * sinDeltaPhi + saved_phi.y * cosDeltaPhi;
					}

					var saved_theta = theta;
					theta.x = saved_theta.x * cosDeltaTheta + saved_theta.y * sinDeltaTheta;
					theta.y = -saved_theta.x * sinDeltaTheta + saved_theta.y * cosDeltaTheta;
				}

				// Create faces
				int firstIndexIndex = orCreateGameObjectAndMeshHolder.FirstIndexIndex;
				int indexIndex = firstIndexIndex;
				for (int x = 0; x < horizontalStepCount; ++x)
				{
					for (int y = 0; y < verticalStepCount; ++y)
					{
						int nextX = (x + 1) % horizontalStepCount;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex] = firstVertexIndex + x * (verticalStepCount + 1) + y;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 1] = firstVertexIndex + x * (verticalStepCount + 1) + y + 1;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 2] = firstVertexIndex + nextX * (verticalStepCount + 1) + y;

						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 3] = firstVertexIndex + nextX * (verticalStepCount + 1) + y;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 4] = firstVertexIndex + x * (verticalStepCount + 1) + y + 1;
						orCreateGameObjectAndMeshHolder.Indices[indexIndex + 5] = firstVertexIndex + nextX * (verticalStepCount + 1) + y + 1;
						indexIndex += 6;
					}
				}
				Diagnostics.Assert((vertexIndex - firstVertexIndex) == (vertexCount));
				Diagnostics.Assert((indexIndex - firstIndexIndex) == (indexCount));
				orCreateGameObjectAndMeshHolder.FirstVertexIndex = vertexIndex;
				orCreateGameObjectAndMeshHolder.FirstIndexIndex = indexIndex;
			}
		}

		/// <summary>
		/// Owns one GameObject with a MeshFilter, a MeshRenderer and a dynamic Mesh, plus CPU-side
		/// arrays sized to the capacities. Commands write at FirstVertexIndex and FirstIndexIndex,
		/// the next free slots, and advance them. ApplyToUnityMesh copies the whole arrays to the
		/// Mesh.
		/// </summary>
		public class GameObjectAndMeshHolder
		{
			public int FirstVertexIndex;

			public int FirstIndexIndex;

			public Vector3[] Vertices;

			public Vector3[] Normales;

			public Vector2[] Uvs;

			public Color[] Colors;

			public int[] Indices;

			private Mesh mesh;

			private MeshTopology topology;

			private Material meshMaterial;

			/// <summary>
			/// The GameObject is reached only through this weak reference, which SetActive checks.
			/// </summary>
			private WeakReference gameObjectWeakRef;

			private MeshRenderer meshRenderer;

			public GameObjectAndMeshHolder(Transform parentTransform, string gameObjectName, int vertexCapacity, int indexCapacity, MeshTopology topology, Material meshMaterial)
			{
				this.topology = topology;
				this.meshMaterial = meshMaterial;
				this.mesh = new Mesh();
				// MarkDynamic tells Unity the mesh will be rewritten often.
				this.mesh.MarkDynamic();
				this.VertexCapacity = vertexCapacity;
				this.IndexCapacity = indexCapacity;
				this.Vertices = new Vector3[this.VertexCapacity];
				this.Normales = new Vector3[this.VertexCapacity];
				this.Uvs = new Vector2[this.VertexCapacity];
				this.Colors = new Color[this.VertexCapacity];
				this.Indices = new int[this.IndexCapacity];
				this.ClearVertices();
				this.ClearIndices();
				GameObject gameObject = new GameObject(gameObjectName);
				gameObjectWeakRef = new WeakReference(gameObject);
				MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
				gameObject.transform.parent = parentTransform;
				// Starts hidden; the pool activates it only after geometry has been uploaded.
				gameObject.SetActive(false);
				meshRenderer.material = this.meshMaterial;
				meshFilter.mesh = this.mesh;
				this.Close();
			}

			public int IndexCapacity { get; private set; }

			public int VertexCapacity { get; private set; }

			/// <summary>
			/// Only rewinds the cursors; Close neutralizes the leftover data past them.
			/// </summary>
			public void Clear()
			{
				this.FirstIndexIndex = 0;
				this.FirstVertexIndex = 0;
			}

			public void Close()
			{
				this.ClearRemainingIndices();
			}

			/// <summary>
			/// Uploads the full-capacity arrays, including unwritten slots. Vertices are assigned
			/// before indices because Unity checks indices against the current vertex count. Unused
			/// indices are 0, so they form degenerate primitives on vertex 0 that draw nothing
			/// visible.
			/// </summary>
			public void ApplyToUnityMesh()
			{
				this.mesh.vertices = this.Vertices;
				this.mesh.normals = this.Normales;
				this.mesh.uv = this.Uvs;
				this.mesh.colors = this.Colors;
				this.mesh.SetIndices(this.Indices, this.topology, 0);
			}

			public void SetActive(bool active)
			{
				// Does nothing if the GameObject has been collected or destroyed. The second test
				// uses UnityEngine.Object's conversion to bool, which is false for a destroyed
				// object.
				if (gameObjectWeakRef.Target is GameObject gameObject && gameObject)
					gameObject.SetActive(active);
			}

			public void SetMaterial(Material material)
			{
				this.meshMaterial = material;
				this.meshRenderer.material = material;
			}

			private void ClearVertices()
			{
				Diagnostics.Assert(this.VertexCapacity == this.Vertices.Length);
				for (int i = 0; i < this.VertexCapacity; i++)
				{
					this.Vertices[i] = Vector3.zero;
					this.Normales[i] = Vector3.zero;
					this.Uvs[i] = Vector2.zero;
					this.Colors[i] = Color.black;
				}
			}

			private void ClearIndices()
			{
				Diagnostics.Assert(this.IndexCapacity == this.Indices.Length);
				for (int i = 0; i < this.IndexCapacity; i++)
				{
					this.Indices[i] = 0;
				}
			}

			/// <summary>
			/// Zeroes indices from the cursor to the end, so data from an earlier fill cannot draw
			/// again. For example, cursor 6 with capacity 50000 clears slots 6 to 49999.
			/// </summary>
			private void ClearRemainingIndices()
			{
				Diagnostics.Assert(this.IndexCapacity == this.Indices.Length);
				for (int i = this.FirstIndexIndex; i < this.IndexCapacity; i++)
				{
					this.Indices[i] = 0;
				}
			}
		}

		/// <summary>
		/// Commands receive the manager so each one can pick the wire or filled pool it writes to.
		/// </summary>
		private interface IDebugCommand
		{
			void DrawDebug(UnityEngineGeometryDebugManager debugManager);
		}
	}
}
