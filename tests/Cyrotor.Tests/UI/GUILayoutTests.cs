/*
 * Tests Cyrotor's GUILayout helpers: combo box, format, coloured label and table. Each test runs a
 * helper under a chosen Event.current and reads back GUI.Drawn, a record of each control drawn.
 * GUI.Click names the control that reports a click. xUnit makes a new instance for each test, so
 * the constructor gives each one empty records, no click and a repaint event.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

using GUILayout = Cyrotor.Unity.UI.GUILayout;

namespace Cyrotor.Tests.UI
{
	public class GUILayoutTests
	{
		public GUILayoutTests()
		{
			GUI.Drawn.Clear();
			GUI.Click = null;
			Event.current = new Event { type = EventType.Repaint };
		}

		[Fact]
		public void TheComboBoxExpandsOnItsButtonAndSelectsTheClickedItem()
		{
			bool expanded = false;
			Vector2 scroll = new Vector2(0f, 10f);
			string[] items = new[] { "Low", "High" };

			// Collapsed, the box shows the selected item, High, and only the V button follows it.
			Assert.Equal(1, GUILayout.ComboBox(1, "Quality", items, ref expanded, ref scroll, 100f));
			Assert.Equal(new[] { "Label Quality", "Box High", "Button V" }, this.Controls());

			// Clicking V expands the list but keeps the selection. Each item is drawn as a button.
			GUI.Click = "V";
			Assert.Equal(1, GUILayout.ComboBox(1, "Quality", items, ref expanded, ref scroll, 100f));
			Assert.True(expanded);
			Assert.Equal(new[] { "Label Quality", "Box High", "Button V", "Button Low", "Button High" }, this.Controls());

			GUI.Click = "Low";
			// Clicking an item returns its index and collapses the list; the scroll position
			// passed by ref stays (0, 10).
			Assert.Equal(0, GUILayout.ComboBox(1, "Quality", items, ref expanded, ref scroll, 100f));
			Assert.False(expanded);
			Assert.Equal(new Vector2(0f, 10f), scroll);

			GUI.Drawn.Clear();
			List<int> numbers = new List<int> { 7, 9 };
			expanded = true;
			GUI.Click = "(1) 9";
			// List items are labelled "(index) value". With selection -1 the box is empty, and an
			// expanded list draws < and X buttons before the items.
			Assert.Equal(1, GUILayout.ComboBox(-1, "Number", numbers, ref expanded, ref scroll, 100f));
			Assert.Equal(new[] { "Label Number", "Box ", "Button <", "Button X", "Button (0) 7", "Button (1) 9" }, this.Controls());
			GUI.Click = "X";
			// X returns -1 and collapses. The box still shows the selection passed in, "(1) 9".
			Assert.Equal(-1, GUILayout.ComboBox(1, "Number", numbers, ref expanded, ref scroll, 100f));
			Assert.Contains("Box (1) 9", this.Controls());
			Assert.False(expanded);
		}

		[Fact]
		public void FormatFormatsTheFloatsAndStripsTheTagsWhenAsked()
		{
			// Floats and ints go through the format string; tags stay unless the first argument is
			// true.
			Assert.Equal("1.5 of <b>2</b>", GUILayout.Format("{0} of <b>{1}</b>", 1.5f, 2));
			Assert.Equal("1.5 of 2", GUILayout.Format(true, "{0} of <b>{1}</b>", 1.5f, 2));
			// The default float format gives 1.234 as "1.23" and 12345 as "1.234500e+004"; ints
			// are unchanged.
			Assert.Equal("1.23 / 1.234500e+004 / 3", GUILayout.Format(false, GUILayout.FloatFormat.Default, "{0} / {1} / {2}", 1.234f, 12345f, 3));
			// The percent format turns 0.25 into "25%".
			Assert.Equal("25%", GUILayout.Format(false, GUILayout.FloatFormat.Percent, "{0}", 0.25f));
		}

		[Fact]
		public void LabelDrawsInTheColourAndPutsTheColourBack()
		{
			GUILayout.Label("Warning", Color.red);

			Assert.Equal(Color.red, Assert.Single(GUI.Drawn).Color);
			// The colour is used for the drawn label, and GUI.color is set back to white
			// afterwards.
			Assert.Equal(Color.white, GUI.color);
		}

		[Fact]
		public void TheTableDrawsItsHeaderAndRowsAndSelectsTheClickedRow()
		{
			// The callback adds each element as one row.
			GUILayout.Table<string[]> table = new GUILayout.Table<string[]>((rows, element, selected) => rows.AddRow(element), true, true);
			table.AddColumn("Name", 100f);
			// With no width given, this column takes the rest of the 400 passed to OnGUI, 400 -
			// 100 = 300, and its header is drawn without the italic tags.
			table.AddColumn("<i>Value</i>");
			string[][] elements = new[] { new[] { "a", "1" }, new[] { "b", null } };

			Assert.Equal(-1, this.Pass(table, elements, EventType.Layout));
			GUI.Drawn.Clear();
			this.Pass(table, elements, EventType.Repaint);

			// The first record spans the table: a header and two rows of 22 each make a height of
			// 66.
			Assert.Equal(new Rect(0f, 0f, 400f, 66f), GUI.Drawn[0].Position);
			List<string> cells = GUI.Drawn.FindAll(record => !string.IsNullOrEmpty(record.Text)).ConvertAll(record => string.Format("{0} {1} {2} {3}", record.Text, record.Position.x, record.Position.y, record.Position.width));
			// Rows start at y 22 and 44. Row b's null value draws no text, so only five cells have
			// any.
			Assert.Equal(new[] { "Name 0 0 100", "Value 100 0 300", "a 0 22 100", "1 100 22 300", "b 0 44 100" }, cells);

			// A click at y 50 falls in the row from 44 to 66, the second element. The next layout
			// pass returns its index, 1.
			Event.current = new Event { type = EventType.MouseDown, button = 0, mousePosition = new Vector2(150f, 50f) };
			table.OnGUI(elements, 400f);
			Assert.Equal(1, this.Pass(table, elements, EventType.Layout));
			GUI.Drawn.Clear();
			this.Pass(table, elements, EventType.Repaint);
			GUIStyle header = GUI.Drawn[1].Style;
			// The selected row at y 44 is drawn with the same style as record 1, the header.
			Assert.Same(header, GUI.Drawn.Find(record => record.Position.y == 44f && record.Style != null).Style);

			// A second click on the selected row clears the selection back to -1.
			Event.current = new Event { type = EventType.MouseDown, button = 0, mousePosition = new Vector2(150f, 50f) };
			table.OnGUI(elements, 400f);
			Assert.Equal(-1, this.Pass(table, elements, EventType.Layout));

			GUI.Drawn.Clear();
			// Colour tags are stripped from cell text and the braces are kept as literal text.
			this.Pass(table, new[] { new[] { "<color=#FF8000>{a}</color>", "1" } }, EventType.Layout);
			Assert.Contains(GUI.Drawn, record => record.Text == "{a}");
		}

		private int Pass(GUILayout.Table<string[]> table, string[][] elements, EventType type)
		{
			// Event.current is set before each pass, because the table reads the event type from
			// it.
			Event.current = new Event { type = type };
			return table.OnGUI(elements, 400f);
		}

		private string[] Controls()
		{
			// Lists "Kind Text" for each record with text, then clears the records so the next
			// call sees only new controls.
			string[] controls = GUI.Drawn.FindAll(record => record.Text != null).ConvertAll(record => record.Kind + " " + record.Text).ToArray();
			GUI.Drawn.Clear();
			return controls;
		}
	}
}
