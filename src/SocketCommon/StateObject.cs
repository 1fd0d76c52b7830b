/*
 * Holds one connection's receive buffer and reassembly state, and turns the byte stream into
 * packet objects. ReceiveCallback passes each chunk's byte count to PacketBufferBuilder. That
 * method reads the 16-bit length at the start of buffer and keeps state across calls until that
 * many bytes have arrived. It moves any bytes past the packet into a fresh pooled buffer and
 * recurses on them. Each complete packet goes to CompleteReceivePacket, which reads the 32-bit
 * optype just after the header and enqueues a matching packet object. The builder's return value
 * tells the caller where in buffer the next receive must write.
 */
using System;
using System.Net.Sockets;

namespace SocketCommon
{
    /// <summary>
    /// 네트워크오브젝트와 1:1 대응하는 패킷버퍼 구조체 => 비동기 사용을 위함, receiveBuffer, sendBuffer  
    /// 1ClientSocket -> 1StateObject 
    /// StateObject의 생명주기 => Socket Accept => new StateObject => set client_socket => StartAsyncReceive
    /// </summary>
    //                            extened tcp buffersize       
    public class StateObject
    {
        //the extened tcp buffer size
        public const int BufferSize = 256000 * 2;
        
        /// <summary>
        /// PacketBufferBuilder acts only on State_Default and State_ReceiveProgress.
        /// </summary>
        public enum SocketState : uint {
            State_Default = 0,
            State_Error = 1,
            State_ReceiveInit = 2,
            State_ReceiveProgress = 4,
            All = 0xFFFFffff
        }

        // get set implicit 
        public Socket workSocket = null;               //   Client socket
        /// <summary>
        /// Comes from the RawPacketManager pool and can be swapped for a different array by
        /// PacketBufferBuilder, so references to it are not stable across calls.
        /// </summary>
        public Byte[] buffer;                       // Receive
        /// <summary>
        /// The count of bytes of the unfinished packet already in buffer. It is read only in
        /// State_ReceiveProgress.
        /// </summary>
        public int currentbuffersize = 0;          // Current Processed Packet Size

        public int preReceiveProgressPacketSize;          // Prev target build Packet Size
        
        public uint CurrentState = (uint)SocketState.State_Default;
        public NetObjectBase netObject;

        public StateObject()
        {
        }

        /// <summary>
        /// 패킷 수신이 완료되면 콜 
        /// 패킷 수신이 확인된 이후에 패킷을 만들어서 queue에 넣어준다  
        /// </summary>
        /// <param name="packetreceivesize"></param>
        public virtual void CompleteReceivePacket(int packetreceivesize)
        {
            if (buffer == null)    throw new Exception("Error CompleteReceivePacketNot Init StateObject");

            // The optype is the 4 bytes right after the packet header, at offset header size
            // through header size plus 3.
            int packetheadersize = RawPacketManager.GetPacketHeaderSize();
            //OpType    
            uint optype =  BitConverter.ToUInt32(buffer, packetheadersize);

            // Each case passes this state, the current buffer and the packet length to the
            // matching packet constructor. Any optype without a case throws, which ReceiveCallback
            // reports with DetailErrorCode 5, and no further receive is started.
            switch (optype)
            {
                case 1001003:
                    int sendsuccess1 = PacketQueue.GetInstance().Enqueue(new SampleEchoPacket(this, buffer, packetreceivesize));
                    break;
                case 1002001:
                    int sendsuccess2 = PacketQueue.GetInstance().Enqueue(new SystemPacket(this, buffer, packetreceivesize));
                    break;
                case 1001002:
                    int sendsuccess3 = PacketQueue.GetInstance().Enqueue(new ErrorPacket(this, buffer, packetreceivesize));
                    break;
                case 1001004:
                    int sendsuccess4 = PacketQueue.GetInstance().Enqueue(new StringSamplePacket(this, buffer, packetreceivesize));
                    break;
                case 1001005:
                    int sendsuccess5 = PacketQueue.GetInstance().Enqueue(new SampleComplexPacket(this, buffer, packetreceivesize));
                    break;
                case 1001006:
                    int sendsuccess6 = PacketQueue.GetInstance().Enqueue(new RoomCreate_Req(this, buffer, packetreceivesize));
                    break;
                case 1001007:
                    int sendsuccess7 = PacketQueue.GetInstance().Enqueue(new RoomJoin_Req(this, buffer, packetreceivesize));
                    break;
                case 1001008:
                    int sendsuccess8 = PacketQueue.GetInstance().Enqueue(new RoomJoin_Ack(this, buffer, packetreceivesize));
                    break;
                case 1001009:
                    int sendsuccess9 = PacketQueue.GetInstance().Enqueue(new RoomJsonData_Req(this, buffer, packetreceivesize));
                    break;
                case 1001010:
                    int sendsuccess10 = PacketQueue.GetInstance().Enqueue(new RoomJsonData_Ack(this, buffer, packetreceivesize));
                    break;
                case 1001011:
                    int sendsuccess11 = PacketQueue.GetInstance().Enqueue(new Logout_Req(this, buffer, packetreceivesize));
                    break;
                case 1001012:
                    int sendsuccess12 = PacketQueue.GetInstance().Enqueue(new Logout_Ack(this, buffer, packetreceivesize));
                    break;
                case 1001013:
                    int sendsuccess13 = PacketQueue.GetInstance().Enqueue(new RoomOut_Ack(this, buffer, packetreceivesize));
                    break;
                case 1001014:
                    int sendsuccess14 = PacketQueue.GetInstance().Enqueue(new Login_Req(this, buffer, packetreceivesize));
                    break;
                case 1001015:
                    int sendsuccess15 = PacketQueue.GetInstance().Enqueue(new Login_Ack(this, buffer, packetreceivesize));
                    break;
                case 1001016:
                    int sendsuccess16 = PacketQueue.GetInstance().Enqueue(new ForceLogout_Req(this, buffer, packetreceivesize));
                    break;
                    
                default:
                    throw new Exception(string.Format("Not Define Packet {0}", optype));

            }
           


        }

