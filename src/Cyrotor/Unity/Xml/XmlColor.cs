using System.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Xml
{
	public struct XmlColor
	{
		public static readonly XmlColor White = new XmlColor { Red = 255, Green = 255, Blue = 255, Alpha = 255 };

		/// <summary>
		/// Gets or sets the alpha component.
		/// </summary>
		[XmlAttribute(AttributeName = "Alpha")]
		public byte Alpha { get; set; }

		/// <summary>
		/// Gets or sets the blue component.
		/// </summary>
		[XmlAttribute(AttributeName = "Blue")]
		public byte Blue { get; set; }

		/// <summary>
		/// Gets or sets the green component.
		/// </summary>
		[XmlAttribute(AttributeName = "Green")]
		public byte Green { get; set; }

		/// <summary>
		/// Gets or sets the red component.
		/// </summary>
		[XmlAttribute(AttributeName = "Red")]
		public byte Red { get; set; }


		public Color ToColor()
		{
			return new Color(this.Red / 255f, this.Green / 255f, this.Blue / 255f, this.Alpha / 255f);
		}

		public static implicit operator Color(XmlColor color)
		{
			return new Color(color.Red / 255f, color.Green / 255f, color.Blue / 255f, color.Alpha / 255f);
		}
	}
}
