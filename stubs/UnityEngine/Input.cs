// Stand-in for the Unity engine: keyboard, mouse and axes, fed by the host program's typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; private set; }

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

        /// <summary>Host: the key goes down (or up) at the start of the next frame, in the order queued.</summary>
        public static void QueueKey(KeyCode key, bool pressed) { queued.Add(new KeyValuePair<KeyCode, bool>(key, pressed)); }
        /// <summary>Host: an axis keeps this value until it is set again.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Host: the mouse moves to a screen point (origin bottom left).</summary>
        public static void MoveMouse(Vector3 position) { mousePosition = position; }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in queued) if (k.Value ? held.Add(k.Key) : held.Remove(k.Key)) (k.Value ? down : up).Add(k.Key);
            queued.Clear();
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws for an axis
        /// not set up in the input settings.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        /// <summary>
        /// Raw and smoothed values are the same in this stub, unlike Unity, where GetAxis smooths
        /// keyboard input and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        /// <summary>
        /// A button counts as held whenever the axis of that name is non-zero, unlike Unity, which
        /// reads a virtual button from the input settings.
        /// </summary>
        public static bool GetButton(string name) { return GetAxis(name) != 0f; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
        public static Texture2D texture;
        public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) { texture = tex; }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen = true;
        public static Resolution[] resolutions =
        {
            new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 }
        };
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
            Debug.Log("Screen.SetResolution(" + w + ", " + h + ", " + full + ")");
        }
    }
}
