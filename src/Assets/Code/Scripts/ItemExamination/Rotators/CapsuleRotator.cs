/*
 * Maps the rotator coordinate onto a capsule: x is a yaw in degrees and y runs along the vertical
 * profile, straight over the side section and bending over the end caps. Position and rotation are
 * built from the same yaw and pitch, so the object's facing follows its place on the surface.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators
{
    public class CapsuleRotator : AbstractRotator
    {
        public float CapsuleHeight = 2;
        public float CapsuleRadius = 1;

        /// <summary>
        /// Half the straight-side length; the defaults of 2 and 1 give 0.5, so |y| below 0.5 is the
        /// side part and 0.5 to 1 lies on a cap.
        /// </summary>
        float HalfSideLength => (CapsuleHeight - CapsuleRadius) / 2;

        public override void ClampPosition()
        {
            _position.x = NormalizeAngle(_position.x);
            // y is limited to half the height, ±1 with the defaults.
            _position.y = Mathf.Clamp(_position.y, -CapsuleHeight / 2, CapsuleHeight / 2);
        }

        protected override Vector3 GetLocalPosition()
        {
            Vector3 result;
            if (Mathf.Abs(_position.y) < HalfSideLength)
            {
                result = Quaternion.Euler(0, _position.x, 0) * Vector3.forward * CapsuleRadius + new Vector3(0, -_position.y, 0);
            }
            else
            {
                float sign = Mathf.Sign(_position.y);
                // Distance travelled past the straight section, turned into a pitch of
                // distance*180/CapsuleRadius degrees; with the defaults, y = 1 gives 0.5 and
                // therefore a 90-degree pitch.
                float radianAngle = Mathf.Abs(_position.y) - HalfSideLength;
                result = new Vector3(0, -sign * HalfSideLength, 0) + Quaternion.Euler(sign * radianAngle * 180 / CapsuleRadius, _position.x, 0) * Vector3.forward * CapsuleRadius;
            }
            // Negated so the object lies opposite the surface point, and divided by Zoom, so Zoom
            // 0.5 doubles the distance.
            return -result / Zoom;
        }

        protected override Quaternion GetLocalRotation()
        {
            if (Mathf.Abs(_position.y) < HalfSideLength)
            {
                return Quaternion.Euler(0, _position.x, 0);
            }
            else
            {
                float sign = Mathf.Sign(_position.y);
                float radianAngle = Mathf.Abs(_position.y) - HalfSideLength;
                return Quaternion.Euler(sign * radianAngle * 180 / CapsuleRadius, _position.x, 0);
            }
        }


        /// <summary>
        /// Draws the capsule outline scaled by 1/Zoom as two end spheres joined by four side lines,
        /// then restores the previous Gizmos.matrix.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one / Zoom);
            Matrix4x4 origMatrix = Gizmos.matrix;
            Gizmos.matrix *= matrix;
            Gizmos.DrawWireSphere(new Vector3(0, HalfSideLength, 0), CapsuleRadius);
            Gizmos.DrawWireSphere(new Vector3(0, -HalfSideLength, 0), CapsuleRadius);
            Gizmos.DrawLine(new Vector3(-CapsuleRadius, HalfSideLength, 0), new Vector3(-CapsuleRadius, -HalfSideLength, 0));
            Gizmos.DrawLine(new Vector3(CapsuleRadius, HalfSideLength, 0), new Vector3(CapsuleRadius, -HalfSideLength, 0));
            Gizmos.DrawLine(new Vector3(0, HalfSideLength, CapsuleRadius), new Vector3(0, -HalfSideLength, CapsuleRadius));
            Gizmos.DrawLine(new Vector3(0, HalfSideLength, -CapsuleRadius), new Vector3(0, -HalfSideLength, -CapsuleRadius));
            Gizmos.matrix = origMatrix;
        }
    }
}
