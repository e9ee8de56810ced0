// Stand-in for the Unity engine: Event, the immediate-mode GUI event of this frame, made from the input: the first key that went down, else a repaint.
using System.Linq;

namespace UnityEngine
{
    public class Event
    {
        private EventType _type;
        private KeyCode _keyCode;

        private Event(EventType type, KeyCode keyCode)
        {
            _type = type;
            _keyCode = keyCode;
        }

        public static Event current
        {
            get { return FromInput(); }
        }

        public KeyCode keyCode
        {
            get { return _keyCode; }
        }

        // A mouse button makes a mouse event, not a key event, so keys come first.
        private static Event FromInput()
        {
            var down = Input.KeysDown.ToList();
            var key = down.Where(k => !IsMouseButton(k)).Select(k => (KeyCode?)k).FirstOrDefault();
            if (key.HasValue)
            {
                return new Event(EventType.KeyDown, key.Value);
            }
            if (down.Any(IsMouseButton))
            {
                return new Event(EventType.MouseDown, KeyCode.None);
            }
            return new Event(EventType.Repaint, KeyCode.None);
        }

        private static bool IsMouseButton(KeyCode key)
        {
            return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
        }
    }
}
