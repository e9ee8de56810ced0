/*
 * Message carrying the camera director being replaced, its successor, and optionally the camera
 * rotation recorded before the change.
 */
using UnityEngine;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class CurrentCameraDirectorChangingMessage : MessageBase
    {
        public readonly CameraDirector OldDirector;
        public readonly CameraDirector NewDirector;
        /// <summary>
        /// Nullable, so receivers must check HasValue before using the rotation.
        /// </summary>
        public readonly Quaternion? LastCameraRotation;

        public CurrentCameraDirectorChangingMessage(object sender, CameraDirector oldDirector, CameraDirector newDirector, Quaternion? lastCameraRotation) : base(sender)
        {
            OldDirector = oldDirector;
            NewDirector = newDirector;
            LastCameraRotation = lastCameraRotation;
        }
    }
}
