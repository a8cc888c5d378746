using System;
using Cyrotor.Unity.Simulation.Advanced;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml
{
	[XmlRoot("Node"), XmlType("Node")]
	public class XmlNode
	{
		private object[] infixTransformedCondition;

		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlAttribute("Type")]
		public string Type { get; set; }

		[XmlIgnore]
		public object[] InfixTransformedCondition
		{
			get
			{
				if (this.infixTransformedCondition == null && !string.IsNullOrEmpty(this.Condition))
				{
					this.Compile();
				}
				return this.infixTransformedCondition;
			}
			internal set
			{
				this.infixTransformedCondition = value;
			}
		}

		[XmlAttribute("Condition")]
		public string Condition { get; set; }

		[XmlElement(Type = typeof(Cyrotor.Unity.View.Mapping.Xml.Advanced.XmlVariationNode), ElementName = "Variation"), XmlElement(Type = typeof(Cyrotor.Unity.View.Mapping.Xml.Advanced.XmlGameObjectTransformNode), ElementName = "Transform"), XmlElement(Type = typeof(Cyrotor.Unity.View.Mapping.Xml.Advanced.XmlFallbackNode), ElementName = "Fallback"), XmlElement(Type = typeof(Cyrotor.Unity.View.Mapping.Xml.Advanced.XmlGameObjectNode), ElementName = "GameObject"), XmlElement(Type = typeof(Cyrotor.Unity.View.Mapping.Xml.Advanced.XmlGameObjectMaterialNode), ElementName = "Material"), XmlElement(Type = typeof(XmlNode), ElementName = "Node")]
		public XmlNode[] Nodes { get; set; }

		internal virtual void OnPostDeserialize()
		{
			if (!string.IsNullOrEmpty(this.Condition))
			{
			}
			if (this.Nodes != null)
			{
				XmlNode[] nodes = this.Nodes;
				for (int i = 0; i < nodes.Length; i++)
				{
					XmlNode xmlNode = nodes[i];
					xmlNode.OnPostDeserialize();
				}
			}
		}

		private void Compile()
		{
			try
			{
				this.infixTransformedCondition = Interpreter.InfixTransform(this.Condition);
			}
			catch
			{
			}
			finally
			{
				if (this.infixTransformedCondition == null)
				{
					this.infixTransformedCondition = new object[0];
				}
			}
		}
	}
}
