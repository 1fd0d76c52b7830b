using System;

namespace SocketCommon
{
    /// <summary>
    /// Base of every socket packet: the command code, the header (size, level, type) and the raw
    /// buffer the body is packed into. A received packet is read from the bytes it is made with.
    /// </summary>
    public abstract class PacketBase
    {
        public uint cmdCode;
        public RawPacketHeader rawPacketHeader;
        // Made on first use (512 000 bytes each), so pooled packets cost nothing until used.
        public RawPacket rawPacket;

        StateObject stateObject;

        public PacketBase()
        {
        }

        public PacketBase(StateObject _so, byte[] _buffer, int _readsize)
        {
            SetStateObject(_so);
            ConvertByteToClass(_buffer, _readsize);
        }

        public void SetStateObject(StateObject _so)
        {
            stateObject = _so;
        }

        public StateObject GetStateObject()
        {
            return stateObject;
        }

        /// <summary>
        /// Hands the packet to the net object of the connection it came from; 1 asks for that
        /// connection to be shut.
        /// </summary>
        public int CallbackPacketHandler()
        {
            return stateObject.netObject.CallbackPacketHandler(this);
        }

        /// <summary>
        /// Starts a packet to send: the buffer is emptied and the header gets the protocol level and
        /// the type bits (RawPacketHeader.PacketType, 4 = encrypted body).
        /// </summary>
        protected void InitPackingPacket(int _cmdCode, int _level, int _type)
        {
            cmdCode = (uint)_cmdCode;
            rawPacketHeader = new RawPacketHeader();
            rawPacketHeader.m_byLevel = (byte)_level;
            rawPacketHeader.m_byType = (byte)_type;
            if (rawPacket == null)
                rawPacket = new RawPacket();
            rawPacket.GetBuffer().ClearBuffer();
        }

        /// <summary>
        /// Copies the received bytes into this packet's own buffer, ready to be read from the body.
        /// </summary>
        protected void PreConvertByteToClassBase(byte[] readbuffer, int readsize)
        {
            if (rawPacket == null)
                rawPacket = new RawPacket();
            FGSocketBuffer buffer = rawPacket.GetBuffer();
            buffer.ClearBuffer();
            Array.Copy(readbuffer, 0, buffer.GetBuffer(), 0, readsize);
        }

        protected abstract byte[] ConvertClassToByte();

        protected abstract void ConvertByteToClass(byte[] readbuffer, int readsize);
    }
}
