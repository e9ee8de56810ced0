/*
 * Places the object on an ellipsoid around the centre, using x and y as longitude and latitude in
 * degrees. The unit direction is stretched per axis by EllipsoidScale / Zoom.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators
{
    public class EllipsoidRotator : AbstractRotator
    {
        public Vector3 EllipsoidScale = new Vector3(1f, 1f, 1f);

        Vector3 ZoomedScale => EllipsoidScale / Zoom;

        public override void ClampPosition()
        {
            _position.x = NormalizeAngle(_position.x);
            // Latitude stops at ±89 so the view direction never points straight up or down.
            _position.y = Mathf.Clamp(_position.y, -89, 89);
        }

        protected override Vector3 GetLocalPosition()
        {
            Vector3 pos = Quaternion.Euler(-_position.y, -_position.x, 0) * Vector3.forward;
            return Vector3.Scale(-pos, ZoomedScale);
        }

        protected override Quaternion GetLocalRotation()
        {
            // Looks from the placed position back toward the centre, so the rotation follows the
            // ellipsoid stretch too.
            return Quaternion.LookRotation(-GetLocalPosition());
        }


        void OnDrawGizmosSelected()
        {
            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, EllipsoidScale / Zoom);
            Matrix4x4 origMatrix = Gizmos.matrix;
            Gizmos.matrix *= matrix;
            Gizmos.DrawWireSphere(Vector3.zero, 1);
            Gizmos.matrix = origMatrix;
        }
    }
}
