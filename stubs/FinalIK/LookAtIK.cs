// Stand-in for FinalIK: LookAtIK, the component running a look-at solver.
namespace RootMotion.FinalIK
{
    public class LookAtIK : IK
    {
        public IKSolverLookAt solver = new IKSolverLookAt();

        public override IKSolver GetIKSolver()
        {
            return solver;
        }
    }
}
