/*
 * Declares the main audio service: master mute and volume, categories by FMOD name, 2D playback,
 * and registered listeners whose returned id addresses their 3D attributes.
 */
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioService : IService
    {
        bool MasterMute { get; }

        float MasterVolume { get; }

        EventCategory GetCategoryByFmodName(string categoryFmodName);

        FMOD.Event Play2DEvent(StaticString eventName);

        int RegisterListener(AudioReceiver listener);

        void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up);
    }
}
