/*
 * Packs and unpacks a single string under CS_StringSample. MakeSamplePacket overwrites astring
 * only when given a non-empty value, then packs whatever astring holds.
 */
using System;

namespace SocketCommon {
    public class StringSamplePacket : PacketBase {

        public string astring;

        public StringSamplePacket() {

        }

        public StringSamplePacket(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }


        public void MakeSamplePacket(String _s = "") {

            InitPackingPacket((int)PacketCommonCode.CS_StringSample, 0, 4);

            // With the default empty argument, astring is left unchanged. A new packet then packs
            // astring while it is still null, and a reused one packs its previous string.
            if (!String.IsNullOrEmpty(_s)) {
                astring = _s;
            }

            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {

            FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
            sendbuffer.PackToBuffer(astring);
            sendbuffer.PackHeaderToBuffer(this);

            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
            fb.ExtractFromBuffer(ref astring);
        }
    }
}
