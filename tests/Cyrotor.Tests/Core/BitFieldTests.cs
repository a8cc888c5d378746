/*
 * Checks BitField: setting, reading and clearing bits, growth on writes, sizes rounded to whole
 * bytes, and its hex and binary text.
 */
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class BitFieldTests
    {
        [Fact]
        public void SetsReadsAndClearsBits()
        {
            BitField bits = new BitField(16u);
            bits.SetOn(0);
            bits.SetOn(9);
            bits.SetOn(15);
            bits.SetOff(0);

            Assert.False(bits.IsOn(0));
            Assert.True(bits.IsOn(9));
            Assert.True(bits.IsOn(15));
            // Bits 9 and 15 make 0x8200; both strings print the highest byte first.
            Assert.Equal("8200", bits.ToHexString());
            Assert.Equal("10000010 00000000", bits.ToString());
        }

        [Fact]
        public void WritesPastTheEndGrowAndReadsDoNot()
        {
            BitField bits = new BitField();

            // A read past the end gives false without growing, while a write grows the size to a
            // whole byte: bit 40 gives 48, and even clearing bit 60 gives 64.
            Assert.False(bits.IsOn(100));
            Assert.Equal(32u, bits.Size);

            bits.SetOn(40);
            Assert.Equal(48u, bits.Size);
            Assert.True(bits.IsOn(40));

            bits.SetOff(60);
            Assert.Equal(64u, bits.Size);

            // A size of 9 rounds up to 16, dropping bit 40; a zero-sized field grows to 8 on its
            // first write.
            bits.Size = 9u;
            Assert.Equal(16u, bits.Size);
            Assert.False(bits.IsOn(40));

            BitField empty = new BitField(0u);
            empty.SetOn(3);
            Assert.Equal(8u, empty.Size);
        }

        [Fact]
        public void FillAndClearCoverEveryByte()
        {
            BitField bits = new BitField(17u);
            // 17 bits round up to three bytes, so bit 23 exists and is filled.
            bits.Fill();

            Assert.True(bits.IsOn(23));
            Assert.Equal("FF FFFF", bits.ToHexString());

            bits.Clear();
            Assert.Equal("00 0000", bits.ToHexString());
        }
    }
}
