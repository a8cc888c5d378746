/*
 * Cursor events, each matching one of ICursor's callbacks by name.
 */
namespace Cyrotor.Unity.View
{
    public enum CursorAction
    {
        Click,
        Down,
        Drag,
        Enter,
        Exit,
        Up,
        HighlightChanged,
        SelectionChanged,
    }
}
