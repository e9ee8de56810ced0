// Stand-in for FinalIK: IK, a component that owns one solver and runs it.
namespace RootMotion.FinalIK
{
    public abstract class IK : SolverManager
    {
        public abstract IKSolver GetIKSolver();

        protected override void InitiateSolver()
        {
            if (!GetIKSolver().initiated)
            {
                GetIKSolver().Initiate(transform);
            }
        }

        protected override void UpdateSolver()
        {
            InitiateSolver();
            GetIKSolver().Update();
        }

        protected override void FixTransforms()
        {
            if (GetIKSolver().initiated)
            {
                GetIKSolver().FixTransforms();
            }
        }
    }
}
