namespace SocketCommon
{
    /// <summary>
    /// Three ints, the inner part of the complex sample packet's elements.
    /// </summary>
    public struct testStruct1
    {
        public int a1;
        public int a2;
        public int a3;
    }
}
