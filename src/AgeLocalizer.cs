/*
 * Turns the %keys of label texts into the player's language. The program sets Instance (the GUI
 * manager sets a GuiLocalizationProxy); while it is null, texts are shown as they are.
 */
public abstract class AgeLocalizer
{
	public static AgeLocalizer Instance;

	public abstract void LocalizeString(string key, out string text);

	public abstract string LocalizeString(string key);

	public abstract string LocalizeStringPluralizable(string key, int amount);

	public abstract string LocalizeStringDefaults(string key, string defaultValue);
}
