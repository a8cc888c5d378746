/*
 * Event arguments carrying the new GUI scene state (Unloaded, Loading, Loaded or Reloaded), which
 * is fixed at construction.
 */
using System;

public class GuiSceneStateChangedEventArgs : EventArgs
{
    public GuiSceneStateChangedEventArgs(GuiSceneState state)
    {
        this.NewState = state;
    }

    public GuiSceneState NewState { get; private set; }

    public enum GuiSceneState
    {
        Unloaded,
        Loading,
        Loaded,
        Reloaded
    }
}
