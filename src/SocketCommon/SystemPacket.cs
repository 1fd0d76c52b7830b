/*
 * Carries a system message code and text under CS_SysMsgToSend, with the same code-then-string
 * layout as ErrorPacket. One constructor decodes received bytes through the base class. The other
 * binds a state object, stores the code and message and packs them immediately. The nested enum
 * lists message codes from UnknownMsg (0) to SocketConnected (3), which are passed as plain ints
 * in msgcode.
 */
using UnityEngine;

namespace SocketCommon
{
    public class SystemPacket : PacketBase {
        public enum PacketSystemCode {
            UnknownMsg = 0,
            DefaultMsg = 1,
            SocketClose = 2,

			SocketConnected = 3
        };

        public string msgstring;
        /// <summary>
        /// This is zero, UnknownMsg, until the packing constructor assigns a code.
        /// </summary>
        public int msgcode;

        //-------------------------------------------------------
        public SystemPacket(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {

        }


        //-------------------------------------------------------
        public SystemPacket(StateObject _so, int _msgcode, string _msgstring)
        {
            // The state object is bound before InitPackingPacket, because this constructor skips
            // the base constructor that receives one.
            SetStateObject(_so);

            // packing
            InitPackingPacket((int)PacketCommonCode.CS_SysMsgToSend, 0, 4);

            // packing
            msgcode = _msgcode;
            msgstring = _msgstring;
            ConvertClassToByte();

        }

        //-------------------------------------------------------
        override protected byte[] ConvertClassToByte() {
            FGSocketBuffer sendbuffer = rawPacket.GetBuffer();

            sendbuffer.PackToBuffer(msgcode);
            sendbuffer.PackToBuffer(msgstring);

            sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        //-------------------------------------------------------
        override protected void ConvertByteToClass(byte[] readbuffer, int readsize) {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
            fb.ExtractFromBuffer(ref msgcode);
            fb.ExtractFromBuffer(ref msgstring);

        }

    }

}
