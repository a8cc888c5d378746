/*
 * Declares a service for FMOD events: fetching a 2D event, or a 3D one placed by position,
 * velocity and orientation given as either FMOD VECTOR or Unity Vector3 values, and playing and
 * stopping them.
 */
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioEventService : IService
    {
        FMOD.Event Get2DEvent(StaticString eventName, EVENT_MODE mode);

        FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation);

        FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation);

        FMOD.Event Play2DEvent(StaticString eventName);

        void PlayEvent(FMOD.Event fmodEvent);

        void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false);
    }
}
