/*
 * Base for debug-view modes. Subclasses supply a name, description and priority and print their
 * content, while the base tracks whether the mode is shown and provides helpers for scene gizmos
 * and IMGUI styling. Show and Hide only toggle the protected _active flag, which subclasses can
 * test in Update. The gizmo helpers draw a flat square or an arrow with a two-line head. The GUI
 * helpers save and restore GUI.backgroundColor around a colored section, share one
 * half-transparent gray background style, and build font styles from a small color enum.
 */
using UnityEngine;

namespace Assets.Code.Scripts.DebugView
{
    public abstract class AbstractDebugMode
    {
        protected enum FontColor
        {
            Normal, Black, Yellow, Red, Green, Gray, Magenta, Orange
        }

        /// <summary>
        /// Set by Show and cleared by Hide; derived modes read it to act only while they are shown.
        /// </summary>
        protected bool _active;

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract int Priority { get; }
        /// <summary>
        /// Defaults to true; modes that must leave game input working override it to return false.
        /// </summary>
        public virtual bool BlockInput { get { return true; } }

        public virtual void Show() { _active = true; }
        public virtual void Hide() { _active = false; }

        /// <summary>
        /// viewEnabled tells whether the debug view is on; the base implementation ignores it.
        /// </summary>
        public virtual void Update(bool viewEnabled) { }

        public virtual void DrawGizmos()
        {
            
        }

        public abstract void PrintContent();

        protected void DrawSquare(Vector3 pos, float spacing, Color color)
        {
            Gizmos.color = color;
            // A flat box 0.1 units tall and spacing units wide on both X and Z, centred on pos.
            Vector3 sz = new Vector3(spacing, 0.1f, spacing);
            Gizmos.DrawCube(pos, sz);
        }

        protected void DrawArrow(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
        {
            Gizmos.color = color;
            Gizmos.DrawRay(pos, direction);
            // Each head line is the shaft's rotation turned by 180 plus or minus arrowHeadAngle
            // about Y. With the default 20 degrees, the two lines point back at 200 and 160
            // degrees from the shaft.
            Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * new Vector3(0, 0, 1);
            Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * new Vector3(0, 0, 1);
            // Both head lines start at the tip, pos + direction, and are arrowHeadLength long.
            Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
            Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
        }

        protected void SetGuiBackgroundColor(Color c) {
            // The old color is saved only by the first call after a restore, so repeated calls
            // still restore the color from before the first call.
            if(!color.HasValue) {
                color = GUI.backgroundColor;
            }
            GUI.backgroundColor = c;
        }

        protected void RestoreGuiBackgroundColor() {
            // With no saved color this does nothing; clearing the saved color lets the next Set
            // capture a fresh one.
            if(color.HasValue) {
                GUI.backgroundColor = color.Value;
                color = null;
            }
        }

        private Color? color = null;

        private Texture2D _bgTexture;
        private GUIStyle _bgStyle;

        protected GUIStyle GetBackgroundStyle()
        {
            // The texture and style are built on first use and then reused by every later call on
            // this instance.
            if (_bgTexture == null)
            {
                _bgTexture = new Texture2D(1, 1);
                _bgTexture.SetPixel(0, 0, new Color(0.5f, 0.5f, 0.5f, 0.5f));
                _bgTexture.Apply();
            }

            if (_bgStyle == null)
            {
                _bgStyle = new GUIStyle();
                _bgStyle.normal.background = _bgTexture;
            }

            return _bgStyle;
        }

        /// <summary>
        /// Returns a new GUIStyle on every call, so a per-frame GUI caller gets a fresh instance
        /// each time.
        /// </summary>
        protected GUIStyle CreateFontStyle(int fontSize, FontStyle fontStyle = FontStyle.Normal, FontColor color = FontColor.Normal, TextAnchor anchor = TextAnchor.MiddleLeft)
        {
            GUIStyle lb = new GUIStyle();
            lb.fontSize = fontSize;
            lb.fontStyle = fontStyle;
            lb.alignment = anchor;

            switch (color)
            {
                case FontColor.Black:
                    lb.normal.textColor = Color.black;
                    break;
                case FontColor.Yellow:
                    lb.normal.textColor = Color.yellow;
                    break;
                case FontColor.Red:
                    lb.normal.textColor = Color.red;
                    break;
                case FontColor.Green:
                    lb.normal.textColor = Color.green;
                    break;
                case FontColor.Gray:
                    lb.normal.textColor = Color.gray;
                    break;
                case FontColor.Magenta:
                    lb.normal.textColor = Color.magenta;
                    break;
                case FontColor.Orange:
                    // Orange has no built-in Color constant, so it is built from full red and half
                    // green.
                    lb.normal.textColor = new Color(1f, 0.5f, 0f);
                    break;                
                // Normal has no case of its own and lands here, which gives white text.
                default:
                    lb.normal.textColor = Color.white;
                    break;
            }

            return lb;
        }

    }
}
