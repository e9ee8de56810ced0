using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    /// <summary>
    /// Gallery thumbnail. Clicking it opens ImageId at Scale in the nearest parent
    /// ExtrasScreenViewModel.
    /// </summary>
    public class ArtGalleryWidget : MonoBehaviour
    {
        /// <summary>
        /// Sets the unlocked.
        /// </summary>
        /// <value>
        /// The unlocked.
        /// </value>
        public bool Unlocked
        {
            set
            {
                _unlocked = value;
                // The setter applies the state at once. There is no getter, so the state shows
                // only through the button and the borders.
                UpdateUnlocked();
            }
        }
        #region Member Variables
        /// <summary>
        /// The button
        /// </summary>
        public Button Button;

        /// <summary>
        /// The unlocked
        /// </summary>
        bool _unlocked;
        #endregion

        /// <summary>
        /// The border grayscales
        /// </summary>
        public List<ShaderFloatPropertyChanger> BorderGrayscales = new List<ShaderFloatPropertyChanger>();
        /// <summary>
        /// The image identifier
        /// </summary>
        public string ImageId = string.Empty;

        /// <summary>
        /// The scale
        /// </summary>
        public float Scale = 1f;

        /// <summary>
        /// The unlock with chapter
        /// </summary>
        public int UnlockWithChapter = 5;
        /// <summary>
        /// Gets the extras.
        /// </summary>
        /// <value>
        /// The extras.
        /// </value>
        private ExtrasScreenViewModel Extras
        {
            get
            {
                // This is looked up on every access. It is null when no ancestor has the
                // component, and OnClick then throws.
                return GetComponentInParent<ExtrasScreenViewModel>();
            }
        }
        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start()
        {
            Button.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Called when [click].
        /// </summary>
        public void OnClick()
        {
            Extras.OpenImage(ImageId, Scale);
        }



        /// <summary>
        /// Updates the unlocked.
        /// </summary>
        public void UpdateUnlocked()
        {
            Button.interactable = _unlocked;
            // Unlocked borders get 0 and locked ones get 1. With an empty list, only the button's
            // interactable flag changes.
            foreach (ShaderFloatPropertyChanger border in BorderGrayscales)
            {
                if (_unlocked)
                {
                    border.Value = 0f;
                }
                else
                {
                    border.Value = 1f;
                }
            }
        }
    }
}
