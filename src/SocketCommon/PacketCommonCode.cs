/*
 * Gives the packets names for the command codes in CMDCodeDefine. Each member's number is the
 * CMDCodeDefine constant it is set to, so a code changed there changes here too. A member cast to
 * int fits PacketBase.InitPackingPacket, which keeps it as the uint cmdCode.
 */
namespace SocketCommon
{
    /// <summary>
    /// The command codes of CMDCodeDefine under the names the packets use.
    /// </summary>
    public enum PacketCommonCode
    {
        C_ErrorMsg          = CMDCodeDefine.CMDCode_Error,
        CS_SysMsgToSend     = CMDCodeDefine.CMDCode_System,
        CS_EchoTest         = CMDCodeDefine.CMDCode_SampleEcho,
        CS_StringSample     = CMDCodeDefine.CMDCode_StringSample,
        CS_ComplexTest      = CMDCodeDefine.CMDCode_SampleComplex,
        CS_RoomCreate_Req   = CMDCodeDefine.CMDCode_RoomCreate_Req,
        CS_RoomJoin_Req     = CMDCodeDefine.CMDCode_RoomJoin_Req,
        CS_RoomJoin_Ack     = CMDCodeDefine.CMDCode_RoomJoin_Ack,
        CS_RoomJsonData_Req = CMDCodeDefine.CMDCode_RoomJsonData_Req,
        CS_RoomJsonData_Ack = CMDCodeDefine.CMDCode_RoomJsonData_Ack,
        CS_Logout_Req       = CMDCodeDefine.CMDCode_Logout_Req,
        CS_Logout_Ack       = CMDCodeDefine.CMDCode_Logout_Ack,
        CS_RoomOut_Ack      = CMDCodeDefine.CMDCode_RoomOut_Ack,
        CS_Login_Req        = CMDCodeDefine.CMDCode_Login_Req,
        CS_Login_Ack        = CMDCodeDefine.CMDCode_Login_Ack,
        CS_ForceLogout_Req  = CMDCodeDefine.CMDCode_ForceLogout_Req,
        /// <summary>
        /// The only member whose constant comes from the CMDCodeAgent_ group rather than CMDCode_.
        /// </summary>
        CS_Agent_Auth_Req   = CMDCodeDefine.CMDCodeAgent_Auth_Req
    }
}
