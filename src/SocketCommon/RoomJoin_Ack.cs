/*
 * Builds and parses the room join acknowledgement, sent under CS_RoomJoin_Ack, whose whole body is
 * one MultiGameRoomStruct. MakeRoomJoin_Ack keeps the caller's object by reference and packs it
 * straight away. Later edits to that object are not reflected in the bytes already packed.
 */
namespace SocketCommon {
	public class RoomJoin_Ack : PacketBase {
		public MultiGameRoomStruct mgrs;

        public RoomJoin_Ack() {

        }

        public RoomJoin_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeRoomJoin_Ack(MultiGameRoomStruct _mgrs) {

            InitPackingPacket((int)PacketCommonCode.CS_RoomJoin_Ack, 0, 4);

            mgrs = _mgrs;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(mgrs);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			// Makes sure a MultiGameRoomStruct exists before extraction; a packet that already
			// holds one reuses it.
			if( mgrs == null )
			{
				mgrs = new MultiGameRoomStruct();
			}
			fb.ExtractFromBuffer(ref mgrs);
		}
    }
}
