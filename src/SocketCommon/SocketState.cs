namespace SocketCommon
{
    /// <summary>
    /// Connection state of a SocketConnentor.
    /// </summary>
    public enum SocketState
    {
        SocketState_None
    }
}
