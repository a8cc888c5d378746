// Stand-in for the FMOD Ex event system: an event instance and its parameters. An event keeps its
// state, its 3D attributes and its parameter values, and the time it was started; it plays no sound.
using System.Collections.Generic;

namespace FMOD
{
    public class EventParameter
    {
        public EventParameter()
            : this(string.Empty)
        {
        }

        public EventParameter(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public bool KeyedOff { get; private set; }

        private float value;

        public RESULT getValue(ref float value)
        {
            value = this.value;
            return RESULT.OK;
        }

        public RESULT setValue(float value)
        {
            this.value = value;
            return RESULT.OK;
        }

        /// <summary>Releases the parameter from its sustain point.</summary>
        public RESULT keyOff()
        {
            // Here only the flag is set; in FMOD, keyOff also lets the parameter move on past its
            // sustain point.
            this.KeyedOff = true;
            return RESULT.OK;
        }
    }

    public class Event
    {
        private readonly List<EventParameter> parameters = new List<EventParameter>();

        private EVENT_STATE state = EVENT_STATE.READY;

        private VECTOR position;

        private VECTOR velocity;

        private VECTOR orientation;

        /// <param name="lengthms">The length of the event in milliseconds, -1 when it loops forever.</param>
        /// <param name="parameterNames">The event's parameters, the primary one first.</param>
        public Event(string name, int lengthms, params string[] parameterNames)
        {
            this.Name = name;
            this.LengthMs = lengthms;
            foreach (string parameterName in parameterNames)
            {
                this.parameters.Add(new EventParameter(parameterName));
            }
        }

        public string Name { get; private set; }

        public int LengthMs { get; private set; }

        public VECTOR Position
        {
            get { return this.position; }
        }

        internal EventSystem EventSystem { get; set; }

        internal float StartTime { get; private set; }

        public RESULT getState(ref EVENT_STATE state)
        {
            state = this.state;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, ref EventParameter parameter)
        {
            parameter = this.parameters.Find(item => item.Name == name);
            return parameter != null ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }

        /// <summary>Index -1 is the primary parameter.</summary>
        public RESULT getParameterByIndex(int index, ref EventParameter parameter)
        {
            if (index == -1)
            {
                index = 0;
            }

            parameter = (index >= 0 && index < this.parameters.Count) ? this.parameters[index] : null;
            return parameter != null ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }

        /// <summary>
        /// Only lengthms is filled; index and name stay as passed in, whereas FMOD also returns the
        /// event's index and name.
        /// </summary>
        public RESULT getInfo(ref int index, ref System.IntPtr name, ref EVENT_INFO info)
        {
            info.lengthms = this.LengthMs;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ref VECTOR position, ref VECTOR velocity)
        {
            this.position = position;
            this.velocity = velocity;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ref VECTOR position, ref VECTOR velocity, ref VECTOR orientation)
        {
            this.orientation = orientation;
            return this.set3DAttributes(ref position, ref velocity);
        }

        public RESULT start()
        {
            this.state = EVENT_STATE.READY | EVENT_STATE.PLAYING | EVENT_STATE.CHANNELSACTIVE;
            this.StartTime = UnityEngine.Time.realtimeSinceStartup;
            if (this.EventSystem != null && !this.EventSystem.Playing.Contains(this))
            {
                this.EventSystem.Playing.Add(this);
            }

            return RESULT.OK;
        }

        /// <summary>
        /// The immediate argument is ignored, and the event always stops at once; in FMOD, a stop
        /// with false lets the event finish its fadeout first.
        /// </summary>
        public RESULT stop(bool immediate)
        {
            this.state = EVENT_STATE.READY;
            if (this.EventSystem != null)
            {
                this.EventSystem.Playing.Remove(this);
            }

            return RESULT.OK;
        }
    }
}
