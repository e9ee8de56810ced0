/*
 * Picks hotspots on an inventory item that is rendered by its own camera. Candidates come from the
 * scene object map, filtered by the item given through SetItem. Each candidate is scored by its
 * aspect-corrected distance to ScreenCenter in that camera's viewport. With controller input the
 * base class chooses the best candidate, while classic input keeps whatever Focus already holds.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public class InventoryPickingProvider : CameraPickingProvider
    {
        #region FIELDS

        private Camera _camera;
        /// <summary>
        /// Viewport coordinates, so (0.5, 0.5) is the middle of the item camera's view.
        /// </summary>
        public Vector2 ScreenCenter = new Vector2(0.5f, 0.5f);
        private IInventoryAssetComponent _currentItem;

        #endregion

        #region CONTRUCTORS

        public InventoryPickingProvider(Camera renderItemCamera, IGameControl gameControl, ISceneObjectMap sceneObjectMap) : base(gameControl, sceneObjectMap)
        {
            _camera = renderItemCamera;
        }

        #endregion

        #region PROPERTIES

        protected override Camera Camera
        {
            get { return _camera; }
        }

        #endregion

        #region METHODS

        public void SetItem(IInventoryAssetComponent item)
        {
            _currentItem = item;
        }

        protected override IEnumerable<SceneObjectIdentifier> GetCandidates()
        {
            return _sceneObjectMap.GetInteractableInventoryHotspots(_currentItem);
        }

        protected override float GetDistanceToScreenCenter(SceneObjectIdentifier sceneObject)
        {
            var camera = Camera;
            var aspectRatio = (float)Screen.width / Screen.height;
            var point = camera.WorldToViewportPoint(sceneObject.InteractionPoint);
            // z is the depth in front of the camera; points behind it or deeper than the allowed
            // maximum get float.MaxValue so they rank last.
            if (point.z < 0f || point.z > GetMaxZDistance(sceneObject))
            {
                return float.MaxValue;
            }

            // X is scaled by the aspect ratio so horizontal and vertical offsets of equal screen
            // length count the same; on a 16:9 screen a point at (0.75, 0.5) scores 1.78 × 0.25 ≈
            // 0.44.
            var distance = new Vector2(aspectRatio * (point.x - ScreenCenter.x), point.y - ScreenCenter.y).magnitude;

            return distance;
        }

        protected override SceneObjectIdentifier GetBestFocusItem(IEnumerable<SceneObjectIdentifier> sceneObjects)
        {
            switch (ServiceLocator.GetService<IInputManager>().InputType)
            {
                case InputType.Controller:
                    return base.GetBestFocusItem(sceneObjects);
                case InputType.Classic:
                    // With classic input the focus is set elsewhere, for example by clicking a
                    // point in InventoryPickingView, so the current focus is kept.
                    return Focus;
                default:
                    throw new System.InvalidOperationException();
            }
        }

        #endregion
    }
}
