/*
 * Tests for Tags, a set of tag names: parsing from several input forms, adding and removing tags,
 * checking membership of single tags and whole sets, and round-tripping through XmlSerializer
 * inside XmlColorReference.
 */
using System.IO;
using System.Xml.Serialization;
using Cyrotor.Unity.Xml;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class TagsTests
    {
        [Fact]
        public void ParseAddRemoveAndContains()
        {
            Tags tags = new Tags();
            // The spaces inside "Heavy Unit" are dropped, the empty entry is skipped, and the
            // second Air is ignored as a duplicate.
            tags.ParseTags("Unit, Heavy Unit,,Air");
            tags.AddTag("Air");
            tags.AddTag((StaticString)"Boss");

            // ToString lists the tags sorted and joined with ", ".
            Assert.Equal("Air, Boss, HeavyUnit, Unit", tags.ToString());
            Assert.True(tags.Contains((StaticString)"HeavyUnit"));

            tags.RemoveTag((StaticString)"Boss");
            // Removing a tag that is absent changes nothing, so three tags remain.
            tags.RemoveTag((StaticString)"Absent");

            Assert.Equal(3, tags.Length);
            Assert.False(tags.Contains((StaticString)"Boss"));
            // A set is contained only when all of its tags are present; semicolons split like
            // commas, and an empty set is always contained.
            Assert.True(tags.Contains((Tags)"Unit;Air"));
            Assert.False(tags.Contains((Tags)"Unit,Boss"));
            Assert.True(tags.Contains(new Tags()));
        }

        [Fact]
        public void OtherInputFormsAddTagByTag()
        {
            Tags tags = (Tags)"c;a,b";
            tags.Parse("d|a", '|');
            // The number 5 is added as the text "5", and the null argument adds nothing.
            tags.ParseTags(5, null, "e");
            Tags other = new Tags();
            other.AddTag(tags);

            // Sorting places "5" before the letters, and ToString(",") uses the given separator
            // with no space.
            Assert.Equal("5,a,b,c,d,e", other.ToString(","));
            // Casting a null string gives an empty set rather than a null value.
            Assert.True(((Tags)(string)null).IsNullOrEmpty);
        }

        [Fact]
        public void XmlSerializerRoundTripsTheSet()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlColorReference));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, new XmlColorReference { Tags = (Tags)"Warm;Bright, Base" });

            // The tags are written sorted and comma-joined, with no spaces.
            Assert.Contains("<Tags>Base,Bright,Warm</Tags>", text.ToString());

            // The read side also accepts a semicolon between tags.
            XmlColorReference read = (XmlColorReference)serializer.Deserialize(new StringReader(text.ToString().Replace("Base,Bright,Warm", "Base;Bright,Warm")));

            Assert.Equal("Base, Bright, Warm", read.Tags.ToString());
        }
    }
}
