/*
 * Declares an object that can be asked to draw its debug output.
 */
namespace Cyrotor.Unity.Debug
{
    public interface IDebugDisplayer
    {
        void DrawDebug();
    }
}
