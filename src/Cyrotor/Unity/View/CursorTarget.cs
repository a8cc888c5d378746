/*
 * Component that CursorManager finds through raycast hits on its collider and drives through the
 * protected internal On* methods. Each of these raises the call again as this object's own event,
 * with a one-element array holding itself, so listeners can watch one target instead of the whole
 * manager. The highlight and selection handlers store the new flag before their event fires, and
 * enter and exit also open and close the tooltip through overridable hooks that do nothing here.
 */
namespace Cyrotor.Unity.View
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Cyrotor.Unity.Framework;
	using UnityEngine;
	using Debug = Cyrotor.Diagnostics;

	[Diagnostics.Tag("View")]
	public class CursorTarget : Framework.Behaviour
	{
		public CursorTarget()
		{
			this.Highlighted = false;
			this.Selected = false;
		}

		public event EventHandler<CursorTargetMouseEventArgs> Click;

		public event EventHandler<CursorTargetMouseEventArgs> Down;

		public event EventHandler<CursorTargetMouseEventArgs> Drag;

		public event EventHandler<CursorTargetEventArgs> Enter;

		public event EventHandler<CursorTargetEventArgs> Exit;

		public event EventHandler<CursorTargetMouseEventArgs> Up;

		public event EventHandler<CursorTargetEventArgs> HighlightChanged;

		public event EventHandler<CursorTargetEventArgs> SelectionChanged;

		/// <summary>
		/// Changed only through OnHighlightChanged; CursorManager keeps its highlight list in step
		/// with it and uses it to skip targets that are already highlighted.
		/// </summary>
		public bool Highlighted
		{
			get;
			protected set;
		}

		public bool Selected
		{
			get;
			protected set;
		}

		/// <summary>
		/// Tooltip data for subclasses to override; the defaults are empty text and a null context.
		/// </summary>
		public virtual StaticString TooltipClass
		{
			get
			{
				return StaticString.Empty;
			}
		}

		public virtual string TooltipContent
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual object TooltipContext
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Last of the three selection checks, called only after the manager and the cursor have
		/// accepted; returning false keeps the clicked target out of the selection.
		/// </summary>
		public virtual bool ValidateSelection()
		{
			return true;
		}

		/// <summary>
		/// Last of the three highlight checks, reached only when the manager and cursor validators
		/// both accepted.
		/// </summary>
		public virtual bool ValidateHighlight()
		{
			return true;
		}

		protected internal virtual void OnCursorClick(MouseButton mouseButton)
		{
			if (this.Click != null)
			{
				this.Click(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected internal virtual void OnCursorDown(MouseButton mouseButton)
		{
			if (this.Down != null)
			{
				this.Down(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected internal virtual void OnCursorDrag(MouseButton mouseButton)
		{
			if (this.Drag != null)
			{
				this.Drag(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected internal virtual void OnCursorEnter()
		{
			if (this.Enter != null)
			{
				this.Enter(this, new CursorTargetEventArgs(new CursorTarget[] { this }, CursorAction.Enter));
			}
			OnShowTooltip();
		}

		protected internal virtual void OnCursorExit()
		{
			if (this.Exit != null)
			{
				this.Exit(this, new CursorTargetEventArgs(new CursorTarget[] { this }, CursorAction.Exit));
			}
			OnHideTooltip();
		}

		protected internal virtual void OnCursorUp(MouseButton mouseButton)
		{
			if (this.Up != null)
			{
				this.Up(this, new CursorTargetMouseEventArgs(new CursorTarget[] { this }, CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected internal virtual void OnHighlightChanged(bool previouslyHighlighted, bool highlighted)
		{
			// Set before the event so handlers read the new value; the event fires even when the
			// value is unchanged.
			this.Highlighted = highlighted;
			if (this.HighlightChanged != null)
			{
				this.HighlightChanged(this, new CursorTargetEventArgs(new CursorTarget[] { this }, CursorAction.HighlightChanged));
			}
		}

		protected internal virtual void OnSelectionChanged(bool previouslySelected, bool selected)
		{
			this.Selected = selected;
			if (this.SelectionChanged != null)
			{
				this.SelectionChanged(this, new CursorTargetEventArgs(new CursorTarget[] { this }, CursorAction.SelectionChanged));
			}
		}

		protected virtual void OnHideTooltip()
		{ }

		protected virtual void OnShowTooltip()
		{ }

		protected override IEnumerator Start()
		{
			// The manager sees targets only through collider hits, so a target without a Collider
			// is never hovered.
			Debug.Assert(this.transform.gameObject.GetComponent<Collider>() != null, "Game object " + this.transform.gameObject.name + " need to have a collider to use a cursor target behavior.");
			yield return base.Start();
		}
	}
}
