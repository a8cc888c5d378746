/*
 * Applies or withdraws a set of simulation descriptors on an object depending on its
 * prerequisites. Execute checks every prerequisite, then either adds the referenced descriptors,
 * keeping one per descriptor type, or removes every descriptor of those types. The descriptor
 * array is resolved lazily from the XML references and cached in a field.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation.Advanced
{
	/// <summary>
	/// A <see cref="SimulationEffect"/> describes an action that can be performed on a <see cref="SimulationObject"/> that has a defined set of <see cref="Prerequisite"/>
	/// </summary>
	public class SimulationEffect
	{
		#region Fields
		/// <summary>
		/// Cache filled by GetSimulationDescriptorsFromXmlReferences through the ref argument on
		/// first access of Descriptors.
		/// </summary>
		private SimulationDescriptor[] descriptors;
		#endregion

		#region Constructors
		public SimulationEffect()
		{
			this.Prerequisites = null; 
			this.SimulationDescriptorReferences = null;
		}
		#endregion

		#region Properties
		[XmlIgnore]
		public SimulationDescriptor[] Descriptors
		{
			get
			{
				return SimulationDescriptorReference.GetSimulationDescriptorsFromXmlReferences(this.SimulationDescriptorReferences, ref this.descriptors);
			}
		}

		/// <summary>
		/// The element name picks which Prerequisite subclass XML deserialization builds for each
		/// entry.
		/// </summary>
		[XmlElement(Type = typeof(PathPrerequisite), ElementName = "PathPrerequisite")]
		[XmlElement(Type = typeof(InterpreterPrerequisite), ElementName = "InterpreterPrerequisite")]
		public Prerequisite[] Prerequisites { get; set; }

		[XmlElement(Type = typeof(SimulationDescriptorReference), ElementName = "SimulationDescriptorReference")]
		public SimulationDescriptorReference[] SimulationDescriptorReferences { get; set; }
		#endregion

		#region Methods
		public void Execute(SimulationObject simulationObject)
		{
			// All prerequisites are checked with a non-short-circuit AND, so every Check runs even
			// after one fails. With no prerequisites the effect always applies.
			bool prerequisitePass = true;
			if (this.Prerequisites != null)
			{
				for (int i = 0; i < this.Prerequisites.Length; i++)
				{
					prerequisitePass &= this.Prerequisites[i].Check(simulationObject);
				}
			}

			if (prerequisitePass)
			{
				this.ApplyEffects(simulationObject);
			}
			else
			{
				this.RemoveEffects(simulationObject);
			}
		}

		private void ApplyEffects(SimulationObject simulationObject)
		{
			if (this.Descriptors == null)
			{
				return;
			}

			for (int i = 0; i < this.Descriptors.Length; i++)
			{
				SimulationDescriptor simulationDescriptor = this.Descriptors[i];
				if (simulationDescriptor == null)
				{
					continue;
				}

				// Only one descriptor per type is kept. If the object already holds a descriptor
				// of this type with the same name, nothing changes. A different one is removed
				// before adding, so re-executing a passing effect leaves the object as it was.
				SimulationDescriptor descriptor = simulationObject.GetDescriptorFromType(simulationDescriptor.Type);
				if (descriptor != null && descriptor.Name == simulationDescriptor.Name)
				{
					continue;
				}

				if (descriptor != null)
				{
					simulationObject.RemoveDescriptorsByType(simulationDescriptor.Type);
				}

				simulationObject.AddDescriptor(simulationDescriptor);
			}
		}

		private void RemoveEffects(SimulationObject simulationObject)
		{
			if (this.Descriptors == null)
			{
				return;
			}

			for (int i = 0; i < this.Descriptors.Length; i++)
			{
				SimulationDescriptor simulationDescriptor = this.Descriptors[i];
				if (simulationDescriptor == null)
				{
					continue;
				}

				// Removal goes by type, not name, so it also strips a descriptor of the same type
				// that another source added.
				simulationObject.RemoveDescriptorsByType(simulationDescriptor.Type);
			}
		}

		#endregion
	}
}
