/*
 * Root of a named mapping as read by XmlSerializer: the Name attribute is stored as a
 * StaticString, and OnPostDeserialize is passed to each top-level node, which forwards it to its
 * own children.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml
{
	public class XmlMapping : IDatatableElement
	{
		[XmlIgnore]
		public StaticString Name { get; private set; }

		/// <summary>
		/// Top-level elements may only be Variation, Fallback, Node or GameObject.
		/// </summary>
		[XmlElement(Type = typeof(XmlVariationNode), ElementName = "Variation"), XmlElement(Type = typeof(XmlFallbackNode), ElementName = "Fallback"), XmlElement(Type = typeof(XmlNode), ElementName = "Node"), XmlElement(Type = typeof(XmlGameObjectNode), ElementName = "GameObject")]
		public XmlNode[] Nodes { get; set; }

		[XmlAttribute("Name")]
		public string SerializableName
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

		internal void OnPostDeserialize()
		{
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
	}
}