        private static void CheckPacketSize(int packetsize)
        {
            // The smallest valid length is the header plus the 4-byte optype. Anything shorter
            // throws before an optype could be read past the data.
            int minpacketsize = RawPacketManager.GetPacketHeaderSize() + sizeof(uint);
            if (packetsize < minpacketsize)
                throw new Exception(string.Format("Invalid Packet Size {0}", packetsize));
        }

        /// <summary>
        /// StateObject의 Buffer이 있다.
        /// 수신 크기만큼 패킷버퍼를 만든다
        /// ex)        StateObject buffer size = 10   =>  host ack = 5 , recieve 10        -->  5 만큼 남는 데이터가 있다             
        ///           root packet에 대한 정보를 확인 한다
        ///           root packet의ack 데이터보다 큰지 확인한다
        ///           큰 경우에만 패킷으로 또 만들어준다
        ///           다른 패킷 버퍼를 만든다
        ///           또 패킷보다 큰지 확인한다  
        /// per state , per time, reentrange
        /// </summary>
        /// <param name="receivesize"></param>
        /// <returns></returns>
        public int PacketBufferBuilder(int receivesize)
        {
            if (buffer == null) throw new Exception("Error PacketBufferBuilder Not Init StateObject");


            // state without progress
            if ((SocketState)CurrentState == SocketState.State_Default)
            {
                // Fewer than 2 bytes cannot hold the length field. Those bytes are kept and the
                // caller receives more at that offset.
                if (receivesize > 0 && receivesize < sizeof(UInt16))
                {
                    // length field not complete yet, wait for the rest
                    this.currentbuffersize = receivesize;
                    this.CurrentState = (uint)SocketState.State_ReceiveProgress;
                    return receivesize;
                }
                UInt16 packetsize = BitConverter.ToUInt16(buffer, 0); // only socket header pick
                CheckPacketSize(packetsize);

                // An exact fit completes the packet, and returning 0 lets the next receive start
                // at the beginning of buffer.
                if (packetsize == receivesize)
                {
                    this.CompleteReceivePacket(packetsize);
                    this.CurrentState = (uint)SocketState.State_Default;
                    return 0;
                }
                else if (packetsize > receivesize)
                {
                    // For example, a length of 1000 with 300 bytes received stores 300 and returns
                    // 300.
                    this.currentbuffersize = receivesize;
                    this.preReceiveProgressPacketSize = packetsize;
                    this.CurrentState = (uint)SocketState.State_ReceiveProgress;
                    return receivesize;
                }
                else if( packetsize < receivesize)
                {
                   // more data received than the game server want
                   byte[] tempbuffer =  RawPacketManager.GetInstance().GetTempBuffer();
                   // With a length of 100 and 250 bytes received, the 150 extra bytes move to
                   // offset 0 of a cleared new buffer. The first packet is then completed from the
                   // old buffer, and the builder recurses with 150.
                   Array.Clear(tempbuffer, 0, tempbuffer.Length);
                   Array.Copy(buffer, packetsize, tempbuffer, 0, receivesize - packetsize);
                   this.CompleteReceivePacket(packetsize);

                   // The old buffer goes back to the pool only after CompleteReceivePacket has
                   // been given it.
                   RawPacketManager.GetInstance().PutTempBuffer(buffer);
                   buffer = tempbuffer;
                   this.CurrentState = (uint)SocketState.State_Default;
                   return PacketBufferBuilder(receivesize - packetsize);
                }
                return 0;
            }

           // State_ReceiveProgress - fail, waitting, success
           else if ((SocketState)CurrentState == SocketState.State_ReceiveProgress)
           {
               // The partial packet always starts at offset 0, so the length is read again from
               // there.
               UInt16 packetsize = BitConverter.ToUInt16(buffer, 0);
               CheckPacketSize(packetsize);

               // For example, 300 bytes held plus 700 new bytes makes 1000, which completes a
               // 1000-byte packet.
               int totalReceived = currentbuffersize + receivesize;
               if (packetsize == totalReceived)
               {
                   this.CompleteReceivePacket(packetsize);
                   this.CurrentState = (uint)SocketState.State_Default;
                   return 0;
               }
               else if (packetsize > totalReceived)
               {
                   this.currentbuffersize = totalReceived;
                   this.CurrentState = (uint)SocketState.State_ReceiveProgress;
                   return totalReceived;
               }
               else if (packetsize < totalReceived)
               {
                   // more data received than the game server want
                   byte[] tempbuffer = RawPacketManager.GetInstance().GetTempBuffer();
                   Array.Clear(tempbuffer, 0, tempbuffer.Length);
                   // The extra bytes are those past the packet across both receives, for example
                   // 300 held plus 800 new against a length of 1000 leaves 100 bytes.
                   Array.Copy(buffer, packetsize, tempbuffer, 0, totalReceived - packetsize);
                   this.CompleteReceivePacket(packetsize);

                   RawPacketManager.GetInstance().PutTempBuffer(buffer);
                   buffer = tempbuffer;
                   this.CurrentState = (uint)SocketState.State_Default;
                   return PacketBufferBuilder(totalReceived - packetsize);
               }
           }
            return 0;


        }

    }
}
