using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class QuestlogEntryWidget : MonoBehaviour
    {
        /// <summary>
        /// The background image for this widget.
        /// </summary>
        public Image Image;

        /// <summary>
        /// The image to display when this entry is done.
        /// </summary>
        public Image DoneImage;

        /// <summary>
        /// The text to display in this widget.
        /// </summary>
        public Text Label;

        public string Text
        {
            get {
                return Label.text;
            }
            set {
                Label.text = value;
            }
        }

        public bool Done
        {
            set {
                DoneImage.enabled = value;
            }
        }

        public IQuestlogEntryComponent Entry;

        /// <summary>
        /// Update this widget.
        /// </summary>
        public void UpdateWidget()
        {
            if (Entry != null) {
                gameObject.SetActive(Entry.Active);
                Text = Entry.Text.Component.Content;
                Done = Entry.Done;
            } else {
                gameObject.SetActive(false);
                Text = string.Empty;
                Done = false;
            }
        }
    }
}
