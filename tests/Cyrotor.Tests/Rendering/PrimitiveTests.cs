/*
 * Tests each primitive type: image stretch modes and flipping, drop items, radial and rectilinear
 * lines, arcs, sectors, linear and radial histograms, plain textures and camera viewports. Scene
 * runs the first frame before any primitive exists. Draw runs one more frame and returns the only
 * non-empty mesh. Corners gives vertex positions with y pointing down, so rectangles can be
 * compared with the x, y, width and height they were made with.
 */
using System.Linq;

using Cyrotor.Tests.AgeGui;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Rendering
{
	/// <summary>
	/// Each primitive drawn into the mesh of its texture: the atlas is built empty at the first frame, so the
	/// textures added after it have their own materials and span the whole UV square.
	/// </summary>
	public class PrimitiveTests
	{
		/// <summary>
		/// Tests that add textures before the first frame call RenderScene.Build directly instead
		/// of this.
		/// </summary>
		private static AgeRenderer Scene()
		{
			AgeRenderer renderer = RenderScene.Build();
			EngineLoop.Frame();
			return renderer;
		}

		/// <summary>
		/// Single throws if the primitives spread over more than one non-empty mesh, so every
		/// caller also checks that its primitives share one mesh.
		/// </summary>
		private static AgeMesh Draw(AgeRenderer renderer)
		{
			EngineLoop.Frame();
			return RenderScene.Meshes(renderer).Single();
		}

		[Fact]
		public void TheImageCoversItsRectangleAndTakesTheImageItIsSent()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveImage image = RenderScene.Image(renderer.AgeTransform, 10f, 20f, 40f, 30f, RenderScene.Texture("Image", 8, 8));
			AgeMesh mesh = Draw(renderer);
			// The rectangle spans x 10 to 50 and y 20 to 50. Vertices run from the bottom-left
			// corner through top-left and top-right to bottom-right, with the UVs following in the
			// same order.
			Assert.Equal(new[] { new Vector2(10f, 50f), new Vector2(10f, 20f), new Vector2(50f, 20f), new Vector2(50f, 50f) }, RenderScene.Corners(mesh, 0, 4));
			Assert.Equal(new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right }, mesh.UvList);

			Texture2D other = RenderScene.Texture("Other", 8, 8);
			// The OnApplyImage message swaps the image. Both textures arrived after the empty
			// atlas was built, so each one has its own dynamic material: two in all.
			image.gameObject.SendMessage("OnApplyImage", other);
			EngineLoop.Frame();
			Assert.Same(other, image.Image);
			Assert.Equal(2, renderer.MeshBuilder.DynamicMaterialCount);
		}

		[Fact]
		public void CenterShowsTheImageAtItsSizeInTheMiddle()
		{
			AgeRenderer renderer = Scene();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 100f, 50f, RenderScene.Texture("Image", 20, 10)).StretchMode = AgeImageStretchMode.CENTER;
			// CENTER keeps the image's 20 × 10 size inside 100 × 50: x runs from (100 − 20) / 2 =
			// 40 to 60, and y from (50 − 10) / 2 = 20 to 30.
			Assert.Equal(new[] { new Vector2(40f, 30f), new Vector2(40f, 20f), new Vector2(60f, 20f), new Vector2(60f, 30f) }, RenderScene.Corners(Draw(renderer), 0, 4));
		}

		[Fact]
		public void PreserveRatioCropsTheTextureToTheRectangle()
		{
			AgeRenderer renderer = Scene();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 100f, 100f, RenderScene.Texture("Image", 20, 10)).StretchMode = AgeImageStretchMode.PRESERVE_RATIO;
			// The texture is twice as wide as it is high, while the rectangle is square, so only
			// the middle half of its width is shown: u runs from 0.25 to 0.75, with v spanning the
			// full height.
			Assert.Equal(new[] { new Vector2(0.25f, 0f), new Vector2(0.25f, 1f), new Vector2(0.75f, 1f), new Vector2(0.75f, 0f) }, Draw(renderer).UvList);
		}

		[Fact]
		public void StretchBorderDrawsNineQuadsWithFixedBorders()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveImage image = RenderScene.Image(renderer.AgeTransform, 0f, 0f, 40f, 20f, RenderScene.Texture("Image", 8, 8));
			image.StretchMode = AgeImageStretchMode.STRETCH_BORDER;
			image.Border = new RectOffset(2, 2, 2, 2);
			AgeMesh mesh = Draw(renderer);
			// A 4 × 4 grid of vertices gives 16 vertices, and nine quads of 4 indices give 36
			// indices. Vertex 5 (row 1, column 1) is the inner corner at the 2-pixel border, with
			// UV 2 / 8 = 0.25 and 1 − 0.25 = 0.75.
			Assert.Equal(16, mesh.VertexList.Count);
			Assert.Equal(36, mesh.QuadList.Count);
			Assert.Equal(new Vector2(2f, 2f), RenderScene.Corners(mesh, 5, 1)[0]);
			Assert.Equal(new Vector2(0.25f, 0.75f), mesh.UvList[5]);
		}

		[Fact]
		public void FlipVerticalSwapsTheRowsOfUvs()
		{
			AgeRenderer renderer = Scene();
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, RenderScene.Texture("Image", 8, 8)).FlipVertical = true;
			// Flipping swaps each vertex's v: zero with up, and one with right.
			Assert.Equal(new[] { Vector2.up, Vector2.zero, Vector2.right, Vector2.one }, Draw(renderer).UvList);
		}

		[Fact]
		public void TheDropItemTakesTheImageAndColourOfTheSelection()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveImageDropItem item = RenderScene.Add<AgePrimitiveImageDropItem>(renderer, 0f, 0f, 10f, 10f);
			Texture2D image = RenderScene.Texture("Selection", 8, 8);
			// The hierarchical messages are sent to the item's transform, and the item takes both
			// the image and the colour from them.
			item.AgeTransform.SendMessage("OnApplyImageSpecialHierarchical", image);
			item.AgeTransform.SendMessage("OnApplyColorSpecialHierarchical", Color.red);
			AgeMesh mesh = Draw(renderer);
			Assert.Same(image, item.Image);
			Assert.Equal(Color.red, mesh.ColorList[0]);
		}

		[Fact]
		public void TheRadialLineRunsFromTheCentreAlongItsAngle()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveLineRadial line = RenderScene.Add<AgePrimitiveLineRadial>(renderer, 0f, 0f, 100f, 100f);
			line.Image = RenderScene.Texture("Line", 4, 4);
			line.MinRadius = 0f;
			line.MaxRadius = 1f;
			line.Thickness = 1f;
			line.Angle = 90f;
			var corners = RenderScene.Corners(Draw(renderer), 0, 4);
			// An angle of 90 points the line along +x, from the centre at 50 to the edge at 100.
			// Its width spreads y from 49 to 51 around the centre.
			Assert.Equal(50f, corners[0].x, 3);
			Assert.Equal(100f, corners[1].x, 3);
			Assert.Equal(49f, corners[0].y, 3);
			Assert.Equal(51f, corners[3].y, 3);
		}

		[Fact]
		public void TheRectilinearLineCrossesItsRectangleUpOrDown()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveLineRectilinear line = RenderScene.Add<AgePrimitiveLineRectilinear>(renderer, 0f, 0f, 100f, 100f);
			line.Image = RenderScene.Texture("Line", 4, 4);
			line.Ascending = true;
			var corners = RenderScene.Corners(Draw(renderer), 0, 4);
			// An ascending line starts at the bottom-left (screen y near 100) and ends at the
			// top-right.
			Assert.True(corners[0].y > 99f && corners[2].y < 1f && corners[2].x > 99f);
		}

		[Fact]
		public void TheArcDrawsOneQuadASegmentOfItsAngleAndHidesTheRestOfItsRevolution()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveArc arc = RenderScene.Add<AgePrimitiveArc>(renderer, 0f, 0f, 100f, 100f);
			arc.Image = RenderScene.Texture("Arc", 4, 4);
			arc.SegmentsPerRevolution = 8;
			arc.MaxAngle = 90f;
			AgeMesh mesh = Draw(renderer);
			// Eight segments give 8 quads, or 32 vertices. The first three quads (vertices 0 to
			// 11) lie about 35 from the centre and are opaque, while from vertex 12 on the alpha
			// is 0.
			Assert.Equal(32, mesh.VertexList.Count);
			Assert.All(RenderScene.Corners(mesh, 0, 12), corner => Assert.InRange(Vector2.Distance(corner, new Vector2(50f, 50f)), 34f, 36f));
			Assert.Equal(new[] { 1f, 0f }, new[] { mesh.ColorList[11].a, mesh.ColorList[12].a });
		}

		[Fact]
		public void TheSectorMapsItsTextureOverItsRectangleOrAlongTheCircle()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveSector rect = RenderScene.Add<AgePrimitiveSector>(renderer, 0f, 0f, 100f, 100f);
			AgePrimitiveSector circle = RenderScene.Add<AgePrimitiveSector>(renderer, 0f, 0f, 100f, 100f);
			foreach (AgePrimitiveSector sector in new[] { rect, circle })
			{
				// The second pass reuses the texture made by the first, so both sectors share one
				// material and one mesh.
				sector.Image = rect.Image ?? RenderScene.Texture("Sector", 4, 4);
				sector.SegmentsPerRevolution = 4;
				sector.MinRadius = 0f;
				sector.MaxRadius = 1f;
				sector.MinAngle = 0f;
				sector.MaxAngle = 90f;
			}
			circle.MappingMode = AgeSectorMappingMode.PER_CIRCLE_SEPARATION;
			AgeMesh mesh = Draw(renderer);
			// Each sector gives 16 vertices. The default mapping puts UV (0, 0) at the first
			// vertex, while PER_CIRCLE_SEPARATION puts the second sector's first vertex at the
			// texture's centre (0.5, 0.5) and the next one at (0.5, 1).
			Assert.Equal(32, mesh.VertexList.Count);
			Assert.Equal(new Vector2(0f, 0f), mesh.UvList[0]);
			Assert.Equal(new Vector2(0.5f, 0.5f), mesh.UvList[16]);
			Assert.Equal(0.5f, mesh.UvList[17].x, 4);
			Assert.Equal(1f, mesh.UvList[17].y, 4);
		}

		[Fact]
		public void TheLinearHistogramFollowsItsValues()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveHistogramLinear histogram = RenderScene.Add<AgePrimitiveHistogramLinear>(renderer, 0f, 0f, 100f, 100f);
			histogram.Image = RenderScene.Texture("Histogram", 4, 4);
			histogram.Values = new[] { 0f, 1f, 0.5f };
			AgeMesh mesh = Draw(renderer);
			// Three values give 8 vertices, that is, two quads. The first value, 0, puts the first
			// corner at the bottom, near screen y 100.
			Assert.Equal(8, mesh.VertexList.Count);
			Assert.InRange(RenderScene.Corners(mesh, 0, 1)[0].y, 99f, 101f);

			// Setting rank 0 to 1 moves that corner to the top within the same AgeMesh object,
			// which is updated in place.
			histogram.gameObject.SendMessage("OnApplyValue", new AgePrimitiveHistogramBase.AgeHistogramValueDefinition { Rank = 0, Value = 1f });
			EngineLoop.Frame();
			Assert.InRange(RenderScene.Corners(mesh, 0, 1)[0].y, -1f, 1f);
		}

		[Fact]
		public void ALinearHistogramWithoutValuesDrawsNothingAndTheRestIsDrawn()
		{
			AgeRenderer renderer = RenderScene.Build();
			Texture2D texture = RenderScene.Texture("Histogram", 4, 4);
			// This histogram has no Values. Sharing a texture with the image puts both in one
			// mesh, and that mesh holds only the image's 4 vertices.
			RenderScene.Add<AgePrimitiveHistogramLinear>(renderer, 0f, 0f, 100f, 100f).Image = texture;
			RenderScene.Image(renderer.AgeTransform, 0f, 0f, 10f, 10f, texture);
			Assert.Equal(4, Draw(renderer).VertexList.Count);
		}

		[Fact]
		public void TheRadialHistogramDrawsOneQuadAValue()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveHistogramRadial histogram = RenderScene.Add<AgePrimitiveHistogramRadial>(renderer, 0f, 0f, 100f, 100f);
			histogram.Image = RenderScene.Texture("Histogram", 4, 4);
			histogram.Values = new[] { 1f, 1f, 1f, 1f };
			AgeMesh mesh = Draw(renderer);
			// Four values give four quads. Each quad's first corner is the centre of the 100 × 100
			// rectangle.
			Assert.Equal(16, mesh.VertexList.Count);
			Assert.Equal(new Vector2(50f, 50f), RenderScene.Corners(mesh, 0, 1)[0]);

			// A value of 0.5 on rank 0 puts vertex 1 halfway up the 50-pixel radius, at screen y
			// 25.
			histogram.gameObject.SendMessage("OnApplyValue", new AgePrimitiveHistogramBase.AgeHistogramValueDefinition { Rank = 0, Value = 0.5f });
			EngineLoop.Frame();
			Assert.Equal(new Vector2(50f, 25f), RenderScene.Corners(mesh, 1, 1)[0]);
		}

		[Fact]
		public void TheTextureIsShownAtItsSizeInTheMiddle()
		{
			AgeRenderer renderer = Scene();
			AgePrimitiveTexture texture = RenderScene.Add<AgePrimitiveTexture>(renderer, 0f, 0f, 100f, 100f);
			texture.Texture = new RenderTexture(20, 10, 0, RenderTextureFormat.ARGB32);
			// The 20 × 10 texture is centred in 100 × 100: x = (100 − 20) / 2 = 40, and the bottom
			// edge is at (100 + 10) / 2 = 55.
			Assert.Equal(new Vector2(40f, 55f), RenderScene.Corners(Draw(renderer), 0, 1)[0]);
		}

		[Fact]
		public void TheViewportCameraRendersIntoATextureOfTheTransformsSize()
		{
			AgeRenderer renderer = Scene();
			AgeTransform element = RenderScene.Add<AgeTransform>(renderer, 0f, 0f, 100f, 50f);
			Camera camera = element.gameObject.AddComponent<Camera>();
			AgePrimitiveViewport viewport = element.gameObject.AddComponent<AgePrimitiveViewport>();
			// The element is hidden and shown again before the frame. The viewport then holds a
			// 100 × 50 texture with an aspect ratio of 100 / 50 = 2.
			element.Visible = false;
			element.Visible = true;
			AgeMesh mesh = Draw(renderer);
			Assert.Same(viewport.RenderTexture, camera.targetTexture);
			Assert.Equal(new[] { 100, 50 }, new[] { camera.targetTexture.width, camera.targetTexture.height });
			Assert.Equal(2f, camera.aspect);
			Assert.True(camera.enabled);
			Assert.Equal(4, mesh.VertexList.Count);

			// The texture follows the new width at the next frame. Hiding the element drops the
			// texture at once, without waiting for a frame.
			element.Width = 60f;
			EngineLoop.Frame();
			Assert.Equal(60, camera.targetTexture.width);
			element.Visible = false;
			Assert.Null(camera.targetTexture);
		}

		[Fact]
		public void AViewportInAScreenGetsItsTextureWhenTheScreenIsShownAndLosesItWhenHidden()
		{
			Camera camera = null;
			Cyrotor.Unity.Gui.GuiManager guiManager = Gui.GuiBoot.Boot(service => EngineLoop.RegisterScene(Host.GuiScene.Name, () =>
			{
				Host.GuiScene.Build();
				camera = AgeGuiScene.Add<Camera>(GameObject.Find("OptionsScreen").GetComponent<AgeTransform>(), 0f, 0f, 100f, 50f);
				camera.gameObject.AddComponent<AgePrimitiveViewport>();
			}));
			guiManager.Show("OptionsScreen");
			EngineLoop.Frame();
			Assert.Equal(new[] { 100, 50 }, new[] { camera.targetTexture.width, camera.targetTexture.height });
			Assert.True(camera.enabled);

			guiManager.Hide("OptionsScreen");
			// The hidden state is checked through GuiBoot.Assert rather than straight after Hide.
			Gui.GuiBoot.Assert(() => camera.targetTexture == null && !camera.enabled);
		}
	}
}
