/*
 * Wraps one FMOD event system, which BindServices creates, initialises and loads from the event
 * data file. Only when all three steps succeed does it register itself under the five audio
 * service interfaces; on failure the system is set to null and no service is added. Update pumps
 * the system each frame and advances every layered music, dropping any whose Update returns false.
 * Layered musics sit in two dictionaries keyed by music name, one for the event and one for its
 * priority, and every add or remove touches both. Releasing frees the system.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    /// <summary>
    /// Plays the events of the FMOD event system: it loads the event data, hands out the events by name, places
    /// the listeners, and plays the layered musics of the database by name, a music of a higher priority taking
    /// the name from one of a lower.
    /// </summary>
    [Diagnostics.Tag("Audio")]
    public class AudioManager : Manager, IAudioEventService, IAudioLayeredMusicService, IAudioMusicService, IAudioService, IAudioSettingsService
    {
        /// <summary>
        /// The FMOD category that MasterVolume reads.
        /// </summary>
        private const string MasterCategoryName = "master";

        /// <summary>
        /// Resolved to a full path by the framework's Path.GetFullPath in BindServices.
        /// </summary>
        public string EventDataFile = "Public/Audio/Events.txt";

        private readonly Dictionary<StaticString, LayeredEvent> layeredMusics = new Dictionary<StaticString, LayeredEvent>();
        private readonly Dictionary<StaticString, int> layeredMusicPriorities = new Dictionary<StaticString, int>();
        private EventSystem eventSystem;
        /// <summary>
        /// Next listener id to hand out; it starts at 0 and this class never lowers it.
        /// </summary>
        private int numberOfListeners;

        public bool MasterMute
        {
            // Derived from the volume, so a missing master category, which reads as 0, also counts
            // as muted.
            get { return this.MasterVolume <= 0f; }
        }

        public float MasterVolume
        {
            get
            {
                // Stays 0 when the category lookup fails.
                float volume = 0f;
                EventCategory master = this.GetCategoryByFmodName(MasterCategoryName);
                if (master != null)
                {
                    master.getVolume(ref volume);
                }

                return volume;
            }
        }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            string eventDataFile = Cyrotor.Unity.Framework.Path.GetFullPath(this.EventDataFile);
            this.SetLastError(0, "Loading the audio event data '{0}'...", eventDataFile);
            RESULT result = Event_Factory.EventSystem_Create(ref this.eventSystem);
            // Each step runs only if the one before returned OK, so result holds the first
            // failure.
            if (result == RESULT.OK)
            {
                result = this.eventSystem.init();
            }

            if (result == RESULT.OK)
            {
                result = this.eventSystem.load(eventDataFile);
            }

            if (result != RESULT.OK)
            {
                this.SetLastError(Cyrotor.Unity.Framework.Error.SeverityError, "Failed to start the FMOD event system: {0}", FMOD.Error.String(result));
                // Set to null so that Update and Releasing skip it.
                this.eventSystem = null;
                yield break;
            }

            Services.AddService<IAudioService>(this);
            Services.AddService<IAudioEventService>(this);
            Services.AddService<IAudioLayeredMusicService>(this);
            Services.AddService<IAudioMusicService>(this);
            Services.AddService<IAudioSettingsService>(this);
        }

        public EventCategory GetCategoryByFmodName(string categoryFmodName)
        {
            EventCategory category = null;
            // Any FMOD error gives null rather than its code; the event system must exist, so
            // binding must have succeeded.
            return this.eventSystem.getCategory(categoryFmodName, ref category) == RESULT.OK ? category : null;
        }

        public int RegisterListener(AudioReceiver listener)
        {
            // Post-increment: the first listener gets 0 and the next gets 1.
            return this.numberOfListeners++;
        }

        public void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up)
        {
            VECTOR fmodPosition = position.ToFmodVector();
            VECTOR fmodVelocity = velocity.ToFmodVector();
            VECTOR fmodForward = forward.ToFmodVector();
            VECTOR fmodUp = up.ToFmodVector();
            // The listener id is the one RegisterListener returned.
            this.eventSystem.set3DListenerAttributes(listenerId, ref fmodPosition, ref fmodVelocity, ref fmodForward, ref fmodUp);
        }

        public FMOD.Event Get2DEvent(StaticString eventName, EVENT_MODE mode)
        {
            FMOD.Event fmodEvent = null;
            // The StaticString is cast to string for the FMOD name lookup; a failure is logged and
            // gives null.
            RESULT result = this.eventSystem.getEvent((string)eventName, mode, ref fmodEvent);
            if (result != RESULT.OK)
            {
                Diagnostics.LogError("Can't get the event <{0}>: {1}", eventName, FMOD.Error.String(result));
                return null;
            }

            return fmodEvent;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation)
        {
            FMOD.Event fmodEvent = this.Get2DEvent(eventName, mode);
            // The 3D attributes are set only on an event that was fetched; otherwise null goes
            // back as from Get2DEvent.
            if (fmodEvent != null)
            {
                fmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
            }

            return fmodEvent;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return this.Get3DEvent(eventName, mode, position.ToFmodVector(), velocity.ToFmodVector(), orientation.ToFmodVector());
        }

        public FMOD.Event Play2DEvent(StaticString eventName)
        {
            FMOD.Event fmodEvent = this.Get2DEvent(eventName, EVENT_MODE.DEFAULT);
            if (fmodEvent != null)
            {
                this.PlayEvent(fmodEvent);
            }

            return fmodEvent;
        }

        public void PlayEvent(FMOD.Event fmodEvent)
        {
            fmodEvent.start();
        }

        public void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false)
        {
            fmodEvent.stop(immediate);
        }

        public LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
        {
            int playingPriority;
            // A music of strictly higher priority under the same name blocks the request, and an
            // equal or lower one is replaced. For example, a request at priority 2 over a name
            // held at 3 returns null, while a request at 3 or 5 stops the old music.
            if (this.layeredMusicPriorities.TryGetValue(musicName, out playingPriority) && playingPriority > priority)
            {
                return null;
            }

            IDatabase<LayeredMusicDefinition> database = Databases.GetDatabase<LayeredMusicDefinition>(false);
            LayeredMusicDefinition definition;
            // A missing database and an unknown reference give the same logged error and null.
            if (database == null || !database.TryGetValue(layeredMusicDefinitionReference, out definition))
            {
                Diagnostics.LogError("Can't find the layered music definition <{0}>.", layeredMusicDefinitionReference);
                return null;
            }

            // Stopping first removes both entries, so the Add calls below can't meet a duplicate
            // key.
            this.StopMusic(musicName);
            LayeredEvent layeredMusic = new LayeredEvent(definition, musicName, 1f);
            this.layeredMusics.Add(musicName, layeredMusic);
            this.layeredMusicPriorities.Add(musicName, priority);
            // The caller gets the event, but the manager keeps it in its dictionaries and drives
            // it in Update.
            return layeredMusic;
        }

        public void StopMusic(StaticString musicName)
        {
            LayeredEvent layeredMusic;
            if (this.layeredMusics.TryGetValue(musicName, out layeredMusic))
            {
                layeredMusic.Stop(false);
                this.layeredMusics.Remove(musicName);
                this.layeredMusicPriorities.Remove(musicName);
            }
        }

        protected override void Releasing()
        {
            base.Releasing();
            if (this.eventSystem != null)
            {
                this.eventSystem.release();
                this.eventSystem = null;
            }
        }

        protected virtual void Update()
        {
            // Nothing to pump when binding failed or after Releasing.
            if (this.eventSystem == null)
            {
                return;
            }

            this.eventSystem.update();
            // Iterates over a copy of the keys because entries are removed inside the loop, which
            // would otherwise break the dictionary's enumeration.
            foreach (StaticString musicName in new List<StaticString>(this.layeredMusics.Keys))
            {
                // Real time and unscaled delta, so the musics keep advancing while the game's time
                // scale is changed or zero.
                if (!this.layeredMusics[musicName].Update(this, Time.realtimeSinceStartup, Time.unscaledDeltaTime))
                {
                    this.layeredMusics.Remove(musicName);
                    this.layeredMusicPriorities.Remove(musicName);
                }
            }
        }
    }
}
