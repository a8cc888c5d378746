/*
 * Checks AgeTransform layout. It covers pixel margins and percent offsets on anchored children,
 * table arrangement with wrapping, global positions and relayout when a parent's width changes. It
 * also covers children reserved from a template and filled from an array, and the high-definition
 * scaling of instantiated copies. Each test builds its own scene.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AgeGui
{
	public class LayoutTests
	{
		[Fact]
		public void AnchoredPercentMarginAndTableChildrenGetTheirRectangles()
		{
			AgeTransform root = AgeGuiScene.Build();
			AgeTransform panel = AgeGuiScene.Add<AgeTransform>(root, 100f, 50f, 400f, 300f);
			AgeTransform stretched = AgeGuiScene.Add<AgeTransform>(panel, 0f, 0f, 10f, 20f);
			stretched.Anchored = true;
			// Attached on both sides inside the 400 px panel with margins 10 and 30, the child
			// gets x = 10 and width = 400 - 10 - 30 = 360.
			stretched.AttachLeft = stretched.AttachRight = true;
			stretched.PixelMarginLeft = 10f;
			stretched.PixelMarginRight = 30f;
			AgeTransform percent = AgeGuiScene.Add<AgeTransform>(panel, 0f, 0f, 50f, 40f);
			percent.Anchored = true;
			percent.AttachLeft = percent.AttachBottom = true;
			// PercentLeft 50 of 400 gives x = 200. Attached at the bottom with a 5 px offset, y =
			// 300 - 40 - 5 = 255.
			percent.PercentLeft = 50f;
			percent.PixelOffsetBottom = 5f;
			AgeTransform table = AgeGuiScene.Add<AgeTransform>(panel, 0f, 100f, 100f, 200f);
			table.TableArrangement = true;
			// The table is 100 wide. Cells are 40 wide with 10 spacing, so cell 1 starts at 50.
			// Cell 2 would start at 100 and end at 140, past the table's width, so it wraps to y =
			// 20 + 5 = 25.
			table.ChildWidth = 40f;
			table.ChildHeight = 20f;
			table.HorizontalSpacing = 10f;
			table.VerticalSpacing = 5f;
			List<AgeTransform> cells = new List<AgeTransform>();
			for (int index = 0; index < 3; index++)
			{
				cells.Add(AgeGuiScene.Add<AgeTransform>(table, 0f, 0f, 1f, 1f));
			}

			EngineLoop.Frame();

			Assert.Equal(new Rect(10f, 0f, 360f, 20f), stretched.Position);
			Assert.Equal(new Rect(200f, 255f, 50f, 40f), percent.Position);
			Assert.Equal(new Rect(0f, 0f, 40f, 20f), cells[0].Position);
			Assert.Equal(new Rect(50f, 0f, 40f, 20f), cells[1].Position);
			Assert.Equal(new Rect(0f, 25f, 40f, 20f), cells[2].Position);
			Rect global;
			percent.ComputeGlobalPosition(out global);
			// The global rectangle adds the panel's origin: (100 + 200, 50 + 255) = (300, 305).
			Assert.Equal(new Rect(300f, 305f, 50f, 40f), global);

			// Changing Width relays the children at once, with no extra frame: 200 - 40 = 160 and
			// 50% of 200 = 100.
			panel.Width = 200f;
			Assert.Equal(160f, stretched.Width);
			Assert.Equal(100f, percent.X);
		}

		[Fact]
		public void ReserveAndRefreshFillTheChildrenFromAnArray()
		{
			AgeTransform root = AgeGuiScene.Build();
			AgeTransform list = AgeGuiScene.Add<AgeTransform>(root, 0f, 0f, 100f, 300f);
			list.TableArrangement = true;
			list.ChildWidth = 100f;
			list.ChildHeight = 30f;
			AgeTransform template = AgeGuiScene.Add<AgeTransform>(list, 0f, 0f, 100f, 30f);
			template.Alpha = 0.5f;

			// The template is already the first child, so reserving 4 adds three copies named
			// Item1 to Item3.
			list.ReserveChildren(4, template.transform, "Item");
			List<string> refreshed = new List<string>();
			list.RefreshChildrenArray(new[] { "a", "b", "c" }, (item, text, index) => refreshed.Add(item.name + text + index), true, false);

			List<AgeTransform> children = list.GetChildren();
			Assert.Equal(4, children.Count);
			// The first child is the template, named by Add after its type, and each callback gets
			// item, value and index.
			Assert.Equal(new[] { "AgeTransforma0", "Item1b1", "Item2c2" }, refreshed);
			Assert.Equal(0.5f, children[3].Alpha);
			// The copies keep the template's alpha. The fourth child has no array entry and is
			// hidden; child 2 sits at 2 x 30 = 60.
			Assert.False(children[3].Visible);
			Assert.Equal(new Rect(0f, 60f, 100f, 30f), children[2].Position);

			// Five items outgrow the four children, so a fifth is added and the fourth is shown
			// again.
			list.RefreshChildrenArray(new[] { "a", "b", "c", "d", "e" }, (item, text, index) => { }, true, true);
			Assert.Equal(5, list.GetChildren().Count);
			Assert.True(list.GetChildren()[3].Visible);
		}
	
		[Fact]
		public void InHighDefinitionCopiesAreScaledOnceAndFixedSizesStay()
		{
			AgeTransform root = AgeGuiScene.Build();
			AgeTransform template = AgeGuiScene.Add<AgeTransform>(root, 10f, 20f, 100f, 40f);
			template.PixelMarginLeft = 4f;
			AgeModifierPosition move = template.gameObject.AddComponent<AgeModifierPosition>();
			move.EndX = 10f;
			AgeTransform fixedSize = AgeGuiScene.Add<AgeTransform>(template, 0f, 0f, 10f, 10f);
			fixedSize.FixedSize = true;
			AgeUtils.HighDefinition = true;
			try
			{
				AgeTransform copy = root.InstanciateChild(template.transform, "Copy");
				// With high definition on, the copy is scaled by 1.5: (10,20,100,40) becomes
				// (15,30,150,60), the margin 4 becomes 6 and the modifier's EndX 10 becomes 15.
				// The FixedSize child stays 10 x 10.
				Assert.Equal(new Rect(15f, 30f, 150f, 60f), copy.Position);
				Assert.Equal(6f, copy.PixelMarginLeft);
				Assert.Equal(15f, copy.GetComponent<AgeModifierPosition>().EndX);
				Assert.Equal(new Rect(0f, 0f, 10f, 10f), copy.GetChildren()[0].Position);

				// Scaling the copy again by 2 doubles the already scaled rectangle, and the
				// fixed-size child still does not change.
				copy.ApplyHighDefinitionHierarchical(2f);
				Assert.Equal(new Rect(30f, 60f, 300f, 120f), copy.Position);
				Assert.Equal(new Rect(0f, 0f, 10f, 10f), copy.GetChildren()[0].Position);
			}
			finally
			{
				// HighDefinition is a static flag, so it is reset even when an assertion fails.
				AgeUtils.HighDefinition = false;
			}
		}
	}
}
