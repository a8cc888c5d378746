/*
 * A panel of which only one is current at a time. Showing a screen first hides the previously
 * current screen, not instantly, if it is still visible, then stores itself in the static
 * CurrentScreen.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity;
    using System.Collections;
    using UnityEngine;

    [Diagnostics.TagAttribute("Gui")]
    public class GuiScreen : Cyrotor.Unity.Gui.GuiPanel
    {
        public static GuiScreen CurrentScreen;

        protected override IEnumerator OnHide(bool instant)
        {
            yield return base.OnHide(instant);
        }

        protected override IEnumerator OnShow(params object[] parameters)
        {
            if (((CurrentScreen != null) && CurrentScreen.IsVisible) && (CurrentScreen != this))
            {
                CurrentScreen.Hide(false);
            }
            CurrentScreen = this;
            yield return base.OnShow(parameters);
        }
    }
}
