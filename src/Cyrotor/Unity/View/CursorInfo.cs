/*
 * Mouse state for one button, recorded at press time: whether a drag occurred, where the press
 * happened and which targets were highlighted then.
 */
#region Using Directives

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace Cyrotor.Unity.View
{
    public struct CursorInfo
    {
        #region Constructors

        public CursorInfo(MouseButton mouseButton)
        {
            HasDrag = false;
            // Each instance built with this constructor gets its own list, while
            // default(CursorInfo) leaves it null.
            HighlightedTargetsOnDown = new List<CursorTarget>();
            MouseButton = mouseButton;
            MousePositionOnDown = new Vector2();
        }

        #endregion Constructors

        #region Fields

        public bool HasDrag;

        /// <summary>
        /// The targets that were highlighted when the cursor went on down.
        /// </summary>
        public List<CursorTarget> HighlightedTargetsOnDown;

        public MouseButton MouseButton;

        public Vector2 MousePositionOnDown;

        #endregion Fields
    }
}
