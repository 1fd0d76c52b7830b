// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: a device without the Java side; calls answer defaults.
// What the code hands the device (the method name, then its arguments) is recorded in Handed and logged.
// A runnable posted to the UI thread runs; a purchase (AndroidBuyItem) goes to the store stand-in, AddOns/InAppBilling.cs;
// a Google account sign-in (GoogleAcountLogin) succeeds.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        public static readonly System.Collections.Generic.List<object[]> Handed = new System.Collections.Generic.List<object[]>();

        public void Call(string methodName, params object[] args)
        {
            object[] call = new object[args.Length + 1];
            call[0] = methodName;
            args.CopyTo(call, 1);
            Handed.Add(call);
            Debug.Log("AndroidJavaObject.Call " + string.Join(" | ", call));
            // The activity runs what is posted to its UI thread, and hands a purchase to the store.
            if (methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
            else if (methodName == "AndroidBuyItem") InAppBilling.BuyItem((string)args[0], (string)args[1]);
            else if (methodName == "GoogleAcountLogin") GoogleSignIn();
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "GoogleApiConnected") return (T)(object)googleSignedIn;
            if (methodName == "GoogleAccountName") return (T)(object)(googleSignedIn ? GoogleAccount : null);
            return default(T);
        }

        // The device's Google account. Its sign-in succeeds and is answered as the plugin answers,
        // by UnitySendMessage to NativeManager: "110#1#0#" (GoogleAcountSign, success).
        public const string GoogleAccount = "player@gmail.com";
        static bool googleSignedIn;

        static void GoogleSignIn()
        {
            googleSignedIn = true;
            GameObject native = GameObject.Find("NativeManager");
            if (native != null) native.SendMessage("OnEventMessage", "110#1#0#");
        }

        // A Java object field answers a blank object, so calls on it are answered too.
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject();
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
