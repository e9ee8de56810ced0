// Stand-in for FinalIK: IKSolverFullBodyBiped, the full body solver with a biped's nine effectors and five chains.
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverFullBodyBiped : IKSolverFullBody
    {
        public IKSolverFullBodyBiped()
        {
            effectors = new IKEffector[9];
            for (var i = 0; i < effectors.Length; i++)
            {
                effectors[i] = new IKEffector();
            }
            chain = new FBIKChain[5];
            for (var i = 0; i < chain.Length; i++)
            {
                chain[i] = new FBIKChain();
            }
        }

        // The effectors stand in FullBodyBipedEffector's order.
        public IKEffector GetEffector(FullBodyBipedEffector effector)
        {
            return effectors[(int)effector];
        }

        // chain[0] is the body; the limbs follow in FullBodyBipedChain's order.
        public FBIKChain GetChain(FullBodyBipedChain chain)
        {
            return this.chain[(int)chain + 1];
        }
    }
}
