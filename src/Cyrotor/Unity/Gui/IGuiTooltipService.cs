/*
 * Declares a service that shows a tooltip at an anchor, and hides it.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	public interface IGuiTooltipService : IService
	{
		void HideTooltip();

		void ShowTooltip(StaticString tooltipClass, string content, object context, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth = 0, bool instant = false);
	}
}
