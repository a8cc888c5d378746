#define ENABLE_DIAGNOSTICS

#region Using Directives

using System;
using System.Collections.Generic;

using Cyrotor.Unity.Framework;

using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.View
{
    public class CursorChangeEventArgs : EventArgs
    {
        public CursorChangeEventArgs(Cursor currentCursor, Cursor lastCursor)
        {
            this.CurrentCursor = currentCursor;
            this.LastCursor = lastCursor;
        }

        public Cursor CurrentCursor { get; private set; }

        public Cursor LastCursor { get; private set; }
    }

    #region Diagnostics

#if ENABLE_DIAGNOSTICS
    [Diagnostics.TagAttribute("View")]
#endif

    #endregion Diagnostics

    public class Cursor : ICursor
    {
        #region Constructor

        public Cursor()
        {
            this.LayerMask = ~0;
            this.SelectionButton = MouseButton.Left;
            this.IsStatic = false;
            this.TraverseAll = false;
            this.AllowSelection = true;
        }

        #endregion Constructor

        #region Events

        public event EventHandler<CursorActivateEventArgs> Activate;

        public event EventHandler<CursorTargetMouseEventArgs> Click;

        public event EventHandler<CursorTargetMouseEventArgs> Down;

        public event EventHandler<CursorTargetMouseEventArgs> Drag;

        public event EventHandler<CursorTargetEventArgs> Enter;

        public event EventHandler<CursorTargetEventArgs> Exit;

        public event EventHandler<CursorTargetMouseEventArgs> Up;

        public event EventHandler<CursorTargetHighlightChangeEventArgs> HighlightChanged;

        public event EventHandler<CursorTargetSelectionChangeEventArgs> SelectionChanged;

        #endregion Events

        #region Public Interface

        #region Implementation of ICursor

        void ICursor.OnCursorActivate(bool activate, params object[] parameters)
        {
            this.Parameters = parameters;

            if (!IsInitialized && activate)
            {
                this.OnCursorInitialize();
                this.IsInitialized = true;
            }

            this.OnCursorActivate(activate, parameters);
        }

        void ICursor.OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            this.OnCursorClick(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            this.OnCursorDown(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            this.OnCursorDrag(mouseButton, cursorTargets);
        }

        void ICursor.OnCursorEnter(CursorTarget[] cursorTargets)
        {
            this.OnCursorEnter(cursorTargets);
        }

        void ICursor.OnCursorExit(CursorTarget[] cursorTargets)
        {
            this.OnCursorExit(cursorTargets);
        }

        void ICursor.OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            this.OnCursorUp(mouseButton, cursorTargets);
        }

        void ICursor.OnHighlightChanged(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTarget)
        {
            this.OnHighlightChanged(cursorTargets, highlightedCursorTarget);
        }

        void ICursor.OnSelectionChanged(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTarget)
        {
            this.OnSelectionChanged(cursorTargets, selectedCursorTarget);
        }

        #endregion Implementation of ICursor

        public virtual bool HandleCancelRequest()
        {
            return false;
        }

        public virtual void LateUpdate()
        {
        }

        public virtual bool ValidateHighlight(CursorTarget cursorTarget)
        {
            return true;
        }

        public virtual bool ValidateSelection(CursorTarget cursorTarget)
        {
            return true;
        }

        #endregion Public Interface

        #region Protected Methods

        protected virtual void OnCursorInitialize()
        {
        }

        protected virtual void OnCursorActivate(bool activate, params object[] parameters)
        {
            this.IsActive = activate;

            if (this.Activate != null)
            {
                this.Activate(this, new CursorActivateEventArgs(activate));
            }
        }

        protected virtual void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (this.Click != null)
            {
                this.Click(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (this.Down != null)
            {
                this.Down(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (this.Drag != null)
            {
                this.Drag(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnCursorEnter(CursorTarget[] cursorTargets)
        {
            if (this.Enter != null)
            {
                this.Enter(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Enter));
            }
        }

        protected virtual void OnCursorExit(CursorTarget[] cursorTargets)
        {
            if (this.Exit != null)
            {
                this.Exit(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Exit));
            }
        }

        protected virtual void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
        {
            if (this.Up != null)
            {
                this.Up(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
            }
        }

        protected virtual void OnHighlightChanged(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTarget)
        {
            if (this.HighlightChanged != null)
            {
                this.HighlightChanged(this, new CursorTargetHighlightChangeEventArgs(cursorTargets, highlightedCursorTarget));
            }
        }

        protected virtual void OnSelectionChanged(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTarget)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new CursorTargetSelectionChangeEventArgs(cursorTargets, selectedCursorTarget));
            }
        }

        #endregion Protected Methods

        #region Properties

        public bool AllowSelection { get; protected set; }

        public bool IsActive { get; private set; }

        public bool IsInitialized { get; private set; }

        public bool IsStatic { get; protected set; }

        public int LayerMask { get; protected set; }

        public object[] Parameters { get; private set; }

        public MouseButton SelectionButton { get; protected set; }

        public bool TraverseAll { get; protected set; }

        #endregion Properties
    }
}
