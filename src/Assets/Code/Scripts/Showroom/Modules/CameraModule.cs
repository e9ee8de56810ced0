/*
 * Drives the showroom's target camera in one of two modes. In locked mode, Update can advance an
 * orbit angle, and when an object is selected, Focus places the camera on an orbit around it. In
 * free mode the camera flies under mouse and WSAD control while the right mouse button is held.
 * LayoutGui toggles the mode and shows only the sliders for the active one.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    using UnityEngine;

    /// <summary>
    /// Camera Module of Showroom
    /// </summary>
    public class CameraModule : AbstractShowroomModule
    {
        /// <summary>
        /// Orbit settings for locked mode: horizontal offset, camera height, look-at height above
        /// the target and orbit angle in degrees.
        /// </summary>
        private float _distance = 5f;
        private float _height = 2f;
        private float _targetHeight;
        private float _rotation;
        private float _rotationSpeed;
        private bool _autoRotate;
        private float _autoRotateSpeed = 45f;
        private bool _freeCamera = true;
        /// <summary>
        /// Free-mode tuning: mouse-look degrees per second and movement units per second.
        /// </summary>
        private float _sensitivity = 10f;
        private float _speed = 2f;

        public CameraModule(ShowroomBehaviour showroom) : base (showroom)
        {
            
        }

        public override string Name { get { return "Camera"; } }
        public override string Description
        {
            get
            {
                return _freeCamera 
                    ? "Free Camera (use WSAD while right mousebutton is pressed to freely move the camera)" 
                    : "Locked Camera (always centered at the selected model)";
            }
        }

        public override void LayoutGui()
        {
            base.LayoutGui();
            if (GUILayout.Button(_freeCamera ? "Free Camera" : "Locked Camera"))
            {
                _freeCamera = !_freeCamera;
            }

            if (!_freeCamera)
            {
                _distance = LabelSlider(_distance, 0.5f, 10f, "Distance:", 100);
                _height = LabelSlider(_height, 1f, 10f, "Height:", 100);
                _targetHeight = LabelSlider(_targetHeight, 0f, 3f, "Target:", 100);
                _rotation = LabelSlider(_rotation, 0f, 360f, "Rotation:", 100);

                if (GUILayout.Button(_autoRotate ? "AutoRotate" : "No AutoRotate"))
                {
                    _autoRotate = !_autoRotate;
                }

                if (_autoRotate)
                {
                    _autoRotateSpeed = LabelSlider(_autoRotateSpeed, 0f, 360f, "Speed:", 100);
                }
            }
            else
            {
                _sensitivity = LabelSlider(_sensitivity, 0.1f, 90f, "Sensitivity:", 100);
                _speed = LabelSlider(_speed, 1f, 30f, "Speed:", 100);
            }
        }

        public override void Update()
        {
            base.Update();
            Camera camera = Showroom.TargetCamera;
            if (!_freeCamera)
            {
                GameObject target = Showroom.SelectedObject;

                if (_autoRotate)
                {
                    // Wraps the angle: 350 plus 45 °/s over 0.5 s is 372.5, which gives 12.5.
                    _rotation = (_rotation + (_autoRotateSpeed * Time.deltaTime)) % 360;
                }

                if (target != null)
                {
                    this.Focus();
                }
            }
            else // if free camera
            {
                if (Input.GetMouseButton(1))
                {
                    Vector3 eulerAngleMod = Vector3.zero;
                    Vector3 positionMod = Vector3.zero;
                    // Horizontal mouse movement drives yaw, and vertical movement, negated, drives
                    // pitch; both are scaled by sensitivity and frame time.
                    eulerAngleMod.y += Input.GetAxis("MouseAxis1") * _sensitivity * Time.deltaTime;
                    eulerAngleMod.x += -Input.GetAxis("MouseAxis2") * _sensitivity * Time.deltaTime;
                    camera.transform.eulerAngles += eulerAngleMod;

                    if (Input.GetKey(KeyCode.W))
                        positionMod.z++;
                    if (Input.GetKey(KeyCode.S))
                        positionMod.z--;
                    if (Input.GetKey(KeyCode.A))
                        positionMod.x--;
                    if (Input.GetKey(KeyCode.D))
                        positionMod.x++;

                    // Moves along world X and Z, not along the camera's facing, so W always goes
                    // towards world +Z whatever the view direction.
                    camera.transform.Translate(positionMod * _speed * Time.deltaTime, Space.World);
                }
            }
        }

        /// <summary>
        /// Needs a selected object; Update calls it only when one exists.
        /// </summary>
        internal void Focus()
        {
            GameObject target = Showroom.SelectedObject;
            Camera camera = Showroom.TargetCamera;

            // Starts at an offset of distance on both X and Z, so the horizontal range is distance
            // × √2, about 7.07 for a distance of 5. The camera is then orbited about the target's
            // vertical axis by the rotation angle.
            camera.transform.position = target.transform.position + new Vector3(_distance, _height, _distance);
            camera.transform.RotateAround(target.transform.position, Vector3.up, _rotation);
            // Aims at a point targetHeight above the target's pivot.
            camera.transform.LookAt(target.transform.position + new Vector3(0,_targetHeight,0), Vector3.up);
        }
    }
}
