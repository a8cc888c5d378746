/*
 * Tracks open modal panels as a stack, and keeps the gui's blur effects enabled while at least one
 * of them is open.
 */
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Gui
{
	[Diagnostics.Tag("Gui")]
	public class GuiModalManager
	{
		public GuiModalManager()
		{
		}

		/// <summary>
		/// The most recently shown modal that is still open, or null when the stack is empty.
		/// </summary>
		public GuiModalPanel CurrentModalPanel
		{
			get
			{
				if (panelStack.Count > 0)
				{
					return panelStack[panelStack.Count - 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Must run before any show or hide, since the stack is created here. Calling it again
		/// discards the current stack.
		/// </summary>
		public virtual void Init(BlurEffect[] blurEffects)
		{
			blurComponents = blurEffects;
			panelStack = new List<GuiModalPanel>();
		}

		public virtual void OnModalShow(GuiModalPanel modalPanel)
		{
			panelStack.Add(modalPanel);
			if (blurComponents != null && blurComponents.Length > 0)
			{
				for (int i = 0; i < blurComponents.Length; i++)
				{
					blurComponents[i].enabled = true;
				}
			}
		}

		/// <summary>
		/// Removes the given panel wherever it sits in the stack, not only at the top. Blur is
		/// disabled only once no modal remains.
		/// </summary>
		public virtual void OnModalHide(GuiModalPanel modalPanel)
		{
			int index = panelStack.FindIndex(panel => modalPanel == panel);
			panelStack.RemoveAt(index);

			if (panelStack.Count == 0 && blurComponents != null && blurComponents.Length > 0)
			{
				for (int i = 0; i < blurComponents.Length; i++)
				{
					blurComponents[i].enabled = false;
				}
			}
		}

		protected List<GuiModalPanel> panelStack;

		protected BlurEffect[] blurComponents;
	}
}
