/*
 * An XML-serializable tooltip description used as a datatable element keyed by its TooltipClass.
 * The class is read and written as a plain string attribute and converted to and from
 * StaticString, while the StaticString property itself is left out of serialization.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    public class GuiTooltipDescription : IDatatableElement
    {
        public Offset AnchorOffset { get; set; }

        [XmlIgnore]
        public StaticString Name
        {
            get
            {
                return this.TooltipClass;
            }
        }

        public Offset FreeOffset { get; set; }

        [XmlElement(Type = typeof(GuiPanelFeatureDescription), ElementName = "PanelFeatureDescription")]
        public GuiPanelFeatureDescription[] PanelFeaturesDescriptions { get; set; }

        [XmlAttribute]
        public float Priority { get; set; }

        [XmlIgnore]
        public StaticString TooltipClass { get; private set; }

        [XmlAttribute]
        public string TooltipPrefab { get; set; }

        /// <summary>
        /// The value is cast in both directions, and Name returns the same value, so setting this
        /// attribute also changes the element's key.
        /// </summary>
        [XmlAttribute("TooltipClass")]
        public string XmlSerializableTooltipClass
        {
            get
            {
                return (string)this.TooltipClass;
            }
            set
            {
                this.TooltipClass = (StaticString)value;
            }
        }

        /// <summary>
        /// X and Y read from attributes; this type is used for both AnchorOffset and FreeOffset.
        /// </summary>
        public class Offset
        {
            [XmlAttribute]
            public float X { get; set; }

            [XmlAttribute]
            public float Y { get; set; }
        }
    }
}
