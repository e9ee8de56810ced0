// Stand-in for FinalIK: IKSolver, the solver base with its master weight and goal position.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public abstract class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;

        public bool initiated { get; private set; }

        public void Initiate(Transform root)
        {
            StoreDefaultLocalState();
            initiated = true;
        }

        public void Update()
        {
            IKPositionWeight = Mathf.Clamp01(IKPositionWeight);
            OnUpdate();
        }

        // The pose the bones had when the solver was set up; FixTransforms puts them back in it before the solver runs again.
        public virtual void StoreDefaultLocalState()
        {
        }

        public virtual void FixTransforms()
        {
        }

        protected abstract void OnUpdate();
    }
}
