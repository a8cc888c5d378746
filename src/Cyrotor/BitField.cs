/*
 * Stores on/off flags packed eight per byte, least significant bit first, in a byte array. The
 * array grows when a bit past its end is set or cleared, and it can be resized to a whole number
 * of bytes. Reads past the end count as off and do not grow the array. ToHexString and ToString
 * print the bytes highest first and share one reused StringBuilder. Three self-tests, marked with
 * UnitTestMethod, check reads, resizing and the hex layout.
 */
namespace Cyrotor
{
    using System;
    using System.Collections.Generic;
    using Cyrotor.Collections;
    using Cyrotor.Test;

    public class BitField
    {
        /// <summary>
        /// Bit i lives in byte i / 8 at position i % 8, so bit 0 is the low bit of bits[0]; the
        /// array length is always whole bytes and defines Size.
        /// </summary>
        private byte[] bits;
        /// <summary>
        /// Created on the first ToString or ToHexString call and reused by both; each call empties
        /// it before writing, so each returned string is independent.
        /// </summary>
        private System.Text.StringBuilder stringBuilder;

        public BitField()
        {
            // Four bytes, which is 32 bits.
            this.bits = new byte[4];
            this.Clear();
        }

        public BitField(uint numberOfBits)
        {
            // Rounds up to whole bytes: 16 bits gives (15 / 8) + 1 = 2 bytes, and 17 bits gives
            // (16 / 8) + 1 = 3 bytes.
            uint size = numberOfBits == 0u ? 0u : ((numberOfBits - 1u) / 8u) + 1u;
            this.bits = new byte[size];
            this.Clear();
        }

