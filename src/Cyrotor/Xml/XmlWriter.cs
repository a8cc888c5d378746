/*
 * Wraps System.Xml.XmlWriter as the counterpart of the XmlReader wrapper. Create builds a UTF-8
 * writer. WriteElementSerializable lets an IXmlSerializable object write its own content inside an
 * element named after its type, or named by the caller, and writes an empty "nullref" element for
 * null. Floats use the "R" format so they parse back to the same value. WriteVersionAttribute
 * stamps the open element with an attribute named after the calling type, and Dispose flushes and
 * closes the inner writer.
 */
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Xml
{
	/// <summary>
	/// XML writer which wraps the system's internal <see cref="System.Xml.XmlWriter"/> implementation
	/// </summary>
	public class XmlWriter : System.IDisposable
	{
		/// <summary>
		/// System XML writer.
		/// </summary>
		private System.Xml.XmlWriter writer;

		/// <summary>
		/// Constructor with XmlWriter system instance
		/// </summary>
		/// <param name="writer">Writer.</param>
		private XmlWriter(System.Xml.XmlWriter writer)
		{
			if (writer == null)
			{
				throw new System.InvalidOperationException();
			}

			this.writer = writer;
		}

		/// <summary>
		/// Release resources.
		/// </summary>
		~XmlWriter()
		{
			this.Dispose(false);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets the system writer instance.
		/// </summary>
		/// <value>The writer.</value>
		public System.Xml.XmlWriter Writer
		{
			get
			{
				return this.writer;
			}
		}

		/// <summary>
		/// Create the instance from a specified stream
		/// </summary>
		/// <param name="stream"></param>
		public static XmlWriter Create(Stream stream)
		{
			if (stream == null)
			{
				throw new System.ArgumentNullException("stream");
			}

			if (stream.CanWrite)
			{
				XmlWriterSettings writerSettings = new XmlWriterSettings()
					{
						Encoding = Encoding.UTF8,
						Indent = true,
						IndentChars = "  ",
						NewLineChars = "\r\n",
						NewLineHandling = NewLineHandling.Replace,
						OmitXmlDeclaration = false
					};
				// These assignments override the initializer. The output therefore has no
				// indentation and no added line breaks, and newlines inside text are left as they
				// are.
				writerSettings.Indent = false;
				writerSettings.NewLineChars = string.Empty;
				writerSettings.NewLineHandling = NewLineHandling.None;
				// With CheckCharacters off, characters outside the XML character range are written
				// without an exception.
				writerSettings.CheckCharacters = false;

				// The XML declaration is still written because OmitXmlDeclaration stays false.
				System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, writerSettings);
				if (writer != null)
				{
					return new XmlWriter(writer);
				}
			}

			// A stream that cannot be written yields null.
			return null;
		}

		/// <summary>
		/// Dispose instance instance
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Write element with value not serialized to string as expected format, but formatted as string
		/// </summary>
		/// <param name="localName">Local name.</param>
		/// <param name="value">Value.</param>
		public void WriteAttributeString(string localName, string value)
		{
			this.Writer.WriteAttributeString(localName, value);
		}

		/// <summary>
		/// Write element with value not serialized to string as expected format, but formatted as string
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="localName">Local name.</param>
		/// <param name="value">Value.</param>
		public void WriteAttributeString<T>(string localName, T value)
		{
			if (typeof(T) == typeof(float))
			{
				// Floats go through ChangeType and are formatted with "R". Other types use
				// ToString, which throws NullReferenceException for a null reference value.
				this.Writer.WriteAttributeString(localName, ((float)System.Convert.ChangeType(value, typeof(float))).ToString("R"));
			}
			else
			{
				this.Writer.WriteAttributeString(localName, value.ToString());
			}
		}

		/// <summary>
		/// Write the element end.
		/// </summary>
		public void WriteEndElement()
		{
			this.Writer.WriteEndElement();
		}

		/// <summary>
		/// Write an object that implements the <see cref="Cyrotor.Xml.Serialization.IXmlSerializable"/> interface to an element
		/// </summary>
		/// <param name="serializable">Xml serializable data.</param>
		public void WriteElementSerializable<T> (ref T serializable) where T:IXmlSerializable
		{
			if (serializable == null)
			{
				// A null object becomes an empty nullref element, which the reader's
				// ReadElementSerializable overloads turn back into null.
				this.writer.WriteStartElement("nullref");
				this.writer.WriteEndElement();
			}
			else
			{
				// Uses the runtime type's name rather than T's, so a derived instance is tagged
				// with its own name.
				string localName = serializable.GetType().Name;

				this.Writer.WriteStartElement(localName);
				// WriteXml receives this wrapper and writes attributes and content between the
				// tags written here.
				serializable.WriteXml(this);
				this.Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Write an object that implements the <see cref="Cyrotor.Xml.Serialization.IXmlSerializable"/> interface to an element
		/// </summary>
		/// <param name="localName">Local name.</param>
		/// <param name="serializable">Xml serializable data.</param>
		public void WriteElementSerializable<T> (string localName, ref T serializable) where T:IXmlSerializable
		{
			// Even with a caller's name, null is written as nullref, so the reader's named
			// overloads still recognize it.
			if (serializable == null)
			{
				((System.Xml.XmlWriter)this.writer).WriteStartElement("nullref");
				((System.Xml.XmlWriter)this.writer).WriteEndElement();
			}
			else
			{
				this.Writer.WriteStartElement(localName);
				serializable.WriteXml(this);
				this.Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Write a simple string that does not require serialization from system to string
		/// </summary>
		/// <param name="localName">Local name.</param>
		/// <param name="value">Value.</param>
		public void WriteElementString(string localName, string value)
		{
			this.Writer.WriteElementString(localName, value);
		}

		/// <summary>
		/// Write element with value not serialized to string as expected format, but formatted as string
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="localName">Local name.</param>
		/// <param name="value">Value.</param>
		public void WriteElementString<T>(string localName, T value)
		{
			if (typeof(T) == typeof(float))
			{
				this.Writer.WriteElementString(localName, ((float)System.Convert.ChangeType(value, typeof(float))).ToString("R"));
			}
			else
			{
				this.Writer.WriteElementString(localName, value.ToString());
			}
		}

		/// <summary>
		/// Writes an element as start element (for custom made xml nodes)
		/// </summary>
		/// <param name="localName">Local name.</param>
		public void WriteStartElement(string localName)
		{
			this.Writer.WriteStartElement(localName);
		}

		/// <summary>
		/// Writes a float value directly into the xml document, in round-trip format
		/// </summary>
		/// <param name="value">Value.</param>
		public void WriteString(float value)
		{
			// "R" gives enough digits to parse back to the same float, e.g. 0.1f is written as
			// "0.1".
			this.Writer.WriteString(value.ToString("R"));
		}

		/// <summary>
		/// Writes a string directly into the xml document as is,
		/// </summary>
		/// <param name="text">Text.</param>
		public void WriteString(string text)
		{
			this.Writer.WriteString(text);
		}

		/// <summary>
		/// Writes a string directly into the xml document as is,
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="value">Value.</param>
		public void WriteString<T>(T value)
		{
			if (typeof(T) == typeof(float))
			{
				this.Writer.WriteString(((float)System.Convert.ChangeType(value, typeof(float))).ToString("R"));
			}
			else
			{
				this.Writer.WriteString(value.ToString());
			}
		}

		/// <summary>
		/// Add a version attribute to the current element.
		/// </summary>
		/// <param name="version">The version to write.</param>
		public int WriteVersionAttribute(int version)
		{
			// Builds the same name as XmlReader.ReadVersionAttribute: the caller's declaring type,
			// with '+' made '-', followed by ".Version". It must be called while a start element
			// is open and before any content.
			StackFrame currentFrame = new StackFrame(1);
			var versionString = currentFrame.GetMethod().DeclaringType.FullName + ".Version";
			versionString = versionString.Replace('+', '-');

			this.Writer.WriteAttributeString(versionString, version.ToString());

			return version;
		}

		private void Dispose(bool disposing)
		{
			if (disposing && this.writer != null)
			{
				// Flushing before Close pushes buffered output to the stream. With CloseOutput
				// left false, the stream itself stays open.
				this.writer.Flush();
				this.writer.Close();
				this.writer = null;
			}
		}
	}
}
