/*
 * Describes one named, typed bundle of simulation modifiers and properties as read from an XML
 * data table. The Name and Type attributes arrive as plain strings and are stored as StaticString
 * through the XmlSerializable wrappers. The tag of each array element picks the concrete
 * descriptor subclass it is read into.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation
{
	public class SimulationDescriptor : Cyrotor.Unity.Framework.IDatatableElement
	{
		StaticString name;

		/// <summary>
		/// IsSerializable starts true, so an element without that attribute keeps true.
		/// </summary>
		public SimulationDescriptor()
		{
			this.IsSerializable = true;
		}

		[XmlAttribute]
		public bool IsSerializable
		{
			get;
			set;
		}

		/// <summary>
		/// The element tag decides which subclass is created, e.g. a
		/// CountSimulationModifierDescriptor element becomes a
		/// CountSimulationModifierDescriptors.CountSimulationModifierDescriptor object.
		/// </summary>
		[XmlArrayItem(ElementName = "SimulationModifierDescriptor", Type = typeof(SimulationModifierDescriptors.SingleSimulationModifierDescriptor))]
		[XmlArrayItem(ElementName = "BinarySimulationModifierDescriptor", Type = typeof(SimulationModifierDescriptors.BinarySimulationModifierDescriptor))]
		[XmlArrayItem(ElementName = "CountSimulationModifierDescriptor", Type = typeof(SimulationModifierDescriptors.CountSimulationModifierDescriptor))]
		[XmlArray("SimulationModifierDescriptors")]
		public SimulationModifierDescriptor[] SimulationModifierDescriptors
		{
			get;
			set;
		}

		[XmlIgnore]
		public StaticString Name
		{
			get { return this.name; }
			private set { this.name = value; }
		}

		[XmlArrayItem(ElementName = "SimulationProportionalPropertyDescriptor", Type = typeof(SimulationPropertyDescriptor_Proportional))]
		[XmlArray("SimulationPropertyDescriptors")]
		[XmlArrayItem(ElementName = "SimulationPropertyDescriptor", Type = typeof(SimulationPropertyDescriptor))]
		public SimulationPropertyDescriptor[] SimulationPropertyDescriptors
		{
			get;
			set;
		}

		[XmlIgnore]
		public StaticString Type
		{
			get;
			private set;
		}

		/// <summary>
		/// The serializer skips Name itself; this string attribute is its XML form and converts in
		/// both directions.
		/// </summary>
		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get
			{
				return this.Name == null ? null : this.Name.ToString();
			}
			set
			{
				this.Name = new StaticString(value);
			}
		}

		[XmlAttribute("Type")]
		public string XmlSerializableType
		{
			get
			{
				return this.Type == null ? null : this.Type.ToString();
			}
			set
			{
				this.Type = new StaticString(value);
			}
		}
	}
}
