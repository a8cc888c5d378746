/*
 * Same definition under the LayeredMusic XML root and type names, with no added members.
 */
using System.Xml.Serialization;
using Cyrotor;

namespace Cyrotor.Unity.Audio
{
    [XmlRoot("LayeredMusic"), XmlType("LayeredMusic")]
    public class LayeredMusicDefinition : LayeredEventDefinition
    {
    }
}
