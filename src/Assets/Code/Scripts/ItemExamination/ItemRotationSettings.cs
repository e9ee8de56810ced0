/*
 * Holds inspector-tunable zoom, movement, rotation and boundary values for item examination.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public class ItemRotationSettings: MonoBehaviour
    {
        public float DefaultZoom = 0.25f;
        /// <summary>
        /// Reciprocal of the zoom, so 0.25 gives 4; a zero or negative zoom gives 0 instead of
        /// dividing.
        /// </summary>
        public float Scale => DefaultZoom > 0 ? 1 / DefaultZoom : 0;
        public float MoveSpeed = 0.1f;
        public float RotateSpeed = 90;
        public Rect CameraBoundary = new Rect(-0.5f, -0.5f, 1f, 1f);

    }
}
