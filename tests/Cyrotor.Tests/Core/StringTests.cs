/*
 * Tests for the string helpers: splitting while keeping each separator as its own piece, replacing
 * tokens from a dictionary, and wildcard matching with * and ?.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class StringTests
    {
        [Fact]
        public void SplitAndKeepYieldsEachSeparatorAsAPiece()
        {
            Assert.Equal(new[] { "a", ",", "b", ";", "c" }, Cyrotor.String.SplitAndKeep("a,b;c", Cyrotor.String.Separators).ToArray());
            // Leading and doubled separators give empty pieces, but no empty piece follows the
            // final separator.
            Assert.Equal(new[] { "", ",", "a", ",", "", ",", "b", "," }, Cyrotor.String.SplitAndKeep(",a,,b,", Cyrotor.String.Separators).ToArray());
        }

        [Fact]
        public void ReplaceSwapsTokensFoundAsKeys()
        {
            string updated;
            Dictionary<string, string> values = new Dictionary<string, string> { { "$Name", "Ann" }, { "$Age", "7" } };

            // The return value reports whether anything was replaced; when nothing was, the output
            // is the unchanged input.
            Assert.True(Cyrotor.String.Replace("Hello $Name, age $Age", values, out updated));
            Assert.Equal("Hello Ann, age 7", updated);
            Assert.False(Cyrotor.String.Replace("nothing here", values, out updated));
            Assert.Equal("nothing here", updated);
            // A null input with a null dictionary gives false and an empty string, not null.
            Assert.False(Cyrotor.String.Replace(null, null, out updated));
            Assert.Equal(string.Empty, updated);
        }

        [Theory]
        [InlineData("AXB", "A*B", false, true)]
        [InlineData("AB", "AB*", false, true)]
        [InlineData("AB", "AB?", false, false)]
        [InlineData("ABC", "A?C", false, true)]
        [InlineData("ABC", "AB", false, false)]
        [InlineData("abc", "A*", false, false)]
        [InlineData("abc", "A*", true, true)]
        public void WildcardCompareMatchesStarsAndQuestionMarks(string expression, string wildcard, bool ignoreCase, bool expected)
        {
            Assert.Equal(expected, Cyrotor.String.WildcardCompare(expression, wildcard, ignoreCase));
        }
    }
}
