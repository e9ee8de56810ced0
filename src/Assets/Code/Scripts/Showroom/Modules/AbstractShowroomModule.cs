/*
 * Base class for the showroom's tool modules. Each module gets the ShowroomBehaviour it works on,
 * exposes a Name and Description, and may override Update and LayoutGui, which are empty here. The
 * protected helpers build common immediate-mode GUI pieces, so subclasses can draw labelled
 * sliders, text boxes and coloured label styles in one line each.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    using UnityEngine;

    public abstract class AbstractShowroomModule
    {
        /// <summary>
        /// Named text colours for CreateFontStyle. Gray and Disabled render the same, and Normal
        /// falls through to white.
        /// </summary>
        protected enum FontColor
        {
            Normal,
            Black,
            Yellow,
            Red,
            Green,
            Gray,
            Disabled
        }

        public abstract string Name { get; }
        public abstract string Description { get; }

        public AbstractShowroomModule(ShowroomBehaviour showroom)
        {
            Showroom = showroom;
        }

        protected ShowroomBehaviour Showroom { get; private set; }

        public virtual void Update()
        {
            
        }

        public virtual void LayoutGui()
        {
            
        }

        /// <summary>
        /// Draws a fixed-width label and a slider in one row and returns the slider's value.
        /// Callers must store the result back, because immediate-mode GUI keeps no state of its
        /// own.
        /// </summary>
        protected float LabelSlider(float value, float min, float max, string label, float labelWidth)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, GUILayout.Width(labelWidth));
            float result = GUILayout.HorizontalSlider(value, min, max);
            GUILayout.EndHorizontal();
            return result;
        }

        protected string LabelTextBox(string text, string label, float labelWidth)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, GUILayout.Width(labelWidth));
            // TextArea accepts multi-line input, unlike a single-line TextField.
            string result = GUILayout.TextArea(text);
            GUILayout.EndHorizontal();
            return result;
        }

        protected GUIStyle CreateFontStyle(int fontSize, FontStyle style = FontStyle.Normal, FontColor color = FontColor.Normal, TextAnchor alignment = TextAnchor.MiddleLeft)
        {
            // A new style is built on every call, so callers that draw every frame allocate one
            // per frame.
            GUIStyle fontStyle = new GUIStyle();
            fontStyle.fontSize = fontSize;
            fontStyle.fontStyle = style;
            fontStyle.alignment = alignment;

            switch (color)
            {
                case FontColor.Black:
                    fontStyle.normal.textColor = Color.black;
                    break;
                case FontColor.Yellow:
                    fontStyle.normal.textColor = Color.yellow;
                    break;
                case FontColor.Red:
                    fontStyle.normal.textColor = Color.red;
                    break;
                case FontColor.Green:
                    fontStyle.normal.textColor = Color.green;
                    break;
                case FontColor.Disabled:
                case FontColor.Gray:
                    fontStyle.normal.textColor = Color.gray;
                    break;
                default:
                    fontStyle.normal.textColor = Color.white;
                    break;
            }
            return fontStyle;
        }
    }
}
