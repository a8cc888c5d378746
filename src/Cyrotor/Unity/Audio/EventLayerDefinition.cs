/*
 * XML-serialized description of one event layer: its name, the FMOD parameter it drives, the
 * parameter's value bounds and its fade duration. Name and ParameterName are stored as
 * StaticString and reach XmlSerializer through string wrapper properties mapped to the Name and
 * ParameterName attributes.
 */
using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    [XmlRoot("EventLayer"), XmlType("EventLayer")]
    public class EventLayerDefinition : IDatatableElement
    {
        [XmlAttribute]
        public float FadeDuration { get; set; }

        [XmlAttribute]
        public float MaximumValue { get; set; }

        [XmlAttribute]
        public float MininumValue { get; set; }

        [XmlIgnore]
        public StaticString Name { get; private set; }

        [XmlIgnore]
        public StaticString ParameterName { get; private set; }

        /// <summary>
        /// The absolute value keeps the fade rate positive even when the bounds are swapped; min 2
        /// and max -3 give 5.
        /// </summary>
        [XmlIgnore]
        public float Range
        {
            get
            {
                return System.Math.Abs(this.MaximumValue - this.MininumValue);
            }
        }

        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get { return (string)this.Name; }
            set { this.Name = (StaticString)value; }
        }

        [XmlAttribute("ParameterName")]
        public string XmlSerializableParameterName
        {
            get { return (string)this.ParameterName; }
            set { this.ParameterName = (StaticString)value; }
        }
    }
}
