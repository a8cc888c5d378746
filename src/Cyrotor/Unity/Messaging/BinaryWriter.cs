/*
 * Mirrors the companion BinaryReader by writing primitives in big-endian order. BitConverter gives
 * the bytes in host order. On little-endian hosts, InternalWriteBytes copies them reversed into a
 * static buffer shared by all instances before writing them. Strings are written as a 4-byte
 * big-endian byte count followed by the encoded bytes, and both null and empty strings are written
 * as a bare length of 0.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;

#endregion Using Directives

namespace Cyrotor.Unity.Messaging
{
    public class BinaryWriter : System.IO.BinaryWriter
    {
        #region Constants

        private const int BufferAllocationBlocSize = 0x1000;

        #endregion Constants

        #region Static Fields

        /// <summary>
        /// Staging area for reversed primitives and encoded strings; it starts at 4096 bytes, only
        /// ever grows, and so always holds the largest 8-byte primitive.
        /// </summary>
        private static byte[] buffer;

        #endregion Static Fields

        #region Constructors and Destructors

        static BinaryWriter()
        {
            buffer = new byte[BufferAllocationBlocSize];
        }

        public BinaryWriter(Stream input) : base(input)
        {
            this.Encoding = System.Text.Encoding.UTF8;
        }

        public BinaryWriter(Stream input, System.Text.Encoding encoding) : base(input, encoding)
        {
            this.Encoding = encoding;
        }

        #endregion Constructors and Destructors

        #region Properties

        public Encoding Encoding { get; private set; }

        #endregion Properties

        #region Public Methods and Operators

        public override void Write(bool value)
        {
            // GetBytes yields one byte here, so the reversal does nothing and the value is written
            // as 0 or 1.
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(char value)
        {
            // Written as a 2-byte UTF-16 code unit in big-endian order, which is the form ReadChar
            // expects.
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(double value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(float value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(int value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(long value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(short value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(string value)
        {
            // Null and empty both go out as length 0, so the reader returns string.Empty for
            // either.
            if (!string.IsNullOrEmpty(value))
            {
                // Counts encoded bytes, not characters, e.g. "é" is 2 bytes in UTF-8.
                int length = this.Encoding.GetByteCount(value);
                if (length >= buffer.Length)
                {
                    // Rounds up to the next multiple of 4096 above length, e.g. 4096 grows the
                    // buffer to 8192.
                    int coef = length/BufferAllocationBlocSize;
                    int newLength = (coef*BufferAllocationBlocSize) + BufferAllocationBlocSize;
                    Array.Resize(ref buffer, newLength);
                }

                // Goes through the int override, so the prefix is a 4-byte big-endian value, as
                // ReadString expects.
                this.Write(length);
                this.Encoding.GetBytes(value, 0, value.Length, buffer, 0);
                base.Write(buffer, 0, length);
            }
            else
            {
                this.Write(0);
            }
        }

        public override void Write(uint value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(ulong value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        public override void Write(ushort value)
        {
            var temp = BitConverter.GetBytes(value);
            this.InternalWriteBytes(temp);
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// On little-endian hosts the bytes are copied reversed, so int 1 (host 01 00 00 00) is
        /// written as 00 00 00 01; big-endian hosts already produce that order and write the array
        /// directly.
        /// </summary>
        private void InternalWriteBytes(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    buffer[i] = bytes[bytes.Length - i - 1];
                }

                base.Write(buffer, 0, bytes.Length);
            }
            else
            {
                base.Write(bytes);
            }
        }

        #endregion Methods
    }
}
