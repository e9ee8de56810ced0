/*
 * Switches the scene's cameras between normal and VR rendering and handles the VR UI camera while
 * menus are open. SetVREnabledAll stores the flag and pushes it to every VRSettings and OnlyVR
 * component below this object, inactive ones included, then enables or disables the VR UI camera
 * to match. OnOpenUI and OnCloseUI act only while VR is enabled, toggling the UI camera and the
 * blur and color-correction effects on the game camera.
 */
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    public class VRManager : MonoBehaviour, IVRManager
    {

        public static VRManager Instance;

        public Camera GameCamera;

        [SerializeField]
        [HideInInspector]
        private Camera _vrUICamera;

        public Camera VRUICamera
        {
            get { return _vrUICamera; }
            set { _vrUICamera = value; }
        }

        [SerializeField]
        [HideInInspector]
        private bool _vrEnabled;
        public bool VREnabled
        {
            get { return _vrEnabled; }
            // Setting goes through SetVREnabledAll, so children are updated together with the
            // stored flag.
            set { SetVREnabledAll(value); }
        }


        private void Awake()
        {
            Instance = this;
            ServiceLocator.Instance.RegisterInstance<IVRManager>(null, this);
            // Reassigns the serialized flag through the setter so children and the UI camera match
            // it at startup.
            VREnabled = _vrEnabled;
        }

        public void SetVREnabledAll(bool enabled)
        {
            _vrEnabled = enabled;

            Component[] vrSettings = GetComponentsInChildren(typeof(VRSettings), true);

            foreach (VRSettings settings in vrSettings)
            {
                settings.SetVREnabled(enabled);
            }

            Component[] onlyVR = GetComponentsInChildren(typeof(OnlyVR), true);

            foreach (OnlyVR setting in onlyVR)
            {
                setting.SetVREnabled(enabled);
            }

            VRUICamera.enabled = enabled;
        }

        public void OnOpenUI(bool clearBackground, bool blurIngame)
        {
            if (_vrEnabled)
            {
                VRUICamera.enabled = true;
                if (clearBackground)
                {
                    // SolidColor clears to the camera's background color behind the UI; Nothing
                    // draws the UI over what was already rendered.
                    VRUICamera.clearFlags = CameraClearFlags.SolidColor;
                }
                else
                {
                    VRUICamera.clearFlags = CameraClearFlags.Nothing;
                }
                if (blurIngame)
                {
                    GameCamera.GetComponent<BlurOptimized>().enabled = true;
                    GameCamera.GetComponent<ColorCorrectionCurves>().enabled = true;
                }
            }
        }

        public void OnCloseUI()
        {
            if (_vrEnabled)
            {
                VRUICamera.enabled = false;
                // Both effects are turned off even when the UI was opened without blur.
                GameCamera.GetComponent<BlurOptimized>().enabled = false;
                GameCamera.GetComponent<ColorCorrectionCurves>().enabled = false;
            }
        }
    }
}
