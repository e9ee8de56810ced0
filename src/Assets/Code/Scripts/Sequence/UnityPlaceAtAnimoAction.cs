/*
 * Moves a scene object to the origin of a named animation, as reported by its automatic animation
 * controller. Without that controller nothing happens and nothing is logged. A missing object, or
 * an animation with no origin, is logged as a warning and leaves the transform as it was.
 */
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityPlaceAtAnimoAction : PlaceAtAnimoAction
    {
        protected override void Start()
        {
            base.Start();

            var sceneObject = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(SceneObjectId);

            if (sceneObject == null)
            {
                Debug.LogWarning(string.Format("SceneObject with id '{0}' was not found", SceneObjectId));
                return;
            }

            var aac = sceneObject.GetComponent<AutoAnimationController>();
            if (aac != null)
            {
                Vector3 position;
                Quaternion rotation;
                // The position and rotation are used only when the controller reports that this
                // animation has an origin.
                if (!aac.GetAnimationOrigin(AnimationName, out position, out rotation))
                {
                    Debug.LogWarning(string.Format("Animation '{0}' of '{1}' has no origin", AnimationName, SceneObjectId));
                    return;
                }

                sceneObject.transform.position = position;
                sceneObject.transform.rotation = rotation;
            }
        }
    }
}
