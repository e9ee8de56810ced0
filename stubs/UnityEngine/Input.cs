// Stand-in for the Unity engine: Input, which reports the keys, buttons and axes that the host or a test sets, and nothing otherwise.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; }

        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _heldLastFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static string inputString { get; set; }

        public static bool anyKeyDown
        {
            get { return _held.Any(k => !_heldLastFrame.Contains(k)); }
        }

        // Sets a key or button as held from now on, as the host or a test presses it.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                _held.Add(key);
            }
            else
            {
                _held.Remove(key);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _held.Contains(key) && !_heldLastFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !_held.Contains(key) && _heldLastFrame.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set gives 0 here. Unity throws an ArgumentException for an
            // axis that is not set up in the input manager. The stub also returns the stored value
            // as is, with no smoothing over frames.
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        internal static IEnumerable<KeyCode> KeysDown
        {
            get { return _held.Where(k => !_heldLastFrame.Contains(k)).ToList(); }
        }

        internal static void EndFrame()
        {
            _heldLastFrame.Clear();
            _heldLastFrame.UnionWith(_held);
            inputString = string.Empty;
        }

        internal static void Reset()
        {
            _held.Clear();
            _heldLastFrame.Clear();
            _axes.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            inputString = string.Empty;
        }
    }
}
