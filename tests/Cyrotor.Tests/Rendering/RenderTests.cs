using System.Linq;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Rendering
{
	public class RenderTests
	{
		[Fact]
		public void TheCameraDrawsTheVisibleTreeIntoOneMeshAMaterial()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveImage first = RenderScene.Image(renderer.AgeTransform, 10f, 20f, 100f, 50f, RenderScene.Texture("First", 8, 8));
			RenderScene.Image(first.AgeTransform, 5f, 5f, 10f, 10f, RenderScene.Texture("Child", 4, 4));
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Hidden", 4, 4)).AgeTransform.Visible = false;
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Transparent", 4, 4)).AgeTransform.Alpha = 0f;
			AgePrimitiveImage custom = RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Custom", 4, 4));
			custom.CustomMaterial = new Material(Shader.Find("Age/Custom"));

			EngineLoop.Frame();

			var meshes = RenderScene.Meshes(renderer);
			Assert.Equal(2, meshes.Count);
			Assert.Equal(8, meshes[0].VertexList.Count);
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, meshes[0].QuadList);
			Assert.Equal(new Vector2(10f, 70f), RenderScene.Corners(meshes[0], 0, 1)[0]);
			Assert.Equal(new Vector2(15f, 35f), RenderScene.Corners(meshes[0], 4, 1)[0]);
			Assert.Equal(4, meshes[1].VertexList.Count);
		}
	}
}
