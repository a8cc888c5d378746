/*
 * XML-serializable descriptions of GUI elements: a name, a title, a description and icons, plus
 * color, movies, sounds and a tooltip in the extended form. StaticString members are marked
 * XmlIgnore and are mirrored by string properties, which carry the XML attributes and convert in
 * both directions. Each collection maps a size or type key to a path or an event name by scanning
 * its array in order; the first match wins. Every lookup returns an empty string when the array is
 * null or nothing matches.
 */
namespace Cyrotor.Unity.Gui
{
	using System;
	using System.Xml.Serialization;

	using Cyrotor.Unity.Framework;
	using Cyrotor.Unity.Xml;

	public class ExtendedGuiElement : GuiElement
	{
		public ExtendedGuiElement()
		{
		}

		[XmlElement("SymbolString")]
		public string SymbolString { get; set; }

		[XmlElement("Color")]
		public XmlColor Color { get; set; }

		[XmlElement("Movies")]
		public GuiElementMovieCollection Movies { get; set; }

		[XmlElement("Sounds")]
		public GuiElementSoundCollection Sounds { get; set; }

		[XmlElement("TooltipElement")]
		public GuiTooltipElement TooltipElement { get; set; }
	}

	public class GuiElement : ICloneable, IDatatableElement
	{
		public GuiElement()
		{
			// Icons starts non-null, so a newly constructed element can be queried without a null
			// check.
			this.Icons = new GuiElementIconCollection();
		}

		[XmlIgnore]
		public virtual StaticString Name { get; protected set; }

		[XmlElement("Description")]
		public string Description { get; set; }

		[XmlElement("Icons")]
		public GuiElementIconCollection Icons { get; set; }

		[XmlElement("Title")]
		public string Title { get; set; }

		/// <summary>
		/// Reads and writes Name through StaticString's conversions, giving Name an XML attribute
		/// while Name itself is ignored by the serializer.
		/// </summary>
		[XmlAttribute("Name")]
		public string XmlSerializableName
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

