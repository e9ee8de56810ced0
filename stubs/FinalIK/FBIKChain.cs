// Stand-in for FinalIK: FBIKChain, a limb of the full body solver with its bend constraint.
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class FBIKChain
    {
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }
}
