/*
 * Wraps System.Xml.XmlReader for hand-written serialization. Create builds a reader that skips
 * comments and whitespace. The ReadElementSerializable overloads let an IXmlSerializable object
 * read its own content from this wrapper, and they take a "nullref" element as a written null. The
 * typed reads convert text with Enum.Parse or Convert.ChangeType and fall back to a default on
 * failure. ReadVersionAttribute pairs with XmlWriter.WriteVersionAttribute through an attribute
 * named after the calling type. Dispose closes the inner reader and nulls it, after which members
 * that use it throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Xml
{
	/// <summary>
	/// XML reader which wraps the system's internal implementation
	/// </summary>
	public class XmlReader : IDisposable
	{
		/// <summary>
		/// System XML reader.
		/// </summary>
		private System.Xml.XmlReader reader;

		/// <summary>
		/// Constructor with XmlReader system instance
		/// </summary>
		/// <param name="reader">Reader.</param>
		private XmlReader(System.Xml.XmlReader reader)
		{
			if (reader == null)
			{
				// Create never passes null, since it checks the created reader first.
				throw new InvalidOperationException();
			}

			this.reader = reader;
		}

		/// <summary>
		/// Release resources.
		/// </summary>
		~XmlReader()
		{
			this.Dispose(false);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets the system reader instance.
		/// </summary>
		/// <value>The reader.</value>
		public System.Xml.XmlReader Reader
		{
			get
			{
				return this.reader;
			}
		}

		/// <summary>
		/// Create the instance from a specified stream.
		/// </summary>
		/// <param name="stream"></param>
		public static XmlReader Create(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (stream.CanRead)
			{
				// Comments and insignificant whitespace never appear as nodes, so IsStartElement
				// and ReadEndElement meet element nodes directly.
				XmlReaderSettings readerSettings = new XmlReaderSettings()
					{
						IgnoreComments = true,
						IgnoreWhitespace = true
					};

				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, readerSettings);
				if (reader != null)
				{
					return new XmlReader(reader);
				}
			}

			// A stream that cannot be read yields null rather than an exception.
			return null;
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose instance instance
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		#endregion

		/// <summary>
		/// Gets an attribute value as string.
		/// </summary>
		/// <returns>The attribute.</returns>
		/// <param name="name">Name.</param>
		public string GetAttribute(string name)
		{
			// Null when the attribute is absent.
			return this.Reader.GetAttribute(name);
		}

		/// <summary>
		/// Gets an attribute value.
		/// </summary>
		/// <returns>The attribute.</returns>
		/// <param name="name">Name.</param>
		public T GetAttribute<T>(string name)
		{
			// A missing attribute returns default(T) without logging. A present but unconvertible
			// value is logged and also gives default(T). Enums parse by name or number,
			// case-sensitively, and ChangeType reads numbers with the current culture.
			string result = this.Reader.GetAttribute(name);
			try
			{
				if (result != null)
				{
					if(typeof(T).IsEnum)
					{
						return (T)System.Enum.Parse(typeof(T), result);
					}
					else
					{
						return (T)System.Convert.ChangeType(result, typeof(T));
					}
				}
			}
			catch
			{
				Diagnostics.LogError("Error while converting from string '{0}' to value type '{1}'.", result, typeof(T));
			}
			return default(T);
		}

		/// <summary>
		/// Gets an attribute value.
		/// </summary>
		/// <returns>The attribute.</returns>
		/// <param name="name">Name.</param>
		public T GetAttribute<T>(string name, T defaultValue)
		{
			// Converts the same way, but returns defaultValue for a missing or unconvertible
			// attribute.
			string result = this.Reader.GetAttribute(name);
			try
			{
				if (result != null)
				{
					if (typeof(T).IsEnum)
					{
						return (T)System.Enum.Parse(typeof(T), result);
					}
					else
					{
						return (T)System.Convert.ChangeType(result, typeof(T));
					}
				}
			}
			catch
			{
				Diagnostics.LogError("Error while converting from string '{0}' to value type '{1}'.", result, typeof(T));
			}

			return defaultValue;
		}

		/// <summary>
		/// Determines whether current XML cursor is on empty element.
		/// </summary>
		/// <returns><c>true</c> if this instance is empty element; otherwise, <c>false</c>.</returns>
		public bool IsEmptyElement()
		{
			return this.Reader.IsEmptyElement;
		}

		/// <summary>
		/// Determines whether current XML cursor is on a null reference element.
		/// </summary>
		/// <returns><c>true</c> if the current element is a null reference element; otherwise, <c>false</c>.</returns>
		public bool IsNullElement()
		{
			// IsStartElement first moves past non-content nodes and then checks for the name
			// "nullref", the marker XmlWriter writes for a null object.
			return this.reader.IsStartElement("nullref");
		}

		/// <summary>
		/// Determines whether current XML cursor is on start element.
		/// </summary>
		/// <returns><c>true</c> if this instance is start element; otherwise, <c>false</c>.</returns>
		public bool IsStartElement()
		{
			return this.reader.IsStartElement();
		}

		/// <summary>
		/// Determines whether current XML cursor is on start element with expected name.
		/// </summary>
		/// <returns><c>true</c> if this instance is start element; otherwise, <c>false</c>.</returns>
		public bool IsStartElement(string name)
		{
			return this.reader.IsStartElement(name);
		}

		/// <summary>
		/// Reads the element serializable.
		/// </summary>
		/// <returns>The element serializable.</returns>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T ReadElementSerializable<T>() where T : IXmlSerializable
        {
            // The element name is T's short name. XmlWriter's single-argument
            // WriteElementSerializable writes the runtime type's Name, so a derived instance
            // written there is read back only when T is that derived type.
            string name = typeof(T).Name;

            if (this.Reader.IsStartElement(name))
            {
                Type type = typeof(T);

                // Use uninitialized method to ensure that a null object is correctly read
                // FormatterServices.GetUninitializedObject() avoids default objects initializations
                T result = (T)FormatterServices.GetUninitializedObject(type);
                // Only a public parameterless constructor is found. Without one, the object keeps
                // the zeroed fields it got from GetUninitializedObject.
                System.Reflection.ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    // Invoking a ConstructorInfo with a target reruns the constructor on that
                    // existing instance.
                    constructor.Invoke(result, null);
                }
                // ReadXml must consume the start tag and the content, leaving the reader on the
                // end tag.
                result.ReadXml(this);

                // If the reader is not on </name>, nothing is consumed and no error is raised.
                this.ReadEndElement(name);

                return result;
            }
            else if (this.reader.IsStartElement("nullref"))
            {
                // Skip moves past the whole nullref element.
                this.Reader.Skip();
                return default(T);
            }
            else
            {
               // On any other node nothing is consumed, so the reader stays where it was.
               Diagnostics.LogError("Error while reading element of type '{0}' from node '{1}' of type '{2}'.", typeof(T), this.Reader.Name, this.Reader.NodeType);
                return default(T);
            }
        }

		public T ReadElementSerializable<T> (string name) where T:IXmlSerializable, new ()
		{
			if (this.Reader.IsStartElement(name))
			{
				// Unlike the overload without a name, T needs a public parameterless constructor,
				// and the caller supplies the element name.
				T result = new T();
				result.ReadXml(this);
				this.ReadEndElement(name);
				return result;
			}
            else if (this.reader.IsStartElement("nullref"))
            {
                this.Reader.Skip();
                return default(T);
            }
			else
			{
				Diagnostics.LogError("Error while reading element of type '{0}' from node '{1}' of type '{2}'.", typeof(T), this.Reader.Name, this.Reader.NodeType);
				return default(T);
			}
		}

		public void ReadElementSerializable<T> (ref T serializable) where T:IXmlSerializable
		{
			// The instance is filled in place and must not be null, even though a nullref element
			// then sets it to null.
			if (serializable == null)
			{
				throw new ArgumentNullException("serializable");
			}

			// Takes the name from the instance's runtime type, the same way XmlWriter does, so
			// derived instances round-trip.
			string name = serializable.GetType().Name;
			if (this.Reader.IsStartElement(name))
			{
				// Use an external IXmlSerializable instance
				serializable.ReadXml(this);

				this.ReadEndElement(name);
			}
            else if (this.reader.IsStartElement("nullref"))
            {
                this.Reader.Skip();
                serializable = default(T);
            }
			else
			{
				Diagnostics.LogError("Error while reading element of type '{0}' from node '{1}' of type '{2}'.", typeof(T), this.Reader.Name, this.Reader.NodeType);
				serializable = default(T);
			}
		}

		public void ReadElementSerializable<T> (string name, ref T serializable) where T:IXmlSerializable
		{
			if (serializable == null)
			{
				throw new ArgumentNullException("serializable");
			}

			if (this.Reader.IsStartElement(name))
			{
				// Use an external IXmlSerializable instance
				serializable.ReadXml(this);

				this.ReadEndElement(name);
			}
            else if (this.reader.IsStartElement("nullref"))
            {
                this.Reader.Skip();
                serializable = default(T);
            }
			else
			{
				Diagnostics.LogError("Error while reading element of type '{0}' from node '{1}' of type '{2}'.", typeof(T), this.Reader.Name, this.Reader.NodeType);
				serializable = default(T);
			}
		}

		public string ReadElementString(string name)
		{
			// ReadElementString throws XmlException when the element has another name or contains
			// child elements.
			return this.Reader.ReadElementString(name);
		}

		/// <summary>
		/// Reads the element value.
		/// </summary>
		/// <returns>The element.</returns>
		/// <param name="name">Name.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T ReadElementString<T> (string name)
		{
			// The element is consumed before conversion, so a failed conversion still moves past
			// it.
			string result = this.Reader.ReadElementString(name);

			try
			{
				if (typeof(T).IsEnum)
				{
					return (T)System.Enum.Parse(typeof(T), result);
				}
				else
				{
					return (T)System.Convert.ChangeType(result, typeof(T));
				}
			}
			catch
			{
				Diagnostics.LogError("Error while converting from string '{0}' to value type '{1}'.", result, typeof(T));
			}

			return default(T);
		}

		/// <summary>
		/// Reads the end element.
		/// </summary>
		public void ReadEndElement()
		{
			this.Reader.ReadEndElement();
		}

		/// <summary>
		/// Reads the end element.
		/// </summary>
		/// <param name="name">Name.</param>
		public void ReadEndElement(string name)
		{
			// Consumes </name> only when the reader is positioned on it; otherwise it does
			// nothing.
			if (this.Reader.Name == name && this.Reader.NodeType == XmlNodeType.EndElement)
			{
				this.Reader.ReadEndElement();
			}
		}

		public void ReadOuterXml()
		{
			// The returned markup is discarded, so this only moves past the current node and its
			// children.
			this.Reader.ReadOuterXml();
		}

		public void ReadOuterXml(string name)
		{
			if (this.Reader.IsStartElement(name))
			{
				this.Reader.ReadOuterXml();
			}
		}

		public void ReadStartElement()
		{
			this.Reader.ReadStartElement();
		}

		public void ReadStartElement(string name)
		{
			this.Reader.ReadStartElement(name);
		}

		public string ReadString()
		{
			return this.Reader.ReadString();
		}

		/// <summary>
		/// Reads the string for current value.
		/// </summary>
		/// <returns>The string.</returns>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T ReadString<T>()
		{
			// ReadString returns the text content and stops at the next markup.
			string result = this.Reader.ReadString();
			try
			{
				if (typeof(T).IsEnum)
				{
					return (T)System.Enum.Parse(typeof(T), result);
				}
				else
				{
					return (T)System.Convert.ChangeType(result, typeof(T));
				}
			}
			catch
			{
				Diagnostics.LogError("Error while converting from string '{0}' to value type '{1}'.", result, typeof(T));
			}

			return default(T);
		}

		/// <summary>
		/// Reads the version attribute from current element
		/// </summary>
		public int ReadVersionAttribute()
		{
			// Frame 1 is the direct caller, e.g. a ReadXml method. Nested types have '+' in
			// FullName, which is turned into '-', so the name for My.Outer+Inner becomes
			// "My.Outer-Inner.Version".
			StackFrame currentFrame = new StackFrame(1);
			var version = currentFrame.GetMethod().DeclaringType.FullName + ".Version";
			version = version.Replace('+', '-');

			// The type-specific attribute is tried first, then a plain Version attribute.
			// Unparsable values fall through without error.
			string stringValue = this.Reader.GetAttribute(version);
			if (!string.IsNullOrEmpty(stringValue))
			{
				try
				{
					return int.Parse(stringValue);
				}
				catch
				{
				}
			}

			stringValue = this.Reader.GetAttribute("Version");
			if (!string.IsNullOrEmpty(stringValue))
			{
				try
				{
					return int.Parse(stringValue);
				}
				catch
				{
				}
			}

			// Data without any version attribute counts as version 1.
			return 1;
		}

		/// <summary>
		/// Seek for element with specified name, until the Reader can read the file
		/// </summary>
		/// <param name="elementName">Element name.</param>
		public void Seek (string elementName)
		{
			// Reads forward until a start element with this name is found or the input ends. A
			// matching element at the current position is not passed, and reaching the end raises
			// no error.
			while (!this.Reader.IsStartElement(elementName))
			{
				if (!Reader.Read())
					break;
			}
		}

		/// <summary>
		/// Skips serialization for current node
		/// </summary>
		public void Skip()
		{
			this.Reader.Skip();
		}

		/// <summary>
		/// Skip specified node
		/// </summary>
		/// <param name="name">Name.</param>
		public void Skip(string name)
		{
			// Skips only when the current content node is a start element with that name.
			if (this.Reader.IsStartElement(name))
			{
				this.Reader.Skip();
			}
		}

		#region Private methods

		/// <summary>
		/// Dispose the specified disposing.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		private void Dispose(bool disposing)
		{
			// Running this twice does no harm, because the field is null after the first call.
			// With default settings CloseInput is false, so the caller's stream stays open.
			if (this.reader != null)
			{
				this.reader.Close();
				this.reader = null;
			}
		}
		#endregion
	}
}
