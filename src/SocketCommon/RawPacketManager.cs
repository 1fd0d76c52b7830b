using System;
using System.Collections.Generic;

namespace SocketCommon
{
    /// <summary>
    /// The packet layout (2-byte size, level, type, 4-byte command code, then the body) and a
    /// shared, thread-safe pool of packet-sized byte buffers.
    /// </summary>
    public class RawPacketManager
    {
        static RawPacketManager instance = new RawPacketManager();

        Stack<byte[]> tempBuffers = new Stack<byte[]>();

        RawPacketManager()
        {
            for (int i = 0; i < PacketConstants.RawPacketInitPoolSize; i++)
                tempBuffers.Push(new byte[PacketConstants.MaxPacketBodySize]);
        }

        public static RawPacketManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Size, level and type: the command code follows at this index.
        /// </summary>
        public static int GetPacketHeaderSize()
        {
            return sizeof(UInt16) + sizeof(byte) + sizeof(byte);
        }

        public static int GetPacketBodyIndex()
        {
            return GetPacketHeaderSize() + sizeof(uint);
        }

        public byte[] GetTempBuffer()
        {
            lock (tempBuffers)
            {
                if (tempBuffers.Count > 0)
                    return tempBuffers.Pop();
            }
            return new byte[PacketConstants.MaxPacketBodySize];
        }

        public void PutTempBuffer(byte[] _buffer)
        {
            lock (tempBuffers)
            {
                tempBuffers.Push(_buffer);
            }
        }
    }
}
