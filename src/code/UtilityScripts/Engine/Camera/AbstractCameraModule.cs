using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// This is the base class for all camera modules (like CameraShotModule or FreeLookModule). 
    /// The camera modules are used to set up a path of logic for calculating the position and orientation of a camera.
    /// </summary>
    public abstract class AbstractCameraModule : MonoBehaviour
    {
        public virtual void OnActivate(Camera camera, Transform focusTarget, bool blend)
        {
        }

        public virtual void OnDeactivate(Camera camera, Transform focusTarget)
        {
        }

        /// <summary>
        /// This update method should position and rotate the specified camera based on the logic in the module.
        /// The focus target is the target that the camera should move around. This can be set arbitrarily when 
        /// activating a module, but this is typically the player for most games.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="camera">Camera to apply transformations to.</param>
        /// <param name="focusTarget">Focus target. Might be not existent on camera on set up.</param>
        public abstract void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget);
    }
}
