/*
 * Lists the render targets a movie can use and, for overlay playback, how the movie is placed on
 * screen.
 */
using Cyrotor.Interop;
using Microsoft.Win32;

namespace Cyrotor.Interop.Bink
{
    public enum BinkMovieType
    {
        Overlay = 0,
        CPUTexture = 1,
        GPUTexture = 2
    }

    public enum BinkOverlayType
    {
        UpperLeft = 0,
        Centered = 1,
        FitToScreen = 2,
        FitToScreenBounds = 3
    }
}
