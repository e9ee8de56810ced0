/*
 * Places an examined object on a parametric surface around a centre, where subclasses turn the 2D
 * coordinate _position plus Zoom into a local offset and rotation. SetPosition sets the coordinate
 * outright, while Move advances it by speed, input and frame time. Both clamp the coordinate
 * through ClampPosition, then write the resulting pose either to the object around the centre or,
 * when inverted, to the centre around the object.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators
{
    public abstract class AbstractRotator : MonoBehaviour
    {
        /// <summary>
        /// Both transforms are hidden from the inspector and must be assigned before SetPosition or
        /// Move runs.
        /// </summary>
        [HideInInspector] public Transform RotationCenter;
        [HideInInspector] public Transform RotationObject;
        [HideInInspector] public bool InvertTransformation; // if true, SceneObject is is attached to the object, not the other way around

        /// <summary>
        /// Per-axis units per second of input for Move; the Vector3 initialiser loses its z when
        /// stored as a Vector2.
        /// </summary>
        public Vector2 Speed = new Vector3(1f, 1f);
        public float Zoom = 0.5f;

        protected Vector2 _position;

        public float StartX;
        public float StartY;

        protected abstract Vector3 GetLocalPosition();
        protected abstract Quaternion GetLocalRotation();

        public void ResetPosition()
        {
            SetPosition(StartX, StartY, Zoom);
        }

        public virtual void SetPosition(float horizontal, float vertical, float zoom)
        {
            // update position
            _position = new Vector3(horizontal, vertical, zoom);
            // _position is a Vector2, so the zoom in the Vector3 above is dropped and must be kept
            // separately here.
            Zoom = zoom;
            this.ClampPosition();

            if (InvertTransformation)
            {
                // Solves the forward placement for the centre: the object's rotation is
                // centre.rotation * local, so the centre takes objRot * inverse(local), and its
                // position is the object's position minus that rotation applied to the local
                // offset.
                RotationCenter.rotation = RotationObject.rotation * Quaternion.Inverse(GetLocalRotation());
                RotationCenter.position = RotationObject.position - RotationObject.rotation * Quaternion.Inverse(GetLocalRotation()) * GetLocalPosition();
            }
            else
            {
                RotationObject.position = RotationCenter.position + RotationCenter.rotation * GetLocalPosition();
                RotationObject.rotation = RotationCenter.rotation * GetLocalRotation();
            }
        }

        /// <summary>
        /// Unlike SetPosition, Zoom is untouched here; with Speed (1,1), full input for 0.5 s adds
        /// 0.5 to each coordinate before clamping.
        /// </summary>
        public virtual void Move(float horizontal, float vertical, float deltaTime)
        {

            // update position
            _position += deltaTime * Vector2.Scale(Speed, new Vector2(horizontal, vertical));
            ClampPosition();

            if (InvertTransformation)
            {
                RotationCenter.rotation = RotationObject.rotation * Quaternion.Inverse(GetLocalRotation());
                RotationCenter.position = RotationObject.position - RotationObject.rotation * Quaternion.Inverse(GetLocalRotation()) * GetLocalPosition();
            }
            else
            {
                RotationObject.position = RotationCenter.position + RotationCenter.rotation * GetLocalPosition();
                RotationObject.rotation = RotationCenter.rotation * GetLocalRotation();
            }
        }

        /// <summary>
        /// No limits by default; subclasses wrap or clamp _position here before the local pose is
        /// computed from it.
        /// </summary>
        public virtual void ClampPosition() { }


        /// <summary>
        /// Wraps into 0..360 with both ends kept, e.g. -30 becomes 330 and 370 becomes 10, while
        /// 360 stays 360.
        /// </summary>
        public static float NormalizeAngle(float angle)
        {
            while (angle < 0) angle += 360;
            while (angle > 360) angle -= 360;
            return angle;
        }
    }
}
