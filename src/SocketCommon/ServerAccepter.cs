/*
 * Accepts TCP connections and runs the server's packet-dispatch loop. SocketAccepter binds and
 * listens, and each AcceptCallback re-arms BeginAccept so accepting goes on in the background.
 * Meanwhile the thread that called StartListening blocks in a loop that drains the shared
 * PacketQueue. Each accepted socket gets a new ServerNetObject from the factory. That object
 * stores the socket, marks itself connected and starts receiving. Its packets come back through
 * the queue and are handled on the listening thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SocketCommon
{
    public class ServerNetObject : NetObjectBase
    {
        public ServerNetObject()
        {

        }

        public override int  CallbackPacketHandler(PacketBase _pb)
        {
            
            return 0;
        }

        public override void CallbackReleaseNetObject(int _reasen, string _reasenstring)
        {
        }

        /// <summary>
        /// Shutdown and close errors are swallowed so that the release callback still runs.
        /// socketHandle is nulled afterwards, so later byte sends on this object do nothing.
        /// </summary>
        public override void ForceShutdownSocket(short _reason)
        {
            try
            {
                socketHandle.Shutdown(SocketShutdown.Both);
                socketHandle.Close();
                IsConnected = false;
            }
            catch
            {

            }
            ReleaseNetObject(_reason, string.Format("ReleaseSocketConnentor [{0}]", _reason));
            socketHandle = null;

        }


        #region Accpet, Listen

        public virtual void AcceptCallback(Socket _sockethandle)
        {

            // The handle must be stored before StartAsyncReceive, which reads socketHandle to
            // start the first receive.
            socketHandle = _sockethandle;
            IsConnected = true;
            StartAsyncReceive();

        }
        #endregion
    }


    /// <summary>
    /// ref - http://forums.msdn.microsoft.com/en-US/ncl/thread/29a34702-e348-4033-b439-d9b8e3b80f16/
    /// 비동기로 작동하는 Socket Listener Class
    /// </summary>
    public class SocketAccepter
    {
        /// <summary>
        /// Holds only the most recently accepted connection, because each accept overwrites it.
        /// </summary>
        ServerNetObject servernetobject;
        private Func<ServerNetObject> CreateServerNetObject;
        public static ManualResetEvent allDone = new ManualResetEvent(false);
        public int ServerPort;
        public string ListenAddress;    // the address to bind ("127.0.0.1"); null: the host's third DNS address

        /// <summary>
        /// Without a factory, plain ServerNetObject instances are created, and their packet handler
        /// does nothing.
        /// </summary>
        public SocketAccepter(Func<ServerNetObject> _CreateServerNetObject = null)
        {
            if (_CreateServerNetObject != null)
                CreateServerNetObject = _CreateServerNetObject;
            else
                CreateServerNetObject = () => { return new ServerNetObject(); };
            // The port stays 5555 unless SetPort is called before StartListening.
            ServerPort = 5555;
        }

        public void SetPort(int _port)
        {
            ServerPort = _port;
        }

        // ServerSocket Accept를 시작하는 함수
        // Implementing a simple TCP​/IP Server using Sockets
        // on UI thread , not used BeginAccpet , 
        public virtual void StartListening()
        {
            IPAddress localaddr = ListenAddress != null ? IPAddress.Parse(ListenAddress) : Dns.GetHostEntry(Dns.GetHostName()).AddressList[2];
            IPEndPoint localEndPoint = new IPEndPoint(localaddr, ServerPort);
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // With linger on for 10 seconds, Close blocks up to 10 seconds while unsent data
            // drains. ReuseAddress lets the port be bound again while old sockets linger.
            LingerOption _lingerOption = new LingerOption(true, 10);
            listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, _lingerOption);
            listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try
            {
                listener.Bind(localEndPoint);
                // Up to 100 pending connections can wait in the backlog before they are accepted.
                listener.Listen(100);

                // Accept의 Callback을 비동기로 처리
                listener.BeginAccept(
                                        new AsyncCallback(AcceptCallback),
                                        listener
                                        );


                // AcceptCallback은 새로운 스켙 만들고 끝남
                // 여기서부터 메인 쓰레드임 / 계속 돌면서 패킷큐 확인하는곳
                Console.WriteLine("Waiting for Connection...");
                // This loop ends only through an exception. WaitOne(1000) wakes it at least once a
                // second even when no packet arrives.
                while (true)
                {
                    Console.WriteLine("Waiting for Packet...");
                    int sendsuccess = 0;

                    PacketQueue.GetInstance().WaitOne(1000);
                    foreach (var packet in PacketQueue.GetInstance().NextPacket)
                    {
                        sendsuccess = packet.CallbackPacketHandler();
                        // A handler result of 1 asks to close the packet's connection through its
                        // state's netObject. Any other value keeps the connection open.
                        if (sendsuccess == 1)
                        {
                            packet.GetStateObject().netObject.ForceShutdownSocket(0);


                            sendsuccess = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            // Reached only after an exception has left the loop.
            Console.WriteLine("\nPress ENTER to continue...");
            Console.Read();
        }

        // Allow signaling of one or more waiting threads.
        // ManualResetEvent AcceptCallback으로 계속 택스크를 돌리고 있는 것 같다
        // Client 1
        // Client 2
        // AcceptCallback callback..
        // Client N 
        public void AcceptCallback(IAsyncResult ar)
        {

            allDone.Set();
            Socket listener = (Socket)ar.AsyncState;
            Socket _socket = listener.EndAccept(ar);
            // The accept is re-armed before the new connection is set up, so the next client can
            // connect while this one starts receiving.
            listener.BeginAccept(
                new AsyncCallback(AcceptCallback),
                listener
                );

            Console.WriteLine("Waiting for Next Connection...");

            servernetobject = CreateServerNetObject(); // 새로운 Sever 서브 청취자 만들고
            servernetobject.AcceptCallback(_socket); // server handling 시작



        }
    }


}
