namespace Cyrotor.Unity.View
{
    /// <summary>
    /// The mouse buttons, by the engine's button index; the cursor manager keeps one state per name.
    /// </summary>
    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }
}
