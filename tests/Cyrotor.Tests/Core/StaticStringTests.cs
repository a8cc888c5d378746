/*
 * Tests for StaticString: equal text gives equal handles, hashes and comparisons; null and empty
 * text both map to the empty handle while a null reference stays distinct; and XmlSerializer
 * writes and reads the text. The StaticStringTests. prefix keeps these texts apart from strings
 * other tests create, because Exists reports on whatever text has been made.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class StaticStringTests
    {
        /// <summary>
        /// Holder gives XmlSerializer a public StaticString field to write and read.
        /// </summary>
        public class Holder
        {
            public StaticString Value;
        }

        [Fact]
        public void EqualTextSharesOneHandleAndComparesOrdinally()
        {
            StaticString first = new StaticString("StaticStringTests.Alpha");
            // The text is built by concatenation at run time, so the match does not depend on the
            // two literals being the same string object.
            StaticString second = (StaticString)("StaticStringTests." + "Alpha");

            Assert.True(first == second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.True(first.Equals("StaticStringTests.Alpha"));
            Assert.Equal("StaticStringTests.Alpha", (string)second);
            Assert.True(StaticString.Exists("StaticStringTests.Alpha"));
            // Exists only reports text that has already been made into a StaticString.
            Assert.False(StaticString.Exists("StaticStringTests.NeverMade"));
            // Compare orders Alpha before Beta.
            Assert.True(StaticString.Compare(first, (StaticString)"StaticStringTests.Beta") < 0);
            Assert.Equal("StaticStringTests.Alpha;b", StaticString.Join(";", new[] { first, (StaticString)"b" }));
        }

        [Fact]
        public void NullAndEmptyTextBothMeanTheEmptyHandle()
        {
            StaticString fromNull = new StaticString((string)null);

            Assert.True(StaticString.IsNullOrEmpty(null));
            Assert.True(StaticString.IsNullOrEmpty(fromNull));
            // A StaticString built from null equals Empty and the one cast from an empty string.
            Assert.True(fromNull == StaticString.Empty);
            Assert.True(fromNull == (StaticString)string.Empty);
            // A null reference casts to an empty string, yet == still tells it apart from Empty.
            Assert.Equal(string.Empty, (string)(StaticString)null);
            Assert.False((StaticString)null == StaticString.Empty);
            Assert.True((StaticString)null != StaticString.Empty);
            Assert.Equal(string.Empty, StaticString.Join(",", new StaticString[0]));
            // Join returns an empty string for an empty array but throws ArgumentNullException for
            // a null array.
            Assert.Throws<System.ArgumentNullException>(() => StaticString.Join(",", null));
        }

        [Fact]
        public void XmlSerializerRoundTripsTheText()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Holder));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, new Holder { Value = (StaticString)"StaticStringTests.Xml" });

            Holder read = (Holder)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.True(read.Value == (StaticString)"StaticStringTests.Xml");
        }
    }
}
