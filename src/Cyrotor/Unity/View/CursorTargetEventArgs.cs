/*
 * Notification payloads shared by CursorManager and CursorTarget. The base carries the affected
 * targets and the action. The mouse variant adds the button and screen position, and the highlight
 * and selection variants add the full current set next to the targets that changed.
 */
namespace Cyrotor.Unity.View
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class CursorTargetEventArgs : EventArgs
	{
		public CursorTargetEventArgs(CursorTarget[] cursorTargets, CursorAction cursorAction)
		{
			this.CursorTargets = cursorTargets;
			this.CursorAction = cursorAction;
		}

		public CursorTarget[] CursorTargets
		{
			get;
			protected set;
		}

		public CursorAction CursorAction
		{
			get;
			protected set;
		}
	}

	public class CursorTargetHighlightChangeEventArgs : CursorTargetEventArgs
	{
		public CursorTargetHighlightChangeEventArgs(CursorTarget[] cursorTargets, List<CursorTarget> highlightedCursorTargets)
			: base(cursorTargets, CursorAction.HighlightChanged)
		{
			// Stores the list reference as given; CursorManager passes its live list, so later
			// changes to the highlight are visible through it.
			this.HighlightedCursorTargets = highlightedCursorTargets;
		}

		public List<CursorTarget> HighlightedCursorTargets
		{
			get;
			protected set;
		}
	}

	public class CursorTargetMouseEventArgs : CursorTargetEventArgs
	{
		public CursorTargetMouseEventArgs(CursorTarget[] cursorTargets, CursorAction cursorAction, MouseButton mouseButton, Vector3 mousePosition)
			: base(cursorTargets, cursorAction)
		{
			this.MouseButton = mouseButton;
			this.MousePosition = mousePosition;
		}

		public MouseButton MouseButton
		{
			get;
			protected set;
		}

		public Vector3 MousePosition
		{
			get;
			protected set;
		}
	}

	public class CursorTargetSelectionChangeEventArgs : CursorTargetEventArgs
	{
		public CursorTargetSelectionChangeEventArgs(CursorTarget[] cursorTargets, List<CursorTarget> selectedCursorTargets)
			: base(cursorTargets, CursorAction.SelectionChanged)
		{
			this.SelectedCursorTargets = selectedCursorTargets;
		}

		public List<CursorTarget> SelectedCursorTargets
		{
			get;
			protected set;
		}
	}
}
