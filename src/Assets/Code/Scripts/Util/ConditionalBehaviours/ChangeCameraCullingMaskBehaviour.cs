/*
 * When the event triggers, sets the culling mask of the camera owned by the director with
 * TargetCameraId. It logs a warning if the id is null or empty, or if the director has no camera.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours
{
    public class ChangeCameraCullingMaskBehaviour : AbstractConditionalBehaviour
    {
        public String TargetCameraId = "CUTSCENE_CAMERA";
        public LayerMask CullingMask;
        private ICameraManager _cameraManager;

        protected override void Start()
        {
            // The camera manager is resolved before base.Start subscribes and possibly starts the
            // listener, so it is ready before the first trigger.
            _cameraManager = ServiceLocator.GetService<ICameraManager>();

            base.Start();
        }

        protected override void OnEventTriggered(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(TargetCameraId))
            {
                CameraDirector director = _cameraManager.GetDirector(TargetCameraId);
                if(director.Camera != null)
                {
                    director.Camera.cullingMask = CullingMask; 
                }
                else
                {
                    Debug.LogWarning("CameraDirector with Id " + TargetCameraId + " does not have camera");
                }
                
            }
            else
            {
                Debug.LogWarning("TargetCameraId == null");
            }
        }
    }
}
