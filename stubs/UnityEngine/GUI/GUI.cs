// Stand-in for the Unity engine: GUI, the immediate-mode GUI. Nothing is drawn; controls give back their values, and a focused text field takes the typed text.
using System.Text;

namespace UnityEngine
{
    public static class GUI
    {
        private static Color _color = Color.white;
        private static Color _backgroundColor = Color.white;
        private static Color _contentColor = Color.white;
        private static string _nextControlName;
        private static string _focusedControl;

        public static Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public static Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public static Color contentColor
        {
            get { return _contentColor; }
            set { _contentColor = value; }
        }

        /// <summary>
        /// Both Label overloads draw nothing in this stub, unlike Unity, which draws the text in
        /// the given rectangle.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the texture in the given
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static string TextField(Rect position, string text)
        {
            return EditText(text, false);
        }

        public static void SetNextControlName(string name)
        {
            _nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            _focusedControl = name;
        }

        // Takes the name given to the next control, for a control that is now being made.
        internal static string TakeControlName()
        {
            var name = _nextControlName;
            _nextControlName = null;
            return name;
        }

        // A text control with keyboard focus takes this frame's typed characters; a backspace removes the last one.
        internal static string EditText(string text, bool multiline)
        {
            text = text ?? string.Empty;
            var name = TakeControlName();
            if (name == null || name != _focusedControl)
            {
                return text;
            }
            var typed = Input.inputString ?? string.Empty;
            var result = new StringBuilder(text);
            var backspaces = 0;
            foreach (var c in typed)
            {
                if (c == '\b')
                {
                    backspaces++;
                    if (result.Length > 0)
                    {
                        result.Length--;
                    }
                }
                else if (c == '\n' || c == '\r')
                {
                    if (multiline)
                    {
                        result.Append('\n');
                    }
                }
                else if (!char.IsControl(c))
                {
                    result.Append(c);
                }
            }
            if (backspaces == 0 && Input.GetKeyDown(KeyCode.Backspace) && result.Length > 0)
            {
                result.Length--;
            }
            return result.ToString();
        }
    }
}
