using System;

namespace SocketCommon
{
    /// <summary>
    /// Encrypts and decrypts a packet body (AES through FGCrypt); the key is a placeholder.
    /// </summary>
    public static class FGEncryptHelper
    {
        const string SocketKey = "SOCKET_KEY_PLACEHOLDER";

        public static byte[] EncryptBytes(byte[] _buffer, int _index, int _count)
        {
            return FGCrypt.AesEncrypt(Slice(_buffer, _index, _count), SocketKey, 256);
        }

        public static byte[] DecryptBytes(byte[] _buffer, int _index, int _count)
        {
            return FGCrypt.AesDecrypt(Slice(_buffer, _index, _count), SocketKey, 256);
        }

        static byte[] Slice(byte[] _buffer, int _index, int _count)
        {
            byte[] bytes = new byte[_count];
            Array.Copy(_buffer, _index, bytes, 0, _count);
            return bytes;
        }
    }
}
