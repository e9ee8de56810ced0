/*
 * Makes one scene object focus on a tagged position of another, or removes its focus when no
 * target id is given. Start resolves the object, its focus controller, the target and its movement
 * controller, in that order. A missing piece logs an error and finishes at once. The unfocus path
 * returns before the target or movement controller is looked up, so it needs neither. When the
 * character must turn and TurnTo is set, focus is applied first and the action finishes only when
 * the turn's callback fires. Otherwise the action finishes in the same call.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityFocusAction : FocusAction
    {
        private SceneObjectIdentifier sceneObject;
        private SceneObjectIdentifier target;
        private Transform targetTransform;

        private CharacterMovementController movementController;

        private CharacterFocusController focusController;

        protected override void Start()
        {
            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();

            sceneObject = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            focusController = sceneObject.GetComponent<CharacterFocusController>();
            if (focusController == null)
            {
                Debug.LogError("Could not find CharacterFocusController for " + SceneObjectId);
                Done = true;
                return;
            }

            // when TargetId is not set, then un focus :
            if (string.IsNullOrEmpty(TargetId))
            {
                Unfocus();
                Done = true;
                return;
            }

            target = sceneObjectMap.GetAssetRepresentation(TargetId);

            if (target == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + TargetId);
                Done = true;
                return;
            }

            // The focus point is a transform on the target picked by TargetTag, not the target's
            // root position.
            targetTransform = target.GetPositionByCustomTag(TargetTag);

            movementController = sceneObject.GetComponent<CharacterMovementController>();
            if (movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            // IsTurnToRequired is evaluated first, so the movement controller is asked about the
            // turn even when TurnTo is off.
            if (IsTurnToRequired() && TurnTo)
            {
                SetFocus();
                // turn to the target rather than a sudden snap
                movementController.TurnTo(targetTransform.position, delegate(MovementResult result)
                {
                    // Done is set for any movement result, so a failed or interrupted turn still
                    // ends the action.
                    Done = true;
                });
            }
            else
            {
                SetFocus();
                Done = true;
            }
        }

        private void Unfocus()
        {
            focusController.Unfocus();
        }

        private bool IsTurnToRequired()
        {
            return movementController.IsTurnRequired(targetTransform.position);
        }

        private void SetFocus()
        {
            focusController.Focus(targetTransform);
        }
    }
}
