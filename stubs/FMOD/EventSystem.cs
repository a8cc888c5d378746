// Stand-in for the FMOD Ex event system: the system that loads the event data, hands out events by name, keeps
// the categories and the listeners' 3D attributes and, at each update, stops the started events whose length has
// passed. Its clock is the engine stand-in's real time. No sound is played.
// The event data is a plain text file of its own: one event a line, its fields separated by spaces: the event's
// name, its length in milliseconds (-1 when it loops forever), its category, then its parameter names.
using System;
using System.Collections.Generic;
using System.IO;

namespace FMOD
{
    public static class Event_Factory
    {
        public static RESULT EventSystem_Create(ref EventSystem eventsystem)
        {
            eventsystem = new EventSystem();
            return RESULT.OK;
        }
    }

    public class EventSystem
    {
        private readonly Dictionary<string, string[]> events = new Dictionary<string, string[]>();

        private readonly Dictionary<string, EventCategory> categories = new Dictionary<string, EventCategory>();

        private readonly Dictionary<int, VECTOR[]> listeners = new Dictionary<int, VECTOR[]>();

        internal EventSystem()
        {
            this.Playing = new List<Event>();
        }

        /// <summary>The events started and not yet stopped or ended.</summary>
        public List<Event> Playing { get; private set; }

        public RESULT init()
        {
            this.categories["master"] = new EventCategory();
            return RESULT.OK;
        }

        public RESULT load(string filename)
        {
            if (!File.Exists(filename))
            {
                return RESULT.ERR_FILE_NOTFOUND;
            }

            foreach (string line in File.ReadAllLines(filename))
            {
                string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }

                int lengthms;
                if (fields.Length < 3 || !int.TryParse(fields[1], out lengthms))
                {
                    return RESULT.ERR_FILE_BAD;
                }

                this.events[fields[0]] = fields;
                if (!this.categories.ContainsKey(fields[2]))
                {
                    this.categories.Add(fields[2], new EventCategory());
                }
            }

            return RESULT.OK;
        }

        public RESULT getEvent(string name, EVENT_MODE mode, ref Event evnt)
        {
            string[] fields;
            if (!this.events.TryGetValue(name, out fields))
            {
                evnt = null;
                return RESULT.ERR_EVENT_NOTFOUND;
            }

            string[] parameterNames = new string[fields.Length - 3];
            Array.Copy(fields, 3, parameterNames, 0, parameterNames.Length);
            evnt = new Event(name, int.Parse(fields[1]), parameterNames);
            evnt.EventSystem = this;
            return RESULT.OK;
        }

        public RESULT getCategory(string name, ref EventCategory category)
        {
            return this.categories.TryGetValue(name, out category) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT set3DListenerAttributes(int listener, ref VECTOR pos, ref VECTOR vel, ref VECTOR forward, ref VECTOR up)
        {
            this.listeners[listener] = new[] { pos, vel, forward, up };
            return RESULT.OK;
        }

        public RESULT get3DListenerAttributes(int listener, ref VECTOR pos, ref VECTOR vel, ref VECTOR forward, ref VECTOR up)
        {
            VECTOR[] attributes;
            if (!this.listeners.TryGetValue(listener, out attributes))
            {
                return RESULT.ERR_INVALID_PARAM;
            }

            pos = attributes[0];
            vel = attributes[1];
            forward = attributes[2];
            up = attributes[3];
            return RESULT.OK;
        }

        public RESULT update()
        {
            float now = UnityEngine.Time.realtimeSinceStartup;
            foreach (Event evnt in this.Playing.ToArray())
            {
                if (evnt.LengthMs >= 0 && now - evnt.StartTime >= evnt.LengthMs / 1000f)
                {
                    evnt.stop(true);
                }
            }

            return RESULT.OK;
        }

        public RESULT release()
        {
            foreach (Event evnt in this.Playing.ToArray())
            {
                evnt.stop(true);
            }

            this.events.Clear();
            return RESULT.OK;
        }
    }
}
