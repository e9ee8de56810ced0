/*
 * Runs one camera setup: on Awake it disables itself, registers with the camera manager service if
 * there is one, and picks its camera through Init. Activate turns off the main non-cutscene
 * camera, enables this director and its camera, calls each module's OnActivate, applies the static
 * effect flags, sets player and companion visibility from the location context and sets the
 * picking type. Deactivate turns the director, camera and post-processing off and clears picking.
 * Module updates arrive through UpdateCameraModules, which CameraManager calls for the current
 * director. Update syncs effect components and stores the last camera pose, which the manager
 * reads when blending to another director.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    [ExecuteInEditMode]
    public class CameraDirector : MonoBehaviour
    {
        /// <summary>
        /// The bit values can be combined, so both effects can be on at once.
        /// </summary>
        [System.Flags]
        internal enum CameraEffectMode
        {
            PostProcessing = 1,
            Volumetrics = 2
        }

        /// <summary>
        /// Static, so every director shares it; clearing a bit turns the matching components off on
        /// the next Update or Activate of an enabled camera.
        /// </summary>
        internal static CameraEffectMode EffectsEnabled = CameraEffectMode.PostProcessing | CameraEffectMode.Volumetrics;
        /// <summary>
        /// Upper bound for the timestep given to modules: a 0.2 s frame hitch is passed on as 0.05
        /// s.
        /// </summary>
        private static float MAX_DELTA_TIME = 0.05f;


        /// <summary>
        /// Shared by all directors and used whenever a director has no FocusOverride.
        /// </summary>
        public static Transform MainFocus;

        public Transform Focus
        {
            get { return FocusOverride != null ? FocusOverride : MainFocus; }
        }

        public Camera Camera
        {
            get { return _camera; }
        }

        /// <summary>
        /// In the editor, Update snaps this transform's height onto the nearest navmesh and drives
        /// the modules itself.
        /// </summary>
        public Transform FocusOverride;
        /// <summary>
        /// Takes priority over any camera lookup in Init.
        /// </summary>
        public Camera CameraOverride;

        /// <summary>
        /// Updated in list order; only modules whose enabled flag is set are stepped.
        /// </summary>
        public List<AbstractCameraModule> CameraModules = new List<AbstractCameraModule>();
        /// <summary>
        /// CameraManager registers this director under each of these ids, so one director can serve
        /// several locations.
        /// </summary>
        public List<string> LocationIds = new List<string>();

        /// <summary>
        /// Applied to the picking service on Activate; Deactivate sets picking to None instead.
        /// </summary>
        public PickingType PickingType = PickingType.Character;
        private Camera _camera;
        /// <summary>
        /// True only if Awake found a manager, so OnDestroy unregisters only what was registered.
        /// </summary>
        private bool _registered;

        /// <summary>
        /// These three are written at the end of every Update and read by CameraManager when it
        /// switches away from this director.
        /// </summary>
        public Vector3 LastPosition = Vector3.zero;
        public Quaternion LastRotation = Quaternion.identity;
        public float LastFieldOfView = 0;

        private void Awake()
        {
            // Starts disabled; only Activate enables it, and UpdateCameraModules returns early
            // while it is disabled.
            enabled = false;
            _registered = false;
            var cameraManager = ServiceLocator.GetService<ICameraManager>();
            if (cameraManager != null)
            {
                // Registering can switch straight to this director if its id was already
                // requested, which runs Init and Activate before the Init call below.
                cameraManager.RegisterDirector(this);
                _registered = true;
            }
            Init();
        }

        private void OnDestroy()
        {
            var cameraManager = ServiceLocator.GetService<ICameraManager>();
            if (_registered && cameraManager != null)
            {
                cameraManager.UnregisterDirector(this);
                _registered = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Camera == null)
            {
                return;
            }
            // Editor-only path: the override focus keeps its x and z and takes the height of the
            // nearest navmesh point within 100 units, across all areas (mask ~0); with no hit, its
            // height stays as it was.
            if (UnityEngine.Application.isEditor && FocusOverride != null)
            {
                var focusPos = FocusOverride.transform.position;
                NavMeshHit hit;
                if (NavMesh.SamplePosition(focusPos, out hit, 100, ~0))
                {
                    focusPos.y = hit.position.y;
                }
                FocusOverride.transform.position = focusPos;
                UpdateCameraModules(Time.deltaTime);
            }
            // Effect components are only synced while the camera is rendering.
            if (Camera.enabled)
            {
                UpdateCameraEffects();
            }

            LastPosition = Camera.transform.position;
            LastRotation = Camera.transform.rotation;
            LastFieldOfView = Camera.fieldOfView;
        }

        private void UpdateCameraEffects()
        {
            SetCameraState<PostProcessingBehaviour>((EffectsEnabled & CameraEffectMode.PostProcessing) != 0);
            SetCameraState<HxVolumetricCamera>((EffectsEnabled & CameraEffectMode.Volumetrics) != 0);
            SetCameraState<HxVolumetricImageEffect>((EffectsEnabled & CameraEffectMode.Volumetrics) != 0);
            SetCameraState<HxVolumetricImageEffectOpaque>((EffectsEnabled & CameraEffectMode.Volumetrics) != 0);
        }

        /// <summary>
        /// Writes the flag only when it differs, and skips cameras that lack the component.
        /// </summary>
        private void SetCameraState<TComp>(bool enabled)
            where TComp : Behaviour
        {
            var component = Camera.GetComponent<TComp>();
            if (component != null && component.enabled != enabled)
            {
                component.enabled = enabled;
            }
        }

        public void UpdateCameraModules(float deltaTime)
        {
            // Nothing runs while inactive, with a zero timestep or without a camera.
            if (!enabled || deltaTime == 0.0f || Camera == null)
            {
                return;
            }

            // don't allow too high timesteps
            if (deltaTime > MAX_DELTA_TIME)
            {
                deltaTime = MAX_DELTA_TIME;
            }

            foreach (var module in CameraModules)
            {
                if (module.enabled)
                {
                    module.UpdateCameraModule(deltaTime, Camera, Focus);
                }
            }
        }

        /// <summary>
        /// Returns the first object tagged MainCamera that has no CutsceneCameraSettings, or null
        /// if there is none.
        /// </summary>
        public static GameObject FindLightingCameraGO()
        {
            var mainCams = GameObject.FindGameObjectsWithTag("MainCamera");
            return mainCams.FirstOrDefault(element => element.GetComponent<CutsceneCameraSettings>() == null);
        }

        /// <summary>
        /// Camera choice order: CameraOverride, then the main non-cutscene camera, then the first
        /// Camera among this object's children.
        /// </summary>
        public void Init()
        {
            if (CameraOverride != null)
            {
                _camera = CameraOverride;
            }
            else
            {
                var cameraGo = FindLightingCameraGO();
                if (cameraGo != null)
                {
                    _camera = cameraGo.GetComponent<Camera>();
                }
                else
                {
                    _camera = GetComponentInChildren<Camera>();
                }
            }

            if (Camera != null)
            {
                // Clears the IngameUI and RenderItem layer bits so this camera does not draw them;
                // the other mask bits stay as they were.
                Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("IngameUI"));
                Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("RenderItem"));
            }
        }

        public void Activate(bool blend)
        {
            // The shared main camera is switched off unless it is this director's own camera,
            // which is turned on again further down.
            var mainCamObj = FindLightingCameraGO();
            if (mainCamObj != null)
            {
                var mainCam = mainCamObj.GetComponent<Camera>();
                if (mainCam != null && mainCam != Camera)
                {
                    SetCameraActive(mainCam, false);
                }
            }
            // Enabled before the modules activate so UpdateCameraModules works from the first
            // tick.
            enabled = true;
            foreach (var module in CameraModules)
            {
                module.OnActivate(Camera, Focus, blend);
            }
            if (Camera != null)
            {
                SetCameraActive(Camera, true);
                UpdateCameraEffects();
            }

            // Players and companions are hidden only when the location context's owner has a
            // closeup provider that asks for it; in every other case they are shown.
            var context = ServiceLocator.GetService<IGameControl>().GetContext("location");
            if (context != null)
            {
                var closeupCtx = context.Owner.GetComponent<ICloseupContextProvider>();
                if (closeupCtx != null)
                {
                    SetPlayerVisible(closeupCtx.PlayerVisible);
                }
                else
                {
                    SetPlayerVisible(true);
                }
            }
            else
            {
                SetPlayerVisible(true);
            }
            ServiceLocator.GetService<IPickingControl>().SetPickingType(PickingType);
        }

        /// <summary>
        /// Does nothing without a player representation; companions always take the same visibility
        /// as the player.
        /// </summary>
        private void SetPlayerVisible(bool visible)
        {
            if (ServiceLocator.GetService<IPlayerControl>().CurrentPlayerRepresentation != null)
            {
                ServiceLocator.GetService<IPlayerControl>().CurrentPlayerRepresentation.SetVisible(visible, true);

                var companionControl = ServiceLocator.GetService<ICompanionControl>();
                foreach (CompanionBehaviourSet companion in companionControl.CurrentCompanions)
                {
                    companion.Identifier.SetVisible(visible, true);
                }
            }
        }

        public void Deactivate()
        {
            enabled = false;
            foreach (var module in CameraModules)
            {
                module.OnDeactivate(Camera, Focus);
            }
            if (Camera != null)
            {
                SetCameraActive(Camera, false);
                // Only post-processing is switched off here; the volumetric components keep their
                // state until UpdateCameraEffects runs again.
                if (Camera.GetComponent<PostProcessingBehaviour>() != null)
                {
                    Camera.GetComponent<PostProcessingBehaviour>().enabled = false;
                }
            }
            ServiceLocator.GetService<IPickingControl>()?.SetPickingType(PickingType.None);
        }

        /// <summary>
        /// Null cameras are ignored; the flag is applied to the camera and then passed to
        /// SetComponentsRecursive on its transform.
        /// </summary>
        public static void SetCameraActive(Camera camera, bool active)
        {
            if (camera == null)
            {
                return;
            }
            camera.enabled = active;
            camera.transform.SetComponentsRecursive(active);
        }
    }
}
