/*
 * Base class for one socket connection. It owns the socket handle and a StateObject, runs a
 * receive loop that passes each received chunk to the StateObject for reassembly, and sends packet
 * buffers. StartAsyncReceive links a new or supplied StateObject to this object, gives it a pooled
 * buffer and starts BeginReceive. ReceiveCallback feeds the bytes to PacketBufferBuilder and
 * re-arms the receive at the offset that method returns. Receive and send-callback failures are
 * stored in netException and turned into ErrorPacket items on the shared PacketQueue, each site
 * with its own DetailErrorCode from 1 to 7. Subclasses supply the shutdown, release and
 * packet-handling callbacks.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using SocketCommon;

namespace SocketCommon
{
    /// <summary>
    /// Subclasses must assign socketHandle before calling StartAsyncReceive, because the receive
    /// start and ReceiveCallback both read the field directly.
    /// </summary>
    public abstract class NetObjectBase
    {
        /// <summary>
        /// Send(PacketBase) checks this flag and sends nothing while it is false. ReceiveCallback
        /// clears it when the socket reports that it is no longer connected.
        /// </summary>
        public bool IsConnected = false;
        StateObject stateObject = null;

        /// <summary>
        /// ReceiveCallback compares this handle with state.workSocket. A callback that carries a
        /// different socket throws and is reported with DetailErrorCode 5.
        /// </summary>
        protected Socket socketHandle = null;  // cs dle, 끊었다 붙여도 다른 소켓 - 

        public Exception netException = null;


        /// <summary>
        /// The link runs both ways. The state's netObject points back here, so the server loop can
        /// reach ForceShutdownSocket from a queued packet's state.
        /// </summary>
        public void SetStateObject(StateObject _sb)
        {
            stateObject = _sb;
            stateObject.netObject = this;
        }

        public StateObject GetStateObject()
        {
            return stateObject;
        }

        /// <summary>
        /// Only forwards to the subclass's CallbackReleaseNetObject. Here the reason is an int,
        /// while ForceShutdownSocket takes a short.
        /// </summary>
        public void ReleaseNetObject(int _reasen, string _reasenstring)
        {
            CallbackReleaseNetObject(_reasen, _reasenstring);
        }

        public abstract void ForceShutdownSocket(short _reason);

        public enum ReleaseNetObjectReason
        {
              ReleaseNetObjectReason_CloseSocket
            , ReleaseNetObjectReason_DefaultError
                
        }

        public abstract void CallbackReleaseNetObject(int _reasen, string _reasenstring);

        public abstract int CallbackPacketHandler(PacketBase _pb);


        private ManualResetEvent sendDone = new ManualResetEvent(false); 
        private ManualResetEvent receiveDone = new ManualResetEvent(false);

        #region ReceiveAsync 

        /// <summary>
        /// With no state a new StateObject is made. With no callback, ReceiveCallback drives the
        /// loop.
        /// </summary>
        public void StartAsyncReceive(StateObject _state = null, AsyncCallback callback = null)
        {
            StateObject state = null;
            try
            {
                

                if (_state == null)
                    state = new StateObject();
                else
                {
                    state = _state;
                }

                SetStateObject(state);

                // Recorded so that ReceiveCallback can tell whether a completion belongs to the
                // current socket.
                state.workSocket = this.socketHandle;
                // reuse
                state.buffer = RawPacketManager.GetInstance().GetTempBuffer();

                SocketError _error = SocketError.Success;

               if (callback == null)
                {
                    // The first receive writes at offset 0 and may fill the whole
                    // StateObject.BufferSize.
                    IAsyncResult _ret =  socketHandle.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, out _error , new AsyncCallback(ReceiveCallback), state);   // 갯수가 많아 지면 -Host is down-   에러코드 추가
                }
                else
                {
                    IAsyncResult _ret = socketHandle.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, out _error, callback, state);

                }

                // This BeginReceive overload reports a failure through _error instead of throwing.
                // Rethrowing it as a SocketException sends it through the same handler as a thrown
                // one.
                if (_error != SocketError.Success)
                    throw new SocketException((int)_error);
            }
            catch (SocketException e)
            {
                this.netException = e;
                // Host is down  - Ack수보다 접속 Client 수가 많으면 WouldBlock 에러 발생 ( 10035 ) 
                if (e.ErrorCode == 10035 /* _WSAEWOULDBLOCK */)
                {
                    // WouldBlock (10035) returns without queuing an error packet and without a
                    // receive pending.
                    return;
                }
                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 1;
                es.DetailErrorString = e.ToString();
                es.SystemErrorCode = e.ErrorCode;
                var es_json = es.GetJsonString();
                // The second argument is 3 at every exception site here, and 2 for the zero-byte
                // read in ReceiveCallback.
                var error_packet = new ErrorPacket(state, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);

            }
            catch (Exception e)
            {
                this.netException = e;
                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 2;
                es.DetailErrorString = e.ToString();
                es.SystemErrorCode = 0;
                var es_json = es.GetJsonString();
                var error_packet = new ErrorPacket(state, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);

            }
        }

        /// <summary>
        /// Get Packet ,Enqueue - react to enqueue event 
        /// </summary>
        /// <param name="ar"></param>
        public void ReceiveCallback(IAsyncResult ar)
        {
            StateObject state = null;
            try
            {
                // BeginReceive의 (state) 오브젝트가 들어감
                state = (StateObject)ar.AsyncState;
                // Read data from the remote device.

                if (socketHandle != state.workSocket)
                {
                    // Thrown into the general catch below, so a mismatched socket becomes
                    // DetailErrorCode 5.
                    throw new Exception("Error ReceiveCallBack");
                }
                // Read data from client socket.
                if (socketHandle.Connected == false)
                {
                    IsConnected = false;
                    receiveDone.Set();
                    return;
                }


                // 읽은 byte의 수
                int bytesRead = socketHandle.EndReceive(ar);
                // EndReceive - sending!!! zero bytes 원격소켓에서 shutdown 신호보냄
                if (bytesRead > 0)
                {
                    
                    // The return value is how many bytes of an unfinished packet already sit at
                    // the start of buffer. It is 0 after a complete packet, so the next receive
                    // writes at offset 0. If 300 bytes of a 1000-byte packet arrived, it is 300,
                    // and the next receive writes at offset 300 with BufferSize minus 300 bytes of
                    // room.
                    int patialbuffersize = state.PacketBufferBuilder(bytesRead);
                    IAsyncResult _ret = socketHandle.BeginReceive(state.buffer, patialbuffersize, StateObject.BufferSize - patialbuffersize , 0, new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    
                    // A zero-byte read means the remote side shut down. No new receive is started,
                    // so the loop for this connection ends here.
                    ErrorStringJson es = new ErrorStringJson();
                    es.DetailErrorCode = 3;
                    es.DetailErrorString = "Socket Close Signal From ReceiveCallback";
                    es.SystemErrorCode = 0;
                    var es_json = es.GetJsonString();
                    var error_packet = new ErrorPacket(state, 2, es_json);
                    // client error packet

                    PacketQueue.GetInstance().Enqueue(error_packet);
                }
                receiveDone.Set();
            }
            // Socket Exception Error
            catch (SocketException e)
            {
                this.netException = e;

                // Host is down  - Ack수보다 접속 Client 수가 많으면 WouldBlock 에러 발생 ( 10035 )  
                if (e.ErrorCode == 10035 /* _WSAEWOULDBLOCK */)
                {
                    receiveDone.Set();
                    return;
                }

                
                // app error
                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 4;
                es.DetailErrorString = e.ToString();
                es.SystemErrorCode = e.ErrorCode;
                var es_json = es.GetJsonString();
                var error_packet = new ErrorPacket(state, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);
                receiveDone.Set();
            }
            //  App Error

            catch (Exception e)
            {
                this.netException = e;

                // app error
                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 5;
                es.DetailErrorString = e.ToString();
                es.SystemErrorCode = 0;
                var es_json = es.GetJsonString();
                var error_packet = new ErrorPacket(state, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);
                receiveDone.Set();
            }
        }

        #endregion ReceiveAsync

        #region SendAsyncCall

        /// <summary>
        /// A _buffersize of 0 or less sends the whole array. The send uses the synchronous
        /// Socket.Send. Nothing is sent once socketHandle is null, and any failure is rethrown as a
        /// plain Exception that carries the original text.
        /// </summary>
        public void Send(Byte[] _byteData, int _bufferbeginindex = 0, int _buffersize = 0, AsyncCallback _callback = null)
        {
            int _bufferindex = _bufferbeginindex;
            int _size = 0;
            if (_buffersize > 0)
            {
                _size = _buffersize;
            }
            else
            {
                _size = _byteData.Length;
            }

            AsyncCallback _sendCallback = null;
            if (_callback == null)
            {
                _sendCallback = new AsyncCallback(SendCallback);
            }
            else
            {
                _sendCallback = _callback;
            }
            try
            {
                if (socketHandle != null)
                {
                    socketHandle.Send(_byteData, _bufferindex, _size, 0);
                }
            }

            catch (Exception e)
            {
                throw new Exception(string.Format("Send Error {0}", e.ToString()));
            }
        }

        /// <summary>
        /// Only m_nPacketSize bytes from offset 0 are sent, because the packet buffer can be larger
        /// than the packet built in it.
        /// </summary>
        public void Send(PacketBase packetData, AsyncCallback callback = null)
        {
            // on demand ToByte , not related to buffer 
            var _packetData = packetData.rawPacket.GetBuffer();
            if (IsConnected == true)
                Send(_packetData, 0, (int)packetData.rawPacketHeader.m_nPacketSize , callback);
        }

        /// <summary>
        /// Expects AsyncState to be the Socket. Failures are reported against this object's own
        /// stateObject with DetailErrorCode 6 or 7.
        /// </summary>
        public void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket handler = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);

                sendDone.Set();
            }
            catch (SocketException se)
            {
                this.netException = se;

                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 6;
                es.DetailErrorString = se.ToString();
                es.SystemErrorCode = se.ErrorCode;
                var es_json = es.GetJsonString();
                var error_packet = new ErrorPacket(stateObject, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);


                // 처리된 패킷에서 예외

            }
            catch (Exception e)
            {
                this.netException = e;
                ErrorStringJson es = new ErrorStringJson();
                es.DetailErrorCode = 7;
                es.DetailErrorString = e.ToString();
                es.SystemErrorCode = 0;
                var es_json = es.GetJsonString();
                var error_packet = new ErrorPacket(stateObject, 3, es_json);
                // client error packet

                PacketQueue.GetInstance().Enqueue(error_packet);


                // 처리된 패킷에서 예외

            }

        }

        # endregion SendAsyncCall
    }
}
