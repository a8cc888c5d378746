/*
 * Turns mouse input into hover, highlight, selection, press, drag and click notifications for
 * CursorTarget components hit by a camera ray, and routes them through the one active Cursor. Each
 * frame, Update compares the raycast hits with the hovered list and updates highlights. It then
 * runs the button handlers and finally raises the exit, enter, highlight and selection
 * notifications it gathered in scratch lists. A notification goes first to the targets, then to
 * the active cursor through ICursor, then to this manager's events. Cursors are created once per
 * type and cached, and Backup and ChangeCursorBack keep a stack of type-and-parameter snapshots
 * for returning to earlier cursors.
 */
namespace Cyrotor.Unity.View
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Cyrotor.Unity.Framework;
	using Cyrotor.Unity.View;
	using UnityEngine;
	using Debug = Cyrotor.Diagnostics;

	[Diagnostics.Tag("View")]
	public class CursorManager : Manager, ICursorService, ICursorTargetService
	{
		/// <summary>
		/// Distance in screen pixels the pointer must move from where a button went down before the
		/// press counts as a drag; at 30 or less the release is still treated as a click.
		/// </summary>
		protected const float DragDelta = 30f;

		public event EventHandler<CursorChangeEventArgs> CursorChanged;

		public event EventHandler<CursorTargetMouseEventArgs> CursorTargetClick;

		public event EventHandler<CursorTargetMouseEventArgs> CursorTargetDown;

		public event EventHandler<CursorTargetMouseEventArgs> CursorTargetDrag;

		public event EventHandler<CursorTargetEventArgs> CursorTargetEnter;

		public event EventHandler<CursorTargetEventArgs> CursorTargetExit;

		public event EventHandler<CursorTargetHighlightChangeEventArgs> CursorTargetHighlightChanged;

		public event EventHandler<CursorTargetSelectionChangeEventArgs> CursorTargetSelectionChanged;

		public event EventHandler<CursorTargetMouseEventArgs> CursorTargetUp;

		public bool IsActive
		{
			get;
			set;
		}

		public Cursor CurrentCursor
		{
			get;
			protected set;
		}

		/// <summary>
		/// Targets currently highlighted; kept in step with each target's Highlighted flag, which
		/// Update asserts when it removes entries.
		/// </summary>
		public List<CursorTarget> HighlightedCursorTargets
		{
			get;
			protected set;
		}

		/// <summary>
		/// Targets hit by the last processed ray; Update keeps it free of duplicates and passes
		/// copies of it to the down and up handlers.
		/// </summary>
		public List<CursorTarget> HoveredCursorTargets
		{
			get;
			protected set;
		}

		/// <summary>
		/// Targets currently selected; each entry is expected to have Selected true, which
		/// OnCursorUp asserts.
		/// </summary>
		public List<CursorTarget> SelectedCursorTargets
		{
			get;
			protected set;
		}

		private ICameraService cameraService;

		/// <summary>
		/// Per-button press state, indexed by the button's integer value: whether a drag has
		/// started, where the press happened and which targets were hovered then.
		/// </summary>
		private CursorInfo[] cursorInfos;

		/// <summary>
		/// One Cursor instance per type, created on first request and reused afterwards, so
		/// activating a type again gets back its earlier instance.
		/// </summary>
		private Dictionary<Type, Cursor> cursors = new Dictionary<Type, Cursor>();

		/// <summary>
		/// Per-frame scratch lists: Update clears them before the raycast and passes array copies
		/// to the notification methods at the end of the frame.
		/// </summary>
		private List<CursorTarget> enteredTargets = new List<CursorTarget>();

		private List<CursorTarget> exitedTargets = new List<CursorTarget>();

		private List<CursorTarget> highlightedChangedTargets = new List<CursorTarget>();

		/// <summary>
		/// Also filled by OnCursorClick and OnCursorUp while Update runs, so those selection
		/// changes are reported by Update's last step rather than at once.
		/// </summary>
		private List<CursorTarget> selectedChangedTargets = new List<CursorTarget>();

		/// <summary>
		/// Snapshots pushed by Backup and consumed by ChangeCursorBack and by switching to a static
		/// cursor.
		/// </summary>
		private Stack<Operation> stack = new Stack<Operation>();

		public CursorManager()
		{
			this.HoveredCursorTargets = new List<CursorTarget>();
			this.HighlightedCursorTargets = new List<CursorTarget>();
			this.SelectedCursorTargets = new List<CursorTarget>();

			// The array is sized by the number of MouseButton names and indexed by casting a
			// button to int, so lookups rely on the enum values running from 0 to count minus 1.
			int numButtons = Enum.GetNames(typeof(MouseButton)).Length;
			this.cursorInfos = new CursorInfo[numButtons];
			for (int mouseButton = 0; mouseButton < numButtons; mouseButton++)
			{
				this.cursorInfos[mouseButton] = new CursorInfo((MouseButton)mouseButton);
			}

			this.IsActive = true;
		}

		/// <summary>
		/// Saves the current cursor's type and parameters so ChangeCursorBack can return to it;
		/// does nothing without a cursor. ChangeCursor does not push by itself, so callers back up
		/// before switching.
		/// </summary>
		public void Backup()
		{
			if (this.CurrentCursor != null)
			{
				var operation = new Operation() { CursorType = this.CurrentCursor.GetType(), Parameters = this.CurrentCursor.Parameters };
				this.stack.Push(operation);
			}
		}

		/// <summary>
		/// Coroutine: waits for the base bindings and the camera service before registering this
		/// object as both cursor services, so the camera used by Update's raycast is set once the
		/// services are published.
		/// </summary>
		public override IEnumerator BindServices()
		{
			yield return base.BindServices();
			this.SetLastError(0, "Waiting for service dependencies...");
			yield return this.BindService<ICameraService>(delegate (ICameraService service)
			{
				this.cameraService = service;
			});
			Services.AddService<ICursorService>(this);
			Services.AddService<ICursorTargetService>(this);
		}

		/// <summary>
		/// Deactivates the current cursor and drops every saved snapshot without raising
		/// CursorChanged; Update then does nothing until another cursor is set.
		/// </summary>
		public void ChangeCursor()
		{
			if (this.CurrentCursor != null)
			{
				((ICursor)this.CurrentCursor).OnCursorActivate(false);
				this.CurrentCursor = null;
			}

			this.stack.Clear();
		}

		/// <summary>
		/// Replaces the cursor allowing to give the class of the cursor to instantiate.
		/// A static cursor registers itself in a stack.
		/// If the cursor is not found, this methode will pop the cursor's stack until it finds a match (that's how you pop a static cursor back to the surface for example)
		/// </summary>
		/// <param name="cursorType">The type of cursor to use</param>
		public void ChangeCursor(Type cursorType, params object[] parameters)
		{
			// Captured before any change so the CursorChanged arguments can carry both the old and
			// the new cursor.
			Cursor previousCursor = this.CurrentCursor;
			Cursor cursor = null;
			if (cursorType == null)
			{
				Debug.LogWarning("Change cursor to null because cursor type is null.");
				this.CurrentCursor = null;
			}
			else
			{
				// First try to get cursor for cache.
				if (this.cursors.ContainsKey(cursorType))
				{
					cursor = this.cursors[cursorType];
				}
				else
				{
					// If not found, try to instantiate it.
					try
					{
						cursor = Activator.CreateInstance(cursorType) as Cursor;
						// Reached only when CreateInstance does not throw; after an exception
						// nothing is cached and the next request tries again.
						this.cursors.Add(cursorType, cursor);
					}
					catch (Exception exception)
					{
						Debug.LogError("Exception raised while creating an instance of cursor type '{0}': {1}", cursorType, exception.Message);
					}
				}

				if (cursor == null)
				{
					Debug.LogError("Failed to retrieve or instantiate cursor type '{0}'.", cursorType);
				}
			}

			if (cursor != null)
			{
				/* If cursor is static, pop back in the stack. */
				if (cursor.IsStatic)
				{
					// Reverse() enumerates the stack from its oldest entry, so stackIndex counts
					// from the bottom. Example: bottom-to-top [A, B, C, D] with static type B
					// found at index 1; the loop pops D and C until two entries remain, then B
					// itself is popped, leaving [A]. If the type is not on the stack, the stack
					// stays as it was.
					int stackIndex = 0;
					foreach (Operation operation in this.stack.Reverse())
					{
						if (object.ReferenceEquals(operation.CursorType, cursorType))
						{
							while (stack.Count > stackIndex + 1)
							{
								this.stack.Pop();
							}

							Debug.Log("Popping back to static cursor type '{0}'...", operation.CursorType.ToString());
							this.stack.Pop();
							break;
						}
						stackIndex++;
					}
				}

				// If the new cursor is the same cached instance as the previous one, it is
				// deactivated and then reactivated with the new parameters, and CursorChanged
				// reports that object as both old and new.
				if (previousCursor != null)
				{
					((ICursor)previousCursor).OnCursorActivate(false);
				}

				this.CurrentCursor = cursor;
				((ICursor)this.CurrentCursor).OnCursorActivate(true, parameters);
				this.OnCursorChange(new CursorChangeEventArgs(this.CurrentCursor, previousCursor));
			}
			else if (previousCursor != null)
			{
				((ICursor)previousCursor).OnCursorActivate(false);
				// When the requested cursor could not be obtained, the previous cursor is still
				// deactivated and the manager is left without a cursor.
				this.CurrentCursor = null;
				this.OnCursorChange(new CursorChangeEventArgs(this.CurrentCursor, previousCursor));
			}
		}

		/// <summary>
		/// Replaces the cursor allowing to give the full qualified class name of the cursor to instantiate.
		/// </summary>
		/// <param name="cursorClass">The full qualified class name of the cursor to use</param>
		public void ChangeCursor(StaticString cursorClass, params object[] parameters)
		{
			Type cursorType = null;
			try
			{
				// With throwOnError true a missing type throws instead of returning null; the
				// catch logs it and returns, so a bad name leaves the current cursor and the stack
				// untouched. Type.GetType finds types outside the calling assembly and mscorlib
				// only by assembly-qualified name.
				cursorType = Type.GetType((string)cursorClass, true);
			}
			catch (Exception exception)
			{
				Debug.LogError("Exception raised while retrieveing the cursor type '{0}': {1}", cursorClass, exception.Message);
				return;
			}

			this.ChangeCursor(cursorType, parameters);
		}

		/// <summary>
		/// Pops back the stack of cursors by one cursor
		/// </summary>
		public bool ChangeCursorBack()
		{
			// Returns false and leaves the cursor unchanged when no snapshot is stored; a restored
			// snapshot goes through ChangeCursor like any other switch.
			if (this.stack.Count > 0)
			{
				Operation operation = this.stack.Pop();
				this.ChangeCursor(operation.CursorType, operation.Parameters);
				return true;
			}

			return false;
		}

		public bool ChangeCursorBack(Type cursorType, params object[] parameters)
		{
			if (this.stack.Count > 0)
			{
				Operation operation = this.stack.Pop();
				this.ChangeCursor(operation.CursorType, operation.Parameters);
				return true;
			}

			// With nothing stored, falls back to the given type; the return value tells whether a
			// snapshot was restored, not whether the cursor changed.
			this.ChangeCursor(cursorType, parameters);
			return false;
		}

		public bool HandleCancelRequest()
		{
			// The active cursor decides whether it handled the cancel; false when there is no
			// cursor.
			if (this.CurrentCursor != null)
			{
				return this.CurrentCursor.HandleCancelRequest();
			}
			return false;
		}

		/// <summary>
		/// Change the highlighted CursorTarget.
		/// </summary>
		/// <param name="cursorTarget">Newly highlighted cursor target.</param>
		public void Highlight(CursorTarget cursorTarget)
		{
			// Replaces the whole highlight set with one target, or none when null. Earlier targets
			// other than the new one are switched off and reported. The new target is reported
			// only if it was not highlighted yet, so highlighting the same target again notifies
			// no one but still calls its OnHighlightChanged with true.
			this.highlightedChangedTargets.Clear();
			// Unhighlight targets
			foreach (CursorTarget previouslyHighlightedTarget in this.HighlightedCursorTargets)
			{
				if (previouslyHighlightedTarget == cursorTarget)
				{
					// Target is highlighted, keep it in the list.
					continue;
				}

				previouslyHighlightedTarget.OnHighlightChanged(previouslyHighlightedTarget.Highlighted, false);
				highlightedChangedTargets.Add(previouslyHighlightedTarget);
			}
			this.HighlightedCursorTargets.Clear();

			if (cursorTarget != null)
			{
				this.HighlightedCursorTargets.Add(cursorTarget);
				if (!cursorTarget.Highlighted)
				{
					highlightedChangedTargets.Add(cursorTarget);
				}
				cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, true);
			}

			// Reporting calls into the current cursor, so a change made here needs a cursor to be
			// set.
			if (highlightedChangedTargets.Count > 0)
			{
				this.OnHighlightChanged(highlightedChangedTargets.ToArray());
			}
		}

		/// <summary>
		/// Change the selected CursorTarget.
		/// But only if cursor is not null and cursor allow selection.
		/// </summary>
		/// <param name="cursorTarget">Newly selected cursor target.</param>
		public void Select(CursorTarget cursorTarget)
		{
			// A null cursor does not block selection here; only a cursor with AllowSelection false
			// does, and then nothing changes.
			if (this.CurrentCursor != null && !this.CurrentCursor.AllowSelection)
			{
				return;
			}

			// Same replace-all logic as Highlight, applied to the selection; unlike
			// OnHighlightChanged, OnSelectionChanged accepts a missing cursor.
			this.selectedChangedTargets.Clear();
			// Unselect targets
			foreach (CursorTarget previouslySelectedTarget in this.SelectedCursorTargets)
			{
				if (previouslySelectedTarget == cursorTarget)
				{
					continue;
				}

				previouslySelectedTarget.OnSelectionChanged(previouslySelectedTarget.Selected, false);
				selectedChangedTargets.Add(previouslySelectedTarget);
			}
			this.SelectedCursorTargets.Clear();

			if (cursorTarget != null)
			{
				this.SelectedCursorTargets.Add(cursorTarget);
				if (!cursorTarget.Selected)
				{
					selectedChangedTargets.Add(cursorTarget);
				}
				cursorTarget.OnSelectionChanged(cursorTarget.Selected, true);
			}

			if (selectedChangedTargets.Count > 0)
			{
				this.OnSelectionChanged(selectedChangedTargets.ToArray());
			}
		}

		protected virtual void CursorDrag(MouseButton mouseButton)
		{
			// Until the threshold is crossed only the distance from the press point is checked;
			// drag notifications start on the next frame the button is still held. Example: press
			// at (100, 100), pointer now at (120, 125): distance √(400 + 625) ≈ 32 > 30, so
			// HasDrag becomes true.
			if (this.cursorInfos[(int)mouseButton].HasDrag == false)
			{
				// While the mouse is covered, the threshold check is skipped, so movement over the
				// cover does not start a drag.
				if (AgeManager.IsMouseCovered)
				{
					return;
				}
				float distance = Vector3.Distance(UnityEngine.Input.mousePosition, this.cursorInfos[(int)mouseButton].MousePositionOnDown);
				if (distance > DragDelta)
				{
					this.cursorInfos[(int)mouseButton].HasDrag = true;
				}
			}
			else
			{
				// Drag notifications go to the targets hovered at press time, not to those under
				// the pointer now.
				this.OnCursorDrag(mouseButton, this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.ToArray());
			}
		}

		protected virtual void OnCursorChange(CursorChangeEventArgs e)
		{
			if (this.CursorChanged != null)
			{
				this.CursorChanged(this, e);
			}
		}

		protected virtual void OnCursorClick(MouseButton mouseButton, CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

			/* Update selection. */
			if (this.CurrentCursor.AllowSelection)
			{
				// Clicked targets are added on top of the existing selection. Only the cursor's
				// selection button adds, and the manager, cursor and target validators must all
				// accept, in that order. The additions go into selectedChangedTargets, which
				// Update reports at the end of the frame.
				for (int index = 0; index < cursorTargets.Length; index++)
				{
					CursorTarget cursorTarget = cursorTargets[index];

					cursorTarget.OnCursorClick(mouseButton);

					if (mouseButton == this.CurrentCursor.SelectionButton && cursorTarget.Selected == false)
					{
						if (this.ValidateSelection(cursorTarget) && this.CurrentCursor.ValidateSelection(cursorTarget) && cursorTarget.ValidateSelection())
						{
							this.selectedChangedTargets.Add(cursorTarget);
							this.SelectedCursorTargets.Add(cursorTarget);
							cursorTarget.OnSelectionChanged(cursorTarget.Selected, true);
						}
					}
				}
			}

			((ICursor)this.CurrentCursor).OnCursorClick(mouseButton, cursorTargets);

			// Send event
			if (this.CursorTargetClick != null)
			{
				this.CursorTargetClick(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Click, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected virtual void OnCursorDown(MouseButton mouseButton, CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");
			// A press while the mouse is covered is dropped: no callbacks run and no press state
			// is recorded.
			if (AgeManager.IsMouseCovered)
			{
				return;
			}

			for (int index = 0; index < cursorTargets.Length; index++)
			{
				CursorTarget cursorTarget = cursorTargets[index];
				cursorTarget.OnCursorDown(mouseButton);
			}

			((ICursor)this.CurrentCursor).OnCursorDown(mouseButton, cursorTargets);

			// Records what was under the pointer and where, for the drag threshold in CursorDrag
			// and for matching click targets in OnCursorUp.
			this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.Clear();
			this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.AddRange(cursorTargets);
			this.cursorInfos[(int)mouseButton].MousePositionOnDown = UnityEngine.Input.mousePosition;

			// Send event
			if (this.CursorTargetDown != null)
			{
				this.CursorTargetDown(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Down, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected virtual void OnCursorDrag(MouseButton mouseButton, CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

			for (int index = 0; index < cursorTargets.Length; index++)
			{
				CursorTarget cursorTarget = cursorTargets[index];
				cursorTarget.OnCursorDrag(mouseButton);
			}

			((ICursor)this.CurrentCursor).OnCursorDrag(mouseButton, cursorTargets);

			// Send event
			if (this.CursorTargetDrag != null)
			{
				this.CursorTargetDrag(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Drag, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected virtual void OnCursorEnter(CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");

			for (int index = 0; index < cursorTargets.Length; index++)
			{
				CursorTarget cursorTarget = cursorTargets[index];
				cursorTarget.OnCursorEnter();
			}

			((ICursor)this.CurrentCursor).OnCursorEnter(cursorTargets);

			// Send event
			if (this.CursorTargetEnter != null)
			{
				this.CursorTargetEnter(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Enter));
			}
		}

		protected virtual void OnCursorExit(CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");
			for (int index = 0; index < cursorTargets.Length; index++)
			{
				CursorTarget cursorTarget = cursorTargets[index];
				cursorTarget.OnCursorExit();
			}

			((ICursor)this.CurrentCursor).OnCursorExit(cursorTargets);

			// Send event
			if (this.CursorTargetExit != null)
			{
				this.CursorTargetExit(this, new CursorTargetEventArgs(cursorTargets, CursorAction.Exit));
			}
		}

		protected virtual void OnCursorUp(MouseButton mouseButton, CursorTarget[] cursorTargets)
		{
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");
			// A release over a cover is ignored unless a drag is in progress, so a drag that ends
			// over the cover still finishes.
			if (this.cursorInfos[(int)mouseButton].HasDrag == false && AgeManager.IsMouseCovered)
			{
				return;
			}

			for (int index = 0; index < cursorTargets.Length; index++)
			{
				CursorTarget cursorTarget = cursorTargets[index];
				cursorTarget.OnCursorUp(mouseButton);
			}

			((ICursor)this.CurrentCursor).OnCursorUp(mouseButton, cursorTargets);

			// Test for no drag
			if (this.cursorInfos[(int)mouseButton].HasDrag == false)
			{
				// Unselect
				if (mouseButton == this.CurrentCursor.SelectionButton && this.CurrentCursor.AllowSelection)
				{
					// Releasing the selection button without dragging deselects every selected
					// target not under the pointer, so clicking empty space clears the selection.
					// The loop runs backwards because it removes from the list it walks.
					for (int index = this.SelectedCursorTargets.Count - 1; index >= 0; index--)
					{
						CursorTarget cursorTarget = this.SelectedCursorTargets[index];
						Debug.Assert(cursorTarget.Selected == true, "Cursor target must be selected if it is in selectedCursorTargets list.");
						bool validates = Array.Exists(cursorTargets, delegate (CursorTarget item) { return item == cursorTarget; });
						if (validates == false)
						{
							selectedChangedTargets.Add(cursorTarget);
							this.SelectedCursorTargets.Remove(cursorTarget);
							cursorTarget.OnSelectionChanged(cursorTarget.Selected, false);
						}
					}
				}

				// Prepare click
				List<CursorTarget> targets = this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown;
				// Keeps only targets hovered both at press and at release. Example: pressed over
				// [A, B], released over [B, C]; the click goes to [B]. The press list is edited in
				// place and copied before the click.
				for (int index = targets.Count - 1; index >= 0; index--)
				{
					CursorTarget cursorTarget = targets[index];
					bool validates = Array.Exists(cursorTargets, delegate (CursorTarget item) { return item == cursorTarget; });
					if (validates == false)
					{
						targets.Remove(cursorTarget);
					}
				}

				// Update selection and send event
				this.OnCursorClick(mouseButton, targets.ToArray());
			}

			// Press state resets after every handled release, so the next press starts without a
			// drag.
			this.cursorInfos[(int)mouseButton].HasDrag = false;
			this.cursorInfos[(int)mouseButton].HighlightedTargetsOnDown.Clear();

			// Send event
			if (this.CursorTargetUp != null)
			{
				this.CursorTargetUp(this, new CursorTargetMouseEventArgs(cursorTargets, CursorAction.Up, mouseButton, UnityEngine.Input.mousePosition));
			}
		}

		protected virtual void OnHighlightChanged(CursorTarget[] cursorTargets)
		{
			// Passes the targets that changed together with the live highlight list itself, not a
			// copy.
			Debug.Assert(this.CurrentCursor != null, "Cursor manager need to have a cursor to send events.");
			((ICursor)this.CurrentCursor).OnHighlightChanged(cursorTargets, HighlightedCursorTargets);

			if (this.CursorTargetHighlightChanged != null)
			{
				this.CursorTargetHighlightChanged(this, new CursorTargetHighlightChangeEventArgs(cursorTargets, this.HighlightedCursorTargets));
			}
		}

		protected virtual void OnSelectionChanged(CursorTarget[] cursorTargets)
		{
			if (this.CurrentCursor != null)
			{
				((ICursor)this.CurrentCursor).OnSelectionChanged(cursorTargets, SelectedCursorTargets);
			}

			if (this.CursorTargetSelectionChanged != null)
			{
				this.CursorTargetSelectionChanged(this, new CursorTargetSelectionChangeEventArgs(cursorTargets, this.SelectedCursorTargets));
			}
		}

		protected virtual void Update()
		{
			// Nothing runs, not even the cursor's LateUpdate, while the manager is inactive, the
			// application lacks focus or the cursor is missing or inactive.
			if (this.IsActive == false)
			{
				return;
			}

			if (Framework.Application.HasFocus == false)
			{
				// Application has no focus.
				return;
			}

			if (this.CurrentCursor == null || this.CurrentCursor.IsActive == false)
			{
				// There is no current cursor or the current cursor is not active.
				return;
			}

			// While the mouse is covered, hover, highlight and input stay as they are for the
			// frame, but the cursor's LateUpdate still runs.
			if (AgeManager.IsMouseCovered == false)
			{
				this.highlightedChangedTargets.Clear();
				this.selectedChangedTargets.Clear();
				this.exitedTargets.Clear();
				this.enteredTargets.Clear();

				Ray ray = this.cameraService.Camera.ScreenPointToRay(UnityEngine.Input.mousePosition);
				RaycastHit[] hits = null;
				if (!AgeManager.IsMouseCovered)
				{
					// TraverseAll takes every collider along the ray; otherwise only the nearest
					// hit counts and targets behind it are never hovered. No hit leaves hits null,
					// which makes every hovered target exit.
					if (this.CurrentCursor.TraverseAll)
					{
						hits = Physics.RaycastAll(ray, Mathf.Infinity, this.CurrentCursor.LayerMask);
					}
					else
					{
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit, Mathf.Infinity, this.CurrentCursor.LayerMask))
						{
							hits = new RaycastHit[] { hit };
						}
					}
				}

				// A hovered target stays only if one of this frame's hits belongs to it; otherwise
				// it moves to the exited list.
				for (int index = 0; index < this.HoveredCursorTargets.Count; index++)
				{
					CursorTarget hoveredCursorTarget = this.HoveredCursorTargets[index];
					bool stillHovered = false;
					for (int hitIndex = 0; hits != null && hitIndex < hits.Length; hitIndex++)
					{
						if (hits[hitIndex].collider.gameObject.GetComponent<CursorTarget>() == hoveredCursorTarget)
						{
							stillHovered = true;
							break;
						}
					}

					if (!stillHovered)
					{
						this.exitedTargets.Add(hoveredCursorTarget);
						this.HoveredCursorTargets.Remove(hoveredCursorTarget);
						// Steps back because the removal shifted the next target into this slot.
						index--;
					}
				}

				for (int index = 0; hits != null && index < hits.Length; index++)
				{
					RaycastHit hit = hits[index];
					CursorTarget cursorTarget = hit.collider.gameObject.GetComponent<CursorTarget>();
					if (cursorTarget == null)
					{
						continue;
					}

					// Several colliders of one target can be hit at once; the Contains check adds
					// each target only once.
					if (!this.HoveredCursorTargets.Contains(cursorTarget))
					{
						this.enteredTargets.Add(cursorTarget);
						this.HoveredCursorTargets.Add(cursorTarget);
					}
				}

				// UnHighlighted cursor targets
				for (int index = 0; index < exitedTargets.Count; index++)
				{
					// A target the pointer has left loses its highlight.
					CursorTarget cursorTarget = exitedTargets[index];
					if (this.HighlightedCursorTargets.Contains(cursorTarget))
					{
						Debug.Assert(cursorTarget.Highlighted == true, "Cursor target must be highlighted if it is in highlightedCursorTargets list.");
						cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, false);
						this.highlightedChangedTargets.Add(cursorTarget);
						this.HighlightedCursorTargets.Remove(cursorTarget);
					}
				}

				// Highlighted cursor targets
				for (int index = 0; index < enteredTargets.Count; index++)
				{
					CursorTarget cursorTarget = enteredTargets[index];
					// A newly entered target is highlighted only if it is not highlighted yet and
					// the manager, cursor and target validators all accept; a rejected target
					// stays hovered but unhighlighted until it exits and enters again.
					if (cursorTarget.Highlighted == false && this.ValidateHighlight(cursorTarget) && this.CurrentCursor.ValidateHighlight(cursorTarget) && cursorTarget.ValidateHighlight())
					{
						cursorTarget.OnHighlightChanged(cursorTarget.Highlighted, true);
						this.highlightedChangedTargets.Add(cursorTarget);
						this.HighlightedCursorTargets.Add(cursorTarget);
					}
				}

				// Cursor input
				if (UnityEngine.Input.GetMouseButtonDown(0))
				{
					// If a button goes down and up in the same frame, only the down is handled.
					this.OnCursorDown(MouseButton.Left, this.HoveredCursorTargets.ToArray());
				}
				else if (UnityEngine.Input.GetMouseButtonUp(0))
				{
					this.OnCursorUp(MouseButton.Left, this.HoveredCursorTargets.ToArray());
				}

				if (UnityEngine.Input.GetMouseButtonDown(1))
				{
					this.OnCursorDown(MouseButton.Right, this.HoveredCursorTargets.ToArray());
				}
				else if (UnityEngine.Input.GetMouseButtonUp(1))
				{
					this.OnCursorUp(MouseButton.Right, this.HoveredCursorTargets.ToArray());
				}

				if (UnityEngine.Input.GetMouseButtonDown(2))
				{
					this.OnCursorDown(MouseButton.Middle, this.HoveredCursorTargets.ToArray());
				}
				else if (UnityEngine.Input.GetMouseButtonUp(2))
				{
					this.OnCursorUp(MouseButton.Middle, this.HoveredCursorTargets.ToArray());
				}

				// Only the first held button, in left, right, middle order, is checked for
				// dragging in a frame.
				if (UnityEngine.Input.GetMouseButton(0))
				{
					this.CursorDrag(MouseButton.Left);
				}
				else if (UnityEngine.Input.GetMouseButton(1))
				{
					this.CursorDrag(MouseButton.Right);
				}
				else if (UnityEngine.Input.GetMouseButton(2))
				{
					this.CursorDrag(MouseButton.Middle);
				}

				// Call events
				if (exitedTargets.Count > 0)
				{
					// Exit and enter notifications come after the button handlers, so a target
					// entered this frame gets its down callback before its enter callback.
					this.OnCursorExit(exitedTargets.ToArray());
				}
				if (enteredTargets.Count > 0)
				{
					this.OnCursorEnter(enteredTargets.ToArray());
				}
				if (highlightedChangedTargets.Count > 0)
				{
					this.OnHighlightChanged(highlightedChangedTargets.ToArray());
				}
				if (selectedChangedTargets.Count > 0)
				{
					this.OnSelectionChanged(selectedChangedTargets.ToArray());
				}
			}

			// Runs after all notifications of the frame, also when the mouse is covered.
			this.CurrentCursor.LateUpdate();
		}

		protected virtual bool ValidateHighlight(CursorTarget cursorTarget)
		{
			// Subclass hook, the first of three checks (manager, cursor, target) that a newly
			// entered target must pass to be highlighted.
			return true;
		}

		protected virtual bool ValidateSelection(CursorTarget cursorTarget)
		{
			// Subclass hook, the first of three checks that a clicked target must pass to join the
			// selection.
			return true;
		}

		/// <summary>
		/// Snapshot used by Backup and ChangeCursorBack: the cursor type to switch back to and the
		/// parameters to activate it with.
		/// </summary>
		private class Operation
		{
			public Type CursorType;
			public object[] Parameters;
		}
	}
}
