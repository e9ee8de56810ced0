/*
 * Camera-based picking that uses the camera of the camera manager's current director. With no
 * director the camera is null, so the picking origin is null and picking pauses for that frame.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public class IngameCameraPickingProvider : CameraPickingProvider
    {
        private ICameraManager _cameraManager;

        public IngameCameraPickingProvider(ICameraManager cameraManager, IGameControl gameControl, ISceneObjectMap sceneObjectMap) : base(gameControl, sceneObjectMap)
        {
            _cameraManager = cameraManager;
        }

        protected override Camera Camera
        {
            get
            {
                if (_cameraManager.CurrentDirector == null)
                    return null;
                return _cameraManager.CurrentDirector.Camera;
            }
        }

    }
}
