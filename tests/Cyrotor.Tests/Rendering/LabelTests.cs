/*
 * Tests how labels lay out glyphs, apply colour codes, break lines, truncate, and read localized
 * keys, with a font whose characters are 10 pixels wide on 16-pixel lines. Layout is checked in
 * two ways: in the mesh that RenderScene builds after one EngineLoop frame, and in TextLines,
 * which is filled as soon as Text is set. The label helper creates each label under the renderer's
 * transform at a given width.
 */
using System.Linq;

using Cyrotor.Tests.AgeGui;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Rendering
{
	/// <summary>Labels with a font whose characters are 10 pixels wide, on lines 16 pixels high.</summary>
	public class LabelTests
	{
		/// <summary>A label of the font given, else of a new one.</summary>
		private static AgePrimitiveLabel Label(AgeRenderer renderer, float width, string text, AgeFont font = null)
		{
			AgePrimitiveLabel label = AgeGuiScene.Label(renderer.AgeTransform, width);
			// With no font given, the label keeps its own font. Passing one font to several labels
			// lets their glyphs share the single mesh the first test reads.
			label.Font = font ?? label.Font;
			label.Text = text;
			return label;
		}

		[Fact]
		public void TheLabelLaysItsTextOutWithTheFont()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveLabel left = Label(renderer, 100f, "AB");
			left.Alignement = AgeTextAnchor.UpperLeft;
			Label(renderer, 100f, "AB", left.Font).Alignement = AgeTextAnchor.UpperCenter;
			Label(renderer, 100f, "AB", left.Font).Alignement = AgeTextAnchor.UpperRight;
			EngineLoop.Frame();

			AgeMesh mesh = RenderScene.Meshes(renderer).Single();
			Assert.Equal(24, mesh.VertexList.Count);
			// Each glyph is a quad of four vertices, so vertex 4 × i starts glyph i: 3 labels × 2
			// glyphs give 24 vertices. "AB" is 20 wide in 100, so it starts at 0 when
			// left-aligned, at (100 − 20) / 2 = 40 when centred, and at 100 − 20 = 80 when
			// right-aligned.
			Assert.Equal(new[] { 0f, 10f, 40f, 50f, 80f, 90f }, Enumerable.Range(0, 6).Select(index => mesh.VertexList[4 * index].x));
			var glyph = RenderScene.Corners(mesh, 0, 4);
			// After Corners turns y downward, the third corner lies one character width right of
			// the first corner and one line height above it.
			Assert.Equal(new Vector2(10f, -16f), glyph[2] - glyph[0]);
		}

		[Fact]
		public void ColourCodesColourTheCharactersAfterThemUntilRevert()
		{
			AgeRenderer renderer = RenderScene.Build();
			// The colour codes take no room: B's quad starts exactly one character after A's.
			Label(renderer, 100f, "#FF0000#A#REVERT#B");
			EngineLoop.Frame();

			AgeMesh mesh = RenderScene.Meshes(renderer).Single();
			Assert.Equal(Color.red, mesh.ColorList[0]);
			Assert.Equal(Color.white, mesh.ColorList[4]);
			Assert.Equal(mesh.VertexList[0].x + 10f, mesh.VertexList[4].x);
		}

		[Fact]
		public void LineFeedsAndWrappingBreakTheLinesAndTheHeightFollows()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveLabel label = Label(renderer, 60f, string.Empty);
			label.WordWrap = true;
			label.AdjustHeightToContent = true;
			// A width of 60 holds six characters, so "AAAA BBBB" wraps at the space and the line
			// feed puts C on a third line. With AdjustHeightToContent, 3 lines × 16 set the height
			// to 48.
			label.Text = "AAAA BBBB\nC";
			Assert.Equal(new[] { "AAAA", "BBBB", "C" }, label.TextLines);
			Assert.Equal(48f, label.AgeTransform.Height);
			label.Text = "A\n\nB";
			Assert.Equal(new[] { "A", string.Empty, "B" }, label.TextLines);
		}

		[Fact]
		public void AutoTruncateCutsTheTextToTheWidthAndForceCapsRaisesIt()
		{
			AgeRenderer renderer = RenderScene.Build();
			AgePrimitiveLabel label = Label(renderer, 50f, string.Empty);
			label.AutoTruncate = true;
			label.ForceCaps = true;
			// Five characters fit in 50 pixels. ForceCaps upper-cases the text, and AutoTruncate
			// keeps two letters plus "..." to fill those five.
			label.Text = "abcdefghij";
			Assert.Equal(new[] { "AB..." }, label.TextLines);
		}

		[Fact]
		public void APercentKeyLabelInTheGuiSceneReadsItsLocalizedText()
		{
			AgePrimitiveLabel label = null;
			// The label is made inside the scene builder given to Boot, so it exists in the GUI
			// scene by the time Boot returns and the key is read.
			Gui.GuiBoot.Boot(service => EngineLoop.RegisterScene(Host.GuiScene.Name, () =>
			{
				Host.GuiScene.Build();
				label = AgeGuiScene.Label(GameObject.Find("MainMenuScreen").GetComponent<AgeTransform>(), 100f);
				label.Text = "%GoldTitle";
			}));
			Assert.Equal(new[] { "Gold" }, label.TextLines);
		}
	}
}
