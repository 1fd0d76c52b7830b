namespace SocketCommon
{
    /// <summary>
    /// A nested testStruct1 and three ints: one element of the complex sample packet's list.
    /// </summary>
    public struct testStruct2
    {
        public testStruct1 t1;
        public int b1;
        public int b2;
        public int b3;
    }
}
