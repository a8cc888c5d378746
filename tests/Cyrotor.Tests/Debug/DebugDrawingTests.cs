/*
 * Tests for the debug drawing managers: the gizmo manager queues draw commands and replays them
 * once, and the geometry manager batches lines, cubes and spheres into line and triangle meshes
 * under its object, opening another mesh when one is full. Each test first calls TestEngine.Reset
 * so that state from earlier tests is cleared before the scene is built and frames are run.
 */
using System.Linq;
using System.Reflection;

using Cyrotor.Unity.Debug;
using Cyrotor.Unity.Framework;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Debug
{
	public class DebugDrawingTests
	{
		[Fact]
		public void TheGizmoManagerQueuesDrawCommandsAndDrawsThemOnce()
		{
			TestEngine.Reset();
			DebugManager debugManager = Host.BootScene.Build().GetComponentInChildren<DebugManager>();
			// Running three frames lets the debug manager start and register its drawing service.
			EngineLoop.Run(3);
			UnityEngineGizmoDebugManager gizmos = debugManager.UnityEngineGizmoDebugManager;
			Assert.Same(gizmos, Services.GetService<I3DDebugService>());
			gizmos.DrawLine(Vector3.zero, Vector3.up, Color.red);
			gizmos.DrawWireCube(Vector3.one, Vector3.one, Color.green);
			// The Drawn record is cleared after the calls are queued, so only what DrawGizmos
			// outputs is counted.
			Gizmos.Drawn.Clear();

			EngineLoop.DrawGizmos();
			// The second DrawGizmos adds nothing: the two commands are drawn once, in call order,
			// and then dropped.
			EngineLoop.DrawGizmos();

			Assert.Equal(2, Gizmos.Drawn.Count);
			Assert.StartsWith("Line", Gizmos.Drawn[0]);
			Assert.Contains(Color.red.ToString(), Gizmos.Drawn[0]);
			Assert.StartsWith("WireCube", Gizmos.Drawn[1]);
			// Drawing leaves Gizmos.color at white.
			Assert.Equal(Color.white, Gizmos.color);
		}

		[Fact]
		public void TheGeometryManagerBatchesLinesCubesAndSpheresIntoMeshes()
		{
			// The debug manager of the boot scene, set to draw with geometry as a scene would set it.
			TestEngine.Reset();
			DebugManager debugManager = Host.BootScene.Build().GetComponentInChildren<DebugManager>();
			// The private field is set before any frame runs, so the manager starts with geometry
			// drawing and the service it registers is the geometry one.
			typeof(DebugManager).GetField("debugDisplayMethod", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(debugManager, DebugManager.DebugDisplayMethod.UnityEngineGeometry);
			EngineLoop.Run(3);
			GameObject parent = debugManager.gameObject;
			I3DDebugService geometry = Services.GetService<I3DDebugService>();
			geometry.DrawLine(Vector3.zero, Vector3.up, Color.red);
			geometry.DrawWireCube(Vector3.zero, new Vector3(2f, 4f, 6f), Color.green);
			geometry.DrawSphere(Vector3.one, 2f, Color.blue);

			EngineLoop.Run(1);

			Mesh wire = Mesh(parent, "Wire");
			int[] indices = wire.GetIndices(0);
			Assert.Equal(MeshTopology.Lines, wire.topology);
			// The first line runs from the origin to up, so its second index points at Vector3.up.
			Assert.Equal(Vector3.up, wire.vertices[indices[1]]);
			for (int edge = 1; edge <= 12; edge++)
			{
				// Each edge of the cube joins two corners along one axis, by the size on that axis.
				Vector3 delta = wire.vertices[indices[(2 * edge) + 1]] - wire.vertices[indices[2 * edge]];
				// Edges 1 to 12 are the cube's index pairs after the first line; each must change
				// exactly one axis by that axis's full size of 2, 4 or 6.
				Assert.Equal(1f, (Mathf.Abs(delta.x) / 2f) + (Mathf.Abs(delta.y) / 4f) + (Mathf.Abs(delta.z) / 6f), 3);
				Assert.Equal(1, (delta.x != 0f ? 1 : 0) + (delta.y != 0f ? 1 : 0) + (delta.z != 0f ? 1 : 0));
			}

			Mesh filled = Mesh(parent, "Filled");
			Assert.Equal(MeshTopology.Triangles, filled.topology);
			int[] triangles = filled.GetIndices(0);
			// The sphere's first 5·5·6 = 150 indices refer only to vertices 0 to 29, and the rest
			// of the index buffer is all zeros.
			Assert.Equal((5 * 6) - 1, triangles.Take(5 * 5 * 6).Max());
			Assert.All(triangles.Skip(5 * 5 * 6), index => Assert.Equal(0, index));
			// Vertex 7 lies 2 units, the sphere's radius, from its centre at Vector3.one.
			Assert.Equal(2f, (filled.vertices[7] - Vector3.one).magnitude, 3);

			EngineLoop.Run(1);
			// A frame with nothing drawn leaves every mesh object inactive.
			Assert.All(parent.GetComponentsInChildren<MeshFilter>(true), filter => Assert.False(filter.gameObject.activeSelf));
		}

		[Fact]
		public void AFullMeshIsClosedAndAnotherOneOpened()
		{
			TestEngine.Reset();
			GameObject parent = new GameObject("Debug");
			// The manager is built directly with null for its first two arguments, so this test
			// needs no scene.
			UnityEngineGeometryDebugManager geometry = new UnityEngineGeometryDebugManager(null, null, parent.transform);
			for (int index = 0; index < 200; index++)
			{
				geometry.DrawWireSphere(new Vector3(index, 0f, 0f), 1f, Color.white);
			}

			geometry.Draw(false);

			// The 200 wire spheres do not fit in one mesh, so a second mesh object is opened.
			Assert.Equal(2, parent.GetComponentsInChildren<MeshFilter>().Length);
		}

		private static Mesh Mesh(GameObject parent, string name)
		{
			// Single throws unless exactly one active child mesh has the given name.
			MeshFilter filter = parent.GetComponentsInChildren<MeshFilter>().Single(item => item.gameObject.name == name);
			return filter.mesh;
		}
	}
}
