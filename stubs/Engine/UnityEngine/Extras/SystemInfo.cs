// Stand-in for UnityEngine.SystemInfo: the stand-in device; its id is new each run unless the player sets it.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; }
        public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
        public static string deviceModel { get { return "Stand-in Device"; } }

        static SystemInfo()
        {
            deviceUniqueIdentifier = System.Guid.NewGuid().ToString("N");
        }
    }
}
