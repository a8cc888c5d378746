/*
 * Holds one localization key and its translated text, with string surrogate properties so each XML
 * "LocalizationPair" element reads into the StaticString pair: the key from the Name attribute and
 * the text from the element body.
 */
namespace Cyrotor.Unity.Localization
{
	using Cyrotor.Unity.Framework;
	using System.Xml.Serialization;

	[XmlRoot("LocalizationPair"), XmlType("LocalizationPair")]
	public class LocalizationDatatableElement : IDatatableElement
	{
		public LocalizationDatatableElement()
		{
		}

		public LocalizationDatatableElement(StaticString name, StaticString value)
		{
			this.Name = name;
			this.Value = value;
		}

		[XmlIgnore]
		public StaticString Name { get; set; }

		[XmlIgnore]
		public StaticString Value { get; set; }

		/// <summary>
		/// Serialization passes through these surrogates; a null StaticString is written as an
		/// empty string, and reading always wraps the text in a new StaticString.
		/// </summary>
		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get
			{
				return (!(this.Name != null)) ? string.Empty : this.Name.ToString();
			}
			set
			{
				this.Name = new StaticString(value);
			}
		}

		[XmlText]
		public string XmlSerializableValue
		{
			get
			{
				return (!(this.Value != null)) ? string.Empty : this.Value.ToString();
			}
			set
			{
				this.Value = new StaticString(value);
			}
		}
	}
}
