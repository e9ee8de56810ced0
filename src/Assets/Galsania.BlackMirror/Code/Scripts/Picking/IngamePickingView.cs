/*
 * Places the on-screen markers for in-game picking by anchoring each interaction point and the
 * interaction list to their scene object's interaction-point position, using an
 * IngameHotspotAnchor driven by the camera manager. The picking provider is not stored here but
 * read on each access from the shared picking control, so changing the picking type there changes
 * which provider this view follows. Both services are taken from the service locator in the
 * constructor.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking {
    public class IngamePickingView : AbstractPickingView {
        #region FIELDS

        private ICameraManager _cameraManager;
        /// <summary>
        /// World-scale sizes handed to the anchors; the list is drawn at about two thirds of the
        /// point size.
        /// </summary>
        private const float interactionPointSize = 0.001f;
        private const float interactionListSize = 0.00067f;
        private const float closeupSizeFactor = 1f;
        protected IPickingControl _picking;
        #endregion

        #region CONSTRUCTORS

        public IngamePickingView(IInputLayer inputLayer, InputActionHandler handler)
            : base(inputLayer, handler) {
            _picking = ServiceLocator.GetService<IPickingControl>();
            _cameraManager = ServiceLocator.GetService<ICameraManager>();
        }
        #endregion
        #region PROPERTIES
        protected override AbstractPickingProvider PickingProvider
        {
            get { return _picking.CurrentPickingProvider; } 
        }
        #endregion


        #region METHODS

        protected override void InitInteractionPoint(InteractionPoint point) {
            var size = interactionPointSize;
            // Camera picking multiplies by closeupSizeFactor; with its value of 1 the size stays
            // 0.001.
            if (_picking.GetPickingType() == PickingType.Camera) { size *= closeupSizeFactor; }

            point.SetAnchor(new IngameHotspotAnchor(_cameraManager, point.SceneObject.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint, string.Empty), Vector3.zero, size));
            var c = point.GetComponentInParent<Canvas>();
            if (c != null) {
                // Needs a scene object named GameInteractionCamera with a Camera component, which
                // the canvas found above then renders through.
                var camera = GameObject.Find("GameInteractionCamera").GetComponent<Camera>();
                c.worldCamera = camera;
            }
        }

        protected override void InitInteractionList(SceneObjectIdentifier focus) {
            var size = interactionListSize;
            if (_picking.GetPickingType() == PickingType.Camera) { size *= closeupSizeFactor; }

            InteractionList.SetAnchor(new IngameHotspotAnchor(_cameraManager, focus.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint, string.Empty), Vector3.zero, size));
        }
        #endregion
    }
}
