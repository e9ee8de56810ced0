/*
 * Lets a user choose one AutoAnimationController in the scene and drive it by hand: trigger its
 * states or animations, and set its special blend factor. The controller list is built in the
 * constructor and again in Show, and the first entry is selected each time. Selection cycles
 * forward or back through that list, either with joystick buttons 2 and 3 in Update or with the
 * "<" and ">" buttons in PrintContent. The selected controller is also marked in the scene by a
 * wire-sphere gizmo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;

namespace Assets.Code.Scripts.DebugView.DebugModes
{
    public class AutoAnimationDebugMode : AbstractDebugMode
    {
        /// <summary>
        /// The same list instance is cleared and refilled, so its order decides the cycling order
        /// until the next refresh.
        /// </summary>
        private List<AutoAnimationController> _controllers = new List<AutoAnimationController>();
        private AutoAnimationController _selectedController;
        /// <summary>
        /// Kept in step with the selected controller by SetSelectedController. It is null whenever
        /// no controller is selected.
        /// </summary>
        private AutoAnimationDebugInfo _selectedDebugInfo;

        public AutoAnimationDebugMode()
        {
            UpdateControllers();
        }

        public override string Name
        {
            get { return "AutoAnimation"; }
        }

        public override string Description
        {
            get { return "Allows you to play animations and set states"; }
        }

        public override int Priority
        {
            get { return 100; }
        }

        public override void Show()
        {
            base.Show();
            UpdateControllers();
        }

        private void UpdateControllers()
        {
            _controllers.Clear();
            _controllers.AddRange(GameObject.FindObjectsOfType<AutoAnimationController>());
            
            // Each refresh resets the selection to the first controller. If the scene has none,
            // the selection becomes null and PrintContent draws nothing.
            SetSelectedController(_controllers.FirstOrDefault());
        }

        private void SetSelectedController(AutoAnimationController controller)
        {
            _selectedController = controller;

            if (controller != null)
            {
                _selectedDebugInfo = controller.DebugInfo;
            }
            else
            {
                _selectedDebugInfo = null;
            }
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);

            // The Count check keeps the modulo below from dividing by zero when the scene holds no
            // controllers.
            if (viewEnabled && _controllers.Count > 0)
            {
                if (Input.GetKeyDown(KeyCode.JoystickButton2))
                {
                    // Steps forward and wraps at the end. With 3 controllers and index 2, (2+1)%3
                    // gives 0.
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + 1) % _controllers.Count]);
                }

                if (Input.GetKeyDown(KeyCode.JoystickButton3))
                {
                    // Count is added before subtracting 1 because C# % keeps the sign, so index 0
                    // would give -1. With 3 controllers, (0+3-1)%3 gives 2, the last entry.
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + _controllers.Count - 1) % _controllers.Count]);
                }
            }
        }

        public override void PrintContent()
        {
            // Debug info is only set from a controller taken from the list, so when it is non-null
            // the list is not empty and the modulo arithmetic below is valid.
            if (_selectedDebugInfo != null)
            {
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("<", GUILayout.Width(20)))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + _controllers.Count - 1) % _controllers.Count]);
                }

                GUILayout.Label(_selectedController.name);

                GUILayout.FlexibleSpace();

                if (GUILayout.Button(">", GUILayout.Width(20)))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + 1) % _controllers.Count]);
                }

                GUILayout.EndHorizontal();

                // The slider is clamped to the 0 to 1 range and writes straight back to the
                // controller on every GUI pass.
                _selectedController.SpecialBlendFactor = GUILayout.HorizontalSlider(_selectedController.SpecialBlendFactor, 0, 1);

                foreach (string stateName in _selectedDebugInfo.States)
                {
                    PrintState(stateName);
                }
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if(_selectedController != null)
            {
                Gizmos.DrawWireSphere(_selectedController.transform.position, 0.5f);
            }
        }

        /// <summary>
        /// Draws one state as a bold button, shown in yellow when it is the active state, followed
        /// by that state's animations. Clicking the state asks the controller to switch to it.
        /// </summary>
        private void PrintState(string stateName)
        {
            if(GUILayout.Button(stateName, CreateFontStyle(14, FontStyle.Bold, _selectedDebugInfo.CurrentStateName == stateName ? FontColor.Yellow : FontColor.Normal, TextAnchor.MiddleLeft)))
            {
                _selectedController.SetVisualState(stateName, OnVisualStateComplete);
            }

            foreach(AutoAnimationAnimConfig animation in _selectedDebugInfo.GetAnimations(stateName))
            {
                PrintAnimation(animation);
            }
        }

        /// <summary>
        /// Draws an animation button, shown in yellow when it is the controller's current
        /// animation. Clicking it plays the animation by its configured name.
        /// </summary>
        private void PrintAnimation(AutoAnimationAnimConfig animation)
        {
            if(GUILayout.Button(animation.Name, CreateFontStyle(12, FontStyle.Normal, _selectedDebugInfo.CurrentAnimation == animation ? FontColor.Yellow : FontColor.Normal, TextAnchor.MiddleLeft)))
            {
                _selectedController.PlayAnimation(animation.Name, OnAnimationComplete);
            }
        }

        private void OnAnimationComplete(AnimationResult result)
        {
            
        }

        private void OnVisualStateComplete(AnimationResult result)
        {

        }
    }
}
