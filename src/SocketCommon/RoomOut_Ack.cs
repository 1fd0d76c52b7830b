/*
 * Builds and parses the room exit acknowledgement under CS_RoomOut_Ack: a short reason, stored in
 * the Logoutreason field, followed by a long player id. MakeRoomOut_Ack fills both fields and
 * packs them immediately. The buffer constructor passes received bytes to the base class.
 */
namespace SocketCommon {
	public class RoomOut_Ack : PacketBase {
		public short Logoutreason;
		public long playeroid;

        public RoomOut_Ack() {

        }

        public RoomOut_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeRoomOut_Ack(short _reason, long _playeroid) {

            InitPackingPacket((int)PacketCommonCode.CS_RoomOut_Ack, 0, 4);

            Logoutreason = _reason;
            playeroid = _playeroid;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(Logoutreason);
			sendbuffer.PackToBuffer(playeroid);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			// The reason comes before the player id here, as in ConvertClassToByte.
			fb.ExtractFromBuffer(ref Logoutreason);
			fb.ExtractFromBuffer(ref playeroid);
		}
    }
}
