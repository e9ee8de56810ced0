// Stand-in for FinalIK: SolverManager, the component base that sets the solver up on Start and runs it each LateUpdate.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class SolverManager : MonoBehaviour
    {
        public bool fixTransforms = true;

        protected virtual void InitiateSolver()
        {
        }

        protected virtual void UpdateSolver()
        {
        }

        protected virtual void FixTransforms()
        {
        }

        private void Start()
        {
            InitiateSolver();
        }

        private void Update()
        {
            if (fixTransforms)
            {
                FixTransforms();
            }
        }

        private void LateUpdate()
        {
            UpdateSolver();
        }
    }
}
