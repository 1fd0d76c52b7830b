/*
 * Builds and parses the login request under CS_Login_Req, with the same body layout as the
 * acknowledgement: a short reason, then a long player id. Packing happens only inside
 * MakeLogin_Req, which starts the packet with the command code and then writes both fields.
 */
namespace SocketCommon {
	public class Login_Req : PacketBase {
		public short Loginreason;
		public long playeroid;

        public Login_Req() {

        }

        public Login_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeLogin_Req(short _reason, long _playeroid) {

            InitPackingPacket((int)PacketCommonCode.CS_Login_Req, 0, 4);

            Loginreason = _reason;
            playeroid = _playeroid;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(Loginreason);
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
			// Fields are read back in packing order, reason first and player id second.
			fb.ExtractFromBuffer(ref Loginreason);
			fb.ExtractFromBuffer(ref playeroid);
		}
    }
}
