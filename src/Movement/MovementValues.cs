/*
 * Carries one frame's movement request from a controller's target calculation into the base
 * controller, whose navmesh and wall steps may rewrite its fields before they become animation
 * values.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public class MovementValues
    {
        public Vector3 LocalTarget;
        public Vector3 LocalDirection;
        public bool UseSideStep;
        public bool UsePivot;
        public bool WalkAlongWalls;
        public bool ConstrainToNavMesh = true;

        /// <summary>
        /// Upper bound on forward walk; the base controller clamps it to 0..MaxSpeedLimitation.
        /// </summary>
        public float MaxForward = 1.0f;

        public MovementValues(bool useSideStep, bool usePivot, bool constrainToNavMesh, Vector3 localTarget = default(Vector3), Vector3 localDirection = default(Vector3), bool walkAlongWalls = true)
        {
            LocalTarget = localTarget;
            LocalDirection = localDirection;
            UseSideStep = useSideStep;
            UsePivot = usePivot;
            ConstrainToNavMesh = constrainToNavMesh;
            WalkAlongWalls = walkAlongWalls;
        }
    }
}