        [UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_BitFieldIsOn(UnitTestResult unitTestResult)
        {
            BitField bitfield = new BitField(16u);

            // The bit 1 is off
            if (bitfield.IsOn(1))
            {
                unitTestResult.TestMessage = bitfield.ToString() + " - the bit number 1 must not be on.";
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // Set bit 1 on and 8 on
            bitfield.SetOn(1);
            bitfield.SetOn(8);

            // The bit 1 is on
            if (bitfield.IsOn(1) == false)
            {
                unitTestResult.TestMessage = bitfield.ToString() + " - the bit number 1 must be on.";
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // The bit 8 is on
            if (bitfield.IsOn(8) == false)
            {
                unitTestResult.TestMessage = bitfield.ToString() + " - the bit number 8 must be on.";
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // The bit 4 is off
            if (bitfield.IsOn(4))
            {
                unitTestResult.TestMessage = bitfield.ToString() + " - the bit number 4 must be off.";
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // The bit 150 is off
            if (bitfield.IsOn(150))
            {
                // Bit 150 falls in byte 18, far past the two bytes allocated, so IsOn should
                // report it off without growing the array, and this branch should not be reached.
                unitTestResult.TestMessage = bitfield.ToString() + " - the bit number 150 must be off.";
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            unitTestResult.TestMessage = bitfield.ToString() + " - " + bitfield.ToHexString();
            unitTestResult.State = UnitTestResult.UnitTestState.Success;
        }

        [UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_BitFieldResizing(UnitTestResult unitTestResult)
        {
            BitField bitfield = new BitField(16u);

            // The size must be 16 bit
            bitfield.SetOn(4);
            // SetOn(4) falls in byte 0, so the two-byte array is not grown.
            if (bitfield.Size != 16u)
            {
                unitTestResult.TestMessage = string.Format("The bitfield size is {0} and must be 16", bitfield.Size);
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // Resize to 17 bit (must become 24 bit size)
            bitfield.Size = 17u;
            // A size of 17 rounds up to three bytes, which is reported as 24 bits.
            if (bitfield.Size != 24u)
            {
                unitTestResult.TestMessage = string.Format("The bitfield size is {0} and must be 24", bitfield.Size);
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            // Set bit 20 on, then resize to 8 bit (must become 8 bit size)
            bitfield.SetOn(20);
            // Shrinking to one byte drops bytes 1 and 2, so bit 20, set just above, is lost.
            bitfield.Size = 8u;
            if (bitfield.Size != 8u)
            {
                unitTestResult.TestMessage = string.Format("The bitfield size is {0} and must be 8", bitfield.Size);
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            unitTestResult.TestMessage = bitfield.ToString() + " - " + bitfield.ToHexString();
            unitTestResult.State = UnitTestResult.UnitTestState.Success;
        }

        [UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_BitFieldSetOn(UnitTestResult unitTestResult)
        {
            BitField bitfield = new BitField(32u);
            bitfield.SetOn(0);
            bitfield.SetOn(8);
            bitfield.SetOn(9);
            bitfield.SetOn(10);
            bitfield.SetOn(11);
            bitfield.SetOn(12);
            bitfield.SetOn(13);
            bitfield.SetOn(14);
            bitfield.SetOn(15);
            bitfield.SetOn(16);
            bitfield.SetOn(31);
            bitfield.SetOn(30);
            bitfield.SetOff(30);

            // The bytes become 0x01 (bit 0), 0xFF (bits 8 to 15), 0x01 (bit 16) and 0x80 (bit 31,
            // since bit 30 was cleared again); printed highest byte first with a space after byte
            // 2, this reads 8001 FF01.
            string bf = bitfield.ToHexString();
            if (bf != "8001 FF01")
            {
                unitTestResult.TestMessage = string.Format("The bitfield content is {0} and must be 8001 FF01", bitfield.ToHexString());
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
                return;
            }

            unitTestResult.TestMessage = bitfield.ToString() + " - " + bitfield.ToHexString();
            unitTestResult.State = UnitTestResult.UnitTestState.Success;
        }

        /// <summary>
        /// Reported in bits as eight times the byte count, so it is always a multiple of 8.
        /// </summary>
        public uint Size
        {
            get
            {
                return (uint)(this.bits.Length * 8);
            }
            set
            {
                // Rounds up to whole bytes like the constructor; Array.Resize keeps the low bytes,
                // zero-fills new ones when growing and drops the high bytes when shrinking.
                uint newSize = value == 0u ? 0u : ((value - 1u) / 8u) + 1u;
                Array.Resize(ref this.bits, (int)newSize);
            }
        }

        public void Clear()
        {
            for (int i = 0; i < this.bits.Length; ++i)
            {
                this.bits[i] = 0;
            }
        }

        /// <summary>
        /// Sets every bit in the current bytes, including the padding above the last requested bit:
        /// a 17-bit field then reports bits 17 to 23 as on.
        /// </summary>
        public void Fill()
        {
            for (int i = 0; i < this.bits.Length; ++i)
            {
                this.bits[i] = 0xFF;
            }
        }

        public bool IsOn(int bitIndex)
        {
            int offset = bitIndex / 8;
            // A read past the end reports off and leaves the array as it is, unlike SetOn and
            // SetOff.
            if (offset >= this.bits.Length)
            {
                return false;
            }
            // Subtracting offset * 8 gives the position within the byte: bit 20 gives offset 2,
            // position 4 and mask 0x10.
            byte bitIndexInOffset = (byte)(bitIndex - (offset * 8));
            byte mask = unchecked((byte)(1 << bitIndexInOffset));
            return (this.bits[offset] & mask) == mask;
        }

        public void SetOff(int bitIndex)
        {
            int offset = bitIndex / 8;
            // Clearing a bit past the end still grows the array to offset + 1 bytes; the new bytes
            // start at zero, so Size can jump by more than eight bits.
            if (offset >= this.bits.Length)
            {
                byte[] bytes = new byte[offset + 1];
                Array.Copy(this.bits, bytes, this.bits.Length);
                this.bits = bytes;
            }

            byte bitIndexInOffset = (byte)(bitIndex - (offset * 8));
            byte mask = unchecked((byte)(1 << bitIndexInOffset));
            // ANDing with the inverted mask clears only the target bit and keeps the other seven.
            this.bits[offset] &= unchecked((byte)~mask);
        }

        public void SetOn(int bitIndex)
        {
            int offset = bitIndex / 8;
            // Grows to exactly offset + 1 bytes and copies the old ones, so setting bit 20 on a
            // 16-bit field yields three bytes, a Size of 24.
            if (offset >= this.bits.Length)
            {
                byte[] bytes = new byte[offset + 1];
                Array.Copy(this.bits, bytes, this.bits.Length);
                this.bits = bytes;
            }

            byte bitIndexInOffset = (byte)(bitIndex - (offset * 8));
            byte mask = unchecked((byte)(1 << bitIndexInOffset));
            this.bits[offset] |= mask;
        }

        public string ToHexString()
        {
            if (this.stringBuilder == null)
            {
                // Capacity is taken from the byte count only at first use; any later growth is
                // handled by StringBuilder itself.
                this.stringBuilder = new System.Text.StringBuilder(this.bits.Length * 8);
            }

            this.stringBuilder.Remove(0, this.stringBuilder.Length);
            for (int i = this.bits.Length - 1; i >= 0; --i)
            {
                byte b = this.bits[i];
                this.stringBuilder.Append(b.ToString("X2"));
                // A space follows every even, nonzero byte index, which groups the output into
                // 16-bit words counted from the low end: four bytes give HHHH HHHH and three give
                // HH HHHH.
                if (i > 0 && ((i % 2) == 0))
                {
                    this.stringBuilder.Append(' ');
                }
            }
            return this.stringBuilder.ToString();
        }

        public override string ToString()
        {
            if (this.stringBuilder == null)
            {
                this.stringBuilder = new System.Text.StringBuilder(this.bits.Length * 8);
            }

            this.stringBuilder.Remove(0, this.stringBuilder.Length);
            for (int i = this.bits.Length - 1; i >= 0; --i)
            {
                byte b = this.bits[i];
                // Each byte is written as eight binary digits, most significant first, with a
                // space between bytes, so bit 0 is the last character.
                this.stringBuilder.Append(Convert.ToString(b, 2).PadLeft(8, '0'));
                if (i > 0)
                {
                    this.stringBuilder.Append(' ');
                }
            }
            return this.stringBuilder.ToString();
        }
    }
}
