/*
 * Tags a diary entry with its AssetId and shows or hides its game object whenever Active is set,
 * so the flag and the visibility stay in step.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class DiaryEntryWidget : MonoBehaviour
    {
        public string AssetId;

        private bool _active;
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                UpdateActive();
            }
        }

        private void UpdateActive()
        {
            gameObject.SetActive(_active);
        }
    }
}
