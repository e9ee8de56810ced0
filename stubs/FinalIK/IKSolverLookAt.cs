// Stand-in for FinalIK: IKSolverLookAt, whose goal position follows its target; no bone is turned here.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverLookAt : IKSolver
    {
        public Transform target;

        protected override void OnUpdate()
        {
            if (target != null)
            {
                IKPosition = target.position;
            }
        }
    }
}
