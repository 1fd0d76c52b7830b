using System;
using System.Xml.Serialization;

namespace SocketCommon
{
    #region  ClienttoServer RawPacket
    // packet을 보낼 때 서버 또는 클라이언트간 가장 기본절인 단위의 정보
    // 내부에 rawpacket class를 가짐, 항상 받았을 때 0부터 4까지읽음
    public class RawPacketHeader
    {
        /// <summary>
        /// Values are single bits so they can be OR-ed together in m_byType. All sets every bit.
        /// </summary>
        public enum PacketType : byte
        {
            None = 0,
            Compress = 1,
            CompressEx = 2,
            Encryption = 4,
            EncryptionEx = 8,
            Fragment = 16,
            All = 255
        }

        /// <summary>
        /// UInt16, so a whole packet, header included, is at most 65535 bytes. PacketBufferBuilder
        /// reads this value from the first two bytes of each received packet.
        /// </summary>
        public UInt16 m_nPacketSize;		// 전체 사이즈	
        public byte m_byLevel;				// 프로토콜 버전, extension
        public byte m_byType;				// 속성

        public RawPacketHeader()
        {
        }

    }



    // raw packet 의 실제 정보, 
    public class RawPacketBody : RawPacketHeader
    {
        private FGSocketBuffer fgSocketBuffer;
        public RawPacketBody()
        {
        }

        /// <summary>
        /// Throws rather than returning null. RawPacket's constructor creates the buffer; a body
        /// that never called InitFGSocketBuffer fails here.
        /// </summary>
        public FGSocketBuffer GetBuffer()
        {
            if (fgSocketBuffer == null)
                throw new Exception("fgSocketBuffer== null ");
            else
                return fgSocketBuffer;
        }

        protected FGSocketBuffer InitFGSocketBuffer()
        {
            fgSocketBuffer = new FGSocketBuffer();
            return fgSocketBuffer;
        }

        public void ClearBuffer()
        {
            fgSocketBuffer.ClearBuffer(1);
        }
    }


    #endregion ClienttoServer RawPacket


    #region RawPacket
    // Client에서 Server에게 단일 샷으로 packet 보냄 
    public class RawPacket : RawPacketBody
    {
        public RawPacket()
        {
            // InitFGSocketBuffer must run before ClearBuffer, which dereferences the buffer
            // without a null check.
            InitFGSocketBuffer();
            ClearBuffer();
        }
    }
    #endregion RawPacket
}
