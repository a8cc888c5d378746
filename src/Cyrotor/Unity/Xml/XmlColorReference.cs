/*
 * Named XML color entry with tags; converting to a Unity Color divides each byte channel by 255,
 * so 255 becomes 1.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Xml
{
	public class XmlColorReference : XmlNamedReference
	{
		#region Properties
		[XmlElement(Type = typeof(XmlColor), ElementName = "Color")]
		public XmlColor Color { get; set; }

		[XmlElement]
		public Tags Tags { get; set; }
		#endregion

		#region Methods
		public Color ToColor()
		{
			return this.Color.ToColor();
		}
		#endregion

		#region Operators
		public static implicit operator Color(XmlColorReference color)
		{
			return color.ToColor();
		}
		#endregion
	}
}
