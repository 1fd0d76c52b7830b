/*
 * Holds a detailed error code, a system error code and a message, and turns them into a JSON
 * string with Newtonsoft.Json. The nested enum lists detail codes by where a socket failure was
 * caught. A caller stores one of its values as an int in DetailErrorCode.
 */
using Newtonsoft.Json;

namespace SocketCommon
{
    public class ErrorStringJson {

        public enum DetailErrorCodeEnum {
            UnKnowError = 0,
            StartAsyncReceiveNetError = 1,
            StartAsyncReceiveCommonError = 2,

            SocketCloseSignalFromReceiveCallback = 3,

            SocketNetErrorFromReceiveCallback = 4,
            SocketCommonErrorFromReceiveCallback = 5,

            SocketNetErrorFromSendCallback = 6,
            SocketCommonErrorFromSendCallback = 7,

            SocketNetErrorFromConnectCallback = 8,
            SocketCommonErrorFromConnectCallback = 9
        }

        public int DetailErrorCode;
        public int SystemErrorCode;
        public string DetailErrorString;

        public ErrorStringJson() {

        }


        public string GetJsonString() {
            // Only the three public fields are serialized, under their own names; a null
            // DetailErrorString is written as null.
            string resultJsonString = JsonConvert.SerializeObject(this);
            return resultJsonString;
        }
    }
}
