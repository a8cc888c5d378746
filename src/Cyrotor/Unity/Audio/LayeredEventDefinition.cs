/*
 * XML definition of a layered event: its FMOD event names, its layer definitions, the repeat and
 * no-back-to-back flags, and a minimum and maximum silence interval. XmlSerializer fills it
 * through string-facing properties, which convert to StaticString arrays and floats. LayeredEvent
 * reads the typed properties.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    [Serializable, XmlRoot("LayeredEvent"), XmlType("LayeredEvent")]
    public class LayeredEventDefinition : IDatatableElement
    {
        /// <summary>
        /// Text form is "min,max" in invariant culture; "2.5,10" gives 2.5 and 10. The getter
        /// writes the same format, so values round-trip. Because the invariant decimal separator is
        /// '.', the comma can only be the field separator.
        /// </summary>
        [XmlAttribute("EventIntervalDuration")]
        public string EventIntervalDuration
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.MinimumEventIntervalDuration, this.MaximumEventIntervalDuration);
            }

            set
            {
                // Both bounds are reset first, so empty or malformed text leaves 0. A part that
                // fails to parse stays 0 while the other part is still applied.
                this.MinimumEventIntervalDuration = 0f;
                this.MaximumEventIntervalDuration = 0f;
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                string[] array = value.Split(new char[]
                {
                    ','
                });
                // Inputs such as "5" or "1,2,3" are rejected with an error, and both bounds stay
                // 0.
                if (array.Length != 2)
                {
                    Diagnostics.LogError("Incorrect event interval duration. Format expected is '{Min},{Max}'.");
                    return;
                }

                float duration = 0f;
                if (float.TryParse(array[0], NumberStyles.Any, CultureInfo.InvariantCulture, out duration))
                {
                    this.MinimumEventIntervalDuration = duration;
                }

                if (float.TryParse(array[1], NumberStyles.Any, CultureInfo.InvariantCulture, out duration))
                {
                    this.MaximumEventIntervalDuration = duration;
                }
            }
        }

        /// <summary>
        /// Each element becomes one EventLayer in LayeredEvent; null means the event has no layers.
        /// </summary>
        [XmlElement("EventLayer")]
        public EventLayerDefinition[] EventLayers { get; set; }

        [XmlIgnore]
        public StaticString[] Events { get; private set; }

        /// <summary>
        /// Gets or sets IsRepeat. True to repeat a music indefinitively.
        /// </summary>
        [XmlAttribute("IsRepeat")]
        public bool IsRepeat { get; set; }

        /// <summary>
        /// Gets or sets AllowEventsToBePlayedTwice. True if an event can be played several times. False if the playlist will be randomized to avoid playing the same event twice in a row.
        /// </summary>
        [XmlAttribute("AllowEventsToBePlayedTwice")]
        public bool AllowEventsToBePlayedTwice { get; set; }

        [XmlIgnore]
        public float MaximumEventIntervalDuration { get; private set; }

        [XmlIgnore]
        public float MinimumEventIntervalDuration { get; private set; }

        /// <summary>
        /// Gets or sets Name - StaticString version.
        /// </summary>
        [XmlIgnore]
        public StaticString Name { get; private set; }

        /// <summary>
        /// Gets or sets Events - string array xml serializable version
        /// </summary>
        [XmlElement("Event")]
        public string[] XmlSerializableEvents
        {
            get
            {
                if (this.Events == null)
                {
                    return null;
                }

                return Array.ConvertAll<StaticString, string>(this.Events, delegate(StaticString element)
                {
                    return element.ToString();
                });
            }

            set
            {
                if (value == null)
                {
                    // Null Events makes LayeredEvent start with an empty playlist.
                    this.Events = null;
                    return;
                }

                this.Events = Array.ConvertAll<string, StaticString>(value, delegate(string element)
                {
                    return new StaticString(element);
                });
            }
        }

        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get { return (string)this.Name; }
            set { this.Name = (StaticString)value; }
        }
    }
}
