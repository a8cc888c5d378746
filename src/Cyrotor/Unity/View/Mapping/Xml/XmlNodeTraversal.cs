/*
 * Base for depth-first walks over XmlNode trees: a node that passes its condition check gets an
 * OnEnter call, then its children, then an OnLeave call, with handlers found by reflection from
 * the node's Type.
 */
using System;
using System.Reflection;

namespace Cyrotor.Unity.View.Mapping.Xml
{
	public abstract class XmlNodeTraversal
	{
		public XmlNodeTraversal()
		{
		}

		public virtual void Reset()
		{
		}

		/// <summary>
		/// Both public entry points reset state first; a null root or array does nothing after the
		/// reset.
		/// </summary>
		public void Traverse(XmlNode node)
		{
			this.Reset();
			if (node == null)
			{
				return;
			}
			this.Traverse(ref node);
		}

		public void Traverse(XmlNode[] nodes)
		{
			this.Reset();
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

		protected virtual bool Evaluate(XmlNode node)
		{
			return true;
		}

		protected virtual void Reflect(string method, params object[] parameters)
		{
			// Matching ignores case and includes private methods, so a handler need not be public.
			BindingFlags bindingFlags = BindingFlags.Default;
			bindingFlags |= BindingFlags.Public;
			bindingFlags |= BindingFlags.Instance;
			bindingFlags |= BindingFlags.NonPublic;
			bindingFlags |= BindingFlags.InvokeMethod;
			bindingFlags |= BindingFlags.IgnoreCase;
			this.Reflect(method, bindingFlags, parameters);
		}

		/// <summary>
		/// A missing method is ignored. Exceptions thrown by the handler arrive wrapped in
		/// TargetInvocationException and are rethrown; other invoke failures, such as a parameter
		/// mismatch, are swallowed.
		/// </summary>
		protected virtual void Reflect(string method, BindingFlags flags, params object[] parameters)
		{
			MethodInfo method2 = base.GetType().GetMethod(method, flags);
			if (method2 != null)
			{
				try
				{
					method2.Invoke(this, parameters);
				}
				catch (TargetInvocationException)
				{
					throw;
				}
				catch
				{
				}
			}
		}

		protected virtual void Traverse(ref XmlNode node)
		{
			if (!string.IsNullOrEmpty(node.Condition) && !this.Evaluate(node))
			{
				return;
			}
			if (!string.IsNullOrEmpty(node.Type))
			{
				this.Reflect("OnEnter" + node.Type, new object[]
				{
					node
				});
			}
			if (node.Nodes != null)
			{
				XmlNode[] nodes = node.Nodes;
				for (int i = 0; i < nodes.Length; i++)
				{
					XmlNode node2 = nodes[i];
					if (node2 != null)
					{
						this.Traverse(ref node2);
					}
				}
			}
			if (!string.IsNullOrEmpty(node.Type))
			{
				this.Reflect("OnLeave" + node.Type, new object[]
				{
					node
				});
			}
		}
	}
}
