/*
 * Plays FMOD 3D events positioned at the owning GameObject's transform. Start polls every 0.1 s
 * until an IAudioEventService exists, then marks the emitter ready and plays the configured
 * automatic events. One-shot events live in fmodEvents and are dropped once they stop, starve or
 * fail. Persistent events live in a name-keyed dictionary with a parallel name list, and they are
 * restarted every frame when no longer playing unless paused. Update derives position, velocity
 * and orientation from the transform and pushes them to every tracked event. Nearly every public
 * method refuses to act until IsReady is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using UnityEngine;
namespace Cyrotor.Unity.Audio
{
    [Diagnostics.TagAttribute("Audio")]
    public class AudioEmitter : Cyrotor.Unity.Framework.Behaviour
    {
        /// <summary>
        /// A value type, so changing an entry means writing a whole new struct back into
        /// persistentEventsByName; editing a copy changes nothing stored.
        /// </summary>
        public struct PersistantEvent
        {
            public enum PersistantEventState
            {
                Playing,
                Pause
            }
            public FMOD.Event FmodEvent;
            public StaticString Name;
            public AudioEmitter.PersistantEvent.PersistantEventState State;
            public PersistantEvent(StaticString name, FMOD.Event fmodEvent, AudioEmitter.PersistantEvent.PersistantEventState state)
            {
                this.Name = name;
                this.FmodEvent = fmodEvent;
                this.State = state;
            }
        }
        /// <summary>
        /// Names played as persistent events at Start and on each enable; they are paused on
        /// disable.
        /// </summary>
        public string[] AutomaticPersistentEvents;
        /// <summary>
        /// Names played once as one-shot events at Start only, never on re-enable.
        /// </summary>
        public string[] AutomaticEvents;
        private const FMOD.EVENT_MODE EventMode = FMOD.EVENT_MODE.NONBLOCKING;
        protected IAudioEventService eventService;
        /// <summary>
        /// True by default; a subclass can clear it in its constructor to keep Start from playing
        /// the automatic events.
        /// </summary>
        protected bool playAutomaticEventsAtStart;
        /// <summary>
        /// One-shot events this emitter started; SetEventParameter and StopEvent only accept events
        /// found here, and UpdateNormalEvents prunes finished ones.
        /// </summary>
        private readonly List<FMOD.Event> fmodEvents;
        /// <summary>
        /// Reused buffer for rebuilt persistent entries, filled and written back each frame.
        /// </summary>
        private readonly List<AudioEmitter.PersistantEvent> persistantEventChanges;
        private readonly Dictionary<StaticString, AudioEmitter.PersistantEvent> persistentEventsByName;
        /// <summary>
        /// Gives a stable iteration order over persistent events; every name here has an entry in
        /// persistentEventsByName, and both are changed together.
        /// </summary>
        private readonly List<StaticString> persistentEventNames;
        private Vector3 lastPosition;
        private Transform parentTransform;
        public bool IsReady
        {
            get;
            private set;
        }
        public Vector3 Orientation
        {
            get;
            private set;
        }
        public Vector3 Position
        {
            get;
            private set;
        }
        public Vector3 Velocity
        {
            get;
            private set;
        }
        protected AudioEmitter() : base()
        {
            this.playAutomaticEventsAtStart = true;
            this.fmodEvents = new List<FMOD.Event>();
            this.persistantEventChanges = new List<AudioEmitter.PersistantEvent>();
            this.persistentEventsByName = new Dictionary<StaticString, AudioEmitter.PersistantEvent>();
            this.persistentEventNames = new List<StaticString>();
            this.Orientation = Vector3.zero;
            this.Velocity = Vector3.zero;
        }
        /// <summary>
        /// Stops the sound but keeps the entry with a null event and Pause state.
        /// UpdatePersistantEvents then skips it, and PlayPersistantEvent can later load a new event
        /// into the same entry without adding the name twice. Unknown names are ignored.
        /// </summary>
        public void PausePersistentEvent(StaticString eventName, bool immediate = true)
        {
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't pause persistant event '" + eventName + "' because the audio emitter is not ready yet.");
                return;
            }
            Diagnostics.Assert(this.persistentEventsByName != null);
            if (!this.persistentEventsByName.ContainsKey(eventName))
            {
                return;
            }
            if (this.persistentEventsByName[eventName].FmodEvent != null)
            {
                this.eventService.StopEvent(this.persistentEventsByName[eventName].FmodEvent, immediate, true);
            }
            // The stored struct is replaced rather than edited because it is a value type.
            this.persistentEventsByName[eventName] = new AudioEmitter.PersistantEvent(this.persistentEventsByName[eventName].Name, null, AudioEmitter.PersistantEvent.PersistantEventState.Pause);
        }
        /// <summary>
        /// Returns the existing event without reapplying parameters when the name is already
        /// Playing. A paused or unknown name gets a freshly loaded event, which is stored before
        /// its parameters are set. Returns null when not ready, the name is empty, or loading
        /// fails.
        /// </summary>
        public FMOD.Event PlayPersistantEvent(StaticString eventName, params object[] parameters)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Audio emitter can't play persistant event '" + eventName + "' because it is not ready yet.");
                return null;
            }
            if (StaticString.IsNullOrEmpty(eventName))
            {
                Diagnostics.LogWarning("Audio emitter received a null or empty event name.");
                return null;
            }
            if (this.persistentEventsByName.ContainsKey(eventName))
            {
                if (this.persistentEventsByName[eventName].State == AudioEmitter.PersistantEvent.PersistantEventState.Playing)
                {
                    return this.persistentEventsByName[eventName].FmodEvent;
                }
            }
            FMOD.Event fmodEvent = this.LoadEvent(eventName);
            if (fmodEvent == null)
            {
                return null;
            }
            Diagnostics.Assert(this.persistentEventsByName != null);
            Diagnostics.Assert(this.persistentEventNames != null);
            if (this.persistentEventsByName.ContainsKey(eventName))
            {
                // A paused entry already has its name in persistentEventNames, so only the
                // dictionary entry is replaced.
                this.persistentEventsByName[eventName] = new AudioEmitter.PersistantEvent(eventName, fmodEvent, AudioEmitter.PersistantEvent.PersistantEventState.Playing);
            }
            else
            {
                this.persistentEventNames.Add(eventName);
                this.persistentEventsByName.Add(eventName, new AudioEmitter.PersistantEvent(eventName, fmodEvent, AudioEmitter.PersistantEvent.PersistantEventState.Playing));
            }
            // Parameters come in name/value pairs, and each value must be a boxed float because it
            // is unboxed with a cast. For example, {"speed", 0.5f} sets "speed" to 0.5 before the
            // event starts.
            if (parameters != null)
            {
                Diagnostics.Assert(parameters.Length % 2 == 0, "Invalid argument format: Play(eventName, mode, parmeterName1, parameterValue1, ...");
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    string parameterName = parameters[i] as string;
                    float value = (float)parameters[i + 1];
                    // This works only because the entry was stored above; the setter looks the
                    // event up by name.
                    this.SetPersistentEventParameter(eventName, parameterName, value);
                }
            }
            this.eventService.PlayEvent(fmodEvent);
            return fmodEvent;
        }
        /// <summary>
        /// Works only on a loaded, non-paused persistent event; paused entries hold a null event
        /// and are rejected with a warning.
        /// </summary>
        public void SetPersistentEventParameter(StaticString eventName, StaticString parameterName, float value)
        {
            if (StaticString.IsNullOrEmpty(eventName) || StaticString.IsNullOrEmpty(parameterName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' because the audio emitter is not ready yet.");
                return;
            }
            Diagnostics.Assert(this.persistentEventsByName != null);
            if (!this.persistentEventsByName.ContainsKey(eventName) || this.persistentEventsByName[eventName].FmodEvent == null)
            {
                Diagnostics.LogWarning("Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' because the event is not loaded.");
                return;
            }
            FMOD.EventParameter eventParameter = null;
            this.persistentEventsByName[eventName].FmodEvent.getParameter((string)parameterName, ref eventParameter);
            if (eventParameter != null)
            {
                eventParameter.setValue(value);
                return;
            }
            Diagnostics.LogWarning("Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' at '" + value + "'.");
        }
        /// <summary>
        /// Removing the name from both collections stops UpdatePersistantEvents from restarting it;
        /// the Stop call passes false where Pause passes true.
        /// </summary>
        public void StopPersistentEvent(StaticString eventName, bool immediate = true)
        {
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't stop persistant event '" + eventName + "' because the audio emitter is not ready yet.");
                return;
            }
            if (!this.persistentEventsByName.ContainsKey(eventName))
            {
                return;
            }
            FMOD.Event fmodEvent = this.persistentEventsByName[eventName].FmodEvent;
            if (fmodEvent != null)
            {
                this.eventService.StopEvent(fmodEvent, immediate, false);
            }
            Diagnostics.Assert(this.persistentEventNames != null);
            this.persistentEventNames.Remove(eventName);
            this.persistentEventsByName.Remove(eventName);
        }
        /// <summary>
        /// Plays a one-shot event at the current position. It is added to fmodEvents before its
        /// parameters are set because SetEventParameter rejects events it does not track. The
        /// returned handle lets callers adjust or stop it later.
        /// </summary>
        public FMOD.Event PlayEvent(StaticString eventName, params object[] parameters)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Audio source can't play event <{0}> because it is not ready yet.", new object[]
				{
					eventName
				});
                return null;
            }
            if (StaticString.IsNullOrEmpty(eventName))
            {
                Diagnostics.LogWarning("Audio source received a null or empty event name.");
                return null;
            }
            FMOD.Event fmodEvent = this.LoadEvent(eventName);
            if (fmodEvent == null)
            {
                return null;
            }
            Diagnostics.Assert(this.eventService != null && this.fmodEvents != null);
            this.fmodEvents.Add(fmodEvent);
            if (parameters != null)
            {
                Diagnostics.Assert(parameters.Length % 2 == 0, "Invalid argument format : Play( EventName, Mode, ParmeterName1, ParameterValue1, ...");
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    Diagnostics.Assert(parameters[i] is string);
                    Diagnostics.Assert(parameters[i + 1] is float);
                    string parameterName = parameters[i] as string;
                    float value = (float)parameters[i + 1];
                    this.SetEventParameter(fmodEvent, parameterName, value);
                }
            }
            this.eventService.PlayEvent(fmodEvent);
            return fmodEvent;
        }
        public void SetEventParameter(FMOD.Event fmodEvent, StaticString parameterName, float value)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> because audiosource is not ready yet.");
                return;
            }
            if (fmodEvent == null || !this.fmodEvents.Contains(fmodEvent))
            {
                Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> because event is not loaded.");
                return;
            }
            FMOD.EventParameter eventParameter = null;
            fmodEvent.getParameter((string)parameterName, ref eventParameter);
            if (eventParameter != null)
            {
                Diagnostics.Log("Set parameter <" + parameterName + "> to " + value + ".");
                eventParameter.setValue(value);
                return;
            }
            Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> to " + value + ".");
        }
        /// <summary>
        /// The event is removed from tracking only after a successful stop call; untracked or null
        /// events are refused with a warning.
        /// </summary>
        public void StopEvent(FMOD.Event fmodEvent, bool immediate = true)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't stop event because audiosource is not ready yet.");
                return;
            }
            if (fmodEvent == null || !this.fmodEvents.Contains(fmodEvent))
            {
                Diagnostics.LogWarning("Can't stop event because it is not loaded.");
                return;
            }
            this.eventService.StopEvent(fmodEvent, immediate, false);
            this.fmodEvents.Remove(fmodEvent);
        }
        /// <summary>
        /// Creates an event at the emitter's current position, velocity and orientation, and
        /// returns it only when FMOD reports it READY. Any ERROR flag, a missing event or a
        /// not-yet-ready state yields null.
        /// </summary>
        protected FMOD.Event LoadEvent(StaticString eventName)
        {
            if (eventName == StaticString.Empty)
            {
                return null;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't load event <" + eventName + "> because audiosource is not ready yet.");
                return null;
            }
            FMOD.Event fmodEvent = this.eventService.Get3DEvent(eventName, FMOD.EVENT_MODE.NONBLOCKING, this.Position, this.Velocity, this.Orientation);
            if (fmodEvent == null)
            {
                return null;
            }
            // Starts as ERROR so a state that is never filled in is treated as a failure.
            FMOD.EVENT_STATE eventState = FMOD.EVENT_STATE.ERROR;
            fmodEvent.getState(ref eventState);
            if ((eventState & FMOD.EVENT_STATE.ERROR) != 0)
            {
                Diagnostics.LogWarning("Fmod event <" + eventName + "> can't be loaded.");
                return null;
            }
            if ((eventState & FMOD.EVENT_STATE.READY) != 0)
            {
                return fmodEvent;
            }
            Diagnostics.LogWarning("Fmod event <" + eventName + "> is not ready to play.");
            return null;
        }
        /// <summary>
        /// Pauses rather than stops, so the persistent entries survive and OnEnable can resume
        /// them.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (!this.IsReady)
            {
                return;
            }
            this.PauseAutomaticEvents();
        }
        /// <summary>
        /// Unity calls OnEnable before the Start coroutine sets IsReady, so the first enable does
        /// nothing here and Start plays the automatic events instead. Later enables resume only the
        /// persistent ones.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (!this.IsReady)
            {
                return;
            }
            this.PlayAutomaticEvents(true);
        }
        /// <summary>
        /// With onlyPersistantEvent true, the one-shot list is skipped so re-enabling does not
        /// replay one-time sounds.
        /// </summary>
        protected void PlayAutomaticEvents(bool onlyPersistantEvent = false)
        {
            if (!this.IsReady)
            {
                return;
            }
            if (this.AutomaticPersistentEvents != null)
            {
                for (int i = 0; i < this.AutomaticPersistentEvents.Length; i++)
                {
                    string eventName = this.AutomaticPersistentEvents[i];
                    this.PlayPersistantEvent(eventName, new object[0]);
                }
            }
            if (onlyPersistantEvent)
            {
                return;
            }
            if (this.AutomaticEvents != null)
            {
                for (int j = 0; j < this.AutomaticEvents.Length; j++)
                {
                    string eventName = this.AutomaticEvents[j];
                    this.PlayEvent(eventName, new object[0]);
                }
            }
        }
        protected override IEnumerator Start()
        {
            yield return base.StartCoroutine(base.Start());
            this.parentTransform = base.transform;
            // lastPosition is seeded here so the first Update measures movement from this point,
            // not from the origin.
            this.Position = (this.lastPosition = this.parentTransform.position);
            this.eventService = Cyrotor.Unity.Framework.Services.GetService<IAudioEventService>();
            // Waits for the service instead of failing, because every play path needs it; IsReady
            // stays false until it is found.
            while (this.eventService == null)
            {
                yield return new WaitForSeconds(0.1f);
                this.eventService = Cyrotor.Unity.Framework.Services.GetService<IAudioEventService>();
            }
            this.IsReady = true;
            if (this.playAutomaticEventsAtStart)
            {
                this.PlayAutomaticEvents(false);
            }
        }
        protected void StopAutomaticEvents()
        {
            if (!this.IsReady)
            {
                return;
            }
            if (this.AutomaticPersistentEvents != null)
            {
                for (int i = 0; i < this.AutomaticPersistentEvents.Length; i++)
                {
                    string eventName = this.AutomaticPersistentEvents[i];
                    this.StopPersistentEvent(eventName, false);
                }
            }
        }
        /// <summary>
        /// Pauses with immediate set to false, leaving each persistent entry in place for a later
        /// resume.
        /// </summary>
        protected void PauseAutomaticEvents()
        {
            if (!this.IsReady)
            {
                return;
            }
            if (this.AutomaticPersistentEvents != null)
            {
                for (int i = 0; i < this.AutomaticPersistentEvents.Length; i++)
                {
                    string eventName = this.AutomaticPersistentEvents[i];
                    this.PausePersistentEvent(eventName, false);
                }
            }
        }
        /// <summary>
        /// Refreshes the listener data once per frame before updating events, so every event gets
        /// this frame's values.
        /// </summary>
        protected virtual void Update()
        {
            if (!this.IsReady)
            {
                return;
            }
            Diagnostics.Assert(this.parentTransform != null);
            this.Position = this.parentTransform.position;
            // Velocity is displacement over frame time, for example a move from z=0 to z=1 in 0.02
            // s gives (0,0,50). A zero deltaTime gives zero instead of dividing by zero.
            this.Velocity = ((Time.deltaTime > 0f) ? ((this.Position - this.lastPosition) / Time.deltaTime) : Vector3.zero);
            this.Orientation = this.parentTransform.forward;
            this.UpdateNormalEvents();
            this.UpdatePersistantEvents();
            Diagnostics.Assert(this.parentTransform != null);
            // Stored after the event updates so the next frame measures its displacement from
            // here.
            this.lastPosition = this.parentTransform.position;
        }
        public override string ToString()
        {
            if (base.gameObject == null || string.IsNullOrEmpty(base.gameObject.name))
            {
                return base.GetType().ToString();
            }
            return base.gameObject.name;
        }
        /// <summary>
        /// Only the disposing path stops automatic persistent events; the finalizer passes false,
        /// so it never touches FMOD.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.StopAutomaticEvents();
            }
        }
        /// <summary>
        /// Moves each one-shot event whose channels are active and drops any that errored, starved
        /// or stopped playing. An event that is still marked playing without active channels is
        /// kept.
        /// </summary>
        private void UpdateNormalEvents()
        {
            FMOD.VECTOR position = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Position);
            FMOD.VECTOR velocity = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Velocity);
            FMOD.VECTOR orientation = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Orientation);
            Diagnostics.Assert(this.fmodEvents != null);
            // Walks backwards so removing the current element does not shift any element still to
            // be visited.
            for (int i = this.fmodEvents.Count - 1; i >= 0; i--)
            {
                FMOD.Event fmodEvent = this.fmodEvents[i];
                if (fmodEvent != null)
                {
                    FMOD.EVENT_STATE eventState = FMOD.EVENT_STATE.ERROR;
                    fmodEvent.getState(ref eventState);
                    if ((eventState & FMOD.EVENT_STATE.CHANNELSACTIVE) != 0)
                    {
                        // A zero orientation uses the overload without orientation, so no zero
                        // forward vector is sent to FMOD.
                        if (this.Orientation == Vector3.zero)
                        {
                            fmodEvent.set3DAttributes(ref position, ref velocity);
                        }
                        else
                        {
                            fmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
                        }
                    }
                    else
                    {
                        if ((eventState & FMOD.EVENT_STATE.ERROR) != 0)
                        {
                            this.fmodEvents.Remove(fmodEvent);
                        }
                        else
                        {
                            if ((eventState & FMOD.EVENT_STATE.STARVING) != 0)
                            {
                                Diagnostics.LogWarning("Event is starving, maybe there is too much events played.");
                                this.fmodEvents.Remove(fmodEvent);
                            }
                            else if ((eventState & FMOD.EVENT_STATE.PLAYING) == 0)
                            {
                                this.fmodEvents.Remove(fmodEvent);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves each active persistent event, and restarts at the current position any event that
        /// has stopped or whose handle is no longer valid. Paused entries are skipped. Other FMOD
        /// errors are logged and the entry is left as is until the next frame.
        /// </summary>
        private void UpdatePersistantEvents()
        {
            FMOD.VECTOR position = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Position);
            FMOD.VECTOR velocity = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Velocity);
            FMOD.VECTOR orientation = Cyrotor.Extensions.Vector3Extension.ToFmodVector(this.Orientation);
            Diagnostics.Assert(this.persistantEventChanges != null);
            this.persistantEventChanges.Clear();
            Diagnostics.Assert(this.persistentEventsByName != null);
            Diagnostics.Assert(this.persistentEventNames != null);
            for (int i = 0; i < this.persistentEventNames.Count; i++)
            {
                StaticString eventName = this.persistentEventNames[i];
                Diagnostics.Assert(!StaticString.IsNullOrEmpty(eventName));
                AudioEmitter.PersistantEvent persistantEvent = this.persistentEventsByName[eventName];
                if (persistantEvent.State != AudioEmitter.PersistantEvent.PersistantEventState.Pause)
                {
                    if (persistantEvent.FmodEvent == null)
                    {
                        Diagnostics.LogWarning("The persistent event '" + eventName + "' is null.");
                    }
                    else
                    {
                        FMOD.EVENT_STATE eventState = FMOD.EVENT_STATE.ERROR;
                        FMOD.RESULT result = persistantEvent.FmodEvent.getState(ref eventState);
                        bool isPlaying;
                        if (result == FMOD.RESULT.OK)
                        {
                            isPlaying = ((eventState & FMOD.EVENT_STATE.CHANNELSACTIVE) != 0);
                        }
                        else
                        {
                            // An invalid handle means the event instance is gone, so it is treated
                            // as stopped and recreated below.
                            if (result == FMOD.RESULT.ERR_INVALID_HANDLE)
                            {
                                isPlaying = false;
                            }
                            else
                            {
                                Diagnostics.LogWarning("Fmod error reported: " + result + " - " + FMOD.Error.String(result) + ".");
                                continue;
                            }
                        }
                        if (isPlaying)
                        {
                            persistantEvent.FmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
                        }
                        else
                        {
                            Diagnostics.Assert(this.eventService != null);
                            // Uses Get3DEvent directly rather than LoadEvent, so there is no READY
                            // check here. If it returns null, the old entry stays as it was and
                            // the restart is retried next frame.
                            persistantEvent.FmodEvent = this.eventService.Get3DEvent(eventName, FMOD.EVENT_MODE.NONBLOCKING, position, velocity, orientation);
                            if (persistantEvent.FmodEvent != null)
                            {
                                // The local struct is a copy, so the new handle only takes effect
                                // once it is written back to the dictionary after the loop.
                                this.persistantEventChanges.Add(persistantEvent);
                                this.eventService.PlayEvent(persistantEvent.FmodEvent);
                            }
                        }
                    }
                }
            }
            for (int j = 0; j < this.persistantEventChanges.Count; j++)
            {
                Diagnostics.Assert(!StaticString.IsNullOrEmpty(this.persistantEventChanges[j].Name));
                this.persistentEventsByName[this.persistantEventChanges[j].Name] = this.persistantEventChanges[j];
            }
        }
        /// <summary>
        /// Only runs the non-disposing path, which leaves any playing events alone.
        /// </summary>
        ~AudioEmitter()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }
    }
}
