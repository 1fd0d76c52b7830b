/*
 * Builds and parses the forced logout request: a short reason followed by a long player id, under
 * the CS_ForceLogout_Req command. MakeForceLogout_Req fills both fields and packs them
 * immediately. Changing a field afterwards does not alter the packed bytes unless the packet is
 * packed again.
 */
namespace SocketCommon {
	public class ForceLogout_Req : PacketBase {
		public short ForceLogout_Reqreason;
		public long playeroid;

        public ForceLogout_Req() {

        }

        public ForceLogout_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeForceLogout_Req(short _reason, long _playeroid) {

            InitPackingPacket((int)PacketCommonCode.CS_ForceLogout_Req, 0, 4);

            ForceLogout_Reqreason = _reason;
            playeroid = _playeroid;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(ForceLogout_Reqreason);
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
			// The reason is read before the player id, matching the packing order; swapping either
			// side would misread both values.
			fb.ExtractFromBuffer(ref ForceLogout_Reqreason);
			fb.ExtractFromBuffer(ref playeroid);
		}
    }
}
