/*
 * Immediate-mode GUI helpers built on Unity's GUILayout: a multi-column table fed by a per-element
 * callback, two combo boxes, string formatting that can round floats and strip rich-text tags, and
 * a tinted label. Table<T> is drawn by calling OnGUI on every GUI event, and the caller's
 * displayer calls AddRow once per row for each element, first to measure the height and then to
 * draw. Elements are snapshotted only on Layout, the table position only on Repaint, and clicks
 * are stored and applied at the next Layout, so the controls stay the same between the layout and
 * repaint passes. The combo boxes keep no state: the caller owns the expanded flag and the scroll
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cyrotor.Extensions;
using UnityEngine;

namespace Cyrotor.Unity.UI
{
    using Event = UnityEngine.Event;

    public class GUILayout
    {
        /// <summary>
        /// How Format rewrites float parameters: None leaves them alone, Default gives two decimals
        /// below 1000 in magnitude and exponent notation above, and Percent multiplies by 100 and
        /// appends a percent sign.
        /// </summary>
        public enum FloatFormat
        {
            None,
            Default,
            Percent
        }

        public class Table<T> : ITableContentManager
        {
            /// <summary>
            /// Every row, the header included, is this many pixels tall, so the table height is
            /// always a multiple of it.
            /// </summary>
            private const float RowHeight = 22f;

            /// <summary>
            /// Table origin taken from the layout rectangle on Repaint and used for the drawing
            /// area and click tests in later events; it stays zero until the first Repaint.
            /// </summary>
            private float left;
            private float top;
            /// <summary>
            /// Totals kept by AddColumn: expandable columns share whatever width the fixed columns
            /// leave over.
            /// </summary>
            private int expandableColumnCount;
            private float nonExpandableColumnsWidth;
            private List<ColumnDefinition> columnDefinitions = new List<ColumnDefinition>();
            /// <summary>
            /// Filled by AddRow while elementDisplayer runs; cleared before each element is drawn
            /// and once more at the end of OnGUI.
            /// </summary>
            private List<string[]> rowsCache = new List<string[]>();
            /// <summary>
            /// Snapshot of the elements taken on Layout, so Repaint draws the same number of rows
            /// the layout pass measured even if the source changes in between.
            /// </summary>
            private List<T> elementsCache = new List<T>();
            private bool unfancyContent;
            private Action<ITableContentManager, T, bool> elementDisplayer;
            private GUIStyle[] guiStyle = new GUIStyle[4]; // even, odd, header, vertical separator
            /// <summary>
            /// Selection shown this frame; clicks write newSelectedElementIndex, which becomes the
            /// shown selection only at the next Layout event.
            /// </summary>
            private int selectedElementIndex = -1;
            private int newSelectedElementIndex = -1;
            private bool enableSelection;

            /// <summary>
            /// The displayer receives this table, an element and whether that element is selected,
            /// and adds one or more rows for it through AddRow. Four translucent grey backgrounds
            /// are built from small textures.
            /// </summary>
            public Table(Action<ITableContentManager, T, bool> elementDisplayer, bool unfancyContent, bool enableSelection = false)
            {
                this.elementDisplayer = elementDisplayer;
                this.unfancyContent = unfancyContent;
                this.enableSelection = enableSelection;

                Texture2D pixel = new Texture2D(2, 2);
                pixel.SetColor(new Color(48f / 255f, 48f / 255f, 48f / 255f, 0.85f));
                this.guiStyle[0] = new GUIStyle();
                this.guiStyle[0].normal.background = pixel;

                pixel = new Texture2D(2, 2);
                pixel.SetColor(new Color(64f / 255f, 64f / 255f, 64f / 255f, 0.85f));
                this.guiStyle[1] = new GUIStyle();
                this.guiStyle[1].normal.background = pixel;

                pixel = new Texture2D(2, 2);
                pixel.SetColor(new Color(36f / 255f, 36f / 255f, 36f / 255f, 0.85f));
                this.guiStyle[2] = new GUIStyle();
                this.guiStyle[2].normal.background = pixel;

                pixel = new Texture2D(2, 2);
                pixel.SetColor(new Color(192f / 255f, 192f / 255f, 192f / 255f, 0.3f));
                this.guiStyle[3] = new GUIStyle();
                this.guiStyle[3].normal.background = pixel;
            }

            /// <summary>
            /// The default infinite width marks a column as expandable, and only fixed widths are
            /// added to the fixed total. Example: fixed columns of 100 and 150 with two expandable
            /// columns in a 500-wide table leave (500 - 250) / 2 = 125 for each expandable column.
            /// </summary>
            public void AddColumn(string title, float width = float.PositiveInfinity)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition(title, width);
                if (columnDefinition.IsExpandable)
                {
                    this.expandableColumnCount++;
                }
                else
                {
                    this.nonExpandableColumnsWidth += width;
                }
                this.columnDefinitions.Add(columnDefinition);
            }

            /// <summary>
            /// Returns the selection applied at the last Layout, not a click handled in this call;
            /// a new click shows up in the return value from the next Layout on.
            /// </summary>
            public int OnGUI(IEnumerable<T> elements, float width = float.PositiveInfinity)
            {
                if (Event.current.type == EventType.Layout)
                {
                    this.elementsCache.Clear();
                    this.elementsCache.AddRange(elements);
                    // An index equal to the element count matches no element, so no row is
                    // highlighted.
                    this.selectedElementIndex = Mathf.Clamp(this.newSelectedElementIndex, -1, this.elementsCache.Count);
                }

                Vector2 mousePosition = Event.current.mousePosition;
                // Clicks count only for the left button and only when selection is enabled.
                bool isMouseButtonDown = Event.current.type == EventType.MouseDown && Event.current.button == 0 && this.enableSelection;

                // update the rows cache
                this.rowsCache.Clear();
                // Measuring pass: the displayer runs once per element only so AddRow can count
                // rows for the height. Example: three elements adding one row each give (3 + 1) *
                // 22 = 88 pixels.
                for (int SElementIndex = 0; SElementIndex < this.elementsCache.Count; SElementIndex++)
                {
                    this.elementDisplayer(this, this.elementsCache[SElementIndex], this.selectedElementIndex == SElementIndex);
                }

                // row height * (row count = title + added rows)
                float height = (this.rowsCache.Count + 1) * RowHeight;

                // Without an explicit width the table stretches to the screen's right edge from
                // its left position.
                bool fitColumns = float.IsPositiveInfinity(width);
                if (fitColumns)
                {
                    width = Screen.width - this.left;
                }
                // With no expandable columns the table is never wider than the sum of its fixed
                // columns.
                if (this.expandableColumnCount == 0)
                {
                    width = Mathf.Min(this.nonExpandableColumnsWidth, width);
                }

                // Reserves the space in Unity's layout; its position is reliable only on Repaint,
                // which is why it is stored then and the drawing uses the stored origin.
                Rect previewLayoutRectangle = GUILayoutUtility.GetRect(width, height);
                Rect newRectangle = new Rect(this.left, this.top, width, height);

                if (Event.current.type == EventType.Repaint)
                {
                    this.left = previewLayoutRectangle.x;
                    this.top = previewLayoutRectangle.y;
                }

                // Converts the mouse to table-local coordinates to match the drawing area.
                mousePosition = new Vector2(mousePosition.x - this.left, mousePosition.y - this.top);

                // A click anywhere inside the table first clears the pending selection, so
                // clicking the header or empty space deselects; a row hit below can then set it
                // again.
                if (isMouseButtonDown && mousePosition.x >= 0 && mousePosition.x <= width && mousePosition.y >= 0 && mousePosition.y <= height)
                {
                    this.newSelectedElementIndex = -1;
                }

                UnityEngine.GUILayout.BeginArea(newRectangle);
                float x = 0f;
                float y = 0f;

                // header
                GUI.Label(new Rect(x, y, width, RowHeight), string.Empty, this.guiStyle[2]);

                // Expandable widths are recomputed on every call from the current table width, and
                // each column's Left is stored for the separators drawn later.
                for (int columnDefinitionIndex = 0; columnDefinitionIndex < this.columnDefinitions.Count; columnDefinitionIndex++)
                {
                    ColumnDefinition columnDefinition = this.columnDefinitions[columnDefinitionIndex];
                    if (columnDefinition.IsExpandable)
                    {
                        columnDefinition.Width = (width - this.nonExpandableColumnsWidth) / this.expandableColumnCount;
                    }
                    columnDefinition.Left = x;
                    GUI.Label(new Rect(x, y, columnDefinition.Width, RowHeight), GUILayout.Format(this.unfancyContent, "{0}", columnDefinition.Title));
                    x += columnDefinition.Width;
                }

                // Row drawing starts just below the header.
                y += RowHeight;

                // rows
                for (int elementIndex = 0; elementIndex < this.elementsCache.Count; elementIndex++)
                {
                    // Drawing pass: the displayer runs again for each element, and all rows it
                    // adds are drawn one under another in that element's style.
                    this.rowsCache.Clear();
                    this.elementDisplayer(this, this.elementsCache[elementIndex], this.selectedElementIndex == elementIndex);
                    // An element that adds no rows takes no space and cannot be clicked.
                    if (this.rowsCache.Count > 0)
                    {
                        float yStartRow = y;
                        for (int rowSubindex = 0; rowSubindex < this.rowsCache.Count; rowSubindex++)
                        {
                            x = 0;
                            // The selected element uses the header background; the others
                            // alternate between the even and odd backgrounds.
                            int styleIndex = this.selectedElementIndex == elementIndex ? 2 : elementIndex % 2;
                            GUI.Label(new Rect(x, y, width, RowHeight), string.Empty, this.guiStyle[styleIndex]);
                            string[] row = this.rowsCache[rowSubindex];
                            // Cells beyond the column count are ignored, and null cells are drawn
                            // as empty.
                            for (int cellIndex = 0; cellIndex < row.Length && cellIndex < this.columnDefinitions.Count; cellIndex++)
                            {
                                ColumnDefinition columnDefinition = this.columnDefinitions[cellIndex];
                                GUI.Label(new Rect(x, y, columnDefinition.Width, RowHeight), GUILayout.Format(this.unfancyContent, "{0}", row[cellIndex] ?? string.Empty));
                                x += columnDefinition.Width;
                            }
                            y += RowHeight;
                        }

                        // The hit area spans every row of the element. Clicking an unselected
                        // element selects it, and clicking the selected one deselects it.
                        if (isMouseButtonDown && mousePosition.x >= 0 && mousePosition.x <= width && mousePosition.y >= yStartRow && mousePosition.y <= y)
                        {
                            if (this.selectedElementIndex != elementIndex)
                            {
                                this.newSelectedElementIndex = elementIndex;
                            }
                            else
                            {
                                this.newSelectedElementIndex = -1;
                            }
                        }
                    }
                }

                // vertical separators
                for (int columnDefinitionIndex = 0; columnDefinitionIndex < this.columnDefinitions.Count; columnDefinitionIndex++)
                {
                    ColumnDefinition columnDefinition = this.columnDefinitions[columnDefinitionIndex];
                    // A separator sits one pixel left of each column's start, skipping the first
                    // column, and runs from the top through the last row.
                    if (columnDefinitionIndex > 0)
                    {
                        GUI.Label(new Rect(columnDefinition.Left - 1, 0, 1, y - 1), string.Empty, this.guiStyle[3]);
                    }
                }

                UnityEngine.GUILayout.EndArea();
                // Leaves no rows behind, so stray AddRow calls made outside OnGUI are discarded at
                // the next clear.
                this.rowsCache.Clear();

                return this.selectedElementIndex;
            }

            /// <summary>
            /// Meant to be called from inside the element displayer; the array is stored as passed,
            /// and each call adds one row.
            /// </summary>
            public void AddRow(params string[] elements)
            {
                this.rowsCache.Add(elements);
            }
        }

        /// <summary>
        /// Title and layout of one table column; Width of an expandable column is overwritten on
        /// each OnGUI call, and Left is the x offset set during header drawing.
        /// </summary>
        private class ColumnDefinition
        {
            public string Title;
            public bool IsExpandable;
            public float Width;
            public float Left;

            public ColumnDefinition(string title, float width)
            {
                this.Title = title;
                this.IsExpandable = float.IsPositiveInfinity(width);
                this.Width = width;
            }
        }

        /// <summary>
        /// Created on first use and then reused for every call.
        /// </summary>
        private static Regex unfancyRegex = null;

        private static Regex UnfancyRegex
        {
            get
            {
                if (GUILayout.unfancyRegex == null)
                {
                    // Matches angle-bracket tags made of letters, digits, slash, equals and hash,
                    // such as "<b>", "</color>" or "<color=#ff0000>"; tags containing spaces or
                    // quotes are not matched. Example: "<b>Hi</b>" becomes "Hi".
                    GUILayout.unfancyRegex = new Regex("(<[/=#a-zA-Z0-9]+>)");
                }
                return GUILayout.unfancyRegex;
            }
        }

        /// <summary>
        /// The caller keeps isExpanded and scrollPosition between frames because the control stores
        /// nothing itself. Returns the possibly changed index, and an index out of range shows an
        /// empty box.
        /// </summary>
        public static int ComboBox(int selectedIndex, string title, string[] itemNames, ref bool isExpanded, ref Vector2 scrollPosition, float boxHeight, params GUILayoutOption[] options)
        {
            string boxText = selectedIndex >= 0 && selectedIndex < itemNames.Length ? itemNames[selectedIndex] : string.Empty;
            UnityEngine.GUILayout.BeginVertical(options);
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label(title, UnityEngine.GUILayout.ExpandWidth(false));
            UnityEngine.GUILayout.Box(boxText, UnityEngine.GUILayout.ExpandWidth(true));
            // The button toggles the list open or closed.
            bool expandButtonResult = UnityEngine.GUILayout.Button("V", UnityEngine.GUILayout.Width(28));
            if (expandButtonResult)
            {
                isExpanded = !isExpanded;
            }
            UnityEngine.GUILayout.EndHorizontal();

            if (isExpanded)
            {
                scrollPosition = UnityEngine.GUILayout.BeginScrollView(scrollPosition, UnityEngine.GUILayout.Height(boxHeight));
                for (int loopSelectedIndex = 0; loopSelectedIndex < itemNames.Length; loopSelectedIndex++)
                {
                    string entryText = itemNames[loopSelectedIndex];
                    // Picking an entry selects it and collapses the list within the same call.
                    bool selectCatalogoButton = UnityEngine.GUILayout.Button(entryText);
                    if (selectCatalogoButton)
                    {
                        selectedIndex = loopSelectedIndex;
                        isExpanded = false;
                    }
                }
                UnityEngine.GUILayout.EndScrollView();
            }

            UnityEngine.GUILayout.EndVertical();

            return selectedIndex;
        }

        /// <summary>
        /// Same as the string version, but entries show as "(index) text" from ToString, the toggle
        /// shows "&lt;" while open, and an extra "X" button collapses the list and resets the
        /// selection to -1.
        /// </summary>
        public static int ComboBox<T>(int selectedIndex, string title, IList<T> itemNames, ref bool isExpanded, ref Vector2 scrollPosition, float boxHeight, params GUILayoutOption[] options)
        {
            // Example: index 2 of a list whose third item prints as "Sword" gives "(2) Sword".
            string boxText = selectedIndex >= 0 && selectedIndex < itemNames.Count ? string.Format("({0}) {1}", selectedIndex, itemNames[selectedIndex].ToString()) : string.Empty;

            UnityEngine.GUILayout.BeginVertical(options);
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label(title, UnityEngine.GUILayout.ExpandWidth(false));
            UnityEngine.GUILayout.Box(boxText, UnityEngine.GUILayout.ExpandWidth(true));
            bool expandButtonResult = UnityEngine.GUILayout.Button(isExpanded ? "<" : "V", UnityEngine.GUILayout.Width(28));
            if (expandButtonResult)
            {
                isExpanded = !isExpanded;
            }
            // The reset runs after the toggle, so clicking X always leaves the list collapsed.
            bool resetButtonResult = UnityEngine.GUILayout.Button("X", UnityEngine.GUILayout.Width(28));
            if (resetButtonResult)
            {
                isExpanded = false;
                selectedIndex = -1;
            }
            UnityEngine.GUILayout.EndHorizontal();

            if (isExpanded)
            {
                scrollPosition = UnityEngine.GUILayout.BeginScrollView(scrollPosition, UnityEngine.GUILayout.Height(boxHeight));
                for (int loopSelectedIndex = 0; loopSelectedIndex < itemNames.Count; loopSelectedIndex++)
                {
                    string entryText = string.Format("({0}) {1}", loopSelectedIndex, itemNames[loopSelectedIndex].ToString());
                    bool selectCatalogoButton = UnityEngine.GUILayout.Button(entryText);
                    if (selectCatalogoButton)
                    {
                        selectedIndex = loopSelectedIndex;
                        isExpanded = false;
                    }
                }
                UnityEngine.GUILayout.EndScrollView();
            }

            UnityEngine.GUILayout.EndVertical();

            return selectedIndex;
        }

        public static string Format(string content, params object[] parameters)
        {
            return GUILayout.Format(false, FloatFormat.None, content, parameters);
        }

        public static string Format(bool unfancyContent, string content, params object[] parameters)
        {
            return GUILayout.Format(unfancyContent, FloatFormat.None, content, parameters);
        }

        /// <summary>
        /// Float parameters are replaced in the parameters array itself, so an array passed in by
        /// the caller is changed. Only boxed float values are rewritten; doubles and other types
        /// pass through unchanged.
        /// </summary>
        public static string Format(bool unfancyContent, FloatFormat formatFloat, string content, params object[] parameters)
        {
            if (parameters != null && formatFloat != FloatFormat.None)
            {
                for (int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++)
                {
                    if (parameters[parameterIndex] is float)
                    {
                        float aFloat = (float)parameters[parameterIndex];
                        if (formatFloat == FloatFormat.Default)
                        {
                            // Example: 3.14159f becomes "3.14", while 12345f becomes
                            // "1.234500e+004".
                            parameters[parameterIndex] = Mathf.Abs(aFloat) < 1000f ? aFloat.ToString("F2") : aFloat.ToString("e");
                        }
                        else if (formatFloat == FloatFormat.Percent)
                        {
                            // Example: 0.456f becomes 45.6, which F0 rounds to "46%".
                            aFloat *= 100f;
                            parameters[parameterIndex] = aFloat.ToString("F0") + "%";
                        }
                    }
                }
            }
            // Formatting happens before tag stripping, so tags inside the parameters are removed
            // as well.
            content = string.Format(content, parameters);
            if (unfancyContent)
            {
                content = GUILayout.UnfancyRegex.Replace(content, string.Empty);
            }
            return content;
        }

        /// <summary>
        /// Sets GUI.color only for this label and then restores it, so later controls are not
        /// tinted.
        /// </summary>
        public static void Label(string text, Color color, params GUILayoutOption[] options)
        {
            Color currentColor = GUI.color;
            GUI.color = color;
            UnityEngine.GUILayout.Label(text, options);
            GUI.color = currentColor;
        }
    }
}
