/*
 * Tests for the XML reader and writer wrappers: writing an IXmlSerializable object to a stream and
 * reading it back, including attributes, a version attribute, enums, floats, nested references and
 * null elements, and falling back to defaults on unexpected input. Sample shows the order both
 * sides must keep: attributes are handled before ReadStartElement, then elements are read in the
 * order WriteXml wrote them.
 */
using System.IO;
using System.Text;
using Cyrotor.Unity.Xml;
using Cyrotor.Xml.Serialization;
using Xunit;
using XmlReader = Cyrotor.Xml.XmlReader;
using XmlWriter = Cyrotor.Xml.XmlWriter;

namespace Cyrotor.Tests.Core
{
    public class XmlTests
    {
        public enum Mode
        {
            Idle,
            Patrol,
        }

        public class Sample : IXmlSerializable
        {
            public int Version;
            public Mode Mode;
            public float Speed;
            public XmlNamedReference Target;
            public XmlNamedReference Missing;

            /// <summary>
            /// The version and mode attributes have to be read before ReadStartElement moves past
            /// the start tag.
            /// </summary>
            public void ReadXml(XmlReader reader)
            {
                this.Version = reader.ReadVersionAttribute();
                this.Mode = reader.GetAttribute<Mode>("Mode");
                reader.ReadStartElement();
                this.Speed = reader.ReadElementString<float>("Speed");
                // The ref overload fills the existing Target, while the next call returns a new
                // object or null in place of Missing.
                reader.ReadElementSerializable<XmlNamedReference>("Target", ref this.Target);
                this.Missing = reader.ReadElementSerializable<XmlNamedReference>();
            }

            public void WriteXml(XmlWriter writer)
            {
                writer.WriteVersionAttribute(3);
                writer.WriteAttributeString("Mode", this.Mode);
                writer.WriteElementString("Speed", this.Speed);
                writer.WriteElementSerializable("Target", ref this.Target);
                writer.WriteElementSerializable(ref this.Missing);
            }
        }

        /// <summary>
        /// Disposing the writer flushes it, and the stream is rewound so a reader can start at the
        /// beginning.
        /// </summary>
        private static MemoryStream Write<T>(T value) where T : IXmlSerializable
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                writer.WriteElementSerializable(ref value);
            }
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void NamedReferenceRoundTrips()
        {
            XmlNamedReference written = new XmlNamedReference("Sword");
            MemoryStream stream = Write(written);

            using (XmlReader reader = XmlReader.Create(stream))
            {
                XmlNamedReference read = reader.ReadElementSerializable<XmlNamedReference>();

                Assert.Equal("Sword", (string)read);
            }
        }

        [Fact]
        public void NestedObjectsNullsFloatsEnumsAndVersionRoundTrip()
        {
            Sample written = new Sample { Mode = Mode.Patrol, Speed = 0.1f, Target = new XmlNamedReference("Gate") };
            MemoryStream stream = Write(written);
            string text = Encoding.UTF8.GetString(stream.ToArray());

            // The reader fills this existing instance, and the stale Missing value must be
            // replaced by the null that was written.
            Sample read = new Sample { Target = new XmlNamedReference(), Missing = new XmlNamedReference("Stale") };
            using (XmlReader reader = XmlReader.Create(stream))
            {
                reader.ReadElementSerializable(ref read);
            }

            // The null Missing field is written as a <nullref /> element.
            Assert.Contains("<nullref />", text);
            // The version attribute name is qualified by the full type name, with '-' before the
            // nested class name.
            Assert.Contains("Cyrotor.Tests.Core.XmlTests-Sample.Version=\"3\"", text);
            Assert.Equal(3, read.Version);
            Assert.Equal(Mode.Patrol, read.Mode);
            // 0.1f reads back to exactly the same float.
            Assert.Equal(0.1f, read.Speed);
            Assert.Equal("Gate", (string)read.Target);
            Assert.Null(read.Missing);
        }

        [Fact]
        public void UnexpectedInputFallsBackToDefaults()
        {
            byte[] bytes = Encoding.UTF8.GetBytes("<Other Count=\"many\" Mode=\"Sleep\" Version=\"7\"><Speed>fast</Speed></Other>");
            using (XmlReader reader = XmlReader.Create(new MemoryStream(bytes)))
            {
                // An element with another name gives null and is not consumed, so the reader is
                // still on Other.
                Assert.Null(reader.ReadElementSerializable<XmlNamedReference>());
                Assert.True(reader.IsStartElement("Other"));
                // An attribute that cannot be parsed falls back to the type default 0, or to the
                // given default of 5; an unknown enum name falls back the same way.
                Assert.Equal(0, reader.GetAttribute<int>("Count"));
                Assert.Equal(5, reader.GetAttribute("Count", 5));
                Assert.Equal(5, reader.GetAttribute("Absent", 5));
                Assert.Equal(Mode.Patrol, reader.GetAttribute("Mode", Mode.Patrol));
                // A plain Version attribute is also read as the version.
                Assert.Equal(7, reader.ReadVersionAttribute());
                reader.ReadStartElement("Other");
                // Element text that is not a number reads as 0f.
                Assert.Equal(0f, reader.ReadElementString<float>("Speed"));
                reader.ReadEndElement("Other");
                Assert.False(reader.IsStartElement());
            }

            MemoryStream closed = new MemoryStream();
            closed.Dispose();
            // A disposed stream gives a null reader, and a read-only stream gives a null writer;
            // neither throws.
            Assert.Null(XmlReader.Create(closed));
            Assert.Null(XmlWriter.Create(new MemoryStream(new byte[0], false)));
        }
    }
}
