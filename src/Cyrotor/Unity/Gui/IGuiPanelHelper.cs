/*
 * Declares lookups of GUI elements by name, optionally with one suffix or a list of them, and of
 * an element's icon texture at a size.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Cyrotor.Unity.Gui
{
	public interface IGuiPanelHelper
	{
		bool TryGetGuiElement(StaticString name, out GuiElement guiElement);

		bool TryGetGuiElement(StaticString name, out GuiElement guiElement, StaticString suffixe);

		bool TryGetGuiElement(StaticString name, out GuiElement guiElement, List<StaticString> suffixes);

		bool TryGetTextureFromIcon(GuiElement guiElement, StaticString size, out Texture2D texture);
	}
}
