// Stand-in for XNA's Microsoft.Xna.Framework.Net.PacketWriter and PacketReader: a BinaryWriter that
// builds a packet in memory for LocalNetworkGamer.SendData, and a BinaryReader that
// LocalNetworkGamer.ReceiveData fills with a received packet.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// Bytes written since the last send, and empties the writer for the next packet.
        /// </summary>
        internal byte[] TakeBytes()
        {
            MemoryStream Stream = (MemoryStream)BaseStream;
            byte[] abData = Stream.ToArray();
            Stream.SetLength(0);
            return abData;
        }
    }

    public class PacketReader : BinaryReader
    {
        private readonly MemoryStream m_Stream;

        public PacketReader()
            : this(new MemoryStream())
        {
        }

        private PacketReader(MemoryStream a_Stream)
            : base(a_Stream)
        {
            m_Stream = a_Stream;
        }

        /// <summary>
        /// Replaces what the reader holds with a packet, to be read from its first byte.
        /// </summary>
        internal void Fill(byte[] a_abData)
        {
            m_Stream.SetLength(0);
            m_Stream.Write(a_abData, 0, a_abData.Length);
            m_Stream.Position = 0;
        }
    }
}
