/*
 * Maps the coordinate onto a ring of unit distance swept along the vertical axis: x yaws around Y,
 * and y shifts the height within ±CylinderSide/2.
 */
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.Rotators
{
    public class DeformedCylinderRotator : AbstractRotator
    {
        public float CylinderSide = 2;
        public float CylinderRadius = 1;

        public Vector3 Rotation = Vector3.zero;
        Quaternion Rot => Quaternion.Euler(Rotation);

        public override void ClampPosition()
        {
            _position.x = NormalizeAngle(_position.x);
            _position.y = Mathf.Clamp(_position.y, -CylinderSide / 2, CylinderSide / 2);
        }

        protected override Vector3 GetLocalPosition()
        {
            // Rot is applied before the yaw, so the fixed Rotation tilts the forward direction and
            // the yaw then spins it around Y; the rotation below uses the same order.
            Vector3 result = Quaternion.Euler(0, _position.x, 0) * Rot * Vector3.forward + new Vector3(0, -_position.y, 0);
            return -result / Zoom;
        }

        protected override Quaternion GetLocalRotation()
        {
            return Quaternion.Euler(0, _position.x, 0) * Rot;
        }
    }
}
