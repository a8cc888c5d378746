/*
 * Moves one named FMOD event parameter toward a target value at a fixed rate. SetValue stores a
 * clamped target. The owner calls InitParameterValue when a new FMOD event starts, which binds the
 * parameter and reads its current value. The owner then calls Update each frame, which steps
 * parameterValue toward the target and writes it to the event. When Update receives an event other
 * than the one last bound, it looks the parameter up again.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    [Diagnostics.Tag("Audio")]
    public class EventLayer
    {
        private readonly EventLayerDefinition definition;
        /// <summary>
        /// Cached from the definition and used as the fade speed, so a full sweep from minimum to
        /// maximum takes FadeDuration seconds.
        /// </summary>
        private readonly float range;
        private float parameterValue;
        private float targetParameterValue;
        /// <summary>
        /// The event that fmodParameter was obtained from, compared in Update to detect a change of
        /// event.
        /// </summary>
        private FMOD.Event lastUsedFmodEvent;
        private EventParameter fmodParameter;

        /// <summary>
        /// Throws ArgumentNullException on a null definition. The value and the target both start
        /// at 0, even when 0 lies outside the layer's bounds.
        /// </summary>
        public EventLayer(EventLayerDefinition eventLayerDescriptor)
        {
            if (eventLayerDescriptor == null)
            {
                throw new ArgumentNullException("eventLayerDescriptor");
            }

            this.definition = eventLayerDescriptor;
            this.parameterValue = 0f;
            this.targetParameterValue = 0f;
            Diagnostics.Assert(this.definition.MininumValue <= this.definition.MaximumValue);
            this.range = eventLayerDescriptor.Range;
        }

        public StaticString Name
        {
            get
            {
                Diagnostics.Assert(this.definition != null);
                return this.definition.Name;
            }
        }

        public float GetValue()
        {
            return this.parameterValue;
        }

        /// <summary>
        /// The current value is read back only when the parameter is found; otherwise
        /// parameterValue keeps its previous value.
        /// </summary>
        public void InitParameterValue(FMOD.Event fmodEvent)
        {
            Diagnostics.Assert(fmodEvent != null);
            Diagnostics.Assert(this.definition != null);
            this.lastUsedFmodEvent = fmodEvent;
            fmodEvent.getParameter((string)this.definition.ParameterName, ref this.fmodParameter);
            if (this.fmodParameter != null)
            {
                this.fmodParameter.getValue(ref this.parameterValue);
            }
        }

        public void SetValue(float value)
        {
            Diagnostics.Assert(this.definition != null);
            // The target is clamped to the layer bounds; with min 0 and max 1, SetValue(1.5)
            // stores 1.
            this.targetParameterValue = Mathf.Clamp(value, this.definition.MininumValue, this.definition.MaximumValue);
        }

        public void Update(float deltaTime, FMOD.Event fmodEvent)
        {
            if (fmodEvent == null)
            {
                return;
            }

            // This is effectively an exact-equality test. Nothing is written while the value sits
            // at its target, so a missing parameter is reported only while a change is pending.
            if (System.Math.Abs(this.parameterValue - this.targetParameterValue) < float.Epsilon)
            {
                return;
            }

            Diagnostics.Assert(this.definition != null);
            if (this.definition.FadeDuration <= 0f)
            {
                this.parameterValue = this.targetParameterValue;
            }
            else
            {
                // Example: range 10, FadeDuration 2 and deltaTime 0.1 give a step of 0.5, so going
                // from 0 to 10 takes 20 frames. An overshoot is clamped to the target.
                float fadeStep = deltaTime / this.definition.FadeDuration * this.range;
                if (this.targetParameterValue > this.parameterValue)
                {
                    this.parameterValue += fadeStep;
                    if (this.parameterValue > this.targetParameterValue)
                    {
                        this.parameterValue = this.targetParameterValue;
                    }
                }
                else if (this.targetParameterValue < this.parameterValue)
                {
                    this.parameterValue -= fadeStep;
                    if (this.parameterValue < this.targetParameterValue)
                    {
                        this.parameterValue = this.targetParameterValue;
                    }
                }
            }

            if (fmodEvent != this.lastUsedFmodEvent)
            {
                fmodEvent.getParameter((string)this.definition.ParameterName, ref this.fmodParameter);
                this.lastUsedFmodEvent = fmodEvent;
            }

            // Without a parameter, a warning is logged on every frame that still has a change
            // pending.
            if (this.fmodParameter != null)
            {
                this.fmodParameter.setValue(this.parameterValue);
            }
            else
            {
                EVENT_INFO evt_info = default(EVENT_INFO);
                IntPtr eventNamePointer = IntPtr.Zero;
                int eventIndex = 0;
                RESULT result = fmodEvent.getInfo(ref eventIndex, ref eventNamePointer, ref evt_info);
                // ERR_EVENT_FAILED is accepted like OK for reading the event name to put in the
                // warning.
                if (result == RESULT.OK || result == RESULT.ERR_EVENT_FAILED)
                {
                    Diagnostics.LogWarning("Can't find event layer parameter {0} on layer {1} from event {2}", new object[]
                    {
                        this.definition.ParameterName,
                        this.Name,
                        System.Runtime.InteropServices.Marshal.PtrToStringAnsi(eventNamePointer)
                    });
                }
                else
                {
                    Diagnostics.LogWarning("Can't find event layer parameter {0} on layer {1}", new object[]
                    {
                        this.definition.ParameterName,
                        this.Name
                    });
                }
            }
        }
    }
}
