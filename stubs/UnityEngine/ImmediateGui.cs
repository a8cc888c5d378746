// Part of the stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, Event). Nothing is drawn or laid
// out: each control is recorded in GUI.Drawn, in the order asked, with its text, rectangle and colour; a button reports
// a click (and a toggle flips) when its text is the one the host set in GUI.Click.
namespace UnityEngine
{
    using System.Collections.Generic;

    public enum EventType
    {
        MouseDown = 0,
        Repaint = 7,
        Layout = 8,
    }

    public partial class Event
    {
        /// <summary>
        /// Unity assigns this to the event being handled during each GUI pass; in this stub it
        /// starts as a Repaint event and changes only when the host sets it.
        /// </summary>
        public static Event current = new Event { type = EventType.Repaint };

        public EventType type { get; set; }

        public int button { get; set; }

        public Vector2 mousePosition { get; set; }
    }

    public partial class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public partial class GUIStyle
    {
        private readonly GUIStyleState normalState = new GUIStyleState();

        public GUIStyleState normal { get { return this.normalState; } }
    }

    public sealed partial class GUILayoutOption
    {
    }

    /// <summary>One control asked for: its kind ("Label", "Box", "Button", "BeginArea"...), text, rectangle and colour.</summary>
    public partial class GUIRecord
    {
        public string Kind;
        public string Text;
        public Rect Position;
        public Color Color;
        public GUIStyle Style;
    }

    public static partial class GUI
    {
        public static readonly List<GUIRecord> Drawn = new List<GUIRecord>();

        /// <summary>The text of the button that the next calls report as clicked.</summary>
        public static string Click;

        public static Color color = Color.white;

        public static void Label(Rect position, string text)
        {
            GUI.Record("Label", text, position, null);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUI.Record("Label", text, position, style);
        }

        internal static bool Record(string kind, string text, Rect position, GUIStyle style)
        {
            GUI.Drawn.Add(new GUIRecord { Kind = kind, Text = text, Position = position, Color = GUI.color, Style = style });
            return text != null && text == GUI.Click;
        }
    }

    public static partial class GUILayoutUtility
    {
        /// <summary>
        /// Unity places the reserved rectangle inside the current layout group; this stub always
        /// puts it at (0, 0) with the asked size.
        /// </summary>
        public static Rect GetRect(float width, float height)
        {
            return new Rect(0f, 0f, width, height);
        }
    }

    public static partial class GUILayout
    {
        /// <summary>
        /// These options ignore their argument and carry no size, unlike Unity's, which pass the
        /// width, height or expand flag on to the layout.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

        /// <summary>
        /// Every layout control here is recorded with an empty rectangle, since nothing is laid
        /// out; Unity gives each one the place its layout group assigns.
        /// </summary>
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, new Rect(), null); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text, new Rect(), style); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Record("Toggle", text, new Rect(), null) != value; }
        public static void FlexibleSpace() { GUI.Record("FlexibleSpace", null, new Rect(), null); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", text, new Rect(), null); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Record("Button", text, new Rect(), null); }

        public static void BeginArea(Rect screenRect) { GUI.Record("BeginArea", null, screenRect, null); }
        public static void EndArea() { GUI.Record("EndArea", null, new Rect(), null); }
        public static void BeginVertical(params GUILayoutOption[] options) { GUI.Record("BeginVertical", null, new Rect(), null); }
        public static void EndVertical() { GUI.Record("EndVertical", null, new Rect(), null); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.Record("BeginHorizontal", null, new Rect(), null); }
        public static void EndHorizontal() { GUI.Record("EndHorizontal", null, new Rect(), null); }

        /// <summary>
        /// Unity returns the position after any scrolling the user did this frame; this stub always
        /// returns the given position unchanged.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUI.Record("BeginScrollView", null, new Rect(), null);
            return scrollPosition;
        }

        public static void EndScrollView() { GUI.Record("EndScrollView", null, new Rect(), null); }
    }
}
