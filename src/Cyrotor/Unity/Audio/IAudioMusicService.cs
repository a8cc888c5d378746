/*
 * Declares a music service with no members beyond the IService marker.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioMusicService : IService
    {
    }
}
