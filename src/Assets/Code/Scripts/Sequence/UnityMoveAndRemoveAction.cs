/*
 * Walks a scene object to a target's position and rotation, then hides it. Start validates the
 * object, target and movement controller, starts the move and applies optional move type and speed
 * overrides at Action priority. It also hands a waiting coroutine to a new job. The coroutine
 * hides the object either when movement completes or once its renderers have been invisible long
 * enough. It then clears the overrides. The action finishes right after Start or only after
 * hiding, depending on WaitForComplete.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;
using Enums = GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityMoveAndRemoveAction : MoveAndRemoveAction
    {
        /// <summary>
        /// Set from the MoveTo callback and polled each frame by WaitForRemoveAsync.
        /// </summary>
        private bool _movementDone;
        private SceneObjectIdentifier _sceneObject;
        private CharacterMovementController _movementController;
        /// <summary>
        /// Sums frame times while the object is off screen; it is never reset when the object
        /// becomes visible again, so separate invisible stretches add up.
        /// </summary>
        private float _currentDelay;

        protected override void Start()
        {
            _movementDone = false;
            _currentDelay = 0;
            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();

            _sceneObject = sceneObjectMap.GetAssetRepresentation(SceneObjectId);
            var target = sceneObjectMap.GetAssetRepresentation(TargetId);

            if (_sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            if (target == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + TargetId);
                Done = true;
                return;
            }

            _movementController = _sceneObject.GetComponent<CharacterMovementController>();
            if (_movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            _movementController.MoveTo(target.transform.position, target.transform.rotation, delegate(MovementResult result)
            {
                _movementDone = true;
            });
            // Idle counts as no override, and a speed factor of 1.0 as normal speed;
            // WaitForRemoveAsync clears only under the same conditions.
            if (UsedMoveType != Enums.MoveType.Idle)
            {
                _movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Action, UsedMoveType);
            }
            if (MaxSpeedNormalized != 1.0f)
            {
                _movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Action, MaxSpeedNormalized);
            }

            // The removal runs as a job rather than in Update, so it continues even after this
            // action reports Done.
            var removeJob = ServiceLocator.GetService<GameCoreLib.Jobs.IJobSystem>().CreateJob<CoroutineJob>("MoveAndRemove(" + SceneObjectId + ")");
            removeJob.Operation = WaitForRemoveAsync();

            // if we are not supposed to wait for complete, immediately die
            if (!WaitForComplete)
            {
                Done = true;
            }
        }

        private System.Collections.IEnumerator WaitForRemoveAsync()
        {
            while (true)
            {
                // Example: RemoveDelay 0.5 at 60 frames per second hides the object after about 30
                // frames without a visible renderer, even if it is still walking.
                if (!GameObjectUtil.IsRendererVisibleRecursive(_sceneObject.transform))
                {
                    _currentDelay += Time.deltaTime;
                    if (_currentDelay >= RemoveDelay)
                    {
                        break;
                    }
                }

                if (_movementDone)
                {
                    break;
                }
                yield return null;
            }

            // The object is hidden, not destroyed, whichever of the two exits ended the loop.
            _sceneObject.SetVisible(false);

            if (UsedMoveType != Enums.MoveType.Idle)
            {
                _movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
            }
            if (MaxSpeedNormalized != 1.0f)
            {
                _movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
            }
            // Without WaitForComplete, Done was already set in Start.
            if (WaitForComplete)
            {
                Done = true;
            }
        }
    }
}
