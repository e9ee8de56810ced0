// Stand-in for FinalIK: IKSolverFullBody, which runs its effectors in order, each pulling its bone to its target.
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverFullBody : IKSolver
    {
        public IKEffector[] effectors = new IKEffector[0];
        public FBIKChain[] chain = new FBIKChain[0];

        public override void StoreDefaultLocalState()
        {
            foreach (var effector in effectors)
            {
                effector.StoreDefaultLocalState();
            }
        }

        public override void FixTransforms()
        {
            foreach (var effector in effectors)
            {
                effector.FixTransforms();
            }
        }

        /// <summary>
        /// FinalIK solves the chains iteratively; this stub only has each effector solve with the
        /// master weight.
        /// </summary>
        protected override void OnUpdate()
        {
            if (IKPositionWeight <= 0f)
            {
                return;
            }
            foreach (var effector in effectors)
            {
                effector.Solve(IKPositionWeight);
            }
        }
    }
}
