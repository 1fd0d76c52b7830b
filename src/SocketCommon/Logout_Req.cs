/*
 * Builds and parses the logout request under CS_Logout_Req; the body is one short reason, laid out
 * the same as in the acknowledgement. Packing happens inside MakeLogout_Req, so a reason assigned
 * after that call returns is not in the packed bytes.
 */
namespace SocketCommon {
	public class Logout_Req : PacketBase {
		public short Logoutreason;

        public Logout_Req() {

        }

        public Logout_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeLogout_Req(short _reason) {

            InitPackingPacket((int)PacketCommonCode.CS_Logout_Req, 0, 4);

            Logoutreason = _reason;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(Logoutreason);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			// The header is extracted first, and the reason follows it in the same order the
			// sender packed them.
			fb.ExtractFromBuffer(ref Logoutreason);
		}
    }
}
