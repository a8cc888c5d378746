/*
 * Plays a playlist of FMOD events as one track whose parameters are driven by EventLayer objects.
 * playlist holds the configured theme names, and remainingThemes is the queue for the current
 * pass, refilled from playlist and shuffled when empty. The owner calls Update each frame. Update
 * checks that the playing event is still valid, steps every layer, and once the delay since the
 * last start has passed, starts the head of the queue, binds the layers to it and schedules the
 * next start. Next, Stop and InsertTheme steer that schedule through nextEventStartTime, which is
 * a delay measured from lastThemePlayedTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public class LayeredEvent
    {
        private readonly LayeredEventDefinition definition;
        /// <summary>
        /// Indexes the layers for GetLayerValue and SetLayerValue. A duplicate layer name in the
        /// definition makes Dictionary.Add throw in the constructor.
        /// </summary>
        private readonly Dictionary<StaticString, EventLayer> eventLayerByNames = new Dictionary<StaticString, EventLayer>();
        private readonly EventLayer[] eventLayers;
        private readonly List<StaticString> playlist = new List<StaticString>();
        /// <summary>
        /// Queue for the current pass. Its head is started next and removed only after it starts
        /// successfully.
        /// </summary>
        private readonly List<StaticString> remainingThemes = new List<StaticString>();
        private FMOD.Event fmodEventCurrentTheme;
        private float lastThemePlayedTime;
        /// <summary>
        /// Delay after lastThemePlayedTime before the next start. -1 marks a track that has not
        /// started or was stopped, which allows a refill even without IsRepeat. 0 means start on
        /// the next Update, and infinity means wait until Next or InsertTheme changes it.
        /// </summary>
        private float nextEventStartTime = -1f;
        /// <summary>
        /// NaN means a random interval is picked. A number set by InsertTheme is used for one start
        /// and then reset to NaN.
        /// </summary>
        private float nextIntervalDuration = float.NaN;

        public LayeredEvent(LayeredEventDefinition definition, StaticString name, float intervalDurationRatio)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            this.Name = name;
            this.definition = definition;
            // Must come after definition is assigned, because the setter reads the definition's
            // interval bounds.
            this.IntervalDurationRatio = intervalDurationRatio;
            if (this.definition.Events != null)
            {
                Diagnostics.Assert(this.playlist != null);
                this.playlist.AddRange(this.definition.Events);
            }

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (definition.EventLayers != null)
            {
                this.eventLayers = new EventLayer[definition.EventLayers.Length];
                for (int i = 0; i < definition.EventLayers.Length; i++)
                {
                    EventLayer eventLayer = new EventLayer(definition.EventLayers[i]);
                    Diagnostics.Assert(!StaticString.IsNullOrEmpty(eventLayer.Name));
                    this.eventLayerByNames.Add(eventLayer.Name, eventLayer);
                    this.eventLayers[i] = eventLayer;
                }
            }
            else
            {
                this.eventLayers = new EventLayer[0];
            }
        }

        public bool AllowEventsToBePlayedTwice
        {
            get
            {
                Diagnostics.Assert(this.definition != null);
                return this.definition.AllowEventsToBePlayedTwice;
            }
        }

        public StaticString FmodEventCurrentThemeName { get; private set; }

        /// <summary>
        /// Scales the definition's silence bounds, and a negative ratio counts as 0. With bounds 4
        /// to 8 and ratio 0.5, the result is 2 to 4.
        /// </summary>
        public float IntervalDurationRatio
        {
            set
            {
                this.MinimumEventIntervalDuration = this.definition.MinimumEventIntervalDuration * Mathf.Max(0, value);
                this.MaximumEventIntervalDuration = this.definition.MaximumEventIntervalDuration * Mathf.Max(0, value);
            }
        }

        public float MaximumEventIntervalDuration { get; private set; }

        public float MinimumEventIntervalDuration { get; private set; }

        public StaticString Name { get; private set; }

        /// <summary>
        /// Changes to playlist reach playback only when remainingThemes is next refilled.
        /// </summary>
        public void AddTheme(StaticString eventName, bool once)
        {
            Diagnostics.Assert(this.playlist != null);
            if (once)
            {
                this.playlist.AddOnce(eventName);
            }
            else
            {
                this.playlist.Add(eventName);
            }
        }

        /// <summary>
        /// Throws on a null or empty name, and returns 0 for a layer that does not exist.
        /// </summary>
        public float GetLayerValue(StaticString layerName)
        {
            if (StaticString.IsNullOrEmpty(layerName))
            {
                throw new NullReferenceException("layerName");
            }

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (!this.eventLayerByNames.ContainsKey(layerName))
            {
                return 0f;
            }

            Diagnostics.Assert(this.eventLayerByNames[layerName] != null);
            return this.eventLayerByNames[layerName].GetValue();
        }

        /// <summary>
        /// The index is clamped to the queue, so index 10 with 3 queued themes appends. Unless
        /// repeats are allowed, nothing is inserted when the same name already sits at that slot.
        /// The silence interval still applies to the next scheduled start either way. A negative
        /// index puts the theme at the head, stops the current event and sets the delay to 0, so
        /// the next Update starts the inserted theme.
        /// </summary>
        public void InsertTheme(int index, StaticString eventName, float silenceIntervalDuration = float.NaN)
        {
            Diagnostics.Assert(this.definition != null);
            Diagnostics.Assert(this.remainingThemes != null);
            int clampedIndex = Mathf.Clamp(index, 0, this.remainingThemes.Count);
            if (this.AllowEventsToBePlayedTwice || clampedIndex >= this.remainingThemes.Count || this.remainingThemes[clampedIndex] != eventName)
            {
                this.remainingThemes.Insert(clampedIndex, eventName);
            }

            this.nextIntervalDuration = silenceIntervalDuration;
            if (index < 0)
            {
                if (this.fmodEventCurrentTheme != null)
                {
                    this.fmodEventCurrentTheme.stop(false);
                }

                this.nextEventStartTime = 0f;
            }
        }

        public void KeyOff()
        {
            if (this.fmodEventCurrentTheme == null)
            {
                return;
            }

            EventParameter eventParameter = new EventParameter();
            // Index -1 asks for the event's primary parameter, as the error message says, and
            // keyOff is sent to it.
            RESULT result = this.fmodEventCurrentTheme.getParameterByIndex(-1, ref eventParameter);
            if (result == RESULT.OK && eventParameter != null)
            {
                result = eventParameter.keyOff();
                if (result != RESULT.OK)
                {
                    Diagnostics.LogError("Failed to key off the parameter.");
                }
            }
            else
            {
                Diagnostics.LogError("Can't retrive the primary parameter.");
            }
        }

        /// <summary>
        /// A playing event is stopped; it already left the queue when it started. With nothing
        /// playing, the queued head is dropped instead, which skips it. A delay of 0 makes the next
        /// Update start the following theme.
        /// </summary>
        public void Next(bool immediate = true)
        {
            if (this.fmodEventCurrentTheme != null)
            {
                this.fmodEventCurrentTheme.stop(immediate);
            }
            else if (this.remainingThemes.Count > 0)
            {
                this.remainingThemes.RemoveAt(0);
            }

            this.fmodEventCurrentTheme = null;
            this.nextEventStartTime = 0f;
        }

        public void RemoveTheme(StaticString eventName)
        {
            Diagnostics.Assert(this.playlist != null);
            // Once playlist becomes empty, Update returns false before it would start anything.
            this.playlist.Remove(eventName);
        }

        public void SetLayerValue(StaticString layerName, float value)
        {
            if (StaticString.IsNullOrEmpty(layerName))
            {
                throw new NullReferenceException("layerName");
            }

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (!this.eventLayerByNames.ContainsKey(layerName))
            {
                return;
            }

            Diagnostics.Assert(this.eventLayerByNames[layerName] != null);
            this.eventLayerByNames[layerName].SetValue(value);
        }

        /// <summary>
        /// Does nothing when no event is playing. Otherwise it resets the schedule so that the next
        /// Update, if called, refills the queue when empty and starts a theme at once.
        /// </summary>
        public void Stop(bool immediate = true)
        {
            if (this.fmodEventCurrentTheme == null)
            {
                return;
            }

            this.fmodEventCurrentTheme.stop(immediate);
            this.fmodEventCurrentTheme = null;
            this.lastThemePlayedTime = 0f;
            this.nextEventStartTime = -1f;
        }

        /// <summary>
        /// Returns false when playlist is empty, when the queue is exhausted, or when an event
        /// fails to load. Otherwise it returns true, both while waiting and after starting a theme.
        /// </summary>
        public bool Update(IAudioEventService audioEventService, float currentTime, float deltaTime)
        {
            if (this.fmodEventCurrentTheme != null)
            {
                EVENT_STATE eventState = EVENT_STATE.ERROR;
                RESULT state = this.fmodEventCurrentTheme.getState(ref eventState);
                bool isActive = false;
                // Only OK keeps the event. An invalid handle or any other error, the latter after
                // a warning, drops the reference.
                if (state == RESULT.OK)
                {
                    isActive = true;
                }
                else if (state == RESULT.ERR_INVALID_HANDLE)
                {
                    isActive = false;
                }
                else
                {
                    Diagnostics.LogWarning(string.Concat(new object[]
                    {
                        "Fmod error reported: ",
                        state,
                        " - ",
                        FMOD.Error.String(state),
                        "."
                    }));
                }

                if (!isActive)
                {
                    Diagnostics.LogError("Layered event instance {0} is not active. fmod event name: {1}.", new object[]
                    {
                        this.definition.Name,
                        this.FmodEventCurrentThemeName
                    });
                    this.fmodEventCurrentTheme = null;
                }
            }

            Diagnostics.Assert(this.eventLayers != null);
            for (int i = 0; i < this.eventLayers.Length; i++)
            {
                Diagnostics.Assert(this.eventLayers[i] != null);
                // Layers are stepped even with no event; EventLayer.Update then returns at once.
                this.eventLayers[i].Update(deltaTime, this.fmodEventCurrentTheme);
            }

            Diagnostics.Assert(this.playlist != null);
            if (this.playlist.Count == 0)
            {
                return false;
            }

            Diagnostics.Assert(this.definition != null);
            Diagnostics.Assert(this.remainingThemes != null);
            if (this.remainingThemes.Count == 0)
            {
                // A non-repeating track refills only at a fresh start, so after one pass the queue
                // stays empty and Update returns false once the last delay has expired.
                if (this.nextEventStartTime < 0f || this.definition.IsRepeat)
                {
                    this.remainingThemes.AddRange(this.playlist);
                    this.RandomizeRemainingThemesList();
                }
            }

            // Example: a 30000 ms event plus a 5 s interval gives a delay of 35; started at time
            // 100, the next theme starts once currentTime exceeds 135.
            if (currentTime - this.lastThemePlayedTime <= this.nextEventStartTime)
            {
                return true;
            }

            if (this.remainingThemes.Count == 0)
            {
                return false;
            }

            if (this.fmodEventCurrentTheme != null)
            {
                audioEventService.StopEvent(this.fmodEventCurrentTheme, false, false);
            }

            int index = 0;
            StaticString theme = this.remainingThemes[index];
            this.FmodEventCurrentThemeName = theme;
            this.fmodEventCurrentTheme = audioEventService.Get2DEvent(theme, EVENT_MODE.NONBLOCKING);
            // The head stays queued, so later calls try to load it again.
            if (this.fmodEventCurrentTheme == null)
            {
                Diagnostics.Assert(this.definition != null);
                Diagnostics.LogError("Can't load music event <{0}> from layered music {1}.", new object[]
                {
                    theme,
                    this.definition.Name
                });
                return false;
            }

            if (this.eventLayers != null)
            {
                for (int j = 0; j < this.eventLayers.Length; j++)
                {
                    Diagnostics.Assert(this.eventLayers[j] != null);
                    this.eventLayers[j].InitParameterValue(this.fmodEventCurrentTheme);
                }
            }

            audioEventService.PlayEvent(this.fmodEventCurrentTheme);
            Diagnostics.Assert(this.definition != null);
            EVENT_INFO evt_info = default(EVENT_INFO);
            IntPtr eventNamePointer = IntPtr.Zero;
            int eventIndex = 0;
            RESULT info = this.fmodEventCurrentTheme.getInfo(ref eventIndex, ref eventNamePointer, ref evt_info);
            if (info == RESULT.OK || info == RESULT.ERR_EVENT_FAILED)
            {
                // A length of -1 makes the delay infinite, so the following theme waits for Next
                // or a negative-index InsertTheme.
                if (evt_info.lengthms == -1)
                {
                    this.nextEventStartTime = float.PositiveInfinity;
                }
                else
                {
                    float eventLength = evt_info.lengthms / 1000f;
                    if (float.IsNaN(this.nextIntervalDuration))
                    {
                        this.nextEventStartTime = eventLength + UnityEngine.Random.Range(this.MinimumEventIntervalDuration, this.MaximumEventIntervalDuration);
                    }
                    else
                    {
                        this.nextEventStartTime = eventLength + this.nextIntervalDuration;
                        this.nextIntervalDuration = float.NaN;
                    }
                }
            }
            else
            {
                // The delay keeps its previous value in this case; after Next that is 0, so
                // another theme starts on the next Update.
                Diagnostics.LogWarning("Failed to get fmod event infos.");
            }

            this.lastThemePlayedTime = currentTime;
            Diagnostics.Assert(this.remainingThemes != null);
            this.remainingThemes.RemoveAt(index);
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0} (playing: {1})", this.Name, this.FmodEventCurrentThemeName);
        }

        /// <summary>
        /// Shuffles the queue by sorting it on random keys. Unless repeats are allowed, it then
        /// removes each adjacent duplicate and appends it at the end, unless the queue already ends
        /// with that name. Example: [A, A, B] becomes [A, B, A], while [A, A] becomes [A], so a
        /// duplicate can be dropped. The i-- rechecks the same position against the element that
        /// moved into it.
        /// </summary>
        private void RandomizeRemainingThemesList()
        {
            Diagnostics.Assert(this.remainingThemes != null);
            List<StaticString> shuffledThemes = this.remainingThemes.OrderBy(theme => UnityEngine.Random.value).ToList();
            this.remainingThemes.Clear();
            this.remainingThemes.AddRange(shuffledThemes);
            Diagnostics.Assert(this.definition != null);
            if (this.AllowEventsToBePlayedTwice)
            {
                return;
            }

            if (this.remainingThemes.Count < 2)
            {
                return;
            }

            for (int i = 0; i < this.remainingThemes.Count - 1; i++)
            {
                StaticString theme = this.remainingThemes[i];
                StaticString nextTheme = this.remainingThemes[i + 1];
                if (nextTheme == theme)
                {
                    this.remainingThemes.RemoveAt(i + 1);
                    i--;
                    if (this.remainingThemes[this.remainingThemes.Count - 1] != nextTheme)
                    {
                        this.remainingThemes.Add(nextTheme);
                    }
                }
            }
        }
    }
}
