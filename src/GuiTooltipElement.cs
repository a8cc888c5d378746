/*
 * XML-serializable tooltip element with two boolean attributes and an optional override string.
 */
using System.Xml.Serialization;

public class GuiTooltipElement
{
    [XmlAttribute]
    public bool Percent { get; set; }

    [XmlAttribute]
    public bool Ignore { get; set; }

    public string EffectOverride { get; set; }
}
