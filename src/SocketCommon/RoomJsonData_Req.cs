/*
 * Builds and parses the room JSON data request under CS_RoomJsonData_Req, sending a sender id, a
 * target type, a target id and a JSON string. The layout matches RoomJsonData_Ack field for field.
 * Any field change has to be made in both ConvertClassToByte and ConvertByteToClass of this class.
 */
using System;

namespace SocketCommon {
	public class RoomJsonData_Req : PacketBase {
		public long senderoid;
		public short targettype;
		public long targetoid;
		public string jsonData = string.Empty;

        public RoomJsonData_Req() {

        }

        public RoomJsonData_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeRoomJsonData_Req(long _senderoid, short _targettype, long _targetoid, String _jsonData) {

            InitPackingPacket((int)PacketCommonCode.CS_RoomJsonData_Req, 0, 4);

            senderoid = _senderoid;
			targettype = _targettype;
			targetoid = _targetoid;
			jsonData = _jsonData;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(senderoid);
			sendbuffer.PackToBuffer(targettype);
			sendbuffer.PackToBuffer(targetoid);
			// The JSON text is written last, after the three numeric values, and the header is
			// packed after it.
			sendbuffer.PackToBuffer(jsonData);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			fb.ExtractFromBuffer(ref senderoid);
			fb.ExtractFromBuffer(ref targettype);
			fb.ExtractFromBuffer(ref targetoid);
			fb.ExtractFromBuffer(ref jsonData);
		}
    }
}
