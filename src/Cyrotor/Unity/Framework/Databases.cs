/*
 * Reads XML datatable files into per-type tables keyed by element name, with loads that can be
 * undone by revision. LoadDatabase deserializes a whole file through serializers cached in
 * Datatable.XmlSerialization before it touches any table, and only then hashes the bytes and
 * merges the elements. Every table it creates and every entry it sets pushes an undo action tagged
 * with the revision after CurrentRevision, and RollbackTo replays these newest first. GetDatabase
 * exposes a table through IDatabase<T>, whose lookups and enumeration cast the stored objects to
 * T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// An element of a datatable, found by its name.
	/// </summary>
	public interface IDatatableElement
	{
		StaticString Name { get; }
	}

	public interface IDatabase<T> : IEnumerable<T>
	{
		bool TryGetValue(StaticString name, out T value);
	}

	public static class Datatable
	{
		/// <summary>
		/// The serializers built while datatable files load, by element type and element name.
		/// </summary>
		public static class XmlSerialization
		{
			private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

			public static void Clear()
			{
				serializers.Clear();
			}

			internal static XmlSerializer GetSerializer(Type type, string elementName, XmlAttributeOverride[] overrides, Type[] extraTypes)
			{
				string key = type.AssemblyQualifiedName + "|" + elementName;
				XmlSerializer serializer;
				// The first call for a key fixes the overrides and extra types its serializer
				// uses; later calls with the same type and element name get the cached serializer
				// whatever they pass.
				if (!serializers.TryGetValue(key, out serializer))
				{
					XmlAttributeOverrides attributeOverrides = new XmlAttributeOverrides();
					if (overrides != null)
					{
						foreach (XmlAttributeOverride attributeOverride in overrides)
						{
							XmlAttributes attributes = new XmlAttributes();
							foreach (XmlExtraType extraType in attributeOverride.ExtraTypes ?? new XmlExtraType[0])
							{
								attributes.XmlElements.Add(new XmlElementAttribute(extraType.Name, extraType.DataType));
							}

							attributeOverrides.Add(attributeOverride.DataType, attributeOverride.Name, attributes);
						}
					}

					// The root attribute makes the serializer expect a node named elementName,
					// which is the very node LoadDatabase hands to it.
					serializer = new XmlSerializer(type, attributeOverrides, extraTypes, new XmlRootAttribute(elementName), null);
					serializers.Add(key, serializer);
				}

				return serializer;
			}
		}
	}

	/// <summary>
	/// The datatables loaded from XML files, one a element type. Each element of a file's root
	/// element is one datatable element; its name picks the extra type of that name, if any, or
	/// else the datatable's type. Loads are journaled by revision: Commit closes a revision and
	/// RollbackTo undoes the loads made after one. While HashAlgorithm is set, each file loaded
	/// adds to the hash that ComputeHash returns.
	/// </summary>
	public static class Databases
	{
		/// <summary>
		/// Maps each element type to its Database&lt;T&gt;, held untyped so LoadDatabase can create
		/// and fill it by reflection.
		/// </summary>
		private static readonly Dictionary<Type, IDictionary> databases = new Dictionary<Type, IDictionary>();

		/// <summary>
		/// Undo actions in the order they were pushed, each tagged with the revision it belongs to.
		/// </summary>
		private static readonly List<KeyValuePair<int, Action>> journal = new List<KeyValuePair<int, Action>>();

		static Databases()
		{
			Databases.HashAlgorithm = SHA1.Create();
		}

		public static int CurrentRevision { get; private set; }

		public static HashAlgorithm HashAlgorithm { get; set; }

		public static IDatabase<T> GetDatabase<T>(bool throwException = true)
		{
			IDictionary database;
			if (databases.TryGetValue(typeof(T), out database))
			{
				return (Database<T>)database;
			}

			if (throwException)
			{
				throw new InvalidOperationException("There is no database of type '" + typeof(T) + "'.");
			}

			return null;
		}

		public static bool LoadDatabase<T>(string path, XmlAttributeOverride[] overrides, XmlExtraType[] extraTypes)
		{
			return Databases.LoadDatabase(typeof(T), path, overrides, extraTypes);
		}

		public static bool LoadDatabase(Type type, string path, XmlAttributeOverride[] overrides, XmlExtraType[] extraTypes)
		{
			if (!typeof(IDatatableElement).IsAssignableFrom(type))
			{
				Diagnostics.LogError("The type '{0}' is no datatable element.", type);
				return false;
			}

			byte[] bytes;
			List<IDatatableElement> elements = new List<IDatatableElement>();
			try
			{
				bytes = File.ReadAllBytes(path);
				Type[] types = Array.ConvertAll(extraTypes ?? new XmlExtraType[0], extraType => extraType.DataType);
				XmlDocument document = new XmlDocument();
				document.Load(new MemoryStream(bytes));
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					// Only the root's direct child elements are read; comments, whitespace and
					// text between them are skipped.
					if (node.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					Type elementType = type;
					// If several extra types share the node's name, the last one listed wins; with
					// no match, the datatable's own type is used.
					foreach (XmlExtraType extraType in extraTypes ?? new XmlExtraType[0])
					{
						if (extraType.Name == node.Name && extraType.DataType != null)
						{
							elementType = extraType.DataType;
						}
					}

					XmlSerializer serializer = Datatable.XmlSerialization.GetSerializer(elementType, node.Name, overrides, types);
					elements.Add((IDatatableElement)serializer.Deserialize(new XmlNodeReader(node)));
				}
			}
			catch (Exception exception)
			{
				// A failure while reading, parsing or deserializing drops the whole file: nothing
				// is hashed and no table changes.
				Diagnostics.LogError("Failed to load the database file '{0}': {1}", path, exception);
				return false;
			}

			// Reached only after the whole file parsed, so a failed file leaves the hash
			// unchanged.
			if (Databases.HashAlgorithm != null)
			{
				Databases.HashAlgorithm.TransformBlock(bytes, 0, bytes.Length, null, 0);
			}

			IDictionary database;
			if (!databases.TryGetValue(type, out database))
			{
				database = (IDictionary)Activator.CreateInstance(typeof(Database<>).MakeGenericType(type));
				databases.Add(type, database);
				// Pushed before the entries of this load, so a rollback undoes those entries first
				// and removes the table last.
				journal.Add(new KeyValuePair<int, Action>(CurrentRevision + 1, () => databases.Remove(type)));
			}

			foreach (IDatatableElement element in elements)
			{
				string name = element.Name.ToString();
				// The non-generic indexer gives null for a missing name, and the undo action then
				// removes the name; a name repeated within one file pushes two entries, undone in
				// reverse so the value from before the load returns.
				object previous = database[name];
				database[name] = element;
				journal.Add(new KeyValuePair<int, Action>(CurrentRevision + 1, () =>
				{
					if (previous == null)
					{
						database.Remove(name);
					}
					else
					{
						database[name] = previous;
					}
				}));
			}

			return true;
		}

		public static void Commit()
		{
			// Entries pushed so far carry the new revision, so RollbackTo with it keeps them.
			// Example: a load at revision 0 tags its entries 1, Commit makes the revision 1, a
			// later load tags entries 2, and RollbackTo(1) undoes only that later load.
			CurrentRevision++;
		}

		public static void RollbackTo(int revision)
		{
			// Walks back from the newest entry and stops at the first one tagged at or below the
			// revision.
			for (int index = journal.Count - 1; index >= 0 && journal[index].Key > revision; index--)
			{
				journal[index].Value();
				journal.RemoveAt(index);
			}

			CurrentRevision = revision;
		}

		/// <summary>
		/// The hash of the files loaded since the last call; the hash algorithm then starts anew.
		/// </summary>
		public static byte[] ComputeHash()
		{
			// Finishes the hash over every block given since the last reset; Initialize then
			// readies the algorithm for the next files.
			Databases.HashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
			byte[] hash = Databases.HashAlgorithm.Hash;
			Databases.HashAlgorithm.Initialize();
			return hash;
		}

		private class Database<T> : Dictionary<string, object>, IDatabase<T>
		{
			public bool TryGetValue(StaticString name, out T value)
			{
				object element = null;
				// A null name finds nothing and gives default(T).
				bool found = name != null && this.TryGetValue(name.ToString(), out element);
				value = found ? (T)element : default(T);
				return found;
			}

			IEnumerator<T> IEnumerable<T>.GetEnumerator()
			{
				foreach (object element in this.Values)
				{
					yield return (T)element;
				}
			}
		}
	}
}
