// Stand-in for the Unity engine: Text, a Graphic that keeps its string and font settings.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string _text = string.Empty;
        private Font _font;
        private int _fontSize = 14;
        private FontStyle _fontStyle = FontStyle.Normal;
        private float _lineSpacing = 1f;

        /// <summary>
        /// Null becomes empty as in Unity, but no setter in this stub marks the Graphic for
        /// rebuild, which Unity's Text does when the string or font settings change.
        /// </summary>
        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }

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

        public float lineSpacing
        {
            get { return _lineSpacing; }
            set { _lineSpacing = value; }
        }
    }
}
