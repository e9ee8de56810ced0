/*
 * Shows the inventory's interaction points and list, anchored with a FixedSizeLookAtCameraAnchor
 * to the camera that renders the item. The creator passes in the provider and camera rather than
 * having them looked up. Each point's Button gets a click listener that makes the provider focus
 * that point's scene object. DestroyInteractionPoint drops the listeners again before the base
 * class removes the point.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking {
    public class InventoryPickingView : AbstractPickingView {
        #region FIELDS

        protected AbstractPickingProvider _pickingProvider;
        protected Camera _pickingCamera;
        private const float interactionPointSize = 0.001f;
        private const float interactionListSize = 0.00067f;
        #endregion

        #region CONSTRUCTORS

        public InventoryPickingView(IInputLayer inputLayer, InputActionHandler handler, AbstractPickingProvider pickingProvider, Camera pickingCamera) : base(inputLayer, handler) {
            _pickingProvider = pickingProvider;
            _pickingCamera = pickingCamera;
        }
        #endregion

        #region PROPERTIES

        protected override AbstractPickingProvider PickingProvider {
            get { return _pickingProvider; }
        }
        #endregion

        #region METHODS

        protected override void InitInteractionPoint(InteractionPoint point) {
            var size = interactionPointSize;
            point.SetAnchor(new FixedSizeLookAtCameraAnchor(_pickingCamera, point.SceneObject.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint, string.Empty), Vector3.zero, size));
            var c = point.GetComponentInParent<Canvas>();
            // A point placed under a canvas has that canvas render through the picking camera, the
            // same camera the anchor uses.
            if (c != null) {
                c.worldCamera = _pickingCamera;
            }
            // Requires a Button on the same object as the point.
            var b = point.GetComponent<Button>();
            b.onClick.AddListener(() => {
                OnClickedInteractionPoint(point);
            });
        }

        private void OnClickedInteractionPoint(InteractionPoint point) {
            _pickingProvider.FocusItem(point.SceneObject);
        }

        protected override void DestroyInteractionPoint(InteractionPoint point)
        {
            // Removes the listener added in InitInteractionPoint, together with any other runtime
            // listeners on the button.
            point.GetComponent<Button>().onClick.RemoveAllListeners();
            base.DestroyInteractionPoint(point);
        }

        protected override void InitInteractionList(SceneObjectIdentifier focus) {
            var size = interactionListSize;
            InteractionList.SetAnchor(new FixedSizeLookAtCameraAnchor(_pickingCamera, focus.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint, string.Empty), Vector3.zero, size));
        }
        #endregion
    }
}
