namespace SocketCommon
{
    /// <summary>
    /// Socket settings of a SocketConnentor.
    /// </summary>
    public class SocketTypeConfig
    {
    }
}
