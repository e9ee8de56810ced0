/*
 * Drives a character's IK hand to a target scene object and then into a pose, applying a
 * visibility, attach or detach result between the two moves. Start resolves the acting object and
 * the target through the shared scene object map and fetches the acting object's
 * CharacterIkController. If any lookup fails, it logs an error and sets Done without moving
 * anything. Otherwise GrabAsync runs on the shared coroutine root: an optional reach phase, then
 * ActivateResult, then the pose phase, then Done. Only left and right hand effectors are mapped.
 */
using System;
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Sequence.Actions;
using RootMotion.FinalIK;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Actions
{
    public class UnityIkGrabAction : IkGrabAction
    {
        private SceneObjectIdentifier _source;
        private SceneObjectIdentifier _target;
        private CharacterIkController _ikController;

        protected override void Start()
        {
            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();
            _source = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (_source == null)
            {
                Debug.LogError("unable to find SceneObjectId '" + SceneObjectId + "'");
                Done = true;
                return;
            }
            
            _target = sceneObjectMap.GetAssetRepresentation(TargetId);
            if (_target == null)
            {
                Debug.LogError("unable to find TargetId '" + TargetId + "'");
                Done = true;
                return;
            }

            _ikController = _source.GetComponent<CharacterIkController>();
            if (_ikController == null)
            {
                Debug.LogError("unable to find CharacterIkController '" + SceneObjectId + "'");
                Done = true;
                return;
            }

            // Done is set only by GrabAsync on this path, so the action stays unfinished until
            // both IK moves report IsDone.
            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(GrabAsync());
        }

        private IEnumerator GrabAsync()
        {
            // When Duration is zero or negative, the reach phase is skipped and the result applies
            // at once; otherwise each phase gets half, e.g. Duration 2 gives 1 for the reach and 1
            // for the pose.
            if (Duration > 0)
            {
                // The goal is the target's attachment-source position, adjusted by the target's IK
                // offset entry keyed by the acting object's id.
                var targetOp = _ikController.MoveToPosition(GetFinalIkEffector(Effector),
                    _target.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.AttachmentSource, string.Empty),
                    _target.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.IkTargetOffset, SceneObjectId),
                    Duration / 2);

                // Polls once per frame until the controller reports the move finished.
                while (!targetOp.IsDone)
                {
                    yield return null;
                }
            }

            // Runs between the reach and the pose, so an attached target follows the hand through
            // the pose move.
            ActivateResult(GetFinalIkEffector(Effector));

            var poseOp = _ikController.MoveToPose(GetFinalIkEffector(Effector), TargetPose, Duration/2);
            while (!poseOp.IsDone)
            {
                yield return null;
            }

            Done = true;
        }

        private void ActivateResult(FullBodyBipedEffector effector)
        {
            switch (Result)
            {
                    // enable or disable the target Object
                case IkResult.SetTargetInvisible:
                    _target.SetVisible(false);
                    break;

                case IkResult.SetTargetVisible:
                    _target.SetVisible(true);
                    break;

                    // attach to the Ik-Effector of the character
                case IkResult.AttachTargetToEffector:
                    // Attaching makes the target visible first, so an object hidden by an earlier
                    // result reappears in the hand.
                    if (!_target.IsVisible)
                    {
                        _target.SetVisible(true);
                    }
                    _target.AttachTo(_ikController.GetEffectorBone(effector), SceneObjectId);
                    break;

                    // detach the currently attached object
                case IkResult.DetachTarget:
                    // Detaches every scene object attached to that effector bone, not just this
                    // action's target.
                    DetachAll(_ikController.GetEffectorBone(effector));
                    break;
            }
        }

        private FullBodyBipedEffector GetFinalIkEffector(IkEffector effector)
        {
            switch (effector)
            {
                case IkEffector.LeftHand:
                    return FullBodyBipedEffector.LeftHand;

                case IkEffector.RightHand:
                    return FullBodyBipedEffector.RightHand;
            }

            // Any effector other than the two hands throws here.
            throw new ArgumentException("The Ik-Effector " + effector + " is not supported yet.");
        }

        private void DetachAll(Transform attachment)
        {
            // Attaching to null releases each object matched by the bone test.
            foreach (var sceneObjectIdentifier in ServiceLocator.GetService<ISceneObjectMap>().GetAssetsWhere(i => i.IsAttachedTo(attachment)))
            {
                sceneObjectIdentifier.AttachTo(null);
            }
        }
    }
}
