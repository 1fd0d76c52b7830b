/*
 * Builds and parses the agent authentication request, which carries two strings: the auth key
 * followed by the manager id. MakeAgent_Auth_Req starts a packet with the CS_Agent_Auth_Req
 * command, stores both values and packs them at once. The buffer constructor hands received bytes
 * to the base class for decoding.
 */
namespace SocketCommon {
	public class Agent_Auth_Req : PacketBase {
		public string Agent_Auth_Key = string.Empty;
		public string AgentMgrID = string.Empty;

        public Agent_Auth_Req() {

        }

        public Agent_Auth_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize) {

        }

        public void MakeAgent_Auth_Req(string _Agent_Auth_Key, string _AgentMgrID) {

            InitPackingPacket((int)PacketCommonCode.CS_Agent_Auth_Req, 0, 4);

            Agent_Auth_Key = _Agent_Auth_Key;
			AgentMgrID = _AgentMgrID;
            ConvertClassToByte();
        }

        override protected byte[] ConvertClassToByte() {
			FGSocketBuffer sendbuffer = rawPacket.GetBuffer();
			sendbuffer.PackToBuffer(Agent_Auth_Key);
			sendbuffer.PackToBuffer(AgentMgrID);
			sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
			// Extraction order must mirror ConvertClassToByte, key first and then manager id, or
			// each string is read into the wrong field.
			fb.ExtractFromBuffer(ref Agent_Auth_Key);
			fb.ExtractFromBuffer(ref AgentMgrID);
		}
    }
}
