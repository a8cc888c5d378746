/*
 * Tests how AgeRenderer turns the visible transform tree into meshes. It covers grouping by
 * material and culling of hidden or fully transparent elements, clipping through the second UVs,
 * local matrices, forced mesh splits, and changes made after the first pass. It also covers hiding
 * the whole GUI, the atlas packing images and glyphs, and drawing through GL out of play mode.
 * Every test builds a fresh scene with RenderScene and inspects the meshes after EngineLoop
 * frames.
 */
using System.Linq;

using Cyrotor.Tests.AgeGui;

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

			// The textures exist before the first frame, so they are packed into the atlas, which
			// lets First and Child share its material.
			EngineLoop.Frame();

			var meshes = RenderScene.Meshes(renderer);
			// Hidden and Transparent add nothing. First and its child form one 8-vertex mesh, and
			// Custom's own material gives it a second mesh of 4.
			Assert.Equal(2, meshes.Count);
			Assert.Equal(8, meshes[0].VertexList.Count);
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, meshes[0].QuadList);
			// First's bottom-left corner is at (10, 20 + 50). The child's position adds to its
			// parent's: x = 10 + 5 = 15, and its bottom edge is at 20 + 5 + 10 = 35.
			Assert.Equal(new Vector2(10f, 70f), RenderScene.Corners(meshes[0], 0, 1)[0]);
			Assert.Equal(new Vector2(15f, 35f), RenderScene.Corners(meshes[0], 4, 1)[0]);
			Assert.Equal(4, meshes[1].VertexList.Count);
		}

		[Fact]
		public void AParentClipsItsChildrenThroughTheSecondUvsUnlessTheyOverrideTheClip()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgeTransform parent = RenderScene.Add<AgeTransform>(renderer, 100f, 100f, 50f, 50f);
			Texture2D texture = RenderScene.Texture("Image", 4, 4);
			RenderScene.Image(parent, 25f, 25f, 50f, 50f, texture);
			RenderScene.Image(parent, 25f, 25f, 50f, 50f, texture).AgeTransform.OverrideClip = true;
			EngineLoop.Frame();

			var uv2 = RenderScene.Meshes(renderer).Single().Uv2List;
			// Each coordinate maps to 0.0625 + 0.875 × (offset / clip size). For x = 125 within
			// the parent's 100 to 150, that is 0.0625 + 0.875 × 0.5 = 0.5, and the far edge at 175
			// gives 1.375. The overriding image is measured against the 800-pixel screen instead.
			Assert.Equal(new Vector2(0.5f, 1.375f), uv2[0]);
			Assert.Equal(new Vector2(1.375f, 0.5f), uv2[2]);
			Assert.Equal((125f / 800f * 0.875f) + 0.0625f, uv2[4].x, 5);
		}

		[Fact]
		public void ALocalMatrixTiltsAndScalesTheElementAboutItsCentre()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgeTransform element = RenderScene.Image(renderer.AgeTransform, 100f, 100f, 100f, 100f, RenderScene.Texture("Image", 4, 4)).AgeTransform;
			element.LocalMatrix = true;
			element.TiltAngle = 180f;
			element.UniformScale = 2f;
			EngineLoop.Frame();

			Vector2 corner = RenderScene.Corners(RenderScene.Meshes(renderer).Single(), 0, 1)[0];
			// The element's centre is (150, 150), and its bottom-left corner sits at offset (−50,
			// 50). Doubling gives (−100, 100), and turning it by 180° gives (100, −100), which
			// lands at (250, 50).
			Assert.Equal(250f, corner.x, 3);
			Assert.Equal(50f, corner.y, 3);
		}

		[Fact]
		public void StartNewMeshBeginsAMeshForTheSameMaterial()
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("First", 4, 4));
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Second", 4, 4)).AgeTransform.StartNewMesh = true;
			EngineLoop.Frame();
			// Both textures sit in the atlas and share its material, yet the flag still splits
			// them into two meshes.
			Assert.Equal(2, RenderScene.Meshes(renderer).Count);
		}

		[Fact]
		public void ChangesAfterTheFirstPassReachTheMeshesAtTheNextOne()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveImage first = RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("First", 4, 4));
			AgePrimitiveImage second = RenderScene.Image(renderer.AgeTransform, 20f, 0f, 10f, 10f, RenderScene.Texture("Second", 4, 4));
			EngineLoop.Frame();
			second.AgeTransform.Visible = false;
			first.AgeTransform.Alpha = 0.5f;
			first.AgeTransform.X = 5f;
			// Two runs are enough for hiding, alpha and position changes to reach the mesh: the
			// second quad disappears, and the first carries alpha 0.5 at x 5.
			EngineLoop.Run(2);

			AgeMesh mesh = RenderScene.Meshes(renderer).Single();
			Assert.Equal(4, mesh.VertexList.Count);
			Assert.Equal(0.5f, mesh.ColorList[0].a);
			Assert.Equal(5f, mesh.VertexList[0].x);

			second.AgeTransform.Visible = true;
			EngineLoop.Run(2);
			Assert.Equal(8, RenderScene.Meshes(renderer).Single().VertexList.Count);
		}

		[Fact]
		public void AnImageGivenAtRunTimeIsDrawnAndLeavesNoStaleCopyBehind()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveImage first = RenderScene.Add<AgePrimitiveImage>(renderer, 0f, 0f, 10f, 10f);
			RenderScene.Image(renderer.AgeTransform, 20f, 0f, 10f, 10f, RenderScene.Texture("Second", 4, 4));
			EngineLoop.Frame();
			// This image arrives after the atlas was built, so it is drawn in a mesh of its own.
			// The test checks that each of the two images appears exactly once.
			first.Image = RenderScene.Texture("First", 4, 4);
			EngineLoop.Run(2);

			var meshes = RenderScene.Meshes(renderer);
			Assert.Equal(new[] { 0f, 20f }, meshes.Select(mesh => mesh.VertexList[0].x));
			Assert.All(meshes, mesh => Assert.Equal(4, mesh.VertexList.Count));
		}

		[Fact]
		public void AMovieThatStartsDrawingLeavesNoStaleCopyBehind()
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Before", 4, 4));
			RenderScene.Movie("Intro.wmv", 2, 2, 3);
			AgePrimitiveAVProWindowsMediaMovie movie = RenderScene.Add<AgePrimitiveAVProWindowsMediaMovie>(renderer, 0f, 0f, 40f, 20f);
			AgePrimitiveImage after = RenderScene.Image(renderer.AgeTransform, 0f, 20f, 10f, 10f, RenderScene.Texture("After", 4, 4));

			// Before and After share the first mesh until the movie, given at run time, takes a mesh of its own.
			EngineLoop.Frame();
			movie.MovieName = "Intro.wmv";
			EngineLoop.Run(2);

			// Each of the three quads is then in its own mesh.
			Assert.Equal(new[] { 4, 4, 4 }, RenderScene.Meshes(renderer).Select(mesh => mesh.VertexList.Count));
			after.AgeTransform.X = 500f;
			EngineLoop.Run(2);
			// A vertex at x 0 below screen y 20 could only be a leftover copy of After, since
			// Before and the movie stop at y 20.
			Assert.DoesNotContain(RenderScene.Meshes(renderer), mesh => mesh.VertexList.Any(vertex => vertex.x == 0f && vertex.y < Screen.height - 19f));
		}

		[Fact]
		public void WithTheGuiHiddenNothingIsDrawn()
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Image", 4, 4));
			// With ShowGui off, the frame leaves every mesh empty.
			AgeManager.Instance.ShowGui = false;
			EngineLoop.Frame();
			Assert.Empty(RenderScene.Meshes(renderer));
		}

		[Fact]
		public void TheAtlasPacksTheImagesAndGlyphsAndThePrimitivesUseItsUvs()
		{
			AgeRenderer renderer = RenderScene.Build();
			Texture2D red = RenderScene.Texture("Red", 4, 4);
			red.SetPixels(Enumerable.Repeat(Color.red, 16).ToArray());
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, red);
			AgePrimitiveLabel label = AgeGuiScene.Label(renderer.AgeTransform, 100f);
			label.Font.name = "Font";
			label.Font.IncorporateToAtlas = true;
			label.Font.Texture = new Texture2D(8, 8);
			label.Font.Characters = new[] { new AgeFont.Character { Charcode = 'A', Advance = 8f, Size = new Vector2(8f, 8f), Uv = new Rect(0f, 0f, 1f, 1f) } };
			label.Text = "A";
			EngineLoop.Frame();

			AgeAtlas atlas = renderer.GetComponent<AgeAtlas>();
			Rect image = atlas.TextureMap[red];
			// Glyphs are looked up under the font's name in capitals followed by the character
			// code: 65 for 'A'.
			Rect glyph = atlas.TextureMap[atlas.TextureLookup["FONT65"]];
			Assert.Equal(Color.red, atlas.MegaTexture.GetPixels((int)(image.x * atlas.MegaTexture.width), (int)(image.y * atlas.MegaTexture.height), 1, 1)[0]);
			Assert.Same(atlas.MegaTexture, atlas.AtlasMaterial.mainTexture);
			Assert.Same(atlas.AtlasMaterial, label.Font.GetRenderMaterial());
			AgeMesh mesh = RenderScene.Meshes(renderer).Single();
			// The image's first UV and the glyph's first UV (vertex 4) are the minimum corners of
			// their atlas rectangles.
			Assert.Equal(image.min, mesh.UvList[0]);
			Assert.Equal(glyph.min, mesh.UvList[4]);
		}

		[Fact]
		public void OutOfPlayModeTheTreeIsDrawnThroughGL()
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Image(renderer.AgeTransform, 10f, 20f, 40f, 30f, RenderScene.Texture("Image", 8, 8));
			AgeGuiScene.Add<AgeControlButton>(renderer.AgeTransform, 0f, 0f, 10f, 10f);
			AgeGuiScene.Label(renderer.AgeTransform, 100f).Text = "AB";
			EngineLoop.Frame();
			// Clearing after the first frame means only the GL pass's vertices are counted.
			GL.Vertices.Clear();
			UnityEngine.Application.isPlaying = false;
			try
			{
				EngineLoop.Frame();
			}
			finally
			{
				// Play mode is restored even if the frame throws, so that later tests run in play
				// mode.
				UnityEngine.Application.isPlaying = true;
			}

			Assert.Equal(12, GL.Vertices.Count);
			// The first GL vertex is the image's bottom-left corner. Its flipped y is 601 − (20 +
			// 30) = 551.
			Assert.Equal(new Vector3(10f, 601f - 50f, 0f), GL.Vertices[0]);
		}
	}
}
