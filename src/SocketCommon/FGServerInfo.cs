namespace SocketCommon
{
    /// <summary>
    /// One game server's load as reported to the agent: CPU and memory use, rooms and users.
    /// </summary>
    public class FGServerInfo
    {
        public string serverID;
        public float currentServerCPU;
        public float currentServerRam;
        public int currentServerRoomNum;
        public int currentServerUserNum;
    }
}
