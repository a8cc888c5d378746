/*
 * Holds a Variation node's choices, parsing the Values and Weights attribute strings into arrays
 * as the serializer sets them, with Weight kept as the sum that the random pick draws below.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
	[XmlRoot("Variation"), XmlType("Variation")]
	public class XmlVariationNode : XmlNode
	{
		private string xmlSerializableValues;
		private string xmlSerializableWeights;

		public XmlVariationNode()
		{
			this.Type = "Variation";
			this.Weight = 0;
			this.Weights = new int[0];
			// Values stays null until the Values attribute is set; an empty attribute gives an
			// empty array instead.
			this.Values = null;
		}

		[XmlIgnore]
		public string[] Values { get; private set; }

		[XmlIgnore]
		public int[] Weights { get; private set; }

		[XmlIgnore]
		public int Weight { get; private set; }

		[XmlAttribute("Values")]
		public string XmlSerializableValues
		{
			get
			{
				return this.xmlSerializableValues;
			}
			set
			{
				this.xmlSerializableValues = value;
				if (!string.IsNullOrEmpty(xmlSerializableValues))
				{
					this.Values = this.xmlSerializableValues.Split(Cyrotor.String.Separators, StringSplitOptions.None);
				}
				else
				{
					this.Values = new string[0];
				}
			}
		}

		[XmlAttribute("Weights")]
		public string XmlSerializableWeights
		{
			get
			{
				return this.xmlSerializableWeights;
			}
			set
			{
				this.xmlSerializableWeights = value;
				// Entries that fail to parse, including empty ones kept by
				// StringSplitOptions.None, count as weight 0: entries "3", "x", "2" give Weights
				// {3,0,2} and Weight 5.
				if (!string.IsNullOrEmpty(this.xmlSerializableWeights))
				{
					string[] weights = this.xmlSerializableWeights.Split(Cyrotor.String.Separators, StringSplitOptions.None);
					this.Weight = 0;
					this.Weights = new int[weights.Length];
					int weight;
					for (int i = 0; i < weights.Length; i++)
					{
						weight = 0;
						int.TryParse(weights[i], out weight);
						this.Weight += weight;
						this.Weights[i] = weight;
					}
				}
				else
				{
					this.Weight = 0;
					this.Weights = new int[0];
				}
			}
		}
	}
}
