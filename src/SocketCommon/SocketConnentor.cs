using System.Net.Sockets;
using System.Runtime.InteropServices; //Marshal

#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID
#endif

using System.Security.Cryptography;
using SocketCommon;

namespace SocketCommon
{
    public delegate void CallbackConnect(SocketConnentor _sc);

    public class SocketConnentor
    {

        // PUBLIC PROPERTIES ======================================================
        public SocketState state = SocketState.SocketState_None;

        // 자동 재연결 필요여부
        private bool needAutoReconnect = false;
        public SocketTypeConfig _socketTypeConfig;

        // TCP
        TcpClient _tcpClient;

		public TcpClient GetTcpClient()
		{
			return _tcpClient;
		}

        public void SetAutoReconnect(bool bValue)
        {
            this.needAutoReconnect = bValue;
        }
    }
}
