/*
 * XML-mapped pairing of an agent reference with an agent group path, where the path text is turned
 * into an AgentGroupPath as it is deserialized.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
    public class AgentGroupPathDefinition
    {
        private string initialPath;

        public AgentGroupPathDefinition()
        {
        }

        [XmlIgnore]
        public StaticString AgentReference { get; private set; }

        [XmlIgnore]
        public AgentGroupPath Path { get; private set; }

        [XmlAttribute("AgentReference")]
        public string SerializableAgentReference
        {
            get { return this.AgentReference; }
            set { this.AgentReference = value; }
        }

        [XmlText]
        public string SerializablePath
        {
            get { return this.initialPath; }
            set
            {
                // The raw text is kept for serialization. Null or empty text still produces a path
                // built from the empty string, so Path is non-null once this setter has run.
                this.initialPath = value;
				if (string.IsNullOrEmpty(value))
				{
					this.Path = new AgentGroupPath(string.Empty);
				}
				else
				{
					this.Path = new AgentGroupPath(value);
				}
            }
        }
	}
}
