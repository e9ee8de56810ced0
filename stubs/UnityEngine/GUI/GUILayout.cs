// Stand-in for the Unity engine: GUILayout, the automatically laid out immediate-mode GUI. Nothing is drawn; controls give back their values.
using System;

namespace UnityEngine
{
    public static class GUILayout
    {
        // Hears the text of each label and button as it is laid out, for a test that reads what a GUI shows.
        internal static Action<string> Shown;

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        // Nobody scrolls here, so the view stays where it is.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Show(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Show(text);
        }

        // True only when clicked, and nothing clicks here.
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            Show(text);
            return false;
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            Show(text);
            return false;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUI.EditText(text, false);
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return GUI.EditText(text, true);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return value;
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Type.FixedWidth, width);
        }

        private static void Show(string text)
        {
            var shown = Shown;
            if (shown != null)
            {
                shown(text);
            }
        }
    }
}
