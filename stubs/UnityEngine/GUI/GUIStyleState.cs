// Stand-in for the Unity engine: GUIStyleState, the background and text color of a GUI style in one state.
namespace UnityEngine
{
    public class GUIStyleState
    {
        private Color _textColor = Color.black;

        public Texture2D background { get; set; }

        public Color textColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
    }
}
