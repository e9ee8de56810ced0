/*
 * Moves a background camera along a looping line from start to target. Each frame it copies the
 * pose and field of view of the current director's camera, offset by the current point on that
 * line.
 */
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class BackgroundCameraMovement : MonoBehaviour
    {
        public GameObject start;
        public GameObject target;
        public float speed = 20.0f;
        private Vector3 _trainPos = new Vector3();

        private float _progress;

        private ICameraManager _camMgr;

        public void Update()
        {
            UpdateTrainPos();

            // The camera manager is looked up lazily and retried every frame until one is found.
            // Until then, only the line position advances.
            if (_camMgr == null)
                _camMgr = ServiceLocator.GetService<ICameraManager>();

            if (null != _camMgr && null != _camMgr.CurrentDirector && null != _camMgr.CurrentDirector.Camera)
            {
                var cam = _camMgr.CurrentDirector.Camera;
                this.transform.position = cam.transform.position;
                this.transform.rotation = cam.transform.rotation;
                this.transform.position += _trainPos;

                // Requires a Camera component on this same object.
                GetComponent<Camera>().fieldOfView = cam.fieldOfView;
            }
        }

        private void UpdateTrainPos()
        {
            // Progress is a fraction of the start-to-target distance. For example, length 100,
            // speed 20 and a 0.5 s frame add 0.1.
            var length = (start.transform.position - target.transform.position).magnitude;
            var distTraveled = speed * Time.deltaTime;
            _progress += distTraveled / length;
            // Subtracting whole steps keeps progress at or below 1, so the point returns to start
            // after passing target.
            while (_progress > 1.0f)
                _progress -= 1.0f;

            // The position is recomputed from the current start and target each frame, so moving
            // either one changes the path.
            _trainPos = start.transform.position + (target.transform.position - start.transform.position) * _progress;
        }
    }
}
