/*
 * Named, XML-loaded list of color references kept in a database. The string property serializes
 * Name. The indexer throws InvalidOperationException when no colors were loaded, and otherwise
 * uses normal array bounds.
 */
using System;
using System.Xml.Serialization;

using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Xml
{
	public class XmlColorPalette : IDatatableElement
	{
		#region Properties
		[XmlIgnore]
		public StaticString Name { get; set; }

		[XmlAttribute(AttributeName = "Name")]
		public string XmlSerializableName
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		[XmlElement(Type = typeof(XmlColorReference), ElementName = "ColorReference")]
		public XmlColorReference[] Colors { get; set; }

		public XmlColorReference this[int index]
		{
			get
			{
				if (this.Colors == null)
				{
					throw new InvalidOperationException();
				}
				return this.Colors[index];
			}
		}
		#endregion
	}
}
