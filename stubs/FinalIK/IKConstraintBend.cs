// Stand-in for FinalIK: IKConstraintBend, a limb's bend goal and its weight, kept.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKConstraintBend
    {
        public Transform bendGoal;
        public float weight;
    }
}
