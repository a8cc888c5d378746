/*
 * Switches between the child views of this object one request at a time. Callers post view changes
 * into a queue, and Update handles at most one per frame, waiting while a transition is running. A
 * stack of saved type and parameter pairs backs the Back operations. A request for a static view
 * already on the stack unwinds to it. Views are found and deactivated in BindServices, so requests
 * are only served after binding completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.View
{
	[Diagnostics.Tag("View")]
	public class ViewManager : Manager, IViewService
	{
		/// <summary>
		/// One requested switch, used both for queued changes and for the back stack.
		/// </summary>
		private class Operation
		{
			public Type ViewType;
			public object[] Parameters;
		}

		private ICameraService cameraService;
		private Dictionary<IView, GameObject> views;
		/// <summary>
		/// Filled by the PostViewChange methods and drained one entry per Update.
		/// </summary>
		private Queue<Operation> pendingViewChanges = new Queue<Operation>();
		/// <summary>
		/// Back history; its top is the most recently saved view.
		/// </summary>
		private Stack<Operation> stack = new Stack<Operation>();

		public ViewTransition[] Transitions;

		public IView CurrentView { get; private set; }

		public IView LastView { get; private set; }

		public IView PendingView { get; private set; }

		private ViewTransition CurrentViewTransition { get; set; }

		/// <summary>
		/// Saves the current view's type and parameters so a later PostViewChangeBack can return to
		/// it; does nothing when no view is shown.
		/// </summary>
		public void BackupView()
		{
			if (this.CurrentView != null)
			{
				var backuping = new Operation() { ViewType = this.CurrentView.GetType(), Parameters = this.CurrentView.Parameters };
				this.stack.Push(backuping);
				Diagnostics.Log("Backing up the view '{0}'. Stack Count = {1}.", this.CurrentView.GetType().ToString(), this.stack.Count.ToString());
			}
		}

		/// <summary>
		/// Matches the exact runtime type, not subclasses, and relies on views, which BindServices
		/// fills.
		/// </summary>
		public IView FindByType(Type type)
		{
			foreach (KeyValuePair<IView, GameObject> tuple in this.views)
			{
				if (tuple.Key.GetType() == type)
				{
					return tuple.Key;
				}
			}

			return null;
		}

		public void Flush()
		{
			this.stack.Clear();
		}

		/// <summary>
		/// A null type is ignored; the change is applied in a later Update, not here.
		/// </summary>
		public void PostViewChange(Type viewType, params object[] parameters)
		{
			if (viewType != null)
			{
				Operation operation = new Operation() { ViewType = viewType, Parameters = parameters };
				this.pendingViewChanges.Enqueue(operation);
			}
		}

		/// <summary>
		/// The popped entry is queued but not pushed again, so going back consumes history.
		/// </summary>
		public bool PostViewChangeBack()
		{
			// If the stack is not empty..
			if (this.stack.Count > 0)
			{
				// Pop back to previous view
				Operation operation = this.stack.Pop();

				this.pendingViewChanges.Enqueue(operation);
				Diagnostics.Log("Backing up to '{0}. Stack Count = {1}.", operation.ViewType, this.stack.Count.ToString());

				return true;
			}


			// If the stack is empty; do nothing..
			return false;
		}

		/// <summary>
		/// Returns false when the stack is empty even though the fallback view has been queued.
		/// </summary>
		public bool PostViewChangeBack(Type viewType, params object[] parameters)
		{
			// If the stack is not empty..
			if (this.stack.Count > 0)
			{
				// Pop back to previous view
				Operation operation = this.stack.Pop();

				this.pendingViewChanges.Enqueue(operation);
				Diagnostics.Log("Backing up to '{0}. Stack Count = {1}.", operation.ViewType, this.stack.Count.ToString());

				return true;
			}

			
			// If the stack is empty push the default view..
			this.PostViewChange(viewType, parameters);
			return false;
		}


		#region IService implementation

		public override IEnumerator BindServices()
		{
			yield return base.BindServices();
			SetLastError((int)ServicesError.NoError, "Waiting for service dependencies...");
			// Waits for the camera service before registering this manager and collecting views.
			yield return this.BindService<ICameraService>(service =>
			{
				this.cameraService = service;
			});


			// Register ourselves to the services
			Services.AddService<IViewService>(this);

			// Detect 'Views' within the hierarchy
			View[] views = this.GetComponentsInChildren<View>(true);
			// Includes inactive children, because every view is switched off here until one is
			// activated.
			this.views = new Dictionary<IView, GameObject>();
			foreach (View component in views)
			{
				Diagnostics.Assert(component is IView);
				this.views.Add(component as IView, component.gameObject);
				component.Activate(false);
			}

			// If no view is found, bail out
			Diagnostics.Assert(this.views.Count != 0,
				"The view manager could not locate any view within its hierarchy.\nAt least one view is expected; in the form of a child 'GameObject' containing a behaviour that implements the 'IView' interface."
			);
		}

		protected override void Awake()
		{
			base.Awake();
		}

		#endregion

		#region MonoBehaviour implementation

		/// <summary>
		/// A running transition blocks the queue, so requests posted meanwhile wait until it ends.
		/// </summary>
		protected virtual void Update()
		{
			// If we are transitioning between two views, do not allow
			// 'pending' view changes until the transition is over..
			if (this.CurrentViewTransition != null)
			{
				this.UpdateTransition();
			}
			// Execute pending view change..
			else if (this.pendingViewChanges.Count != 0)
			{
				// Only one request is handled per frame; the rest stay queued for later frames.
				Operation action = this.pendingViewChanges.Dequeue();

				// Find target view
				IView target = null;
				if (this.views != null)
				{
					Diagnostics.Assert(this.views.Count > 0);
					foreach (KeyValuePair<IView, GameObject> tuple in this.views)
					{
						if (tuple.Key.GetType() == action.ViewType)
						{
							target = tuple.Key;
							break;
						}
					}
				}
				else
				{
					Diagnostics.LogError("Attempting to switch to the view '{0}' but there is no view registered.", action.ViewType);
					return;
				}

				if (target == null)
				{
					Diagnostics.LogError("Attempting to switch to the view '{0}' that was not found.", action.ViewType);
					return;
				}

				if (target.Static)
				{
					int index = 0;
					// Reverse walks the stack from the oldest entry, so index counts from the
					// bottom. Example: with A, S, B, C from bottom to top and S static, S sits at
					// index 1. Popping until two entries remain leaves S on top, and
					// PostViewChangeBack then pops and queues it. The request's own parameters are
					// dropped in favour of the saved ones.
					foreach (Operation operationInStack in this.stack.Reverse())
					{
						if (operationInStack.ViewType == target.GetType())
						{
							while (this.stack.Count > index + 1)
							{
								this.stack.Pop();
							}
							Diagnostics.Log("Popping back to static view '{0}' (out of {1})...", target.GetType().ToString(), this.stack.Count.ToString());
							this.PostViewChangeBack();
							return;
						}

						index++;
					}
				}

				// Retrieve transition
				if (this.CurrentView != null)
				{
					// A transition applies only if its From and To objects match the current and
					// target views and its Duration is positive; the first match wins.
					GameObject currentViewGameObject = this.views[this.CurrentView];
					GameObject targetViewGameObject = this.views[target];
					foreach (ViewTransition viewTransition in this.Transitions)
					{
						if (viewTransition.From == currentViewGameObject && viewTransition.To == targetViewGameObject && viewTransition.Duration > 0f)
						{
							this.BeginTransition(viewTransition, target, action.Parameters);
							return;
						}
					}
				}

				// Process change right away
				this.ActivateView(target, action.Parameters);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Switching to another view deactivates the old one before activating the new one. Asking
		/// for the view already shown calls Reactivate with the new parameters instead. Focus is
		/// granted later by a coroutine.
		/// </summary>
		private void ActivateView(IView view, object[] parameters)
		{
			Diagnostics.Assert(view != null);

			// Update private references
			if (this.CurrentView != view)
			{
				// PendingView is non-null only while the old view is deactivated and the new one
				// activated.
				this.PendingView = view;
				this.LastView = this.CurrentView;

				// Inform
				if (this.LastView != null)
				{
					this.LastView.Activate(false);
				}

				this.CurrentView = view;
				this.CurrentView.Activate(true, parameters);

				this.PendingView = null;
			}
			else
			{
				this.CurrentView.Reactivate(parameters);
			}

			UnityCoroutine.StartCoroutine(this, this.FocusViewAsync());
		}

		/// <summary>
		/// Begins a transition between the two 'GameObjects' contained within the <paramref name="transition"/>.
		/// </summary>
		/// <param name="transition">Transition data</param>
		/// <param name="target">Target view</param>
		/// <param name="parameters">Event data</param>
		private void BeginTransition(ViewTransition transition, IView target, object[] parameters)
		{
			Diagnostics.Assert(transition != null);
			Diagnostics.Assert(target != null);
			Diagnostics.Assert(this.CurrentViewTransition == null);
			Diagnostics.Assert(this.CurrentView != null);

			// Initialize
			this.CurrentViewTransition = transition;
			this.CurrentViewTransition.BeginTransition(target, parameters);

			// Gain focus
			this.CurrentView.Focus(false);
			// The target is activated at the start so both views are live during the transition,
			// while CurrentView still points at the old one.
			this.CurrentViewTransition.Target.Activate(true, parameters);
		}

		private void EndTransition()
		{
			Diagnostics.Assert(this.CurrentViewTransition != null);
			Diagnostics.Assert(this.CurrentViewTransition.Target != null);

			// Because CurrentView is still the old view, this deactivates it and calls Activate on
			// the target a second time, then focuses it.
			this.ActivateView(this.CurrentViewTransition.Target, this.CurrentViewTransition.Parameters);
			this.CurrentViewTransition.EndTransition();

			// CurrentTransition is null when the transition is over..
			this.CurrentViewTransition = null;
		}

		/// <summary>
		/// Waits frame by frame for the view to finish loading; it rereads CurrentView each frame,
		/// so a later switch changes which view gets focus.
		/// </summary>
		private IEnumerator FocusViewAsync()
		{
			while (!this.CurrentView.HasBeenLoaded)
			{
				yield return null;
			}
			this.CurrentView.Focus(true);
		}

		private void UpdateTransition()
		{
			Diagnostics.Assert(this.CurrentViewTransition != null);
			Diagnostics.Assert(this.CurrentViewTransition.Target != null);

			// Uses Unity's frame delta, so the transition ends on the frame where the accumulated
			// time reaches Duration.
			this.CurrentViewTransition.Update(Time.deltaTime);

			if (this.CurrentViewTransition.IsFinished)
			{
				this.EndTransition();
			}
		}
		#endregion
	}
}
