/*
 * Shows a diary entry's text in a child label: setting Entry stores the entry and refreshes the
 * label at once through UpdateWidget.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class DiaryEntryViewerWidget : MonoBehaviour
    {
        private IDiaryEntryComponent _entry;
        public IDiaryEntryComponent Entry
        {
            get { return _entry; }
            set
            {
                _entry = value;
                UpdateWidget();
            }
        }

        public void UpdateWidget()
        {
            // Passing true also finds a Text on inactive children; when none exists the update
            // does nothing at all.
            Text entryText = GetComponentInChildren<Text>(true);
            if (entryText != null)
            {
                if (_entry != null)
                {
                    entryText.text = _entry.Text.Component.Content;
                }
                else
                {
                    entryText.text = string.Empty;
                }
            }
        }
    }
}
