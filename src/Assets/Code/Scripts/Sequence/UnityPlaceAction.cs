/*
 * Snaps a scene object to another object's position and rotation in one step. A missing object or
 * target is only logged as a warning, and the transform is left unchanged.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityPlaceAction : PlaceAction
    {
        protected override void Start()
        {
            // Base Start runs first; this override sets Done nowhere, so finishing is left to the
            // base class.
            base.Start();

            var sceneObject = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(SceneObjectId);
            var target = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(TargetId);

            if (sceneObject == null)
            {
                Debug.LogWarning(string.Format("SceneObject with id '{0}' was not found", SceneObjectId));
                return;
            }

            if (target == null)
            {
                Debug.LogWarning(string.Format("SceneObject with id '{0}' was not found", TargetId));
                return;
            }

            // Position and rotation are both copied in world space, so the object ends up exactly
            // aligned with the target.
            sceneObject.transform.position = target.transform.position;
            sceneObject.transform.rotation = target.transform.rotation;
        }
    }
}
