/*
 * Stores one camera pose (position, Euler rotation, field of view, rotation limits and composer
 * settings) as serializable data, captures it from a Unity Camera, writes it back, and blends two
 * poses. Blending goes through Lerp, which returns a copy of the other shot when one input is
 * null, and through a weighted Lerp that turns two weights into a single t. The nested
 * ShotRotationBounds struct blends its four limits the same way. Composer settings are read,
 * written and blended through CameraComposerSettings helpers whenever a CameraComposerModule sits
 * on the camera or its children.
 */
using UnityEngine;
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    [Serializable]
    public class CameraShot
    {
        public string Name;
        public Vector3 Position;
        /// <summary>
        /// The stored form of the rotation: the Rotation property converts to and from a quaternion
        /// on every access, so only these angles are serialized.
        /// </summary>
        public Vector3 EulerAngles;
        /// <summary>
        /// Copied to and from Camera.fieldOfView, so it holds the camera's vertical angle in
        /// degrees.
        /// </summary>
        public float FieldOfView;
        /// <summary>
        /// Never read from or written to a camera here; it is only copied and blended with the rest
        /// of the shot.
        /// </summary>
        public ShotRotationBounds RotationBounds;

        public CameraComposerSettings ComposerSettings;

        [Serializable]
        public struct ShotRotationBounds
        {
            public float MinRotX;
            public float MaxRotX;
            public float MinRotY;
            public float MaxRotY;

            public ShotRotationBounds(float minRotX, float maxRotX, float minRotY, float maxRotY)
            {
                MinRotX = minRotX;
                MaxRotX = maxRotX;
                MinRotY = minRotY;
                MaxRotY = maxRotY;
            }

            /// <summary>
            /// Blends each of the four limits on its own with Mathf.Lerp, which clamps t to 0..1;
            /// for example MinRotX -10 and 30 at t 0.25 gives 0.
            /// </summary>
            private ShotRotationBounds(ShotRotationBounds bounds1, ShotRotationBounds bounds2, float t)
            {
                MinRotX = Mathf.Lerp(bounds1.MinRotX, bounds2.MinRotX, t);
                MaxRotX = Mathf.Lerp(bounds1.MaxRotX, bounds2.MaxRotX, t);
                MinRotY = Mathf.Lerp(bounds1.MinRotY, bounds2.MinRotY, t);
                MaxRotY = Mathf.Lerp(bounds1.MaxRotY, bounds2.MaxRotY, t);
            }

            public static ShotRotationBounds Lerp(ShotRotationBounds bounds1, ShotRotationBounds bounds2, float t)
            {
                return new ShotRotationBounds(bounds1, bounds2, t);
            }
        }

        /// <summary>
        /// Composer settings are filled only when a CameraComposerModule is found on the camera's
        /// object or its descendants, and otherwise keep their default; RotationBounds always stays
        /// at its default here.
        /// </summary>
        public CameraShot(string name, Camera camera)
        {
            this.Name = name;
            this.Position = camera.transform.position;
            this.Rotation = camera.transform.rotation;
            this.FieldOfView = camera.fieldOfView;

            CameraComposerModule camComposer = camera.GetComponentInChildren<CameraComposerModule>();
            if (camComposer != null)
            {
                CameraComposerSettings.LoadFromCameraComposerModule(camComposer, ref this.ComposerSettings);
            }
        }

        /// <summary>
        /// A null source yields a shot named "null" with every other field at its default, and Lerp
        /// returns that when both of its inputs are null.
        /// </summary>
        public CameraShot(CameraShot shot)
        {
            if (shot == null)
            {
                Name = "null";
                return;
            }

            Name = shot.Name;
            Position = shot.Position;
            EulerAngles = shot.EulerAngles;
            FieldOfView = shot.FieldOfView;
            RotationBounds = shot.RotationBounds;
            ComposerSettings = new CameraComposerSettings(shot.ComposerSettings);
        }

        /// <summary>
        /// Reached only through Lerp, which has already ruled out null inputs. Name becomes
        /// "A-&gt;B", and rotation is blended as quaternions rather than by lerping EulerAngles one
        /// component at a time.
        /// </summary>
        private CameraShot(CameraShot shot1, CameraShot shot2, float t)
        {
            this.Name = shot1.Name + "->" + shot2.Name;
            this.Position = Vector3.Lerp(shot1.Position, shot2.Position, t);
            this.Rotation = Quaternion.Lerp(shot1.Rotation, shot2.Rotation, t);
            this.FieldOfView = Mathf.Lerp(shot1.FieldOfView, shot2.FieldOfView, t);
            this.RotationBounds = ShotRotationBounds.Lerp(shot1.RotationBounds, shot2.RotationBounds, t);
            this.ComposerSettings = CameraComposerSettings.Lerp(shot1.ComposerSettings, shot2.ComposerSettings, t);
        }

        /// <summary>
        /// Setting stores value.eulerAngles, which Unity reports in 0..360, so a rotation of -90
        /// degrees about Y reads back as EulerAngles.y of 270.
        /// </summary>
        public Quaternion Rotation
        {
            get { return Quaternion.Euler(EulerAngles); }
            set { EulerAngles = value.eulerAngles; }
        }


        /// <summary>
        /// Refreshes an existing shot in place: Name and RotationBounds keep their values, and
        /// composer settings change only when a CameraComposerModule is present.
        /// </summary>
        public static void LoadFromCamera(Camera camera, ref CameraShot shot)
        {
            shot.Position = camera.transform.position;
            shot.Rotation = camera.transform.rotation;
            shot.FieldOfView = camera.fieldOfView;

            CameraComposerModule camComposer = camera.GetComponentInChildren<CameraComposerModule>();
            if (camComposer != null)
            {
                CameraComposerSettings.LoadFromCameraComposerModule(camComposer, ref shot.ComposerSettings);
            }
        }

        /// <summary>
        /// Name and RotationBounds are not applied; composer settings are pushed only if the camera
        /// has a CameraComposerModule.
        /// </summary>
        public static void ApplyToCamera(Camera camera, CameraShot shot)
        {
            camera.transform.position = shot.Position;
            camera.transform.rotation = shot.Rotation;
            camera.fieldOfView = shot.FieldOfView;

            CameraComposerModule camComposer = camera.GetComponentInChildren<CameraComposerModule>();
            if (camComposer != null)
            {
                CameraComposerSettings.ApplyToCameraComposerModule(camComposer, shot.ComposerSettings);
            }
        }

        /// <summary>
        /// A null side yields a copy of the other, so the result is always a new object and never
        /// the same object as an input.
        /// </summary>
        public static CameraShot Lerp(CameraShot shot1, CameraShot shot2, float t)
        {
            if (shot1 == null)
                return new CameraShot(shot2);
            if (shot2 == null)
                return new CameraShot(shot1);
            return new CameraShot(shot1, shot2, t);
        }

        /// <summary>
        /// t is weight2 / (weight1 + weight2), so weights 1 and 3 give t 0.75, three quarters of
        /// the way to shot2. A zero weight returns a copy of the other shot, which also keeps 0/0
        /// out of the division when both weights are zero.
        /// </summary>
        public static CameraShot Lerp(CameraShot shot1, CameraShot shot2, float weight1, float weight2)
        {
            if (weight1 == 0 || shot1 == null)
                return new CameraShot(shot2);
            if (weight2 == 0 || shot2 == null)
                return new CameraShot(shot1);

            return Lerp(shot1, shot2, weight2 / (weight1 + weight2));
        }
    }
}
