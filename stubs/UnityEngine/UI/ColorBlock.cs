// Stand-in for the Unity engine: ColorBlock, the tints a Selectable shows in its states.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        private Color _normalColor;
        private Color _highlightedColor;
        private Color _pressedColor;
        private float _colorMultiplier;
        private float _fadeDuration;

        internal static ColorBlock defaultColorBlock
        {
            get
            {
                // Unity's default block also has a disabled tint, which this stub leaves out.
                return new ColorBlock
                {
                    _normalColor = new Color32(255, 255, 255, 255),
                    _highlightedColor = new Color32(245, 245, 245, 255),
                    _pressedColor = new Color32(200, 200, 200, 255),
                    _colorMultiplier = 1f,
                    _fadeDuration = 0.1f
                };
            }
        }

        public Color normalColor
        {
            get { return _normalColor; }
            set { _normalColor = value; }
        }

        public Color highlightedColor
        {
            get { return _highlightedColor; }
            set { _highlightedColor = value; }
        }

        public Color pressedColor
        {
            get { return _pressedColor; }
            set { _pressedColor = value; }
        }

        public float colorMultiplier
        {
            get { return _colorMultiplier; }
            set { _colorMultiplier = value; }
        }

        public float fadeDuration
        {
            get { return _fadeDuration; }
            set { _fadeDuration = value; }
        }
    }
}
