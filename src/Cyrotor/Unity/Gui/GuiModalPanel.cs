/*
 * Makes a panel modal by registering it with the shared GuiModalManager when shown and
 * unregistering it when hidden.
 */
using System.Collections;
using UnityEngine;

namespace Cyrotor.Unity.Gui
{
	/// <summary>
	/// GuiScreen the panel with a modal flag
	/// </summary>

	[Diagnostics.Tag("Gui")]
	public class GuiModalPanel : GuiPanel
	{
		public GuiModalPanel()
		{
		}

		/// <summary>
		/// A cancel that reaches a modal panel closes it and counts as handled.
		/// </summary>
		public override bool HandleCancelRequest()
		{
			Hide(false);
			return true;
		}

		protected override IEnumerator OnShow(params object[] parameters)
		{
			yield return base.OnShow();

			if (GuiModalManager != null)
			{
				GuiModalManager.OnModalShow ( this );
			}
		}

		protected override IEnumerator OnHide(bool instant)
		{
			// For a non-instant hide with modifiers, unregistering waits for the modifier's
			// Duration. The panel therefore stays on the modal stack, and blur stays on, while it
			// animates out.
			if ( AgeTransform.HasModifiers && !instant )
			{
				AgeModifier modifier = this.AgeTransform.GetComponent<AgeModifier>();
				StartCoroutine ( DelayedHide ( modifier.Duration ) );
			}
			else
			{
				if (GuiModalManager != null)
				{
					GuiModalManager.OnModalHide(this);
				}
			}

			yield return base.OnHide(instant);
		}

		IEnumerator DelayedHide ( float duration )
		{
			yield return new WaitForSeconds ( duration );
			if ( GuiModalManager != null )
			{
				GuiModalManager.OnModalHide ( this );
			}
		}

		/// <summary>
		/// Shared by all modal panels and set by the gui manager. While null, registration is
		/// skipped.
		/// </summary>
		public static GuiModalManager GuiModalManager;
	}
}
