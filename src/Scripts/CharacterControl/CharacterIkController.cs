/*
 * Blends a full-body biped IK solver's hand effectors toward a named pose transform or an
 * arbitrary target over time, or fades them back to plain animation. Awake gives both hands child
 * target objects, and MoveToPose and MoveToPosition wrap the blending coroutines in jobs from the
 * job system. When a pose blend completes, its transform goes into a dictionary, and LateUpdate
 * then copies that transform onto the effector target every frame so the hand keeps following it.
 * Starting a new blend or reset first drops that attachment so the coroutine alone drives the
 * target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using RootMotion.FinalIK;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    [RequireComponent(typeof(FullBodyBipedIK))]
    public class CharacterIkController : MonoBehaviour
    {
        private FullBodyBipedIK _ik;
        private Grounder _grounder;
        private IAnimationPlayer _animationPlayer;

        public List<TargetPose> Poses = new List<TargetPose>();

        [Serializable]
        public class TargetPose
        {
            public string Name;
            public Transform Transform;
            public Transform PoleVectorTarget;
        }

        /// <summary>
        /// Maps each effector to the pose transform it follows in LateUpdate; an entry is added
        /// only when a MoveToPose blend completes and is removed when any blend or reset starts on
        /// that effector.
        /// </summary>
        private Dictionary<FullBodyBipedEffector, Transform> _poseAttachments = new Dictionary<FullBodyBipedEffector, Transform>(); 

        public void Awake()
        {
            _ik = GetComponent<FullBodyBipedIK>();

            // Only the two hand effectors get targets here, matching the two effectors
            // GetChainByEffector accepts.
            _ik.solver.GetEffector(FullBodyBipedEffector.LeftHand).target = CreateGameObject("ik_left_hand");
            _ik.solver.GetEffector(FullBodyBipedEffector.RightHand).target = CreateGameObject("ik_right_hand");

            _grounder = GetComponent<Grounder>();
            _animationPlayer = GetComponent<IAnimationPlayer>();
        }

        private Transform CreateGameObject(string name)
        {
            var ik_left_hand = new GameObject(name);
            // Parenting to this object makes the target move with the character and be destroyed
            // along with it.
            ik_left_hand.transform.parent = transform;
            return ik_left_hand.transform;
        }

        public void LateUpdate()
        {
            // Each attached effector copies its pose transform's world position and rotation every
            // frame, so a pose whose transform moves keeps the hand on it after the blend.
            foreach (var poseAttachment in _poseAttachments)
            {
                var effector = _ik.solver.GetEffector(poseAttachment.Key);
                effector.target.position = poseAttachment.Value.position;
                effector.target.rotation = poseAttachment.Value.rotation;
            }
        }

        public Transform GetEffectorTransform(FullBodyBipedEffector effector)
        {
            return _ik.solver.GetEffector(effector).target;
        }

        public Transform GetEffectorBone(FullBodyBipedEffector effector)
        {
            return _ik.solver.GetEffector(effector).bone;
        }

        public IJob MoveToPosition(FullBodyBipedEffector effector, Transform target, Transform offset, float time)
        {
            var job = ServiceLocator.GetService<IJobSystem>().CreateJob<CoroutineJob>("[IK] MoveToPosition");
            job.Operation = AsyncMoveToPosition(effector, target, offset, null, time);
            return job;
        }

        public IJob MoveToPose(FullBodyBipedEffector effector, string targetPose, float time, bool persistant = true)
        {
            if (persistant)
            {
                // The pose name is stored before the lookup, so a name that matches no pose is
                // recorded too.
                GetComponent<SceneObjectIdentifier>().Persistance.StoreIkPose(effector, targetPose);
            }

            var job = ServiceLocator.GetService<IJobSystem>().CreateJob<CoroutineJob>("[IK] MoveToPose");
            var poseTarget = FindTargetPose(targetPose);
            // A null or unknown name falls back to fading this effector's weights to zero.
            if (poseTarget == null)
            {
                // reset to normal ik-mode
                job.Operation = AsyncReset(effector, time);
            }
            else
            {
                job.Operation = AsyncMoveToPosition(effector, poseTarget.Transform, null, poseTarget.PoleVectorTarget, time);
                // The attachment is set only after the blend ends; until then the coroutine writes
                // the target itself.
                job.OnComplete += () => SetPoseAttachment(effector, poseTarget.Transform);
            }
            return job;
        }

        private void SetPoseAttachment(FullBodyBipedEffector effector, Transform target)
        {
            if (target == null)
            {
                _poseAttachments.Remove(effector);
            }
            else
            {
                _poseAttachments[effector] = target;
            }
        }

        private TargetPose FindTargetPose(string name)
        {
            // With duplicate names the first list entry wins.
            var found = Poses.FirstOrDefault(t => t.Name == name);
            if (found != null) return found;

            return null;
        }

        private IEnumerator AsyncMoveToPosition(FullBodyBipedEffector effector, Transform target, Transform offset, Transform poleVector, float time)
        {
            var t = 0f;

            var ftarget = _ik.solver.GetEffector(effector);
            // Removing the attachment stops LateUpdate from overwriting the target while this
            // coroutine interpolates it.
            SetPoseAttachment(effector, null);

            var chain = _ik.solver.GetChain(GetChainByEffector(effector));
            // apply pole vector target
            chain.bendConstraint.bendGoal = poleVector;
            // A null pole vector turns the bend constraint off, so the arm bends without a goal.
            if (chain.bendConstraint.bendGoal == null)
            {
                chain.bendConstraint.weight = 0;
            }

            // With zero weight the hand is not on the target yet, so the target snaps to the
            // destination and the blend only fades the weight in.
            if (ftarget.positionWeight == 0)
            {
                ftarget.target.position = GetTargetPosition(target, offset);
                ftarget.target.rotation = GetTargetRotation(target, offset);
            }

            var startPos = ftarget.target.position;
            var startRot = ftarget.target.rotation;
            // The starting position weight also seeds the rotation and bend weights; with
            // startWeight 0.5 and time 2, at t = 1 each weight is Lerp(0.5, 1, 0.5) = 0.75.
            var startWeight = ftarget.positionWeight;

            // A time of zero or less skips the loop and snaps straight to the end values. The
            // destination is recomputed each frame, so a moving target is tracked.
            while(time > 0 && t < time)
            {
                ftarget.target.position = Vector3.Lerp(startPos, GetTargetPosition(target, offset), t/time);
                ftarget.target.rotation = Quaternion.Slerp(startRot, GetTargetRotation(target, offset), t/time);

                ftarget.positionWeight = Mathf.Lerp(startWeight, 1, t/time);
                ftarget.rotationWeight = Mathf.Lerp(startWeight, 1, t/time);

                if (chain.bendConstraint.bendGoal != null)
                {
                    chain.bendConstraint.weight = Mathf.Lerp(startWeight, 1, t / time);
                }

                // Time advances after the frame's values are written, so the first frame uses
                // fraction 0 and the last one stays below 1; the assignments after the loop set
                // the exact final state.
                t += Time.deltaTime;

                yield return null;
            }
            ftarget.target.position = GetTargetPosition(target, offset);
            ftarget.target.rotation = GetTargetRotation(target, offset);
            ftarget.positionWeight = 1;
            ftarget.rotationWeight = 1;

            if (chain.bendConstraint.bendGoal != null)
            {
                chain.bendConstraint.weight = 1;
            }
            else
            {
                chain.bendConstraint.weight = 0;
            }
        }

        private FullBodyBipedChain GetChainByEffector(FullBodyBipedEffector effector)
        {
            switch (effector)
            {
                case FullBodyBipedEffector.LeftHand:  
                    return FullBodyBipedChain.LeftArm;

                case FullBodyBipedEffector.RightHand:
                    return FullBodyBipedChain.RightArm;
            }

            throw new ArgumentException("The effector " + effector + " is not supported.");
        }

        private Vector3 GetTargetPosition(Transform target, Transform offset)
        {
            if (offset != null && offset != target)
            {
                // The offset's local position is turned into the target's frame, ignoring scale: a
                // target at (0,1,0) yawed 90° with offset (1,0,0) gives (0,1,-1).
                return target.position + target.TransformDirection(offset.localPosition);
            }
            return target.position;
        }

        private Quaternion GetTargetRotation(Transform target, Transform offset)
        {
            if (offset != null && offset != target)
            {
                // Applying the offset's local rotation after the target's rotation expresses it in
                // the target's own space.
                return target.rotation * offset.localRotation;
            }
            return target.rotation;
        }

        private IEnumerator AsyncReset(FullBodyBipedEffector effector, float time)
        {
            var t = 0f;

            var ftarget = _ik.solver.GetEffector(effector);
            SetPoseAttachment(effector, null);

            // Reset fades only the effector weights from their current value to zero and leaves
            // the bend constraint as it was.
            var startWeight = ftarget.positionWeight;

            while(time > 0 && t < time)
            {
                ftarget.positionWeight = Mathf.Lerp(startWeight, 0, t/time);
                ftarget.rotationWeight = Mathf.Lerp(startWeight, 0, t/time);
                
                t += Time.deltaTime;
                
                yield return null;
            }
            ftarget.positionWeight = 0;
            ftarget.rotationWeight = 0;
        }
    }
}
