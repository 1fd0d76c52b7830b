using System.Collections.Generic;

namespace SocketCommon
{
    /// <summary>
    /// A string list sent with its count in front.
    /// </summary>
    public class FGStringArray
    {
        public int stringNum;
        public List<string> stringList;
    }
}
