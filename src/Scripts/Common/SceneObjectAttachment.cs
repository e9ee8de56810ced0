/*
 * Makes one transform follow another: each Update copies the target's position and rotation onto
 * the source, optionally shifted by an offset transform's local pose taken in the target's frame.
 * When an offset is given, bones under the target's root are matched by name to the offset's
 * descendants at construction. The recorded local poses are then reapplied on every Update.
 * Nothing moves unless the owner calls Update.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using UnityEngine;

// Attached Clone onto specified object
namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    class SceneObjectAttachment
    {
        private Transform _sourceTransform;
        private Transform _offsetTransform;
        private Transform _targetTransform;
        private List<HandPose> _handPose;

        public SceneObjectAttachment(Transform source, Transform target, Transform offset = null)
        {
            _targetTransform = target;
            _sourceTransform = source;
            // An offset equal to the source is treated as no offset; _targetTransform is assigned
            // first because FetchHandPose searches under Target.root.
            if (offset != null && offset != _sourceTransform)
            {
                _offsetTransform = offset;
                FetchHandPose(offset);
            }
        }

        public Transform Target
        {
            get { return _targetTransform; }
        }

        public void Update()
        {
            if (_sourceTransform == null || _targetTransform == null)
                return;

            if (_offsetTransform != null)
            {
                // The offset position is rotated but not scaled by the target, e.g. a target at
                // the origin turned 90° about Y with offset (1,0,0) puts the source at (0,0,-1).
                _sourceTransform.position = _targetTransform.position + _targetTransform.TransformDirection(_offsetTransform.localPosition);
                // The offset rotation is applied in the target's local frame, after the target's
                // own rotation.
                _sourceTransform.rotation = _targetTransform.rotation * _offsetTransform.localRotation;
                if (_handPose != null)
                    ApplyHandPose();
            }
            else
            {
                _sourceTransform.position = _targetTransform.position;
                _sourceTransform.rotation = _targetTransform.rotation;
            }
        }

        private void ApplyHandPose()
        {
            foreach (var pose in _handPose)
            {
                pose.transform.localPosition = pose.LocalPos;
                pose.transform.localRotation = pose.LocalRot;
            }
        }

        private void FetchHandPose(Transform offset)
        {
            _handPose = new List<HandPose>();
            // Only the offset's descendants are matched, not the offset transform itself.
            foreach (Transform bone in offset)
            {
                FetchHandPoseRecursive(bone);
            }
        }

        private void FetchHandPoseRecursive(Transform bone)
        {
            // A bone with no same-named transform under the target's root is skipped, but its
            // children are still searched.
            Transform localBone = Target.root.GetByName(bone.name, true);
            if (localBone != null)
            {
                var pose = new HandPose
                {
                    transform = localBone, 
                    LocalPos = bone.localPosition, 
                    LocalRot = bone.localRotation
                };
                _handPose.Add(pose);
            }

            foreach (Transform subbone in bone)
            {
                FetchHandPoseRecursive(subbone);
            }
        }

        private class HandPose
        {
            public Transform transform;
            public Vector3 LocalPos;
            public Quaternion LocalRot;
        }
    }
}
