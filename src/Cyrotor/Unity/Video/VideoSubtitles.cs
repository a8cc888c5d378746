/*
 * XML root <Subtitles>, which holds every subtitle as a <Subtitle> element placed directly under
 * the root.
 */
#region Using Directives

using System.Xml.Serialization;


#endregion Using Directives

namespace Cyrotor.Unity.Video
{
    [XmlRoot("Subtitles")]
    public class VideoSubtitles
    {
        #region Properties

        [XmlElement("Subtitle")]
        public VideoSubtitle[] Subtitles { get; set; }

        #endregion Properties
    }
}
