/*
 * Declares a service that plays layered music, named and ranked by priority, and stops it by name.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioLayeredMusicService : IService
    {
        LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority);

        void StopMusic(StaticString musicName);
    }
}
