// Stand-in for the Unity engine: GUIStyle, how immediate-mode GUI controls look, kept and read back.
namespace UnityEngine
{
    public class GUIStyle
    {
        private GUIStyleState _normal = new GUIStyleState();
        private TextAnchor _alignment = TextAnchor.UpperLeft;
        private FontStyle _fontStyle = FontStyle.Normal;
        private int _fontSize;

        public GUIStyleState normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        // Zero means the font's own size.
        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
    }
}
