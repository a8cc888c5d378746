/*
 * Replaces the base reader's primitive decoding so that multi-byte values are read in big-endian
 * order. InternalFill reads exactly the requested number of bytes into one static buffer. On
 * little-endian hosts, InternalReadBytes then reverses those bytes before BitConverter decodes
 * them from offset 0. Strings are a 4-byte big-endian length followed by that many encoded bytes,
 * matching what the companion BinaryWriter produces. Every instance shares the buffer, so each
 * value is decoded from it before the next read overwrites it.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;

#endregion Using Directives

namespace Cyrotor.Unity.Messaging
{
    public class BinaryReader : System.IO.BinaryReader
    {
        #region Constants

        /// <summary>
        /// 4096 bytes: the starting buffer size and the step by which ReadString enlarges it.
        /// </summary>
        private const int BufferAllocationBlocSize = 0x1000;

        #endregion Constants

        #region Static Fields

        private static byte[] buffer;

        #endregion Static Fields

        #region Constructors and Destructors

        static BinaryReader()
        {
            buffer = new byte[BufferAllocationBlocSize];
        }

        public BinaryReader(Stream input) : base(input)
        {
            // Kept so ReadString can decode with it; defaults to UTF-8 when none is given.
            this.Encoding = System.Text.Encoding.UTF8;
        }

        public BinaryReader(Stream input, System.Text.Encoding encoding) : base(input, encoding)
        {
            this.Encoding = encoding;
        }

        #endregion Constructors and Destructors

        #region Properties

        public Encoding Encoding { get; private set; }

        #endregion Properties

        #region Public Methods and Operators

        public override bool ReadBoolean()
        {
            // A single byte has no byte order, so it is filled without reversal; any nonzero byte
            // decodes as true.
            this.InternalFill(1);
            return BitConverter.ToBoolean(buffer, 0);
        }

        public override char ReadChar()
        {
            // Reads a fixed 2-byte UTF-16 code unit rather than decoding with Encoding as the base
            // reader does, matching the writer's char format.
            this.InternalReadBytes(2);
            return BitConverter.ToChar(buffer, 0);
        }

        public override double ReadDouble()
        {
            this.InternalReadBytes(8);
            return BitConverter.ToDouble(buffer, 0);
        }

        public override short ReadInt16()
        {
            this.InternalReadBytes(2);
            return BitConverter.ToInt16(buffer, 0);
        }

        public override int ReadInt32()
        {
            this.InternalReadBytes(4);
            return BitConverter.ToInt32(buffer, 0);
        }

        public override long ReadInt64()
        {
            this.InternalReadBytes(8);
            return BitConverter.ToInt64(buffer, 0);
        }

        public override float ReadSingle()
        {
            this.InternalReadBytes(4);
            return BitConverter.ToSingle(buffer, 0);
        }

        public override string ReadString()
        {
            // A zero or negative length returns string.Empty without consuming any more bytes.
            int length = this.ReadInt32();
            if (length > 0)
            {
                // On seekable streams, a length longer than the remaining bytes throws before
                // anything is read.
                if (this.BaseStream.CanSeek && length > this.BaseStream.Length - this.BaseStream.Position)
                {
                    throw new EndOfStreamException();
                }

                // Grows the buffer to the next multiple of 4096 above length, e.g. 5000 gives 8192
                // and 4096 gives 8192; on non-seekable streams, InternalFill grows it instead.
                if (length >= buffer.Length && this.BaseStream.CanSeek)
                {
                    int coef = length/BufferAllocationBlocSize;
                    int newLength = (coef*BufferAllocationBlocSize) + BufferAllocationBlocSize;
                    Array.Resize(ref buffer, newLength);
                }

                // The text bytes are filled without reversal because encoded text already has a
                // fixed byte order.
                this.InternalFill(length);

                return this.Encoding.GetString(buffer, 0, length);
            }

            return string.Empty;
        }

        public override ushort ReadUInt16()
        {
            this.InternalReadBytes(2);
            return BitConverter.ToUInt16(buffer, 0);
        }

        public override uint ReadUInt32()
        {
            this.InternalReadBytes(4);
            return BitConverter.ToUInt32(buffer, 0);
        }

        public override ulong ReadUInt64()
        {
            this.InternalReadBytes(8);
            return BitConverter.ToUInt64(buffer, 0);
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Loops because Read may return fewer bytes than requested, and throws if the stream ends
        /// first. When the buffer is full it grows by at most its own size: for 10000 bytes with a
        /// 4096-byte buffer, it reads 4096, grows to 8192, reads 4096, grows to 10000 and reads
        /// 1808.
        /// </summary>
        private void InternalFill(int count)
        {
            int offset = 0;
            while (offset < count)
            {
                if (offset == buffer.Length)
                {
                    Array.Resize(ref buffer, offset + System.Math.Min(count - offset, offset));
                }

                int read = this.Read(buffer, offset, System.Math.Min(count, buffer.Length) - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }

                offset += read;
            }
        }

        private void InternalReadBytes(int count)
        {
            this.InternalFill(count);

            if (BitConverter.IsLittleEndian)
            {
                // Swaps bytes i and count-1-i for the first half, e.g. for 4 bytes 0↔3 and 1↔2,
                // turning big-endian input into host order.
                for (int i = 0; i < (count >> 1); i++)
                {
                    byte b = buffer[i];
                    buffer[i] = buffer[count - i - 1];
                    buffer[count - i - 1] = b;
                }
            }
        }

        #endregion Methods
    }
}
