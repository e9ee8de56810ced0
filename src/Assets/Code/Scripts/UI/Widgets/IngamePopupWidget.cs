using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    /// <summary>
    /// Popup that shows for a given time, then plays its hide animation. The owner calls
    /// UpdateWidget each frame and polls CanBeDeleted before destroying it.
    /// </summary>
    public class IngamePopupWidget : MonoBehaviour
    {
        #region Member Variables
        /// <summary>
        /// The type
        /// </summary>
        [HideInInspector]
        public IngamePopupType Type;
        /// <summary>
        /// The layout element
        /// </summary>
        public LayoutElement LayoutElement;
        /// <summary>
        /// The show time
        /// </summary>
        float _showTime;
        /// <summary>
        /// The time
        /// </summary>
        float _time;

        /// <summary>
        /// The marked for remove
        /// </summary>
        bool _markedForRemove;
        /// <summary>
        /// The label
        /// </summary>
        public Text Label;
        /// <summary>
        /// The image
        /// </summary>
        public Image Image;

        /// <summary>
        /// The show
        /// </summary>
        public bool Show;
        /// <summary>
        /// The animator
        /// </summary>
        public Animator Animator;
        #endregion

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                return Label.text;
            }
            set
            {
                Label.text = value;
            }
        }

        /// <summary>
        /// Gets or sets the sprite.
        /// </summary>
        /// <value>
        /// The sprite.
        /// </value>
        public Sprite Sprite
        {
            get
            {
                return Image.sprite;
            }
            set
            {
                Image.sprite = value;
            }
        }
        /// <summary>
        /// Shows for time.
        /// </summary>
        /// <param name="showTime">The show time.</param>
        public void ShowForTime(float showTime)
        {
            // Resets the countdown and the remove flag, so a reused popup shows again and cannot
            // be deleted mid-show.
            _markedForRemove = false;
            _showTime = showTime;
            _time = 0f;
            Show = true;
        }
        /// <summary>
        /// Updates the widget.
        /// </summary>
        /// <param name="deltaTime">The deltaTime.</param>
        public void UpdateWidget(float deltaTime)
        {
            _time += deltaTime;
            // Once time is up this runs on every update, not just once. A showTime of zero or less
            // marks the popup on its first update.
            if (_time >= _showTime)
            {
                MarkForRemove();
            }
            
            // Parameters are only written after the Animator is initialized.
            if (Animator != null && Animator.isInitialized)
            {
                Animator.SetBool("Show", Show);
            }
        }
        /// <summary>
        /// Gets the rect transform.
        /// </summary>
        /// <value>
        /// The rect transform.
        /// </value>
        private RectTransform _rectTransform
        {
            get
            {
                return this.transform as RectTransform;
            }
        }
        /// <summary>
        /// Determines whether this instance can be deleted.
        /// </summary>
        /// <returns></returns>
        public bool CanBeDeleted()
        {
            // Both conditions are needed: time has run out and the hide animation has reached its
            // end state.
            return this._markedForRemove && this.AnimationFinished();
        }
        /// <summary>
        /// Animations the finished.
        /// </summary>
        /// <returns></returns>
        private bool AnimationFinished()
        {
            if (Animator != null)
            {
                // An Animator that is not yet initialized blocks deletion until it initializes.
                if (!Animator.isInitialized)
                {
                    return false;
                }
                // Finished means layer 0 is in the state named "Hidden". Without an Animator, a
                // marked popup can be deleted immediately.
                return Animator.GetCurrentAnimatorStateInfo(0).IsName("Hidden");
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Marks for remove.
        /// </summary>
        void MarkForRemove()
        {
            _markedForRemove = true;
            // Pins the preferred size to the current rect, so the layout keeps this size while the
            // hide animation plays.
            LayoutElement.preferredHeight = _rectTransform.rect.height;
            LayoutElement.preferredWidth = _rectTransform.rect.width;
            Show = false;
        }
    }
}
