/*
 * Carries an error code and message between peers under the C_ErrorMsg command. One constructor
 * decodes received bytes through the base class. The other binds a state object and packs the code
 * followed by the string straight away, so the packet is ready to send once it is constructed.
 */
using UnityEngine;


namespace SocketCommon
{
    public class ErrorPacket : PacketBase
    {
        public enum PacketErrorCode
        {
            SUCESS = 0,
            DefaultError = 1,
            SocketClose = 2,

			SystemError = 3
        };

        public string errorstring;
        /// <summary>
        /// Starts as SocketClose (2); the packing constructor replaces it with the caller's code.
        /// </summary>
        public int errorcode = (int)PacketErrorCode.SocketClose;

        //-------------------------------------------------------
        public ErrorPacket(StateObject _so, byte[] _buffer, int _readsize)
            : base(_so, _buffer, _readsize)
        {

        }


        //-------------------------------------------------------
        public ErrorPacket(StateObject _so, int _errorcode, string _errorstring)
        {
            // This constructor calls no base constructor that takes a state object, so it binds
            // one here before packing starts.
            SetStateObject(_so);

            // packing
            InitPackingPacket((int)PacketCommonCode.C_ErrorMsg, 0, 4);

            // packing
            errorcode = _errorcode;
            errorstring = _errorstring;
            ConvertClassToByte();

        }




        //-------------------------------------------------------
        override protected byte[] ConvertClassToByte()
        {
            FGSocketBuffer sendbuffer = rawPacket.GetBuffer();

            // The code is written before the string, and ConvertByteToClass reads them back in
            // that same order.
            sendbuffer.PackToBuffer(errorcode);
            sendbuffer.PackToBuffer(errorstring);

            sendbuffer.PackHeaderToBuffer(this);
            return sendbuffer;
        }

        //-------------------------------------------------------
        override protected void ConvertByteToClass(byte[] readbuffer, int readsize)
        {

            PreConvertByteToClassBase(readbuffer, readsize);
            FGSocketBuffer fb = rawPacket.GetBuffer();

            int recvcmd = 0;
            fb.ExtractHeaderFromBuffer(this, ref recvcmd);
            fb.ExtractFromBuffer(ref errorcode);
            fb.ExtractFromBuffer(ref errorstring);

        }

    }

}
