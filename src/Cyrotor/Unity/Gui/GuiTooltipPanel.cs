/*
 * A tooltip panel that stacks feature child panels vertically, sizes itself to them and stays on
 * screen near the cursor or an anchor transform. Features arrive through AddFeature sorted by
 * Priority, are parented under FeaturesTable, and follow the panel through Initialize, Load, Show,
 * Hide and Unload. OnShow waits until every feature reports visible before measuring, so layout
 * uses their final sizes, then places the panel. PlacePanel remembers the last anchor and mode, so
 * the one-argument overload keeps the same placement rule as the cursor moves.
 */
namespace Cyrotor.Unity.Gui
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Cyrotor;
	using Cyrotor.Extensions;
	using UnityEngine;
	using Debug = UnityEngine.Debug;
	using Diagnostics = Cyrotor.Diagnostics;

	[Diagnostics.Tag("Gui")]
	public class GuiTooltipPanel : GuiPanel
	{
		/// <summary>
		/// The duration of the fade.
		/// </summary>
		public const float FadeDuration = 0.1f;

		/// <summary>
		/// The default Z of this tooltip.
		/// </summary>
		public const float DefaultZ = 0.9f;

		/// <summary>
		/// The features table to compute the size of the panel and the offset of the features. Each feature needs to be a child of this transform.
		/// </summary>
		public AgeTransform FeaturesTable;

		/// <summary>
		/// The offset of the tooltip when no anchor has been given.
		/// </summary>
		public Vector2 FreeOffset = new Vector2(10, 10);

		/// <summary>
		/// The offset of the tooltip when an anchor has been given.
		/// </summary>
		public Vector2 AnchorOffset = new Vector2(10, 10);

		/// <summary>
		/// The vertical spacing between the features.
		/// </summary>
		public float FeatureVerticalSpacing = 2f;

		/// <summary>
		/// Kept in ascending Priority order by AddFeature.
		/// </summary>
		private List<GuiPanelFeature> panelFeatures = new List<GuiPanelFeature>();

		private AgeTransform lastAnchor;

		private AgeTooltipAnchorMode lastAnchorMode;

		public StaticString TooltipClass { get; set; }

		public float TooltipSourceDepth { get; set; }

		/// <summary>
		/// An equal Priority found by the search is raised by 0.001 per equal neighbour passed.
		/// E.g. with [1, 2, 3], adding 2 finds index 1 and bumps it to 2.001. It is then inserted
		/// at 2, giving [1, 2, 2.001, 3] and the name "2" plus InternalName. The caller's feature
		/// keeps the raised Priority.
		/// </summary>
		public void AddFeature(GuiPanelFeature tooltipFeature)
		{
			int index = panelFeatures.BinarySearch(tooltipFeature, (left, right) => left.Priority.CompareTo(right.Priority));
			if (index < 0)
			{
				index = ~index;
			}
			else
			{
				while (index < panelFeatures.Count && panelFeatures[index].Priority == tooltipFeature.Priority)
				{
					tooltipFeature.Priority += 0.001f;
					index++;
				}
			}
			panelFeatures.Insert(index, tooltipFeature);
			tooltipFeature.name = index + tooltipFeature.InternalName;
			tooltipFeature.transform.parent = this.FeaturesTable.transform;
		}

		/// <summary>
		/// Reuses the anchor and mode from the last full call, so an anchored tooltip stays
		/// anchored while the cursor moves.
		/// </summary>
		public virtual void PlacePanel(Vector2 cursor)
		{
			this.PlacePanel(cursor, this.lastAnchor, this.lastAnchorMode);
		}

		/// <summary>
		/// A null anchor or FREE mode puts the panel at the cursor plus FreeOffset. Other modes use
		/// the anchor's global rectangle, and FREE-suffixed modes follow the cursor on one axis.
		/// E.g. TOP_CENTER with anchor x 100, width 200, panel width 80 and offset x 10 gives X =
		/// 100 + 0.5 × (200 − 80 − 10) = 155.
		/// </summary>
		public virtual void PlacePanel(Vector2 cursor, AgeTransform anchor, AgeTooltipAnchorMode anchorMode)
		{
			this.lastAnchor = anchor;
			this.lastAnchorMode = anchorMode;

			if (anchor == null || anchorMode == AgeTooltipAnchorMode.FREE)
			{
				this.AgeTransform.X = cursor.x + this.FreeOffset.x;
				this.AgeTransform.Y = cursor.y + this.FreeOffset.y;
			}
			else
			{
				Rect anchorGlobalPosition;
				anchor.ComputeGlobalPosition(out anchorGlobalPosition);
				if (anchorMode == AgeTooltipAnchorMode.TOP_FREE)
				{
					this.AgeTransform.X = cursor.x - 0.5f * this.AgeTransform.Width;
					// Panel's bottom edge ends AnchorOffset.y before the anchor's y.
					this.AgeTransform.Y = anchorGlobalPosition.y - this.AgeTransform.Height - AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.TOP_LEFT)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y - this.AgeTransform.Height - AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.TOP_CENTER)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + 0.5f * (anchorGlobalPosition.width - this.AgeTransform.Width - AnchorOffset.x);
					this.AgeTransform.Y = anchorGlobalPosition.y - this.AgeTransform.Height - AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.TOP_RIGHT)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + (anchorGlobalPosition.width - this.AgeTransform.Width);
					this.AgeTransform.Y = anchorGlobalPosition.y - this.AgeTransform.Height - AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_FREE)
				{
					this.AgeTransform.X = cursor.x - 0.5f * this.AgeTransform.Width;
					this.AgeTransform.Y = anchorGlobalPosition.y + anchorGlobalPosition.height + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_LEFT)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + anchorGlobalPosition.height + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_CENTER)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + 0.5f * (anchorGlobalPosition.width - this.AgeTransform.Width - AnchorOffset.x);
					this.AgeTransform.Y = anchorGlobalPosition.y + anchorGlobalPosition.height + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_RIGHT)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + (anchorGlobalPosition.width - this.AgeTransform.Width);
					this.AgeTransform.Y = anchorGlobalPosition.y + anchorGlobalPosition.height + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.LEFT_FREE)
				{
					this.AgeTransform.X = anchorGlobalPosition.x - this.AgeTransform.Width - AnchorOffset.x;
					this.AgeTransform.Y = cursor.y - 0.5f * this.AgeTransform.Height;
				}
				else if (anchorMode == AgeTooltipAnchorMode.LEFT_TOP)
				{
					this.AgeTransform.X = anchorGlobalPosition.x - this.AgeTransform.Width - AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.LEFT_CENTER)
				{
					this.AgeTransform.X = anchorGlobalPosition.x - this.AgeTransform.Width - AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + 0.5f * (anchorGlobalPosition.height - this.AgeTransform.Height);
				}
				else if (anchorMode == AgeTooltipAnchorMode.LEFT_BOTTOM)
				{
					this.AgeTransform.X = anchorGlobalPosition.x - this.AgeTransform.Width - AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + (anchorGlobalPosition.height - this.AgeTransform.Height - AnchorOffset.y);
				}
				else if (anchorMode == AgeTooltipAnchorMode.RIGHT_FREE)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + anchorGlobalPosition.width + AnchorOffset.x;
					this.AgeTransform.Y = cursor.y - 0.5f * this.AgeTransform.Height;
				}
				else if (anchorMode == AgeTooltipAnchorMode.RIGHT_TOP)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + anchorGlobalPosition.width + AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + AnchorOffset.y;
				}
				else if (anchorMode == AgeTooltipAnchorMode.RIGHT_CENTER)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + anchorGlobalPosition.width + AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + 0.5f * (anchorGlobalPosition.height - this.AgeTransform.Height);
				}
				else if (anchorMode == AgeTooltipAnchorMode.RIGHT_BOTTOM)
				{
					this.AgeTransform.X = anchorGlobalPosition.x + anchorGlobalPosition.width + AnchorOffset.x;
					this.AgeTransform.Y = anchorGlobalPosition.y + (anchorGlobalPosition.height - this.AgeTransform.Height - AnchorOffset.y);
				}
			}

			// Clamping runs left then right, top then bottom. E.g. width 300 at X 1700 on a 1920
			// screen becomes 1620. A panel larger than the screen ends with the far-edge value,
			// which can be negative.
			if (this.AgeTransform.X < 0f)
			{
				this.AgeTransform.X = 0f;
			}

			if (this.AgeTransform.X + this.AgeTransform.Width > Screen.width)
			{
				this.AgeTransform.X = Screen.width - this.AgeTransform.Width;
			}

			if (this.AgeTransform.Y < 0f)
			{
				this.AgeTransform.Y = 0f;
			}

			if (this.AgeTransform.Y + this.AgeTransform.Height > Screen.height)
			{
				this.AgeTransform.Y = Screen.height - this.AgeTransform.Height;
			}
		}

		/// <summary>
		/// Offsets missing from the description keep the current values, (10, 10) unless changed on
		/// the prefab.
		/// </summary>
		public void SetTooltipDescription(GuiTooltipDescription tooltipDescription)
		{
			if (tooltipDescription.FreeOffset != null)
			{
				FreeOffset = new Vector2(tooltipDescription.FreeOffset.X, tooltipDescription.FreeOffset.Y);
			}

			if (tooltipDescription.AnchorOffset != null)
			{
				AnchorOffset = new Vector2(tooltipDescription.AnchorOffset.X, tooltipDescription.AnchorOffset.Y);
			}
		}

		/// <summary>
		/// Features are hidden only after the panel's own modifiers finish, so they disappear with
		/// the panel, not ahead of its fade.
		/// </summary>
		protected override IEnumerator OnHide(bool instant)
		{
			yield return base.OnHide(instant);

			while (AgeTransform.ModifiersRunning)
			{
				yield return null;
			}

			// hide features.
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				this.panelFeatures[i].Hide(instant);
			}
		}

		protected override IEnumerator OnInitialize()
		{
			this.AgeTransform.Init();
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				this.panelFeatures[i].Initialize();
			}

			yield return base.OnInitialize();
		}

		/// <summary>
		/// Every modifier on the panel gets the 0.1 second fade, and the panel sits at Z 0.9.
		/// </summary>
		protected override IEnumerator OnLoad()
		{
			this.AgeTransform.Z = DefaultZ;
			if (this.AgeTransform.HasModifiers)
			{
				AgeModifier[] modifiers = this.AgeTransform.GetComponents<AgeModifier>();
				for (int i = 0; i < modifiers.Length; i++)
				{
					modifiers[i].Duration = FadeDuration;
				}
			}

			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				this.panelFeatures[i].Load();
			}

			yield return base.OnLoad();
		}

		/// <summary>
		/// Features get the same show parameters; the loop always waits at least one frame, and
		/// with no features it ends after that frame.
		/// </summary>
		protected override IEnumerator OnShow(params object[] parameters)
		{
			// show all features.
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				this.panelFeatures[i].Show(parameters);
			}

			// wait all features are visible.
			bool visible;
			do
			{
				yield return null;
				visible = true;
				for (int i = 0; i < this.panelFeatures.Count; i++)
				{
					visible &= this.panelFeatures[i].IsVisible;
				}
			} while (!visible);

			// resize panel according to features measures.
			float maxWidth = 0f;
			// Running top offset. E.g. visible features of height 20 and 30 with spacing 2 land at
			// 0 and 22; y reaches 54, minus 2 is 52, plus the table's top and bottom margins.
			// Hidden features get a Y but add no height, though their width still counts toward
			// maxWidth.
			float y = 0f;
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				AgeTransform panelTransform = this.panelFeatures[i].GetComponent<AgeTransform>();
				if (panelTransform.Width > maxWidth)
				{
					maxWidth = panelTransform.Width;
				}

				panelTransform.Y = y;
				if (panelTransform.Visible)
				{
					y += panelTransform.Height + this.FeatureVerticalSpacing;
				}
			}
			y -= this.FeatureVerticalSpacing;
			this.AgeTransform.Height = y + this.FeaturesTable.PixelMarginTop + this.FeaturesTable.PixelMarginBottom;
			this.AgeTransform.Width = maxWidth + this.FeaturesTable.PixelMarginLeft + this.FeaturesTable.PixelMarginRight;

			// Fit all features into the max width to make them having every one a same width.
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				panelFeatures[i].GetComponent<AgeTransform>().Width = maxWidth;
			}

			// Placement runs after sizing because most anchor modes read Width and Height.
			this.PlacePanel(AgeManager.Instance.Cursor);

			yield return base.OnShow(parameters);
		}

		/// <summary>
		/// Clearing the list lets a later load and AddFeature sequence start from empty.
		/// </summary>
		protected override void OnUnload()
		{
			for (int i = 0; i < this.panelFeatures.Count; i++)
			{
				this.panelFeatures[i].Unload();
			}
			this.panelFeatures.Clear();

			base.OnUnload();
		}
	}
}
