/*
 * Displays the content of a spoken text component in a label, switching to italics when the
 * component carries an internal type. Setting the component pushes its content through the Text
 * setter, which also manages a layout element: empty or null text pins the widget at its current
 * size so it keeps its place in the layout, while non-empty text hands sizing back to the layout.
 * Empty reports whether any component is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class SpokenTextWidget : MonoBehaviour
    {
        public Text TextLabel;
        public LayoutElement LayoutElement;

        private ISpokenTextComponent _spokenText;

        /// <summary>
        /// The spoken text component this widget is rendering.
        /// </summary>
        public ISpokenTextComponent SpokenText {
            get {
                return _spokenText;
            }
            set {
                // Reassigning the same component does nothing, so text and font style are not
                // reapplied.
                if (_spokenText != value) {
                    _spokenText = value;
                    if (_spokenText == null) {
                        Text = null;
                    } else {
                        Text = _spokenText.Content;
                        // Both capitalizations of the type name are checked; any other type gives
                        // normal style.
                        if (_spokenText.HasType("internal") || _spokenText.HasType("Internal")) {
                            TextLabel.fontStyle = FontStyle.Italic;
                        } else {
                            TextLabel.fontStyle = FontStyle.Normal;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Check if this widget is empty.
        /// </summary>
        public bool Empty {
            get {
                return _spokenText == null;
            }
        }

        private RectTransform _rectTransform {
            get {
                return this.transform as RectTransform;
            }
        }

        /// <summary>
        /// Gets or sets the text displayed by this widget.
        /// </summary>
        public string Text {
            get {
                return TextLabel.text;
            }
            set {
                if (string.IsNullOrEmpty(value)) {
                    // Records the current rect size as the preferred size before clearing, so the
                    // empty widget keeps its footprint.
                    LayoutElement.preferredHeight = _rectTransform.rect.height;
                    LayoutElement.preferredWidth = _rectTransform.rect.width;
                    TextLabel.text = string.Empty;
                    LayoutElement.enabled = true;
                } else {
                    LayoutElement.enabled = false;
                    TextLabel.text = value;
                }
            }

        }
    }
}
