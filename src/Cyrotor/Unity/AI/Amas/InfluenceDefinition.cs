/*
 * Abstract XML-mapped base shared by all influence definitions.
 */
#region Using
using System.Xml.Serialization;

#endregion
namespace Cyrotor.Unity.AI.Amas
{
	/// <summary>
	/// When an influence is not a simulation influence definition
	/// </summary>
	public abstract class InfluenceDefinition
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected InfluenceDefinition()
		{
		}

		#endregion Constructor

		#region Properties
		/// <summary>
		/// Compared with agent definition names in each group the path reaches, to pick the origin
		/// agent.
		/// </summary>
		[XmlIgnore]
		public StaticString OriginAgentReference { get; private set;}

		[XmlAttribute]
		public string AssemblyQualifiedName { get; set; }

		/// <summary>
		/// When true, AgentGroup skips the destination agent's own group as a source of origins.
		/// </summary>
		[XmlAttribute]
		public bool DifferentAgentGroup { get; set; }

		/// <summary>
		/// Traversed from the loading group by AgentGroup.Load; null is treated as empty.
		/// </summary>
		[XmlAttribute]
		public string Path { get; set; }

		#endregion Properties

		#region XML Serialization Helpers
		[XmlAttribute("OriginAgentReference")]
		public string SerializableOriginAgentReference
		{
			get { return this.OriginAgentReference; }
			set { this.OriginAgentReference = value; }
		}
		#endregion
	}
}
