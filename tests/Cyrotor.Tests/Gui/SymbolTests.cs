/*
 * Checks symbol formatting and GUI element lookup in the booted GUI. A formatted symbol is the
 * colour key, the localized text and "#REVERT#" in a row, and TryFormatSymbol fails with an empty
 * string for names that are no symbol. Element lookup tries the name with a suffix first and falls
 * back to the bare name, and icons give textures only for sizes they have.
 */
using System.Collections.Generic;

using Cyrotor.Unity.Gui;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class SymbolTests
	{
		[Fact]
		public void ASymbolIsItsColourKeyItsLocalizedTextAndTheRevertKey()
		{
			GuiManager guiManager = GuiBoot.Boot();

			// For "Gold" that is colour "#FFC800#", text "G", then "#REVERT#".
			Assert.Equal("#FFC800#G#REVERT#", guiManager.FormatSymbol("Gold"));
			Assert.Equal("#0080FF#T#REVERT#", guiManager.FormatSymbol("Turn"));

			string symbol;
			// An event name is no symbol; on failure the out string is empty.
			Assert.False(guiManager.TryFormatSymbol("EventTurnEnded", out symbol, false));
			Assert.Equal(string.Empty, symbol);
			Assert.False(guiManager.TryFormatSymbol("Missing", out symbol, false));
			Assert.False(guiManager.TryFormatSymbol(string.Empty, out symbol, false));
		}

		[Fact]
		public void ElementsAreFoundWithTheirSuffixElseWithoutAndTheirIconsAsTextures()
		{
			IGuiPanelHelper helper = GuiBoot.Boot().GuiPanelHelper;

			GuiElement element;
			Assert.True(helper.TryGetGuiElement("Turn", out element, "Large"));
			Assert.Equal("Turn_Large", element.Name.ToString());
			// There is no "Turn_Small", so the bare "Turn" element is returned.
			Assert.True(helper.TryGetGuiElement("Turn", out element, "Small"));
			Assert.Equal("Turn", element.Name.ToString());
			// From the list, "Small" finds nothing, so "Large" gives "Turn_Large".
			Assert.True(helper.TryGetGuiElement("Turn", out element, new List<StaticString> { "Small", "Large" }));
			Assert.Equal("Turn_Large", element.Name.ToString());
			Assert.False(helper.TryGetGuiElement("Missing", out element, new List<StaticString> { "Large" }));

			Texture2D texture;
			Assert.True(helper.TryGetGuiElement("Gold", out element));
			// The Gold icon has a Small texture but no Large one; an empty suffix or a null
			// element also fail.
			Assert.True(helper.TryGetTextureFromIcon(element, "Small", out texture));
			Assert.False(helper.TryGetTextureFromIcon(element, "Large", out texture));
			Assert.False(helper.TryGetTextureFromIcon(element, StaticString.Empty, out texture));
			Assert.False(helper.TryGetTextureFromIcon(null, "Small", out texture));
		}
	}
}
