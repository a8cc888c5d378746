/*
 * Multiplies the GameObject's current local scale by a Transform node's UniformScale, so nested
 * Transform nodes compound; other node types are ignored.
 */
using Cyrotor.Unity.View.Mapping.Xml;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using UnityEngine;

namespace Cyrotor.Unity.View.Mapping.AddIns
{
	public class GameObjectTransformAddIn : SimulationObjectTraversal.AddIn
	{
		public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
		{
			if (node is XmlGameObjectTransformNode)
			{
				XmlGameObjectTransformNode xmlGameObjectTransformNode = node as XmlGameObjectTransformNode;
				gameObject.transform.localScale *= xmlGameObjectTransformNode.UniformScale;
			}
		}
	}
}