		public object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares Icons and every other reference
			// member with the original.
			return this.MemberwiseClone();
		}
	}

	public class GuiElementIconCollection
	{
		private StaticString defaultSize;

		public GuiElementIconCollection()
		{
		}

		[XmlAttribute("DefaultSize")]
		public string XmlSerializableDefaultSize
		{
			get
			{
				if (this.defaultSize != null)
				{
					return this.defaultSize.ToString();
				}
				return string.Empty;
			}
			set
			{
				// An empty or missing DefaultSize is stored as null, which makes Default fall back
				// to the first icon.
				this.defaultSize = null;
				if (!string.IsNullOrEmpty(value))
				{
					this.defaultSize = value;
				}
			}
		}

		/// <summary>
		/// With icons sized Small and Large: a DefaultSize of "Large" returns the path of the Large
		/// icon, a DefaultSize of "Huge" returns the Small path because Small is first, and no
		/// icons at all returns an empty string.
		/// </summary>
		public string Default
		{
			get
			{
				if (this.IconDefinitions != null && this.IconDefinitions.Length > 0)
				{
					if (!StaticString.IsNullOrEmpty(this.defaultSize))
					{
						for (int i = 0; i < this.IconDefinitions.Length; i++)
						{
							if (this.IconDefinitions[i].Size == this.defaultSize)
							{
								return this.IconDefinitions[i].Path;
							}
						}
					}
					return this.IconDefinitions[0].Path;
				}
				return string.Empty;
			}
		}

		[XmlElement("Icon")]
		public IconDefinition[] IconDefinitions { get; set; }

		/// <summary>
		/// Linear scan by size. With duplicate sizes the earliest icon wins.
		/// </summary>
		public string this[StaticString value]
		{
			get
			{
				if (this.IconDefinitions != null)
				{
					for (int i = 0; i < this.IconDefinitions.Length; i++)
					{
						if (this.IconDefinitions[i].Size == value)
						{
							return this.IconDefinitions[i].Path;
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Same scan as the StaticString indexer, but the key is a plain string compared against
		/// each Size.
		/// </summary>
		public string this[string value]
		{
			get
			{
				if (this.IconDefinitions != null)
				{
					for (int i = 0; i < this.IconDefinitions.Length; i++)
					{
						if (this.IconDefinitions[i].Size == value)
						{
							return this.IconDefinitions[i].Path;
						}
					}
				}
				return string.Empty;
			}
		}

		public struct IconDefinition
		{
			[XmlAttribute("Path")]
			public string Path;

			[XmlIgnore]
			public StaticString Size { get; private set; }

			[XmlAttribute("Size")]
			public string XmlSerializableSize
			{
				get
				{
					if (this.Size != null)
					{
						return this.Size.ToString();
					}
					return string.Empty;
				}
				set
				{
					// Every incoming value is wrapped in a new StaticString, unlike DefaultSize,
					// which turns an empty value into null.
					this.Size = new StaticString(value);
				}
			}
		}
	}

	public class GuiElementMovieCollection
	{
		public GuiElementMovieCollection()
		{
		}

		[XmlElement("Movie")]
		public MovieDefinition[] MovieDefinitions { get; set; }

		/// <summary>
		/// Looks up a movie path by type. The first match wins, and an empty string is returned
		/// when there is none.
		/// </summary>
		public string this[StaticString value]
		{
			get
			{
				if (this.MovieDefinitions != null)
				{
					for (int i = 0; i < this.MovieDefinitions.Length; i++)
					{
						if (this.MovieDefinitions[i].Type == value)
						{
							return this.MovieDefinitions[i].Path;
						}
					}
				}
				return string.Empty;
			}
		}

		public string this[string value]
		{
			get
			{
				if (this.MovieDefinitions != null)
				{
					for (int i = 0; i < this.MovieDefinitions.Length; i++)
					{
						if (this.MovieDefinitions[i].Type == value)
						{
							return this.MovieDefinitions[i].Path;
						}
					}
				}
				return string.Empty;
			}
		}

		public struct MovieDefinition
		{
			[XmlAttribute("Path")]
			public string Path;

			[XmlIgnore]
			public StaticString Type;

			/// <summary>
			/// Converts through StaticString in both directions, so the Type field, which the
			/// serializer ignores, is filled from the XML attribute.
			/// </summary>
			[XmlAttribute("Type")]
			public string XmlSerializableType
			{
				get
				{
					return this.Type;
				}
				set
				{
					this.Type = value;
				}
			}
		}
	}

	public class GuiElementSoundCollection
	{
		public GuiElementSoundCollection()
		{
		}

		[XmlElement("Sound")]
		public SoundDefinition[] SoundDefinitions { get; set; }

		/// <summary>
		/// Returns the sound's event name rather than a path. The first matching type wins.
		/// </summary>
		public string this[StaticString value]
		{
			get
			{
				if (this.SoundDefinitions != null)
				{
					for (int i = 0; i < this.SoundDefinitions.Length; i++)
					{
						if (this.SoundDefinitions[i].Type == value)
						{
							return this.SoundDefinitions[i].EventName;
						}
					}
				}
				return string.Empty;
			}
		}

		public string this[string value]
		{
			get
			{
				if (this.SoundDefinitions != null)
				{
					for (int i = 0; i < this.SoundDefinitions.Length; i++)
					{
						if (this.SoundDefinitions[i].Type == value)
						{
							return this.SoundDefinitions[i].EventName;
						}
					}
				}
				return string.Empty;
			}
		}

		public struct SoundDefinition
		{
			[XmlAttribute("EventName")]
			public string EventName;

			[XmlIgnore]
			public StaticString Type;

			[XmlAttribute("Type")]
			public string XmlSerializableType
			{
				get
				{
					return this.Type;
				}
				set
				{
					this.Type = value;
				}
			}
		}
	}
}
