/*
 * An XML-serializable description that pairs a Prefab attribute with any child elements, gathered
 * into Data for a feature panel.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor;
    using System.Xml;
    using System.Xml.Serialization;

    public class GuiPanelFeatureDescription
    {
        [XmlAttribute]
        public string Prefab { get; set; }

        [XmlAnyElement]
        public XmlElement[] Data { get; set; }
    }
}
