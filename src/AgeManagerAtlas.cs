/*
 * The atlas build of the Age GUI, run by Init: the atlas found under the manager becomes the
 * render atlas, each renderer's tree adds its images and then its fonts, and the atlas is packed.
 */
public partial class AgeManager
{
	private void BuildAtlas()
	{
		AgeAtlas atlas = GetComponentInChildren<AgeAtlas>();
		RenderInfo.Atlas = atlas;
		if (atlas == null)
		{
			return;
		}
		atlas.Init();
		AgeRenderer[] renderers = GetComponentsInChildren<AgeRenderer>();
		foreach (AgeRenderer renderer in renderers)
		{
			renderer.BuildAtlasImages(atlas);
		}
		foreach (AgeRenderer renderer in renderers)
		{
			renderer.BuildAtlasFonts(atlas);
		}
		atlas.Build();
	}
}
