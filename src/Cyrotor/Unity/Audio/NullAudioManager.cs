/*
 * Implements the audio service interfaces with members that do nothing, for use where no audio
 * backend is wanted. Setters discard their values, volume getters return 0, mute getters return
 * true, event and lookup methods return null, and playing queries return false. With it, an
 * AudioReceiver still registers, because RegisterListener returns 0, but it logs a warning for
 * each category. A LayeredEvent updated through it gets no event from Get2DEvent, logs an error
 * and returns false.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public class NullAudioManager : IAudioEventService, IAudioLayeredMusicService, IAudioMusicService, IAudioService, IAudioSettingsService, IService
    {
        public StaticString CurrentLayeredMusicName
        {
            get
            {
                return StaticString.Empty;
            }
        }

        /// <summary>
        /// Returns false. The settings properties below ignore writes and always report muted at
        /// zero volume.
        /// </summary>
        public bool IsAudioSettingsServiceAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Reports 1, which leaves the definition intervals unchanged when a LayeredEvent scales
        /// them by it.
        /// </summary>
        public float MusicIntervalDurationRatio
        {
            get
            {
                return 1f;
            }

            set
            {
            }
        }

        public bool MuteWhenLostFocus
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        public float MasterVolume
        {
            get
            {
                return 0f;
            }

            set
            {
            }
        }

        public bool MasterMute
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public float MusicVolume
        {
            get
            {
                return 0f;
            }

            set
            {
            }
        }

        public bool MusicMute
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public float AmbianceVolume
        {
            get
            {
                return 0f;
            }

            set
            {
            }
        }

        public bool AmbianceMute
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public float SFXVolume
        {
            get
            {
                return 0f;
            }

            set
            {
            }
        }

        public bool SFXMute
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public float GUIVolume
        {
            get
            {
                return 0f;
            }

            set
            {
            }
        }

        public bool GUIMute
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public void FreeEventData(StaticString name)
        {
        }

        /// <summary>
        /// AudioReceiver treats this null as a missing category and logs a warning per name.
        /// </summary>
        public EventCategory GetCategoryByFmodName(string categoryFmodName)
        {
            return null;
        }

        public EventGroup LoadEventData(StaticString name)
        {
            return null;
        }

        /// <summary>
        /// 0 satisfies AudioReceiver's Id &gt;= 0 check, so receivers continue setup and keep
        /// calling Set3DListenerAttributes, which does nothing.
        /// </summary>
        public int RegisterListener(AudioReceiver listener)
        {
            return 0;
        }

        public void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up)
        {
        }

        /// <summary>
        /// LayeredEvent.Update treats this null as a failed load: it logs an error, returns false
        /// and keeps the theme queued.
        /// </summary>
        public FMOD.Event Get2DEvent(StaticString eventName, EVENT_MODE mode)
        {
            return null;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation)
        {
            return null;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return null;
        }

        public void InsertEventInLayeredMusic(StaticString musicName, StaticString eventName, int index = -1, float silenceIntervalDuration = float.NaN)
        {
        }

        public bool IsEventPlaying(FMOD.Event fmodEvent)
        {
            return false;
        }

        public bool IsMusicPlaying(StaticString musicName)
        {
            return false;
        }

        public void NextLayeredMusicTrack(StaticString musicName, bool immediate)
        {
        }

        public void PlayEvent(FMOD.Event fmodEvent)
        {
        }

        /// <summary>
        /// AudioReceiver ignores the returned event, so null does no harm there.
        /// </summary>
        public FMOD.Event Play2DEvent(StaticString eventName)
        {
            return null;
        }

        public FMOD.Event Play3DEvent(StaticString eventName, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return null;
        }

        public void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false)
        {
        }

        public float GetParameterValue(uint audioParameterID)
        {
            return 0f;
        }

        public void Play(uint audioCueID)
        {
        }

        public void SetParameterValue(uint audioParameterID, float value)
        {
        }

        public void SetAmbientReverb(StaticString reverbPresetName)
        {
        }

        public void SetCategoryVolume(string categoryFmodName, float volume, float fadeDuration = 0)
        {
        }

        public void Stop(uint audioCueID)
        {
        }

        /// <summary>
        /// Callers get no LayeredEvent to update.
        /// </summary>
        public LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
        {
            return null;
        }

        public void StopAllMusics()
        {
        }

        public void StopMusic(StaticString musicName)
        {
        }
    } // END CLASS: NullAudioManager

} // END NAMESPACE: Cyrotor.Unity.Audio
