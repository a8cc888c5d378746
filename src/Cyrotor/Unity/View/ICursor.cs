/*
 * The callbacks a cursor receives. Activation carries free-form parameters. Button events carry
 * the mouse button and the cursor targets involved. Highlight and selection changes pass the
 * targets together with the list of highlighted or selected targets.
 */
using System.Collections.Generic;

namespace Cyrotor.Unity.View
{
    public interface ICursor
    {
        void OnCursorActivate(bool activate, params object[] parameters);

        void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnCursorEnter(CursorTarget[] cursorTargets);

        void OnCursorExit(CursorTarget[] cursorTargets);

        void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets);

        void OnHighlightChanged(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTarget);

        void OnSelectionChanged(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTarget);
    }
}
