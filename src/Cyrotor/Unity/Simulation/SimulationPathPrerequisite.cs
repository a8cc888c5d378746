/*
 * Holds a path string read from an XML Path attribute.
 */
namespace Cyrotor.Unity.Simulation
{
    using System.Xml.Serialization;

    public struct SimulationPathPrerequisite
    {
        [XmlAttribute("Path")]
        public string Path { get; set; }
    }
}
