// Stand-in for CodeStage Advanced FPS Counter: the counter object AppManager adds and UIPopupPause switches on and off; it draws nothing.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode
    {
        Disabled,
        Normal
    }

    public class DeviceInfoCounter
    {
        public Color Color { get; set; }
    }

    public class AFPSCounter : MonoBehaviour
    {
        bool alive;

        public static AFPSCounter Instance { get; private set; }

        public DeviceInfoCounter deviceInfoCounter = new DeviceInfoCounter();
        public OperationMode OperationMode { get; set; }

        // Kept through scene loads when set.
        public bool keepAlive
        {
            get { return alive; }
            set
            {
                alive = value;
                if (value) DontDestroyOnLoad(gameObject);
            }
        }

        public static AFPSCounter AddToScene()
        {
            if (Instance == null) Instance = new GameObject("Advanced FPS Counter").AddComponent<AFPSCounter>();
            return Instance;
        }
    }
}
