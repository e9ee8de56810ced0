// Stand-in for FinalIK: IKEffector, which pulls its bone to its target's position and rotation by its weights.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public Transform bone;
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        private bool _hasDefault;
        private Vector3 _defaultLocalPosition;
        private Quaternion _defaultLocalRotation;

        internal void StoreDefaultLocalState()
        {
            _hasDefault = bone != null;
            if (_hasDefault)
            {
                _defaultLocalPosition = bone.localPosition;
                _defaultLocalRotation = bone.localRotation;
            }
        }

        internal void FixTransforms()
        {
            if (_hasDefault && bone != null)
            {
                bone.localPosition = _defaultLocalPosition;
                bone.localRotation = _defaultLocalRotation;
            }
        }

        /// <summary>
        /// Here the bone itself is blended toward the goal by the weights; in FinalIK the effector
        /// only passes its goal to the full-body solver, which moves the bones.
        /// </summary>
        internal void Solve(float solverWeight)
        {
            if (target != null)
            {
                position = target.position;
                rotation = target.rotation;
            }
            if (bone == null)
            {
                return;
            }
            var weight = Mathf.Clamp01(positionWeight) * solverWeight;
            if (weight > 0f)
            {
                bone.position = Vector3.Lerp(bone.position, position, weight);
            }
            weight = Mathf.Clamp01(rotationWeight) * solverWeight;
            if (weight > 0f)
            {
                bone.rotation = Quaternion.Slerp(bone.rotation, rotation, weight);
            }
        }
    }
}
