using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// Applies the x-value of the localPosition of the FovSource to the fieldOfView property of this GameObjects Camera component. 
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraFovApplier : MonoBehaviour
    {
        public float factor = 100;
        public Transform FovSource;
        private Camera _camera;

        public void LateUpdate()
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
            var val = Mathf.Abs(FovSource.localPosition.x*factor);
            if (val > 0 && _camera.fieldOfView != val)
            {
                _camera.fieldOfView = val;
            }
        }
    }
}
