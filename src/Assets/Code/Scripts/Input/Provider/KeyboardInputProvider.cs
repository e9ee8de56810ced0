/*
 * Supplies keyboard keys as input objects and detects which key the user presses when a binding is
 * being captured. GetKeyCodeInput hands out one shared KeyCodeInput per key and inversion flag,
 * creating and storing it on first request. HasAnyInput can therefore scan every input handed out
 * so far. CatchButtonInput finds a key pressed this frame and routes it through the same cache,
 * and axis capture reuses button capture.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using UnityEngine;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using Rewired;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
    public class KeyboardInputProvider : AbstractInputProvider
    {
        #region Inputs

        private List<KeyCodeInput> KeyCodeInputs = new List<KeyCodeInput>();
        #endregion

        #region Constructor
        public KeyboardInputProvider()
        {
        }
        #endregion

        #region Properties
        public override InputType InputType { get { return InputType.Classic; } }
        #endregion

        #region Methods
        public override bool HasAnyInput()
        {
            foreach (KeyCodeInput input in KeyCodeInputs)
            {
                if (input.Active)
                    return true;
            }
            return false;
        }

        public KeyCodeInput GetKeyCodeInput(KeyCode keyCode, bool inverted)
        {
            // The cache key is key plus inversion, so the same key with the opposite inversion
            // gets its own object.
            KeyCodeInput keyCodeInput = KeyCodeInputs.Find(delegate (KeyCodeInput input) { return input.KeyCode == keyCode && input.Inverted == inverted; });

            if (keyCodeInput == null)
            {
                keyCodeInput = new KeyCodeInput(this, keyCode, inverted);
                KeyCodeInputs.Add(keyCodeInput);
            }
            return keyCodeInput;
        }
        /// <summary>
        /// Nothing is updated per frame for keyboard inputs.
        /// </summary>
        public override void LateUpdate()
        {
        }
        #endregion

        public override AbstractInput CatchButtonInput(bool inverted)
        {
            // anyKeyDown lets frames with no fresh press skip enumerating every KeyCode value.
            if (UnityEngine.Input.anyKeyDown)
            {
                foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
                {
                    // Unity's KeyCode also lists joystick buttons, and those are left out here by
                    // name.
                    if (key.ToString().Contains("Joystick"))
                        continue;
                        
                    // If several keys go down in the same frame, the first one in enum order wins.
                    if (UnityEngine.Input.GetKeyDown(key))
                    {
                        AbstractInput result = GetKeyCodeInput(key, inverted);
                        return result;
                    }
                }
            }
            return null;
        }

        public override AbstractInput CatchAxisInput(bool inverted)
        {
            // A pressed key is offered as the axis binding.
            return CatchButtonInput(inverted);
        }


    }
}
