/*
 * Walks a mapping node tree for a simulation object. Node conditions are run by the interpreter
 * against a shared InterpreterContext, and each typed node goes to a registered add-in, or by
 * reflection to an OnEnter/OnLeave method named after its type. The current GameObject sits in a
 * field passed by ref to add-ins, so they can create or replace it, and it decides which subtrees
 * run.
 */
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Unity.View.Mapping.AddIns;
using Cyrotor.Unity.View.Mapping.Xml;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Unity.View.Mapping
{
	public class SimulationObjectTraversal : XmlNodeTraversal, ISimulationObjectTraversal
	{
		public abstract class AddIn
		{
			protected AddIn()
			{
			}

			public virtual void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
			{
			}

			public virtual void OnLeave(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
			{
			}
		}

		private GameObject gameObject;
		
		private InterpreterContext context;

		private Dictionary<string, AddIn> addins = new Dictionary<string, AddIn>();

		/// <summary>
		/// Keys match node Type strings; a type not listed here goes through reflection instead.
		/// </summary>
		public SimulationObjectTraversal()
		{
			this.addins.Add("GameObject", new GameObjectAddIn());
			this.addins.Add("Material", new GameObjectMaterialAddIn());
			this.addins.Add("Transform", new GameObjectTransformAddIn());
			this.addins.Add("Variation", new VariationAddIn());
		}

		public SimulationObject SimulationObject { get; set; }

		public InterpreterContext InterpreterContext
		{
			get
			{
				return this.context;
			}
		}

		public GameObject GameObject
		{
			get
			{
				return this.gameObject;
			}
		}

		/// <summary>
		/// Builds a fresh context from SimulationObject, so that property must be set before a
		/// traversal starts.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.gameObject = null;
			this.context = new InterpreterContext(this.SimulationObject);
		}

		public void Reset(InterpreterContext context)
		{
			this.Reset();
			if (context != null)
			{
				this.context = context;
			}
		}

		public void Traverse(XmlNode[] nodes, InterpreterContext context)
		{
			this.Reset(context);
			if (nodes == null)
			{
				return;
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				if (nodes[i] != null)
				{
					this.Traverse(ref nodes[i]);
				}
			}
		}

		/// <summary>
		/// A node whose compiled condition is null evaluates to false; otherwise the interpreter's
		/// result is converted to bool.
		/// </summary>
		protected override bool Evaluate(XmlNode node)
		{
			object[] infixTransformedCondition = node.InfixTransformedCondition;
			if (infixTransformedCondition != null)
			{
				object result = Interpreter.Execute(infixTransformedCondition, this.context);
				return (bool)Convert.ChangeType(result, typeof(bool));
			}
			return false;
		}

		protected override void Traverse(ref XmlNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException();
			}
			// A Fallback node is skipped once any earlier node has produced a GameObject.
			if (node is XmlFallbackNode && this.gameObject != null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(node.Condition) && !this.Evaluate(node))
			{
				return;
			}
			if (!string.IsNullOrEmpty(node.Type))
			{
				AddIn addIn;
				this.addins.TryGetValue(node.Type, out addIn);
				if (addIn != null)
				{
					addIn.OnEnter(node, ref this.gameObject, this);
				}
				else
				{
					this.Reflect("OnEnter" + node.Type, new object[]
					{
						node
					});
				}
                // Children of a typed node run only once a GameObject exists, except under a
                // Fallback node, which runs them without one; OnLeave runs either way.
                if (this.gameObject != null || node is XmlFallbackNode)
				{
					if (node.Nodes != null)
					{
						for (int i = 0; i < node.Nodes.Length; i++)
						{
							this.Traverse(ref node.Nodes[i]);
						}
					}
				}
				if (addIn != null)
				{
					addIn.OnLeave(node, ref this.gameObject, this);
				}
				else
				{
					this.Reflect("OnLeave" + node.Type, new object[]
					{
						node
					});
				}
			}
			else if (node.Nodes != null)
			{
				// Untyped nodes only group: their children run regardless of the GameObject, and a
				// null child reaches the null check above and throws.
				for (int j = 0; j < node.Nodes.Length; j++)
				{
					this.Traverse(ref node.Nodes[j]);
				}
			}
		}
	}
}
