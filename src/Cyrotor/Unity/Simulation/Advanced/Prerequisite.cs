/*
 * Abstract base for conditions checked on a SimulationObject, directly or through an
 * InterpreterContext. It keeps an Inverted switch that subclasses apply to their own result. It
 * also keeps a set of flags that serialize to and from one XML attribute. Subclasses supply both
 * Check overloads.
 */
using System;
using System.Runtime;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

using Cyrotor.Unity.AI.Decision;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.Simulation.Advanced
{
	/// <summary>
	/// A <see cref="Prerequisite"/> describes a condition that need to be satisfied before a <see cref="SimulationDescriptor"/> can impact the <see cref="SimulationObject"/> it is applied to
	/// A <see cref="Prerequisite"/> is checked when a <see cref="SimulationEffect"/> is executed on a <see cref="SimulationObject"/>. If the result of the checks is true, then the 
	/// <see cref="SimulationDescriptor"/> is applied to the <see cref="SimulationObject"/>
	/// </summary>
	public abstract class Prerequisite : IAIPrerequisite<InterpreterContext>
	{
		#region Constructors
		public Prerequisite()
		{
			this.Inverted = false;
		}

		/// <summary>
		/// A <see cref="Prerequisite"/> describes a condition that need to be satisfied before a <see cref="SimulationDescriptor"/> can impact the <see cref="SimulationObject"/> it is applied to
		/// A <see cref="Prerequisite"/> is checked when a <see cref="SimulationEffect"/> is executed on a <see cref="SimulationObject"/>. If the result of the checks is true, then the 
		/// <see cref="SimulationDescriptor"/> is applied to the <see cref="SimulationObject"/>
		/// </summary>
		/// <param name="inverted">True if the result of the checks should be inverted</param>
		/// <param name="flags">Optional flags</param>
		public Prerequisite(bool inverted, params string[] flags)
		{
			this.Inverted = inverted;
			// With the params form, calling with no flags gives an empty array. Flags stay null
			// only when null is passed explicitly.
			this.Flags = null;
			if (flags != null)
			{
				this.Flags = new StaticString[flags.Length];
				for (int i = 0; i < flags.Length; i++)
				{
					this.Flags[i] = (StaticString)flags[i];
				}
			}
		} 
		#endregion

		#region Properties
		[XmlIgnore]
		public StaticString[] Flags { get; set; }

		/// <summary>
		/// Inverted is set through the constructor or by deserialization; the setter is public
		/// because the XML serializer under Mono refuses a private one.
		/// </summary>
		[XmlAttribute]
		public bool Inverted { get; set; }

		[XmlAttribute("Flags")]
		public string XmlSerializableFlags
		{
			get
			{
				// Null and empty flag arrays both serialize as an empty string, which the setter
				// reads back as an empty array, not null.
				if (this.Flags == null || this.Flags.Length == 0)
				{
					return string.Empty;
				}
				if (this.Flags.Length == 1)
				{
					// A single flag is written as is, with no separator.
					return(string)this.Flags[0];
				}

				// Several flags are joined with the first entry of String.Separators between them,
				// for example three flags become "a", sep, "b", sep, "c" with no trailing
				// separator.
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < this.Flags.Length; i++)
				{
					stringBuilder.Append((string)this.Flags[i]);
					if (i < this.Flags.Length - 1)
					{
						stringBuilder.Append(String.Separators[0]);
					}
				}

				return stringBuilder.ToString();
			}
			set
			{
				// Splitting accepts any of the separators, so the setter reads more forms than the
				// getter writes.
				string[] values = string.IsNullOrEmpty(value) ? new string[0] : value.Split(String.Separators);
				this.Flags = new StaticString[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					this.Flags[i] = (StaticString)values[i];
				}
			}
		}
		#endregion

		#region Prerequisite members
		/// <summary>
		/// Check this <see cref="Prerequisite"/> on a <see cref="SimulationObject"/>
		/// </summary>
		/// <param name="simulationObject">Object that need to be checked</param>
		/// <returns>True if the simulation object complies to the condition</returns>
		public abstract bool Check(SimulationObject simulationObject);

		/// <summary>
		/// Check this <see cref="Prerequisite"/> on the <see cref="SimulationObject"/> of an <see cref="InterpreterContext"/>
		/// </summary>
		/// <returns>True if the simulation object complies to the condition</returns>
		public abstract bool Check(InterpreterContext context);
		#endregion
	}
}
