/*
 * A prerequisite that holds when a SimulationPath, parsed from the element text, validates the
 * given object. Inverted flips the result.
 */
using Cyrotor.Path;
using Cyrotor.Unity.Simulation;
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation.Advanced
{
	public class PathPrerequisite : Prerequisite
	{
		#region Fields
		private SimulationPath simulationPath;
		#endregion

		#region Constructors
		public PathPrerequisite()
			: base()
		{ }

		public PathPrerequisite(string path, bool inverted, params string[] flags)
			: base(inverted, flags)
		{
			// Sets the path through the XML property, so constructor and deserialization both
			// parse it into a SimulationPath the same way.
			this.XmlSerializablePath = path;
		}
		#endregion

		#region Properties
		[XmlText]
		public string XmlSerializablePath
		{
			get
			{
				if (this.simulationPath == null)
				{
					// With no path set, an empty string is serialized instead of null.
					return string.Empty;
				}
				return this.simulationPath.ToString();
			}
			set
			{
				this.simulationPath = new SimulationPath(value);
			}
		} 
		#endregion

		#region Prerequisite members
		public override bool Check(SimulationObject simulationObject)
		{
			if (simulationObject == null)
			{
				throw new ArgumentNullException("simulationObject");
			}

			Diagnostics.Assert(this.simulationPath != null, "The simulationPath is null.");

			// The path is evaluated with CheckValidity semantics against the object itself. A
			// prerequisite built with the default constructor and never deserialized has no path,
			// so the assert above fires.
			bool result = this.simulationPath.IsSimulationObjectValid(simulationObject, PathNavigatorSemantic.CheckValidity);
			if (this.Inverted)
			{
				return !result;
			}

			return result;
		}

		public override bool Check(InterpreterContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// The context form only forwards the context's SimulationObject; registers are not
			// used here.
			return this.Check(context.SimulationObject);
		} 
		#endregion

		#region Object overrides
		public override string ToString()
		{
			return this.XmlSerializablePath;
		}
		#endregion
	}
}
