/*
 * Exercises packing of each primitive type under CS_EchoTest: one double, float, long, int, short,
 * char, bool and string. MakeSamplePacket sets fixed values and packs them, and ConvertByteToClass
 * reads them back in the same order. A decoded packet can then be compared against the values set
 * here.
 */
namespace SocketCommon {
    public class SampleEchoPacket : PacketBase {

        double aDoubl;
        float aSingl;
        long aLong;
        int anInt;
        short aShort;
        char aChar;
        bool aBool;
        string astring;

        public SampleEchoPacket() {

        }

        public SampleEchoPacket(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }


        public void MakeSamplePacket() {

            InitPackingPacket((int)PacketCommonCode.CS_EchoTest, 0, 4);

            aDoubl = 0.1111111111111111;
            // A float keeps about seven significant digits, so the decoded value is the nearest
            // float to 0.11111111, not that exact decimal.
            aSingl = 0.11111111f;
            // 1111111111111111111 fits in a long (max about 9.22e18). Likewise, 1111111111 fits in
            // an int (max 2147483647) and 11111 fits in a short (max 32767).
            aLong = 1111111111111111111;
            anInt = 1111111111;
            aShort = 11111;
            aChar = '*';
            aBool = true;
            astring = "1234567890";

            ConvertClassToByte();
        }


        override protected byte[] ConvertClassToByte() {

            FGSocketBuffer sendbuffer = rawPacket.GetBuffer();

            sendbuffer.PackToBuffer(aDoubl);
            sendbuffer.PackToBuffer(aSingl);
            sendbuffer.PackToBuffer(aLong);
            sendbuffer.PackToBuffer(anInt);
            sendbuffer.PackToBuffer(aShort);
            sendbuffer.PackToBuffer(aChar);
            sendbuffer.PackToBuffer(aBool);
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
            fb.ExtractFromBuffer(ref aDoubl);
            fb.ExtractFromBuffer(ref aSingl);
            fb.ExtractFromBuffer(ref aLong);
            fb.ExtractFromBuffer(ref anInt);
            fb.ExtractFromBuffer(ref aShort);
            fb.ExtractFromBuffer(ref aChar);
            fb.ExtractFromBuffer(ref aBool);
            fb.ExtractFromBuffer(ref astring);

        }

    }
}
