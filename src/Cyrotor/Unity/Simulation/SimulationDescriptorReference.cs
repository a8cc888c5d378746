/*
 * A name-only reference to a SimulationDescriptor, resolved against the SimulationDescriptor
 * database when needed. Callers keep their own cache field and pass it by ref, so a successful
 * lookup runs once. The implicit conversions let a reference stand wherever a StaticString or
 * string name is expected, including as the database key.
 */
using Cyrotor.Unity.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation
{
	public struct SimulationDescriptorReference
	{
		public SimulationDescriptorReference(string reference)
		{
			this.Name = reference;
		}

		[XmlIgnore]
		public StaticString Name
		{
			get;
			private set;
		}

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get
			{
				return this.Name;
			}
			set
			{
				this.Name = value;
			}
		}

		/// <summary>
		/// Any non-null cache is returned as is, even an empty one. Missing names are skipped with
		/// a warning, so three references with one missing give a two-element array. If the
		/// database is absent, an empty array is cached with no warning, and later calls keep
		/// returning it.
		/// </summary>
		public static SimulationDescriptor[] GetSimulationDescriptorsFromXmlReferences(SimulationDescriptorReference[] simulationDescriptorReferences, ref SimulationDescriptor[] cache)
		{
			if (cache != null)
				return cache;

			if (simulationDescriptorReferences == null)
			{
				cache = new SimulationDescriptor[0];
				return cache;
			}

			List<SimulationDescriptor> simulationDescriptors = new List<SimulationDescriptor>();
			IDatabase<SimulationDescriptor> database = Databases.GetDatabase<SimulationDescriptor>(false);
			if (database != null)
			{
				for (int i = 0; i < simulationDescriptorReferences.Length; i++)
				{
					SimulationDescriptor simulationDescriptor;
					if (database.TryGetValue(simulationDescriptorReferences[i], out simulationDescriptor))
					{
						simulationDescriptors.Add(simulationDescriptor);
					}
					else
						Diagnostics.LogWarning("Can't find the element '{0}' in database of simulation descriptors.", simulationDescriptorReferences[i]);
				}
			}
			cache = simulationDescriptors.ToArray();
			return cache;
		}

		/// <summary>
		/// Unlike the array version, a failed lookup leaves the cache null, so the next call
		/// searches again and warns again. An absent database logs an error and returns null
		/// without touching the cache.
		/// </summary>
		public static SimulationDescriptor GetSimulationDescriptorFromXmlReference(SimulationDescriptorReference simulationDescriptorReference, ref SimulationDescriptor cache)
		{
			if (cache != null)
				return cache;

			IDatabase<SimulationDescriptor> database = Databases.GetDatabase<SimulationDescriptor>(false);
			if (database == null)
			{
				Diagnostics.LogError("Can't retrieve SimulationDescriptor database.");
				return null;
			}

			SimulationDescriptor simulationDescriptor;
			if (database.TryGetValue(simulationDescriptorReference, out simulationDescriptor))
				cache = simulationDescriptor;
			else
			{
				cache = null;
				Diagnostics.LogWarning("Can't find the element '{0}' in database of simulation descriptors.", simulationDescriptorReference);
			}

			return cache;
		}

		public override string ToString()
		{
			if (StaticString.IsNullOrEmpty(this.Name))
				return string.Empty;

			return this.Name.ToString();
		}

		// Static conversions

		public static implicit operator StaticString(SimulationDescriptorReference reference)
		{
			return reference.Name;
		}

		public static implicit operator string(SimulationDescriptorReference reference)
		{
			if (StaticString.IsNullOrEmpty(reference.Name))
				return string.Empty;

			return reference.Name.ToString();
		}
	}
}
