/*
 * Base type for network messages, serialized with the big-endian reader and writer. Pack resets a
 * static MemoryStream and writer, both created on first use and shared by all messages, runs the
 * virtual Pack, and returns a copy of the bytes. Unpack wraps the given bytes in a stream and runs
 * the virtual Unpack. Derived messages override these virtual methods, and the layout written here
 * starts with the 2-byte ID. When Application.DebugNetwork is set, a 4-byte marker follows the ID,
 * so both ends must use the same setting.
 */
#region Using Directives

using System.IO;
using Cyrotor.Unity.Framework;

#endregion Using Directives

namespace Cyrotor.Unity.Messaging
{
    public class Message : IMessage
    {
        #region Fields

        private static MemoryStream memoryStream = null;

        private static BinaryWriter writer;

        private MemoryStream stream;

        #endregion Fields

        #region Constructors and Destructors

        public Message(short id)
        {
            this.ID = id;
        }

        internal Message()
        {
        }

        #endregion Constructors and Destructors

        #region Properties

        public short ID { get; private set; }

        #endregion Properties

        #region Public Methods and Operators

        /// <summary>
        /// Any exception thrown while unpacking, such as an end-of-stream error on truncated input,
        /// yields null instead of a partial message; the ref array is only read.
        /// </summary>
        public static T TranslateMessage<T>(ref byte[] buffer) where T : Message, new()
        {
            var result = new T();
            try
            {
                result.Unpack(buffer);
            }
            catch
            {
                return null;
            }

            return result;
        }

        public byte[] Pack()
        {
            if (memoryStream == null)
            {
                // 2097152 bytes (2 MiB) is only the initial capacity; the expandable stream grows
                // beyond it if a message is larger.
                memoryStream = new MemoryStream(2097152);
                writer = new BinaryWriter(memoryStream);
            }

            // Rewinding and truncating drops the previous message's bytes, so ToArray returns only
            // this message.
            memoryStream.Seek(0, SeekOrigin.Begin);
            memoryStream.SetLength(0);

            this.Pack(writer);
            return memoryStream.ToArray();
        }

        public void Unpack(byte[] bytes)
        {
            this.stream = new MemoryStream(bytes);

            // Disposing the reader also closes the wrapped stream.
            using (var reader = new BinaryReader(this.stream))
            {
                this.Unpack(reader);
            }
        }

        #endregion Public Methods and Operators

        #region Methods

        protected virtual void Pack(BinaryWriter writer)
        {
            // Goes through the Int16 override, so the ID is written as 2 big-endian bytes.
            writer.Write(this.ID);

            if (Cyrotor.Unity.Framework.Application.DebugNetwork)
            {
                writer.Write((uint)0xEFEFEFEF);
            }
        }

        protected virtual void Unpack(BinaryReader reader)
        {
            this.ID = reader.ReadInt16();

            if (Cyrotor.Unity.Framework.Application.DebugNetwork)
            {
                // Skips the 4-byte marker written under the same flag; a mismatch between the two
                // ends would shift every later field by 4 bytes.
                reader.ReadUInt32();
            }
        }

        #endregion Methods
    }
}
