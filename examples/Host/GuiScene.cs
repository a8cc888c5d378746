using Cyrotor.Unity.Gui;

using UnityEngine;

namespace Host
{
	/// <summary>
	/// The GUI scene as the engine would load it, by name, when the GUI manager asks for it: a root holding the Age
	/// manager, its atlas and the tooltip controller, the Age renderer's camera, and below it the panels: two screens, two
	/// modals, the tooltip root, and a blur effect that the modals switch on. The GUI elements' icons are blank.
	/// </summary>
	public static class GuiScene
	{
		public const string Name = "GuiScene";

		public static void Build()
		{
			GameObject root = new GameObject(GuiScene.Name);
			root.AddComponent<AgeManager>();
			root.AddComponent<AgeAtlas>().AtlasMaterial = new Material(Shader.Find("Age/Atlas"));
			GuiTooltipController tooltipController = root.AddComponent<GuiTooltipController>();

			GameObject camera = new GameObject("GuiCamera");
			camera.transform.parent = root.transform;
			camera.AddComponent<Camera>();
			AgeMeshBuilder meshBuilder = camera.AddComponent<AgeMeshBuilder>();
			meshBuilder.ClipImage = new Texture2D(16, 16);
			meshBuilder.DynamicMaterialModel = new Material(Shader.Find("Age/Dynamic"));
			camera.AddComponent<BlurEffect>().enabled = false;
			AgeTransform screen = camera.AddComponent<AgeTransform>();
			screen.Position = new Rect(0f, 0f, Screen.width, Screen.height);
			camera.AddComponent<AgeRenderer>();

			AgeTransform mainMenu = GuiScene.Add<AgeTransform>(screen, "MainMenuScreen");
			mainMenu.gameObject.AddComponent<GuiScreen>();
			mainMenu.gameObject.AddComponent<AgeModifierAlpha>().Duration = 0.25f;
			GameObject title = GuiScene.Add<AgeTransform>(mainMenu, "Title").gameObject;
			title.SetActive(false);
			AgePrimitiveLabel label = title.AddComponent<AgePrimitiveLabel>();
			label.Font = GuiScene.Font();
			label.Text = "Main menu";
			title.SetActive(true);
			GuiScene.Add<GuiScreen>(screen, "OptionsScreen");
			GuiScene.Add<GuiModalPanel>(screen, "ConfirmationModal");
			GuiScene.Add<GuiModalPanel>(screen, "MessageModal");
			tooltipController.TooltipRoot = GuiScene.Add<AgeTransform>(screen, "Tooltips");

			// Missing art: a blank placeholder for the icon of the shipped Gold element.
			Resources.Register("Gui/Icons/GoldSmall", new Texture2D(16, 16) { name = "GoldSmall" });
		}

		/// <summary>
		/// The plainest working font, standing in for the game's font art: each printable ASCII character is 10 pixels
		/// wide on a 16-pixel line, with a blank glyph, drawn with a material of its own.
		/// </summary>
		public static AgeFont Font()
		{
			AgeFont font = ScriptableObject.CreateInstance<AgeFont>();
			font.Material = new Material(Shader.Find("Age/Font"));
			font.LineHeight = 16f;
			font.Characters = new AgeFont.Character[127 - 32];
			for (int code = 32; code < 127; code++)
			{
				font.Characters[code - 32] = new AgeFont.Character { Charcode = code, Advance = 10f, Size = new Vector2(10f, 16f) };
			}

			return font;
		}

		/// <summary>
		/// The panel the tooltip manager clones for each tooltip class: a GuiTooltipPanel with its features table.
		/// </summary>
		public static GameObject TooltipPanelPrefab()
		{
			GameObject prefab = new GameObject("TooltipPanel");
			Resources.Register("Gui/TooltipPanel", prefab);
			prefab.AddComponent<AgeTransform>().Position = new Rect(0f, 0f, 200f, 50f);
			GuiTooltipPanel panel = prefab.AddComponent<GuiTooltipPanel>();
			panel.FeaturesTable = GuiScene.Add<AgeTransform>(prefab.GetComponent<AgeTransform>(), "Features");

			GameObject feature = new GameObject("TooltipFeature");
			Resources.Register("Gui/TooltipFeature", feature);
			feature.AddComponent<AgeTransform>().Position = new Rect(0f, 0f, 180f, 20f);
			feature.AddComponent<GuiPanelFeature>();
			return prefab;
		}

		private static T Add<T>(AgeTransform parent, string name) where T : Component
		{
			GameObject panel = new GameObject(name);
			panel.transform.parent = parent.transform;
			AgeTransform transform = panel.AddComponent<AgeTransform>();
			transform.Position = new Rect(0f, 0f, 400f, 300f);
			return transform as T ?? panel.AddComponent<T>();
		}
	}
}
