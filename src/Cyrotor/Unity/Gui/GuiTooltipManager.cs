/*
 * Shows at most one tooltip panel at a time for the GUI control under the cursor, after a short
 * delay. Each frame Update compares the control under the cursor and its tooltip content with the
 * previous frame, then calls TryToShowTooltip, which either hides the tooltip or records a pending
 * GuiTooltipOperation through ShowTooltip and SwapTooltipOperation. A single coroutine,
 * DoPanelOperationAsync, waits for panel loading to end, then advances the pending operation's
 * timer up to TimeBeforeShowInSecond. When the timer is reached, it places and refreshes the panel
 * registered for that class. Panels are built from the tooltip database when the GUI scene reports
 * Loaded and unloaded on Unloaded, which is only heard after BindServices subscribes.
 */
namespace Cyrotor.Unity.Gui
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Cyrotor;
	using Cyrotor.Unity.Framework;
	using UnityEngine;

	using Diagnostics = Cyrotor.Diagnostics;
	using Debug = UnityEngine.Debug;
	using Object = UnityEngine.Object;

	public class GuiTooltipManager : Manager, IGuiTooltipService
	{
		/// <summary>
		/// The time, in seconds, before a tooltip is shown.
		/// </summary>
		public const float TimeBeforeShowInSecond = 0.3f;

		/// <summary>
		/// The name of the default tooltip class.
		/// </summary>
		public string DefaultClass = "Simple";

		/// <summary>
		/// The default content of a tooltip.
		/// </summary>
		public string DefaultContent = string.Empty;

		/// <summary>
		/// The tooltip panel prefab to instantiate for every gui panel tooltip deifinition.
		/// </summary>
		public GameObject GuiTooltipPanelPrefab;

		/// <summary>
		/// When true the pending timer advances by Time.deltaTime, so time scale applies; otherwise
		/// it advances by real time elapsed since AgeManager.LastRealtimeSinceStartup.
		/// </summary>
		public bool TimeScaleDependant;

		/// <summary>
		/// One panel per tooltip class name, filled by LoadGuiTooltips with Dictionary.Add, so two
		/// descriptions with the same name would throw there.
		/// </summary>
		private Dictionary<StaticString, GuiTooltipPanel> tooltipPerClasses = new Dictionary<StaticString, GuiTooltipPanel>();

		/// <summary>
		/// Non-null while LoadGuiTooltips runs; DoPanelOperationAsync waits on it so no panel is
		/// looked up while loading.
		/// </summary>
		private UnityCoroutine loading = null;

		/// <summary>
		/// Tooltip content of the focused control as of the last frame; lets Update re-show a
		/// tooltip whose content changed while the cursor stayed on the same control.
		/// </summary>
		private string lastContent = string.Empty;

		/// <summary>
		/// Handle of the running DoPanelOperationAsync; null when none runs, so
		/// SwapTooltipOperation starts at most one.
		/// </summary>
		private UnityCoroutine doPanelOperation;

		private GuiTooltipPanel currentTooltip = null;

		private AgeTransform lastFocusedControl = null;

		/// <summary>
		/// Pending show request; the coroutine consumes it and sets it to null, and HideTooltip
		/// clearing it ends the coroutine's loop on its next step.
		/// </summary>
		private GuiTooltipOperation currentTooltipOperation = null;

		private IGuiService guiService = null;

		protected IGuiService GuiService { get { return this.guiService; } }

		/// <summary>
		/// guiService is only set once the binding yields, so the event subscription and the
		/// IGuiTooltipService registration both come after it.
		/// </summary>
		public override IEnumerator BindServices()
		{
			yield return base.BindServices();
			yield return BindService<IGuiService>(service => this.guiService = service);
			this.guiService.GuiSceneStateChange += GuiService_GuiSceneStateChange;
			Services.AddService<IGuiTooltipService>(this);
		}

		/// <summary>
		/// Clearing the pending operation cancels a delayed show as well as hiding the visible
		/// panel.
		/// </summary>
		public void HideTooltip()
		{
			this.currentTooltipOperation = null;
			if (this.currentTooltip != null)
			{
				this.currentTooltip.Hide(false);
				this.currentTooltip = null;
			}
		}

		/// <summary>
		/// Anchor is null and mode FREE, so the panel follows the cursor offset by its FreeOffset;
		/// both public overloads capture the cursor position at call time.
		/// </summary>
		public void ShowTooltip(StaticString tooltipClass, string content, object context, float depth = 0, bool instant = false)
		{
			this.ShowTooltip(tooltipClass, content, context, AgeManager.Instance.Cursor, null, AgeTooltipAnchorMode.FREE, depth, instant);
		}

		public void ShowTooltip(StaticString tooltipClass, string content, object context, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth = 0, bool instant = false)
		{
			this.ShowTooltip(tooltipClass, content, context, AgeManager.Instance.Cursor, anchor, anchorMode, depth, instant);
		}

		public bool TryGetGuiTooltipByClass(StaticString guiTooltipClass, out GuiTooltipPanel guiTooltip)
		{
			if (this.tooltipPerClasses == null)
			{
				guiTooltip = null;
				return false;
			}

			return this.tooltipPerClasses.TryGetValue(guiTooltipClass, out guiTooltip);
		}

		protected virtual void OnGuiSceneLoaded()
		{
			this.LoadTooltips();
		}

		protected virtual void OnGuiSceneUnloaded()
		{
			this.UnloadTooltips();
		}

		/// <summary>
		/// Detaches the scene handler added in BindServices so scene changes no longer load or
		/// unload panels.
		/// </summary>
		protected override void Releasing()
		{
			base.Releasing();
			this.guiService.GuiSceneStateChange -= new EventHandler<GuiSceneStateChangedEventArgs>(this.GuiService_GuiSceneStateChange);
		}

		/// <summary>
		/// Frame driver: moves the visible panel with the cursor, then decides from the change in
		/// hovered control whether to show, swap or hide.
		/// </summary>
		protected virtual void Update()
		{
			if (AgeManager.Instance == null)
			{
				return;
			}

			if (this.currentTooltip != null)
			{
				this.currentTooltip.PlacePanel(AgeManager.Instance.Cursor);
			}

			AgeTransform overrolled = AgeManager.Instance.OverrolledTransform;
			// Staying on the same control does nothing unless its tooltip content changed; in that
			// case, after this call, control goes on to the branches below, and with a non-null
			// control it reaches the from3D false call too.
			if (overrolled == this.lastFocusedControl)
			{
				if (lastFocusedControl != null && lastFocusedControl.AgeTooltip != null && lastFocusedControl.AgeTooltip.Content != this.lastContent)
				{
					this.TryToShowTooltip(overrolled, true);
				}
				else return;
			}

			// Here the previous control was null, so the current one is non-null, because two
			// nulls return at the equality check above.
			if (this.lastFocusedControl == null)
			{
				this.TryToShowTooltip(overrolled, true);
			}
			else if (overrolled == null)
			{
				// Cursor left every control, so any shown or pending tooltip is dropped.
				this.HideTooltip();
			}
			else
			{
				this.TryToShowTooltip(overrolled, false);
			}

			// Remembered for the next frame's comparison; lastContent is left as is when the new
			// control has no tooltip.
			this.lastFocusedControl = overrolled;
			if (lastFocusedControl != null && lastFocusedControl.AgeTooltip != null)
			{
				lastContent = lastFocusedControl.AgeTooltip.Content;
			}
		}

		/// <summary>
		/// With from3D set and a tooltip shown or pending, a control acts only if its Z is at least
		/// that tooltip's depth. It also needs MouseCovered and content; otherwise it hides. A
		/// lower control leaves the current tooltip untouched. Otherwise the control's own anchor,
		/// anchor mode and Z are used, or the tooltip is hidden when there is no content.
		/// </summary>
		private void TryToShowTooltip(AgeTransform overrolled, bool from3D)
		{
			if (from3D && (this.currentTooltip != null || this.currentTooltipOperation != null))
			{
				// The visible panel's depth wins over the pending one; e.g. depth 0.5 and a
				// control at Z 0.3 leaves everything unchanged.
				float depth = this.currentTooltip != null ? this.currentTooltip.TooltipSourceDepth : this.currentTooltipOperation.Depth;
				if (overrolled.Z >= depth)
				{
					if (overrolled.AgeTooltip != null && AgeManager.Instance.MouseCovered && !string.IsNullOrEmpty(overrolled.AgeTooltip.Content))
						this.ShowTooltip(overrolled.AgeTooltip.Class, overrolled.AgeTooltip.Content, overrolled.AgeTooltip.ClientData);
					else
						this.HideTooltip();
				}
			}
			else if (overrolled.AgeTooltip != null && !string.IsNullOrEmpty(overrolled.AgeTooltip.Content))
			{
				this.ShowTooltip(overrolled.AgeTooltip.Class, overrolled.AgeTooltip.Content, overrolled.AgeTooltip.ClientData, AgeManager.Instance.Cursor, overrolled.AgeTooltip.Anchor, overrolled.AgeTooltip.AnchorMode, overrolled.Z, false);
			}
			else
			{
				this.HideTooltip();
			}
		}

		private void GuiService_GuiSceneStateChange(object sender, GuiSceneStateChangedEventArgs e)
		{
			switch (e.NewState)
			{
				case GuiSceneStateChangedEventArgs.GuiSceneState.Unloaded:
					this.OnGuiSceneUnloaded();
					break;

				case GuiSceneStateChangedEventArgs.GuiSceneState.Loaded:
					this.OnGuiSceneLoaded();
					break;
			}
		}

		/// <summary>
		/// Loops while a request is pending. For example, at 60 frames per second each frame adds
		/// about 0.0167, so about 18 frames pass before showing. An instant request already holds
		/// 0.3 and shows on the first pass. A request swapped in mid-wait continues in this same
		/// loop with its own timer from zero.
		/// </summary>
		private IEnumerator DoPanelOperationAsync()
		{
			while (this.loading != null)
			{
				yield return null;
			}

			while (this.currentTooltipOperation != null)
			{
				if (this.currentTooltipOperation.Timer < TimeBeforeShowInSecond)
				{
					this.currentTooltipOperation.Timer += (TimeScaleDependant) ? Time.deltaTime : Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
					yield return null;
				}
				else
				{
					GuiTooltipPanel guiTooltip;
					// An unknown class shows nothing and hides whatever panel was visible.
					if (this.TryGetGuiTooltipByClass(this.currentTooltipOperation.GuiTooltipClass, out guiTooltip))
					{
						guiTooltip.PlacePanel(this.currentTooltipOperation.CursorPosition, this.currentTooltipOperation.Anchor, this.currentTooltipOperation.AnchorMode);

						// hide the old current tooltip if exist and if this is not the same as the new one.
						if (this.currentTooltip != null && this.currentTooltip != guiTooltip)
						{
							this.currentTooltip.Hide(false);
						}

						// The same panel may be reused for a new request; it is only hidden above
						// when a different class's panel takes over.
						guiTooltip.Refresh(currentTooltipOperation.Content, this.currentTooltipOperation.Context);
						this.currentTooltip = guiTooltip;
					}
					else if (this.currentTooltip != null)
					{
						// hide the current tooltip if exist.
						this.currentTooltip.Hide(false);
						this.currentTooltip = null;
					}

					this.currentTooltipOperation = null;
				}
			}

			// Cleared so the next SwapTooltipOperation starts a fresh coroutine.
			this.doPanelOperation = null;
		}

		/// <summary>
		/// Existing panels are unloaded first so a second Loaded event does not re-add class keys,
		/// and a load already running is not restarted.
		/// </summary>
		private void LoadTooltips()
		{
			if (this.tooltipPerClasses.Count > 0)
			{
				this.UnloadTooltips();
			}

			if (this.loading == null)
			{
				this.loading = UnityCoroutine.StartCoroutine(this, this.LoadGuiTooltips(), null);
				// If the coroutine ends within StartCoroutine, its own reset of loading ran before
				// this assignment, so the handle is cleared here instead.
				if (this.loading.IsFinished)
				{
					this.loading = null;
				}
			}
		}

		/// <summary>
		/// Each early exit clears loading so a waiting DoPanelOperationAsync can proceed and find
		/// no panels.
		/// </summary>
		private IEnumerator LoadGuiTooltips()
		{
			Diagnostics.Assert(this.GuiTooltipPanelPrefab != null, "Invalid null tooltip panel prefab.");
			while (AgeManager.Instance == null)
				yield return null;
			GuiTooltipController tooltipController = AgeManager.Instance.GetComponent<GuiTooltipController>();
			if (tooltipController == null)
			{
				Diagnostics.LogWarning("Cannot find the Tooltip controller in the gui scene.\nNo tooltip will be displayed.");
				this.loading = null;
				yield break;
			}
			else
			{
				if (tooltipController.TooltipRoot == null)
				{
					Diagnostics.LogWarning("Cannot find the Tooltip root in the tooltip controller.\nNo tooltip will be displayed.");
					this.loading = null;
					yield break;
				}
				else
				{
					IDatabase<GuiTooltipDescription> tooltipDescriptionDatabase = Databases.GetDatabase<GuiTooltipDescription>(false);
					if (tooltipDescriptionDatabase == null)
					{
						Diagnostics.LogWarning("Cannot find the Tooltip database.\nNo tooltip will be displayed.");
						this.loading = null;
						yield break;
					}
					else
					{
						// Prefixes object names in database order, e.g. "0Tooltip_Simple", then
						// "1Tooltip_" and the next class.
						int rank = 0;
						GameObject customTooltipPrefab = null;

						foreach (GuiTooltipDescription tooltipDescription in tooltipDescriptionDatabase)
						{
							StaticString tooltipClass = tooltipDescription.Name;
							GameObject tooltipPanelGameObject = null;
							if (!string.IsNullOrEmpty(tooltipDescription.TooltipPrefab))
							{
								customTooltipPrefab = Resources.Load(tooltipDescription.TooltipPrefab) as GameObject;
								if (customTooltipPrefab != null)
								{
									tooltipPanelGameObject = Instantiate(customTooltipPrefab) as GameObject;
								}
								else
								{
									Diagnostics.Log("Cannot load the custom tooltip ('{0}') prefab at {1}.\nTry to verify the path.", tooltipClass, tooltipDescription.TooltipPrefab);
								}
							}

							// Falls back to the shared prefab when no custom path is given or it
							// failed to load.
							if (tooltipPanelGameObject == null)
							{
								tooltipPanelGameObject = Instantiate(this.GuiTooltipPanelPrefab) as GameObject;
							}

							GuiTooltipPanel guiTooltipPanel = tooltipPanelGameObject.GetComponent<GuiTooltipPanel>();
							Diagnostics.Assert(guiTooltipPanel != null, "Invalid null tooltip panel behavior.");

							guiTooltipPanel.SetTooltipDescription(tooltipDescription);
							tooltipPanelGameObject.transform.parent = tooltipController.TooltipRoot.transform;
							tooltipPanelGameObject.name = rank + "Tooltip_" + tooltipClass;
							rank++;

							// A feature whose prefab or GuiPanelFeature component is missing is
							// logged and skipped; the panel is still registered without it.
							for (int i = 0; i < tooltipDescription.PanelFeaturesDescriptions.Length; i++)
							{
								GameObject tooltipFeaturePrefab = Resources.Load(tooltipDescription.PanelFeaturesDescriptions[i].Prefab) as GameObject;
								if (tooltipFeaturePrefab == null)
								{
									Diagnostics.Log("Cannot load the tooltip ('{0}') feature with prefab: {1}.\nTry to verify the path.", tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
									continue;
								}

								GameObject tooltipFeatureGameObject = Instantiate(tooltipFeaturePrefab) as GameObject;
								if (tooltipFeatureGameObject == null)
								{
									Diagnostics.Log("Cannot load the tooltip ('{0}') feature with prefab: {1}.\nTry to verify the path.", tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
								}
								else
								{
									GuiPanelFeature guiTooltipFeature = tooltipFeatureGameObject.GetComponent<GuiPanelFeature>();
									if (guiTooltipFeature == null)
									{
										Diagnostics.Log("Cannot find the tooltip feature behavior for tooltip ('{0}') with prefab: {1}.\nPlease add the feature behavior on the feature prefab.", tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
									}
									else
									{
										guiTooltipFeature.SetFeatureDescription(tooltipDescription.PanelFeaturesDescriptions[i]);
										guiTooltipPanel.AddFeature(guiTooltipFeature);
									}
								}
							}

							// Registered before Initialize, Load and Hide(true), which leave each
							// panel ready but hidden.
							this.tooltipPerClasses.Add(tooltipClass, guiTooltipPanel);

							guiTooltipPanel.Initialize();
							guiTooltipPanel.Load();
							guiTooltipPanel.Hide(true);

							// Builds one description per frame.
							yield return null;
						}
					}
				}
			}
			this.loading = null;
		}

		/// <summary>
		/// An empty class falls back to DefaultClass; empty content with no context falls back to
		/// DefaultContent.
		/// </summary>
		private void ShowTooltip(StaticString tooltipClass, string content, object context, Vector2 cursorPosition, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth, bool instant)
		{
			if (StaticString.IsNullOrEmpty(tooltipClass))
			{
				tooltipClass = this.DefaultClass;
			}

			if (string.IsNullOrEmpty(content) && context == null)
			{
				content = this.DefaultContent;
			}

			this.SwapTooltipOperation(tooltipClass, content, context, cursorPosition, anchor, anchorMode, depth, instant);
		}

		/// <summary>
		/// Comparing with the pending request keeps its timer running instead of restarting it
		/// every call; a shown tooltip has no pending request, so a repeated request hides it and
		/// waits the delay again.
		/// </summary>
		private void SwapTooltipOperation(StaticString guiTooltipClass, string content, object context, Vector2 cursorPosition, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth, bool instant)
		{
			if (this.currentTooltipOperation != null && this.currentTooltipOperation.GuiTooltipClass == guiTooltipClass && this.currentTooltipOperation.Content == content && currentTooltipOperation.Context == context)
			{
				return;
			}

			this.HideTooltip();
			this.currentTooltipOperation = new GuiTooltipOperation() { GuiTooltipClass = guiTooltipClass, Content = content, Context = context, CursorPosition = cursorPosition, Anchor = anchor, AnchorMode = anchorMode, Depth = depth };
			if (instant)
			{
				this.currentTooltipOperation.Timer = TimeBeforeShowInSecond;
			}

			// Same early-completion guard as in LoadTooltips.
			if (this.doPanelOperation == null && this.currentTooltipOperation != null)
			{
				this.doPanelOperation = UnityCoroutine.StartCoroutine(this, this.DoPanelOperationAsync(), null);
				if (this.doPanelOperation.IsFinished)
				{
					this.doPanelOperation = null;
				}
			}
		}

		/// <summary>
		/// Panels unload their features, then the map is emptied for the next LoadTooltips.
		/// </summary>
		private void UnloadTooltips()
		{
			foreach (KeyValuePair<StaticString, GuiTooltipPanel> kvp in this.tooltipPerClasses)
			{
				kvp.Value.Unload();
			}
			this.tooltipPerClasses.Clear();
		}

		/// <summary>
		/// A queued request; Timer holds seconds waited so far, and Depth is the Z that
		/// TryToShowTooltip compares against while it is pending.
		/// </summary>
		private class GuiTooltipOperation
		{
			public StaticString GuiTooltipClass;

			public string Content;

			public object Context;

			public float Timer;

			public Vector2 CursorPosition;

			public AgeTransform Anchor;

			public AgeTooltipAnchorMode AnchorMode;

			public float Depth;
		}
	}
}
