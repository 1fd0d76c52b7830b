using System;

namespace SocketCommon
{
    /// <summary> 인증 (Accept 이후)인증키 전송   </summary>
    public class Agent_Auth_Ack : PacketBase
    {
        /// <summary>
        /// Field initializers run before the base constructor, so AgentMgrID is already
        /// string.Empty when the decoding constructor passes the received bytes to PacketBase.
        /// </summary>
        public string                        AgentMgrID = string.Empty;

        public Agent_Auth_Ack()
        {
        }
        /// <summary>
        /// Decoding constructor. The received buffer and read size go straight to PacketBase.
        /// </summary>
        public Agent_Auth_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
        }


	    #region [2001002] Agent_Auth_Ack : 인증 (Accept 이후)인증키 전송 
        /// <summary>
        /// 인증 (Accept 이후)인증키 전송   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_Auth_Ack(string _Agent_Auth_Key, string _AgentMgrID)
        {
            // Optype 2001002. Optypes 2001002 to 2001012 are taken in sequence by the classes in
            // this file. An incoming packet is decoded only if StateObject.CompleteReceivePacket
            // has a case for its optype; any other optype throws there.
            this.InitPackingPacket(2001002, default(int), 4);

            //pack 

            this.AgentMgrID = _AgentMgrID;

            // Fields are assigned after InitPackingPacket and before this call. ConvertClassToByte
            // reads them, so a field assigned after it is not in the buffer.
            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            // Wire layout is the header, then AgentMgrID as the only body field. _Agent_Auth_Key
            // does not go on the wire.
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.AgentMgrID);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001002] Agent_Auth_Ack : 인증 (Accept 이후)인증키 전송 

        #region ByteThread Function
        /// <summary>
        /// 인증 (Accept 이후)인증키 전송  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            // refptr_read starts at 0, so the header is read from the start of the buffer. Body
            // fields are then read in exactly the order they were packed.
            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.AgentMgrID);


        }
        #endregion ByteThread Function

    }



    /// <summary> 게임서버 시작 명령   </summary>
    public class Agent_GameServerStart_Req : PacketBase
    {
        /// <summary>
        /// Both constructors create an instance, so packing and extracting get a non-null array
        /// unless a caller passes null to the Make method.
        /// </summary>
        public FGStringArray                 serverInfoJsonArray;

        public Agent_GameServerStart_Req()
        {
	        if( this.serverInfoJsonArray == null ){ this.serverInfoJsonArray = new FGStringArray();}
        }
        public Agent_GameServerStart_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        if( this.serverInfoJsonArray == null ){ this.serverInfoJsonArray = new FGStringArray();}
        }


	    #region [2001003] Agent_GameServerStart_Req : 게임서버 시작 명령 
        /// <summary>
        /// 게임서버 시작 명령   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerStart_Req(FGStringArray _serverInfoJsonArray)
        {
            // Optype 2001003. The body is a single FGStringArray.
            this.InitPackingPacket(2001003, default(int), 4);

            //pack 

            this.serverInfoJsonArray = _serverInfoJsonArray;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverInfoJsonArray);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001003] Agent_GameServerStart_Req : 게임서버 시작 명령 

        #region ByteThread Function
        /// <summary>
        /// 게임서버 시작 명령  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack
	        if( this.serverInfoJsonArray == null ){ this.serverInfoJsonArray = new FGStringArray();}
	
            buffer.ExtractFromBuffer(ref this.serverInfoJsonArray);
        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 시작 확인   </summary>
    public class Agent_GameServerStart_Ack : PacketBase
    {
        /// <summary>
        /// Carries a single serverID string per packet.
        /// </summary>
        public string                        serverID = string.Empty;

        public Agent_GameServerStart_Ack()
        {
        }
        public Agent_GameServerStart_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
        }


	    #region [2001004] Agent_GameServerStart_Ack : 게임 서버 시작 확인 
        /// <summary>
        /// 게임 서버 시작 확인   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerStart_Ack(string _serverID)
        {
            // Optype 2001004. The body is serverID alone.
            this.InitPackingPacket(2001004, default(int), 4);

            //pack 

            this.serverID = _serverID;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverID);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001004] Agent_GameServerStart_Ack : 게임 서버 시작 확인 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 시작 확인  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverID);


        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 정보 요청, 서버번호 FGStringArray   </summary>
    public class Agent_GameServerInfo_Req : PacketBase
    {
        /// <summary>
        /// A list of server IDs, so one request can address several servers.
        /// </summary>
        public FGStringArray                 serverIDArray;

        public Agent_GameServerInfo_Req()
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }
        public Agent_GameServerInfo_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }


	    #region [2001005] Agent_GameServerInfo_Req : 게임 서버 정보 요청, 서버번호 FGStringArray 
        /// <summary>
        /// 게임 서버 정보 요청, 서버번호 FGStringArray   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerInfo_Req(FGStringArray _serverIDArray)
        {
            // Optype 2001005. The body is the serverIDArray alone.
            this.InitPackingPacket(2001005, default(int), 4);

            //pack 

            this.serverIDArray = _serverIDArray;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverIDArray);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001005] Agent_GameServerInfo_Req : 게임 서버 정보 요청, 서버번호 FGStringArray 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 정보 요청, 서버번호 FGStringArray  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverIDArray);
        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 정보 요청, 서버번호 FGStringArray   </summary>
    public class Agent_GameServerInfo_Ack : PacketBase
    {
        /// <summary>
        /// Both constructors create an instance, so ExtractFromBuffer always has a target object.
        /// </summary>
        public FGServerInfoList              serverInfoList;

        public Agent_GameServerInfo_Ack()
        {
	        if( this.serverInfoList == null ){ this.serverInfoList = new FGServerInfoList();}
        }
        public Agent_GameServerInfo_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        if( this.serverInfoList == null ){ this.serverInfoList = new FGServerInfoList();}
        }


	    #region [2001006] Agent_GameServerInfo_Ack : 게임 서버 정보 요청, 서버번호 FGStringArray 
        /// <summary>
        /// 게임 서버 정보 요청, 서버번호 FGStringArray   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerInfo_Ack(FGServerInfoList _serverInfoList)
        {
            // Optype 2001006. The body is the FGServerInfoList alone.
            this.InitPackingPacket(2001006, default(int), 4);

            //pack 

            this.serverInfoList = _serverInfoList;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverInfoList);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001006] Agent_GameServerInfo_Ack : 게임 서버 정보 요청, 서버번호 FGStringArray 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 정보 요청, 서버번호 FGStringArray  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverInfoList);
        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 명령 요청 CMDCODE 가이드문서 참조   </summary>
    public class Agent_GameServerCMD_Req : PacketBase
    {
        public FGStringArray                 serverIDArray;
        /// <summary>
        /// Wire order is serverIDArray, then AgentCMDCode. The extractor reads them back in the
        /// same order, so reordering either side corrupts both fields.
        /// </summary>
        public int                           AgentCMDCode;

        public Agent_GameServerCMD_Req()
        {
	        // Reset to 0 so a packet built without the Make method packs a defined code.
	        AgentCMDCode = default(int);
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }
        public Agent_GameServerCMD_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        AgentCMDCode = default(int);
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }


	    #region [2001007] Agent_GameServerCMD_Req : 게임 서버 명령 요청 CMDCODE 가이드문서 참조 
        /// <summary>
        /// 게임 서버 명령 요청 CMDCODE 가이드문서 참조   [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerCMD_Req(FGStringArray _serverIDArray, int _CMDCode)
        {
            // Optype 2001007. The _CMDCode parameter is stored as AgentCMDCode.
            this.InitPackingPacket(2001007, default(int), 4);

            //pack 

            this.serverIDArray = _serverIDArray;

            this.AgentCMDCode = _CMDCode;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverIDArray);


            buffer.PackToBuffer(this.AgentCMDCode);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001007] Agent_GameServerCMD_Req : 게임 서버 명령 요청 CMDCODE 가이드문서 참조 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 명령 요청 CMDCODE 가이드문서 참조  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverIDArray);

            // Read after serverIDArray, matching the pack order in ConvertClassToByte.
            buffer.ExtractFromBuffer(ref this.AgentCMDCode);


        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 명령 확인 CMDCODE 가이드문서 참조   </summary>
    public class Agent_GameServerCMD_Ack : PacketBase
    {
        public string                        serverID = string.Empty;
        public int                           AgentCMDCode;
        /// <summary>
        /// Wire order is serverID, AgentCMDCode, AgentCMDCodeResult. ConvertByteToClass reads them
        /// in that same order.
        /// </summary>
        public int                           AgentCMDCodeResult;

        public Agent_GameServerCMD_Ack()
        {
        }
        public Agent_GameServerCMD_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
        }


	    #region [2001008] Agent_GameServerCMD_Ack : 게임 서버 명령 확인 CMDCODE 가이드문서 참조 
        /// <summary>
        /// 게임 서버 명령 확인 CMDCODE 가이드문서 참조   [Make] 
        /// MakeAgent_GameServerCMD_Ack(string _serverID, int _AgentCMDCode, int _AgentCMDCodeResult)
        /// </summary>
        public void MakeAgent_GameServerCMD_Ack(string _serverID, int _AgentCMDCode, int _AgentCMDCodeResult)
        {
            // Optype 2001008. All three fields are set before packing.
            this.InitPackingPacket(2001008, default(int), 4);

            //pack 

            this.serverID = _serverID;

            this.AgentCMDCode = _AgentCMDCode;

            this.AgentCMDCodeResult = _AgentCMDCodeResult;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverID);


            buffer.PackToBuffer(this.AgentCMDCode);


            buffer.PackToBuffer(this.AgentCMDCodeResult);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001008] Agent_GameServerCMD_Ack : 게임 서버 명령 확인 CMDCODE 가이드문서 참조 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 명령 확인 CMDCODE 가이드문서 참조  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverID);

            buffer.ExtractFromBuffer(ref this.AgentCMDCode);

            // Last field on the wire. Anything added must follow it on both the pack and extract
            // sides.
            buffer.ExtractFromBuffer(ref this.AgentCMDCodeResult);


        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 다시시작 명령 요청    </summary>
    public class Agent_GameServerReStart_Req : PacketBase
    {
        public FGStringArray                 serverIDArray;

        public Agent_GameServerReStart_Req()
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }
        public Agent_GameServerReStart_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }


	    #region [2001009] Agent_GameServerReStart_Req : 게임 서버 다시시작 명령 요청 
        /// <summary>
        /// 게임 서버 다시시작 명령 요청    [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerReStart_Req(FGStringArray _serverIDArray)
        {
            // Optype 2001009. The body is the serverIDArray alone.
            this.InitPackingPacket(2001009, default(int), 4);

            //pack 

            this.serverIDArray = _serverIDArray;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverIDArray);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001009] Agent_GameServerReStart_Req : 게임 서버 다시시작 명령 요청 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 다시시작 명령 요청  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverIDArray);
        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 다시시작 명령 확인    </summary>
    public class Agent_GameServerReStart_Ack : PacketBase
    {
        public string                        serverID = string.Empty;

        public Agent_GameServerReStart_Ack()
        {
        }
        public Agent_GameServerReStart_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
        }


	    #region [2001010] Agent_GameServerReStart_Ack : 게임 서버 다시시작 명령 확인 
        /// <summary>
        /// 게임 서버 다시시작 명령 확인    [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerReStart_Ack(string _serverID)
        {
            // Optype 2001010. The body is serverID alone.
            this.InitPackingPacket(2001010, default(int), 4);

            //pack 

            this.serverID = _serverID;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverID);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001010] Agent_GameServerReStart_Ack : 게임 서버 다시시작 명령 확인 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 다시시작 명령 확인  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverID);


        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 종료 명령 요청    </summary>
    public class Agent_GameServerEnd_Req : PacketBase
    {
        public FGStringArray                 serverIDArray;

        public Agent_GameServerEnd_Req()
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }
        public Agent_GameServerEnd_Req(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
	        if( this.serverIDArray == null ){ this.serverIDArray = new FGStringArray();}
        }


	    #region [2001011] Agent_GameServerEnd_Req : 게임 서버 종료 명령 요청 
        /// <summary>
        /// 게임 서버 종료 명령 요청    [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerEnd_Req(FGStringArray _serverIDArray)
        {
            // Optype 2001011. The body is the serverIDArray alone.
            this.InitPackingPacket(2001011, default(int), 4);

            //pack 

            this.serverIDArray = _serverIDArray;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverIDArray);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001011] Agent_GameServerEnd_Req : 게임 서버 종료 명령 요청 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 종료 명령 요청  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverIDArray);
        }
        #endregion ByteThread Function

    }

    /// <summary> 게임 서버 종료 명령 확인    </summary>
    public class Agent_GameServerEnd_Ack : PacketBase
    {
        public string                        serverID = string.Empty;

        public Agent_GameServerEnd_Ack()
        {
        }
        public Agent_GameServerEnd_Ack(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {
        }


	    #region [2001012] Agent_GameServerEnd_Ack : 게임 서버 종료 명령 확인 
        /// <summary>
        /// 게임 서버 종료 명령 확인    [Make] 
        /// auto create Method
        /// </summary>
        public void MakeAgent_GameServerEnd_Ack(string _serverID)
        {
            // Optype 2001012. The body is serverID alone.
            this.InitPackingPacket(2001012, default(int), 4);

            //pack 

            this.serverID = _serverID;

            this.ConvertClassToByte(); // buffer에 optype에 해당하는 packet을 build한다
        }



        protected  override byte[] ConvertClassToByte()
        {
            FGSocketBuffer buffer = this.rawPacket.GetBuffer();
            // buffer pack


            buffer.PackToBuffer(this.serverID);




            // header를 담는다
            buffer.PackHeaderToBuffer(this);

            return buffer;
        }
        #endregion [2001012] Agent_GameServerEnd_Ack : 게임 서버 종료 명령 확인 

        #region ByteThread Function
        /// <summary>
        /// 게임 서버 종료 명령 확인  Byte To packet [Extract] 
        /// auto create Method
        /// </summary>
        protected  override void ConvertByteToClass(byte[] readbuffer, int readsize)
        {
            this.PreConvertByteToClassBase(readbuffer,readsize);

            FGSocketBuffer buffer = this.rawPacket.GetBuffer();

            int refptr_read = 0;
            //read header
            buffer.ExtractHeaderFromBuffer(this, ref refptr_read);
            //unpack

            buffer.ExtractFromBuffer(ref this.serverID);


        }
        #endregion ByteThread Function

    }

}
