/*
 * One timed subtitle line for XML serialization, with a start, an end and text; the TimeSpan
 * values reach the serializer as strings.
 */
#region Using Directives

using System;
using System.Xml.Serialization;

#endregion Using Directives

namespace Cyrotor.Unity.Video
{
    public class VideoSubtitle
    {
        #region XML Serialization

        [XmlElement("End")]
        public string XmlSerializableEndTime { get { return EndTime.ToString(); } set { EndTime = TimeSpan.Parse(value); } }

        [XmlElement("Start")]
        public string XmlSerializableStartTime { get { return StartTime.ToString(); } set { StartTime = TimeSpan.Parse(value); } }

        #endregion XML Serialization

        #region Properties

        /// <summary>
        /// Hidden from XmlSerializer; the string wrappers above carry these values.
        /// </summary>
        [XmlIgnore]
        public TimeSpan EndTime { get; set; }

        [XmlIgnore]
        public TimeSpan StartTime { get; set; }

        [XmlElement]
        public string Text { get; set; }

        #endregion Properties
    }
}
