/*
 * Traversal add-in that builds a GameObject for each XML game-object node with a Prefab path and
 * hands it back through the ref parameter, so nested nodes are created under it. The interpreter
 * evaluates the path first. PreHook handlers may then rewrite it and Hook handlers may supply the
 * object, each list stopping at the first handler that returns true. Otherwise the asset is loaded
 * from Resources and, depending on GlobalPolicy, cloned or used as is, after which every PostHook
 * handler runs.
 */
namespace Cyrotor.Unity.View.Mapping.AddIns
{
	using System;
	using System.Collections.Generic;
	using Cyrotor.Unity.View.Mapping.Xml;
	using Cyrotor.Unity.View.Mapping.Xml.Advanced;
	using UnityEngine;

	public class GameObjectAddIn : SimulationObjectTraversal.AddIn
	{
		public delegate bool HookDelegate(string path, ref GameObject gameObject);

		public delegate bool PostHookDelegate(string path, GameObject gameObject, string name, bool instanciated);

		public delegate bool PreHookDelegate(ref string path);

		public enum Policy
		{
			Instanciate,
			Prefab
		}

		/// <summary>
		/// Static and shared by every add-in; under Prefab the loaded asset itself is handed out
		/// and is neither renamed nor parented.
		/// </summary>
		public static GameObjectAddIn.Policy GlobalPolicy = GameObjectAddIn.Policy.Instanciate;

		public static event HookDelegate Hook;

		public static event PostHookDelegate PostHook;

		public static event PreHookDelegate PreHook;

		private GameObject root;

		/// <summary>
		/// The object each open node was entered under; nested nodes share this one add-in.
		/// </summary>
		private Stack<GameObject> roots = new Stack<GameObject>();

		private GameObject gameObject;

		public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
		{
			// The incoming object is pushed so OnLeave can restore it once the node's children are
			// done.
			root = gameObject;
			this.roots.Push(root);
			string objectName = (string.IsNullOrEmpty(node.Name) ? "GameObject" : traversal.InterpreterContext.Evaluate(node.Name).ToString());

			this.gameObject = null;
			if (node is XmlGameObjectNode)
			{
				XmlGameObjectNode gameObjectNode = node as XmlGameObjectNode;
				if (string.IsNullOrEmpty(gameObjectNode.Prefab) == false)
				{
					string path = traversal.InterpreterContext.Evaluate(gameObjectNode.Prefab).ToString();

					if (GameObjectAddIn.PreHook != null)
					{
						foreach (PreHookDelegate method in GameObjectAddIn.PreHook.GetInvocationList())
						{
							if (method(ref path))
							{
								break;
							}
						}
					}
					if (GameObjectAddIn.Hook != null)
					{
						foreach (HookDelegate method in GameObjectAddIn.Hook.GetInvocationList())
						{
							if (method(path, ref this.gameObject))
							{
								break;
							}
						}
					}

					if (this.gameObject == null)
					{
						var instance = Resources.Load(path);
						if (instance != null)
						{
							if (GameObjectAddIn.GlobalPolicy == GameObjectAddIn.Policy.Instanciate)
							{
								this.gameObject = UnityEngine.Object.Instantiate(instance) as GameObject;
							}
							else
							{
								this.gameObject = instance as GameObject;
							}

							if (GameObjectAddIn.PostHook != null)
							{
								foreach (PostHookDelegate method in GameObjectAddIn.PostHook.GetInvocationList())
								{
									method(path, this.gameObject, objectName, GlobalPolicy == Policy.Instanciate);
								}
							}
						}
					}

					if (this.gameObject != null && GameObjectAddIn.GlobalPolicy == GameObjectAddIn.Policy.Instanciate)
					{
						if (string.IsNullOrEmpty(node.Name) == false)
						{
							this.gameObject.name = objectName;
						}
					}
				}
			}

			// Only under Instanciate is the object parented under the incoming one, with local
			// position, rotation and scale reset, replacing the prefab root's own transform
			// values.
			if (this.gameObject != null && GameObjectAddIn.GlobalPolicy == GameObjectAddIn.Policy.Instanciate && this.root != null)
			{
				this.gameObject.transform.parent = this.root.transform;
				this.gameObject.transform.localPosition = Vector3.zero;
				this.gameObject.transform.localRotation = Quaternion.identity;
				this.gameObject.transform.localScale = Vector3.one;
			}

			// Nodes that create nothing pass null on, including non-game-object nodes and nodes
			// without a Prefab.
			gameObject = this.gameObject;
		}

		public override void OnLeave(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
		{
			// Pops in the reverse order of the OnEnter calls; a null entry leaves the ref
			// untouched.
			GameObject parent = this.roots.Pop();
			if (parent != null)
			{
				gameObject = parent;
			}
		}
	}
}
