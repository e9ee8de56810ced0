/*
 * Marker component for one pickable scene object: an anchor assigned from outside positions its
 * Root transform, and focus hides its image.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking {

    public class InteractionPoint : MonoBehaviour {

        #region FIELDS

        private IAnchor _anchor;
        public SceneObjectIdentifier SceneObject;
        public GameObject Root;
        public Image Image;
        #endregion

        #region METHODS

        public void SetFocus(bool focus) {
            Image.enabled = !focus;
        }

        public void UpdateAnchor() {
            // Without an anchor the call does nothing.
            if (_anchor != null) {
                _anchor.UpdateTransform(Root.transform);
            }
        }

        /// <summary>
        /// The new anchor is applied at once, so Root is placed without waiting for the next
        /// UpdateAnchor call.
        /// </summary>
        public void SetAnchor(IAnchor anchor) {
            RemoveAnchor();
            _anchor = anchor;
            UpdateAnchor();
        }

        public void RemoveAnchor() {
            _anchor = null;
        }
        #endregion
    }
}
