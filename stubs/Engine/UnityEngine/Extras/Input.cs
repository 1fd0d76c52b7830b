// Stand-in for UnityEngine.Input: the mouse (one finger) and the keys, as fed by the player.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        class Button
        {
            public bool held;
            public int changedFrame = -1;
        }

        static readonly Dictionary<int, Button> mouse = new Dictionary<int, Button>();
        static readonly Dictionary<KeyCode, Button> keys = new Dictionary<KeyCode, Button>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return Get(mouse, button).held; }
        public static bool GetMouseButtonDown(int button) { Button b = Get(mouse, button); return b.held && b.changedFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { Button b = Get(mouse, button); return !b.held && b.changedFrame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { Button b = Get(keys, key); return !b.held && b.changedFrame == Time.frameCount; }

        // For the player, not the game: set the pointer and press or release a button or key
        // between frames; the change is seen as Down or Up during the next frame only.
        public static void FeedMousePosition(Vector3 position) { mousePosition = position; }
        public static void FeedMouseButton(int button, bool held) { Feed(Get(mouse, button), held); }
        public static void FeedKey(KeyCode key, bool held) { Feed(Get(keys, key), held); }

        static void Feed(Button b, bool held)
        {
            if (b.held == held) return;
            b.held = held;
            b.changedFrame = Time.frameCount + 1;
        }

        // Releases everything (for a fresh run).
        public static void ResetInputAxes()
        {
            mouse.Clear();
            keys.Clear();
            mousePosition = Vector3.zero;
        }

        static Button Get<T>(Dictionary<T, Button> table, T id)
        {
            Button b;
            if (!table.TryGetValue(id, out b)) table[id] = b = new Button();
            return b;
        }
    }
}
