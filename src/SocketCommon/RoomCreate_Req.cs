/*
 * Builds and parses the room creation request: a long user id followed by a room key string, sent
 * under CS_RoomCreate_Req. MakeRoomCreate_Req stores both values and packs them immediately.
 * PacketPool keeps a prefilled pool of these packets for reuse.
 */
using System;

namespace SocketCommon {
	public class RoomCreate_Req : PacketBase {
		public long UserOID;
		public String RoomKey;

        public RoomCreate_Req() {

        }

        public RoomCreate_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeRoomCreate_Req(long _useroid, String _roomkey) {

            InitPackingPacket((int)PacketCommonCode.CS_RoomCreate_Req, 0, 4);

            UserOID = _useroid;
			RoomKey = _roomkey;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(UserOID);
			sendbuffer.PackToBuffer(RoomKey);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			fb.ExtractFromBuffer(ref UserOID);
			// The key is read after the user id, in the same order ConvertClassToByte writes them.
			fb.ExtractFromBuffer(ref RoomKey);
		}
    }
}
