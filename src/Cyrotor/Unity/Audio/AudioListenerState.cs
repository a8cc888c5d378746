/*
 * Three listener states: default, fading in and fading out.
 */
namespace Cyrotor.Unity.Audio
{
    public enum AudioListenerState
    {
        Default,
        FadeIn,
        FadeOut,
    }
}
