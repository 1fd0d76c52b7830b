using System.Collections.Generic;

namespace SocketCommon
{
    /// <summary>
    /// A list of server reports sent with its count in front.
    /// </summary>
    public class FGServerInfoList
    {
        public int serverInfoListNum;
        public List<FGServerInfo> serverInfoList;
    }
}
