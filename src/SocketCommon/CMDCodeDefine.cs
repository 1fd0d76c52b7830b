/**************************************************************************
 * DESC 		socket CMDCode 정의 파일
 **************************************************************************/
using UnityEngine;

namespace SocketCommon
{
    /// <summary>
    /// Codes are plain ints with no uniqueness check, so a duplicate value compiles without error.
    /// </summary>
    public static class CMDCodeDefine
    {
	    //CS=================
	    // tcp default
	    public const int CMDCode_Default                = 1001001;			// default
	    /// <summary>
	    /// System sits at 1002001, outside the 1001xxx run that the other client codes share.
	    /// </summary>
	    public const int CMDCode_System                 = 1002001;			// system 메시지


        /// <summary>
        /// Continues the 1001xxx sequence after Default. In room join, logout and login, the Ack is
        /// the Req value plus one.
        /// </summary>
        public const int CMDCode_Error					= 1001002;			// 에러 메시지
	    public const int CMDCode_SampleEcho				= 1001003;			// echo 메시지
	    public const int CMDCode_StringSample			= 1001004;			// String 메시지
		public const int CMDCode_SampleComplex			= 1001005;			// Complex 메시지
		public const int CMDCode_RoomCreate_Req         = 1001006;			// 방생성
		public const int CMDCode_RoomJoin_Req           = 1001007;			// 방참여
		public const int CMDCode_RoomJoin_Ack           = 1001008;			// 방참여 결과
        public const int CMDCode_RoomJsonData_Req		= 1001009;			// 방전송 json data
		public const int CMDCode_RoomJsonData_Ack       = 1001010;			// 방전송 json data
		public const int CMDCode_Logout_Req             = 1001011;			// 로그아웃
		public const int CMDCode_Logout_Ack             = 1001012;			// 로그아웃 응답
		public const int CMDCode_RoomOut_Ack            = 1001013;			// 방탈퇴 결과
		public const int CMDCode_Login_Req              = 1001014;			// 로그인
		public const int CMDCode_Login_Ack              = 1001015;			// 로그인 응답
        public const int CMDCode_ForceLogout_Req        = 1001016;			// 강제 로그아웃
	    //======================================================
	    // 에이젼트 관련
	    // 인증
	    public const int CMDCodeAgent_Auth_Req				= 2001001;		// 인증 요청
	    public const int CMDCodeAgent_Auth_Ack				= 2001002;		// 인증 응답 
	    // 게임 서버 시작 
	    public const int CMDCodeAgent_GameServerStart_Req	= 2001003;		// 게임 서버 시작 요청
	    public const int CMDCodeAgent_GameServerStart_Ack	= 2001004;		// 게임 서버 시작 응답

	    // 게임 서버 정보
	    public const int CMDCodeAgent_GameServerInfo_Req	= 2001005;		// 게임 서버 정보 요청
	    public const int CMDCodeAgent_GameServerInfo_Ack	= 2001006;		// 게임 서버 정보 응답

	    // 에이젼트 CMD 명령
	    public const int CMDCodeAgent_GameServerCMD_Req		= 2001007;		// 게임 서버 CMD 요청
	    public const int CMDCodeAgent_GameServerCMD_Ack		= 2001008;		// 게임 서버 CMD 응답
    	

	    // 게임 서버 재시작
	    public const int CMDCodeAgent_GameServerReStart_Req	= 2001009;		// 게임 서버 재시작 요청
	    public const int CMDCodeAgent_GameServerReStart_Ack	= 2001010;		// 게임 서버 재시작 응답

	    // 게임 서버 종료
	    public const int CMDCodeAgent_GameServerEnd_Req		= 2001011;		// 게임 서버 종료 요청
	    public const int CMDCodeAgent_GameServerEnd_Ack		= 2001012;		// 게임 서버 종료 응답    	

	    //======================================================
    };

    public static class PacketConstants
    {
	    /// <summary>
	    /// 512000 = 500 × 1024.
	    /// </summary>
	    public const int MaxPacketBodySize      = 512000;
	    /// <summary>
	    /// Number of raw packets allocated up front, before any demand.
	    /// </summary>
	    public const int RawPacketInitPoolSize  = 10; // 초기 셋팅
    };



}
