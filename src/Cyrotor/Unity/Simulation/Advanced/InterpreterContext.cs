/*
 * Evaluates interpreter tokens against a set of named registers and hands out pooled contexts
 * bound to one SimulationObject each. Evaluate first looks the whole token up in the registers,
 * then resolves each escape sequence the Interpreter finds: either as a Function evaluated with
 * this context, or as a Variable read from the registers. A shared static pool hands out contexts
 * through InterpreterSession. A session claims a free context on construction and, on Dispose,
 * clears its registers and marks it free again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Cyrotor.Unity.AI.Decision;
using Cyrotor.Unity.Simulation;

namespace Cyrotor.Unity.Simulation.Advanced
{
	public class InterpreterContext : IDecisionMakerContext
	{
		#region Fields
		/// <summary>
		/// Neither Clear nor the pool reset touches this stack, so its contents stay with the
		/// pooled context.
		/// </summary>
		public Stack<object> Stack = new Stack<object>();
		private Dictionary<StaticString, object> registers = new Dictionary<StaticString, object>();
		#endregion

		#region Constructors
		public InterpreterContext(SimulationObject simulationObject)
		{
			this.SimulationObject = simulationObject;
		}

		/// <summary>
		/// Pool shared by all sessions and guarded by locking the list itself. An entry counts as
		/// free while its SimulationObject is null.
		/// </summary>
		private static List<InterpreterContext> simulationPathContexts = new List<InterpreterContext>(); 
		#endregion

		#region Finalizers
		~InterpreterContext()
		{ }
		#endregion

		#region Properties
		public SimulationObject SimulationObject { get; set; }
		#endregion

		#region Public Methods
		public void Clear()
		{
			this.registers.Clear();
		}

		public bool Contains(string key)
		{
			return this.registers.ContainsKey((StaticString)key);
		}

		public object Evaluate(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return token;
			}

			object value = false;
			// A token that exactly matches a register name returns the stored object without any
			// escape parsing.
			if (this.registers.TryGetValue((StaticString)token, out value))
			{
				return value;
			}

			int start = 0;
			int end = 0;
			// Each pass parses the next escape sequence at or after start. After a replacement,
			// end is reset to 0, so the next scan restarts at the beginning of the rewritten
			// token. An unresolved sequence is stepped over by continuing from its end.
			for (; Interpreter.HasEscapeSequence(token, start); start = end)
			{
				object item = this.FindEscapeSequence(token, ref start, ref end);
				object result = null;
				if (item is Interpreter.Function)
				{
					Interpreter.Function function = item as Interpreter.Function;
					result = function.Evaluate(this);
				}
				else if (item is Interpreter.Variable)
				{
					Interpreter.Variable variable = item as Interpreter.Variable;
					if (this.registers.ContainsKey((StaticString)variable.Key))
					{
						result = this.registers[(StaticString)variable.Key];
					}
				}

				// The token was one escape sequence and nothing else, so the typed result, such as
				// a number from a Function, is returned rather than text. An unresolved Variable
				// yields false.
				if (end >= token.Length && start == 0)
				{
					if (result == null)
					{
						return false;
					}
					else
					{
						return result;
					}
				}

				if (result != null)
				{
					string escapeSequence = token.Substring(start, end - start);
					string replacement = result.ToString();
					// Replace substitutes every occurrence of this sequence in the token, not only
					// the one just parsed.
					token = token.Replace(escapeSequence, replacement);
					end = 0;
				}
			}

			return token;
		}

		/// <summary>
		/// The default applies only when Evaluate returns null, that is for a null token or a
		/// register holding null.
		/// </summary>
		public object Evaluate(string token, object defaultValue)
		{
			object value = this.Evaluate(token);
			if (value != null)
			{
				return value;
			}
			return defaultValue;
		}

		public object Get(string key)
		{
			// The dictionary indexer throws KeyNotFoundException when the key is not registered,
			// so check with Contains first.
			return this.registers[(StaticString)key];
		}

		/// <summary>
		/// Adds the name, or overwrites the existing value, so registering a name twice keeps only
		/// the last value.
		/// </summary>
		public void Register(string name, object value)
		{
			if (this.registers.ContainsKey((StaticString)name) == false)
			{
				this.registers.Add((StaticString)name, value);
			}
			else
			{
				this.registers[(StaticString)name] = value;
			}
		}

		public void Unregister(string name)
		{
			if (this.registers.ContainsKey((StaticString)name))
			{
				this.registers.Remove((StaticString)name);
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Reuses the first free pooled context, or creates and adds one when none is free. Setting
		/// SimulationObject inside the lock claims it.
		/// </summary>
		private static InterpreterContext GetInterpreterContext(SimulationObject simObject)
		{
			InterpreterContext result = null;
			lock (simulationPathContexts)
			{
				for (int i = 0; i < simulationPathContexts.Count; i++)
				{
					if (simulationPathContexts[i].SimulationObject == null)
					{
						result = simulationPathContexts[i];
						break;
					}
				}

				if (result == null)
				{
					result = new InterpreterContext(simObject);
					simulationPathContexts.Add(result);
				}

				result.SimulationObject = simObject;
			}

			return result;
		}

		/// <summary>
		/// Runs under the same lock as GetInterpreterContext, so a context cannot be claimed while
		/// it is being cleared.
		/// </summary>
		private static void ResetInterpreterContext(InterpreterContext context)
		{
			lock (simulationPathContexts)
			{
				context.Clear();
				context.SimulationObject = null;
			}
		}

		/// <summary>
		/// Finds the first escape sequence in the expression, starting at the given index. This escape sequence needs to be parsed before the whole expression is evaluated.
		/// The part between the indexes start and end is the escape sequence.
		/// </summary>
		/// <param name="expression">The string of the expression</param>
		/// <param name="start">The start index of the escape sequence in the expression</param>
		/// <param name="end">The end index of the escape sequence in the expression</param>
		private object FindEscapeSequence(string expression, ref int start, ref int end)
		{
			// The start index is moved onto the next "$". ParseEscapeSequence then advances end
			// past the sequence it parses.
			start = expression.IndexOf("$", start);
			end = start;
			return Interpreter.ParseEscapeSequence(expression, ref end);
		} 
		#endregion

		#region Embedded Types
		/// <summary>
		/// Meant for a using block: the constructor claims a pooled context, and Dispose returns it
		/// once. A second Dispose does nothing because the field is already null.
		/// </summary>
		public struct InterpreterSession : IDisposable
		{
			#region Fields
			private InterpreterContext context;
			#endregion

			#region Constructors
			public InterpreterSession(SimulationObject simObject)
			{
				this.context = InterpreterContext.GetInterpreterContext(simObject);
			}
			#endregion

			#region Properties
			public InterpreterContext Context
			{
				get { return this.context; }
			}
			#endregion

			#region IDisposable Members
			public void Dispose()
			{
				if (this.context != null)
				{
					InterpreterContext.ResetInterpreterContext(this.Context);
					this.context = null;
				}
			}
			#endregion
		} 
		#endregion
	}
}
