/*
 * Turns one named sub-object of a scene object from its current local rotation by Euler angles.
 * The amount can be divided by Fraction. The end rotation is stored in the object's persistence
 * during Start, so it is kept even if the animation is cut short. Each Update interpolates between
 * start and end using the base class's progress value.
 */
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityRotateAction : RotateAction
    {
        private SceneObjectIdentifier sceneObject;
        private Transform targetTransform;
        private Quaternion startRotation;
        private Quaternion endRotation;

        protected override void Start()
        {
            base.Start();

            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();

            sceneObject = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            // The first sub-object whose Name matches is used.
            var target = sceneObject.SubObjects.FirstOrDefault(o => o.Name == SubObject);
            if (target == null)
            {
                Debug.LogError("Could not find SubObject " + SubObject + " in scene object " + sceneObject.AssetId);
                Done = true;
                return;
            }

            targetTransform = target.Transform;
            startRotation = targetTransform.localRotation;
            // apply fraction
            if (Fraction != 0)
            {
                // Fraction splits the rotation into steps; e.g. RotY 90 with Fraction 3 turns 30
                // degrees. A Fraction of 0 uses the full angles and avoids dividing by zero.
                endRotation = startRotation * Quaternion.Euler(RotX / Fraction, RotY / Fraction, RotZ / Fraction);
            }
            else
            {
                endRotation = startRotation * Quaternion.Euler(RotX, RotY, RotZ);

            }

            // make persistant
            sceneObject.Persistance.StoreSubobjectLocalRotation(SubObject, endRotation);
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // _t comes from the base Update; Lerp clamps it, so values outside 0 to 1 hold the
            // start or end rotation.
            targetTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, _t);
        }
    }
}
