// Stand-in for FinalIK: Grounder, the base of the components that plant the feet on the ground; it keeps only its enabled state here.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public abstract class Grounder : MonoBehaviour
    {
    }
}
