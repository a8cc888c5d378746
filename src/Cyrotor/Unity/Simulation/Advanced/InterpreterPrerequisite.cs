/*
 * A prerequisite written as an interpreter formula, read from the element text, for example
 * "$Property(Population) ge 3". The formula is turned into reverse polish notation on first use;
 * Check executes it over an InterpreterContext and Inverted flips the result.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation.Advanced
{
	public class InterpreterPrerequisite : Prerequisite
	{
		#region Fields
		private string formula;

		private object[] rpn;
		#endregion

		#region Properties
		[XmlText]
		public string XmlSerializableFormula
		{
			get
			{
				return this.formula;
			}
			set
			{
				this.formula = value;
				this.rpn = null;
			}
		}
		#endregion

		#region Prerequisite members
		public override bool Check(SimulationObject simulationObject)
		{
			using (InterpreterContext.InterpreterSession session = new InterpreterContext.InterpreterSession(simulationObject))
			{
				return this.Check(session.Context);
			}
		}

		public override bool Check(InterpreterContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (this.rpn == null)
			{
				this.rpn = Interpreter.InfixTransform(this.formula);
			}

			bool result = (bool)Convert.ChangeType(Interpreter.Execute(this.rpn, context), typeof(bool));
			return this.Inverted ? !result : result;
		}
		#endregion

		#region Object overrides
		public override string ToString()
		{
			return this.formula;
		}
		#endregion
	}
}
