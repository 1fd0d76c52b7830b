/*
 * Exercises list and string packing under CS_ComplexTest: the body is a list of testStruct2
 * values, a list of ints and a string. MakeSamplePacket replaces both lists with new ones, fills
 * them with fixed contents and packs everything. The receiving side extracts the same three
 * members in the same order.
 */
using System.Collections.Generic;

namespace SocketCommon {
    public class SampleComplexPacket : PacketBase {
        public List<testStruct2> testCustumlist;
        public List<int> testintlist;

        public string stringtest = string.Empty;

        public SampleComplexPacket() {

        }

        public SampleComplexPacket(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }


        public void MakeSamplePacket()
        {

            InitPackingPacket((int)PacketCommonCode.CS_ComplexTest, 0, 4);

            this.testCustumlist = new List<testStruct2>();
            this.testintlist = new List<int>();

            // Adds ten structures, each set to 1, 2, 3 in t1 and to 4, 5, 6 in its own fields, so
            // every entry is identical.
            for (int i = 0; i < 10; i++)
            {
                testStruct2 cur = new testStruct2();

                cur.t1.a1 = 1;
                cur.t1.a2 = 2;
                cur.t1.a3 = 3;
                cur.b1 = 4;
                cur.b2 = 5;
                cur.b3 = 6;

                testCustumlist.Add(cur);
            }
            // Fills the int list with 0 through 14, fifteen values.
            for (int i = 0; i < 15; i++)
            {
                testintlist.Add(i);
            }

            // The string mixes ASCII with non-ASCII Korean characters.
            stringtest = "1234abcd한글";

            ConvertClassToByte();
        }


        override protected byte[] ConvertClassToByte() {

            FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
            sendbuffer.PackToBuffer(this.testCustumlist);
            sendbuffer.PackToBuffer(this.testintlist);
            sendbuffer.PackToBuffer(this.stringtest);
            sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
            fb.ExtractFromBuffer(ref testCustumlist);
            fb.ExtractFromBuffer(ref testintlist);
            fb.ExtractFromBuffer(ref stringtest);


        }

    }
}
