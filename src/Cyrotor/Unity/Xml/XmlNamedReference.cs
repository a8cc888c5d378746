/*
 * Name-only XML reference to a database element, with static helpers that resolve references and
 * cache the results. Name is kept as a StaticString, and XmlSerializableName bridges it to plain
 * strings for XML. Resolution asks Databases for the element type's database and looks up by the
 * reference.
 */
using System;
using System.Xml.Serialization;

using Cyrotor.Unity.Framework;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Xml
{
	public class XmlNamedReference : Cyrotor.Xml.Serialization.IXmlSerializable
	{
		#region Constructors
		public XmlNamedReference()
		{

		}

		public XmlNamedReference(string reference)
		{
			this.Name = reference;
		}
		#endregion

		#region Properties
		[XmlIgnore]
		public StaticString Name { get; private set; }

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get { return this.Name; }
			set { this.Name = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads the Name attribute before ReadStartElement moves the reader past the element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			this.XmlSerializableName = reader.GetAttribute<string>("Name");
			reader.ReadStartElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Name", this.XmlSerializableName);
		}

		/// <summary>
		/// A non-null cache short-circuits the lookup. A missing database leaves the cache
		/// untouched. A failed lookup stores default(T), which for reference types is null, so the
		/// next call searches again.
		/// </summary>
		public static T GetInstanceFromXmlReference<T>(XmlNamedReference xmlReference, ref T cache) where T : IDatatableElement
		{
			if (cache != null)
			{
				return cache;
			}
			
			if (xmlReference == null)
			{
				return default(T);
			}

			IDatabase<T> database = Databases.GetDatabase<T>();
			if (database == null)
			{
				Diagnostics.LogError("Can't retrieve {0} database.", typeof(T));
				return default(T);
			}

			T element;
			if (database.TryGetValue(xmlReference, out element))
			{
				cache = element;
			}
			else
			{
				cache = default(T);
				Diagnostics.LogWarning("Can't find the element '{0}' in database of '{1}'.", xmlReference, typeof(T));
			}

			return cache;
		}

		public static T[] GetInstancesFromXmlReferences<T>(XmlNamedReference[] xmlReferences, ref T[] cache) where T : IDatatableElement
		{
			return GetInstancesFromXmlReferences<T, T>(xmlReferences, ref cache);
		}

		/// <summary>
		/// Looks up each name in the database of D and keeps only elements that are also T.
		/// Example: references to a and b, where b exists but is another subtype of D, give a null
		/// in b's slot. The array is cached before the database check, so a missing database caches
		/// an array of defaults that later calls return directly.
		/// </summary>
		public static T[] GetInstancesFromXmlReferences<T, D>(XmlNamedReference[] xmlReferences, ref T[] cache) where T : D where D : IDatatableElement
		{
			if (cache != null)
			{
				return cache;
			}

			// A null list caches an empty array, so later calls return it without another lookup.
			if (xmlReferences == null)
			{
				cache = new T[0];
				return cache;
			}

			cache = new T[xmlReferences.Length];

			IDatabase<D> database = Databases.GetDatabase<D>();
			if (database == null)
			{
				Diagnostics.LogError("Can't retrieve {0} database.", typeof(T));
				return cache;
			}

			for (int i = 0; i < xmlReferences.Length; i++)
			{
				D element;
				if (database.TryGetValue(xmlReferences[i], out element))
				{
					if (element is T)
					{
						cache[i] = (T)(object)element;
					}
					else
					{
						cache[i] = default(T);
						Diagnostics.LogWarning("The element '{0}' is not of type '{1}'.", xmlReferences[i], typeof(T));
					}
				}
				else
				{
					cache[i] = default(T);
					Diagnostics.LogWarning("Can't find the element '{0}' in database of '{1}'.", xmlReferences[i], typeof(T));
				}
			}
			return cache;
		}

		/// <summary>
		/// An empty or null Name yields an empty string.
		/// </summary>
		public override string ToString()
		{
			if (StaticString.IsNullOrEmpty(this.Name))
			{
				return string.Empty;
			}
			return this.Name;
		}
		#endregion

		#region Operators
		/// <summary>
		/// A null reference converts to null, not to an empty name.
		/// </summary>
		public static implicit operator StaticString(XmlNamedReference reference)
		{
			if (object.ReferenceEquals(reference, null))
			{
				return null;
			}
			return reference.Name;
		}

		/// <summary>
		/// Distinguishes a null reference, which gives null, from one with an empty Name, which
		/// gives an empty string.
		/// </summary>
		public static implicit operator string(XmlNamedReference reference)
		{
			if (object.ReferenceEquals(reference, null))
			{
				return null;
			}
			if (StaticString.IsNullOrEmpty(reference.Name))
			{
				return string.Empty;
			}
			return reference.Name;
		}
		#endregion
	}
}
