// Stand-in for FinalIK: FullBodyBipedIK, the component running a full body biped solver.
namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : IK
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        public override IKSolver GetIKSolver()
        {
            return solver;
        }
    }
}
