/*
 * Owns the two in-game picking providers, one following the player character and one following the
 * camera, and reports which one is active. The constructor registers Update with the update
 * provider. On each tick only the provider selected by the current picking type is updated. Other
 * code switches providers through SetPickingType and reads the active one through
 * CurrentPickingProvider.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking {
    [InstantiateOnLoad]
    public class PickingControl : IPickingControl {

        #region FIELDS

        private ControllerPickingProvider _characterPickingProvider;
        private CameraPickingProvider _cameraPickingProvider;
        /// <summary>
        /// Character picking is active until SetPickingType changes it.
        /// </summary>
        private PickingType _currentPickingType = PickingType.Character;
        private IUpdateProvider _update;

        #endregion

        #region CONSTRUCTOR

        public PickingControl(IUpdateProvider updateProvider, IPlayerControl playerControl, ICameraManager cameraManager, IGameControl gameControl, ISceneObjectMap sceneObjectMap) {
            _characterPickingProvider = new ControllerPickingProvider(playerControl, gameControl, sceneObjectMap);
            _cameraPickingProvider = new IngameCameraPickingProvider(cameraManager, gameControl, sceneObjectMap);

            _update = updateProvider;
            _update.RegisterUpdate(Update);
        }
        #endregion

        #region PROPERTIES

        public AbstractPickingProvider CurrentPickingProvider {
            get {
                switch (_currentPickingType) {
                    // None means no picking: callers get null and Update does nothing.
                    case PickingType.None:
                        return null;
                    case PickingType.Character:
                        return _characterPickingProvider;
                    case PickingType.Camera:
                        return _cameraPickingProvider;
                    default:
                        // A type without a provider is reported and then treated like None.
                        Debug.LogError("no picking provider set for picking type " + _currentPickingType);
                        return null;
                }
            }
        }
        #endregion

        #region METHODS

        public void SetPickingType(PickingType type) {
            // Takes effect on the next read of CurrentPickingProvider, including the next Update
            // tick.
            _currentPickingType = type;
        }

        public PickingType GetPickingType() { return _currentPickingType; }

        public void Update(float deltaTime) {
            if (CurrentPickingProvider != null) {
                CurrentPickingProvider.Update();
            }
        }

        #endregion

    }
}
