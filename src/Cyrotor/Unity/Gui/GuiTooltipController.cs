/*
 * A Unity component that only exposes the AgeTransform assigned as the tooltip root.
 */
namespace Cyrotor.Unity.Gui
{
    using UnityEngine;

    public class GuiTooltipController : MonoBehaviour
    {
        public AgeTransform TooltipRoot;
    }
}
