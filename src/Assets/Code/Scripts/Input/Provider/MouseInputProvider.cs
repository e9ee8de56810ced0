/*
 * Supplies mouse inputs and keeps one cache list per kind: move, drag, click, wheel and screen
 * edge. Each Get method returns an existing entry whose key fields all match, or else creates and
 * stores one, so callers asking for the same binding share one object. LateUpdate forwards the
 * per-frame update to the move, drag, wheel and screen-edge inputs, but not to click inputs.
 * HasAnyInput consults the move, drag, click and wheel lists. CatchButtonInput detects pressed
 * mouse buttons for rebinding, and axis capture returns nothing.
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
    public class MouseInputProvider : AbstractInputProvider
    {
        #region Constants
        private const float DEADZONE = 0f;
        /// <summary>
        /// This sensitivity is given to every move input that GetMouseMoveInput creates.
        /// </summary>
        private const float SENSITIVITY = .1f;
        #endregion

        #region Inputs

        /// <summary>
        /// The lists are filled only by the Get methods and nothing removes entries, so each one
        /// grows by one object per distinct key combination requested.
        /// </summary>
        private List<MouseMoveInput> MouseMoveInputs = new List<MouseMoveInput>();
        private List<MouseDragInput> MouseDragInputs = new List<MouseDragInput>();
        private List<MouseClickInput> MouseClickInputs = new List<MouseClickInput>();
        private List<MouseWheelInput> MouseWheelInputs = new List<MouseWheelInput>();
        private List<MouseScreenEdgeInput> MouseScreenEdgeInputs = new List<MouseScreenEdgeInput>();
        #endregion

        #region Constructor
        public MouseInputProvider()
        {
        }
        #endregion
        #region Properties
        public override InputType InputType { get { return InputType.Classic; } }
        #endregion

        #region Methods
        /// <summary>
        /// Returns on the first active input found, checking the lists in the order written.
        /// </summary>
        public override bool HasAnyInput()
        {
            foreach (MouseMoveInput input in MouseMoveInputs)
            {
                if (input.Active)
                    return true;
            }

            foreach (MouseDragInput input in MouseDragInputs)
            {
                if (input.Active)
                    return true;
            }

            foreach (MouseClickInput input in MouseClickInputs)
            {
                if (input.Active)
                    return true;
            }

            foreach (MouseWheelInput input in MouseWheelInputs)
            {
                if (input.Active)
                    return true;
            }

            return false;
        }

        public MouseClickInput GetMouseClickInput(int mouseButton, bool inverted)
        {
            // The key is the button index plus inversion.
            MouseClickInput mcInput = MouseClickInputs.Find(delegate (MouseClickInput mouseClickInput) { return mouseClickInput.MouseButton == mouseButton && mouseClickInput.Inverted == inverted; });
            if (mcInput == null)
            {
                mcInput = new MouseClickInput(this, mouseButton, inverted);
                MouseClickInputs.Add(mcInput);
            }
            return mcInput;
        }

        public MouseMoveInput GetMouseMoveInput(MouseAxis axis, bool inverted)
        {
            MouseMoveInput mmInput = MouseMoveInputs.Find(delegate (MouseMoveInput mouseMoveInput) { return mouseMoveInput.Axis == axis && mouseMoveInput.Inverted == inverted; });
            if (mmInput == null)
            {
                // Side Both, SENSITIVITY and a zero dead zone are fixed for every move input, so
                // only axis and inversion take part in the lookup.
                mmInput = new MouseMoveInput(this, axis, AxisSide.Both, inverted, SENSITIVITY, 0f);
                MouseMoveInputs.Add(mmInput);
            }
            return mmInput;
        }

        public MouseDragInput GetMouseDragInput(int mouseButton, MouseAxis axis, bool inverted, float sensitivity)
        {
            // Sensitivity is part of the key and is compared with exact float equality, so 0.5 and
            // 0.50001 produce two separate objects.
            MouseDragInput mdInput = MouseDragInputs.Find(delegate (MouseDragInput mouseDragInput) { return mouseDragInput.MouseButton == mouseButton && mouseDragInput.Axis == axis && mouseDragInput.Inverted == inverted && mouseDragInput.Sensitivity == sensitivity; });
            if (mdInput == null)
            {
                mdInput = new MouseDragInput(this, mouseButton, axis, AxisSide.Both, inverted, sensitivity, 0f);
                MouseDragInputs.Add(mdInput);
            }
            return mdInput;
        }

        public MouseWheelInput GetMouseWheelInput(AxisSide side, bool inverted, float deadZone = 0f, float sensibility = 1f)
        {
            // The dead zone is not part of the key. A call for side, inversion and sensibility
            // that already exist returns the earlier object with its earlier dead zone, even if a
            // different deadZone is passed.
            MouseWheelInput mwInput = MouseWheelInputs.Find(delegate (MouseWheelInput mouseWheelInput) { return mouseWheelInput.AxisSide == side && mouseWheelInput.Inverted == inverted && mouseWheelInput.Sensibility == sensibility; });
            if (mwInput == null)
            {
                mwInput = new MouseWheelInput(this, side, inverted, deadZone, sensibility);
                MouseWheelInputs.Add(mwInput);
            }
            return mwInput;
        }

        public MouseScreenEdgeInput GetMouseScreenEdgeInput(MouseAxis axis, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw.AxisSide side, bool inverted, int edgeSize)
        {
            // Edge size is part of the key, so edge inputs of 10 and 20 pixels on the same axis
            // and side are separate objects.
            MouseScreenEdgeInput mseInput = MouseScreenEdgeInputs.Find(delegate (MouseScreenEdgeInput screenEdgeInput) { return screenEdgeInput.Axis == axis && screenEdgeInput.AxisSide == side && screenEdgeInput.Inverted == inverted && screenEdgeInput.EdgeSize == edgeSize; });
            if (mseInput == null)
            {
                mseInput = new MouseScreenEdgeInput(this, axis, side, inverted, edgeSize);
                MouseScreenEdgeInputs.Add(mseInput);
            }
            return mseInput;
        }

        /// <summary>
        /// Keeps per-frame state for the cached axis-like inputs. Click inputs are left out of this
        /// loop.
        /// </summary>
        public override void LateUpdate()
        {
            foreach (MouseDragInput mouseDragInput in MouseDragInputs)
            {
                mouseDragInput.LateUpdate();
            }
            foreach (MouseMoveInput mouseMoveInput in MouseMoveInputs)
            {
                mouseMoveInput.LateUpdate();
            }
            foreach (MouseWheelInput mouseWheelInput in MouseWheelInputs)
            {
                mouseWheelInput.LateUpdate();
            }
            foreach (MouseScreenEdgeInput screenEdgeInput in MouseScreenEdgeInputs)
            {
                screenEdgeInput.LateUpdate();
            }
        }
        #endregion

        public override AbstractInput CatchButtonInput(bool inverted)
        {
            // Unity numbers the buttons 0 left, 1 right and 2 middle. The lowest index pressed
            // this frame wins.
            for (int mouseButton = 0; mouseButton <= 2; mouseButton++)
            {
                if (UnityEngine.Input.GetMouseButtonDown(mouseButton))
                {
                    AbstractInput result = GetMouseClickInput(mouseButton, inverted);
                    return result;
                }
            }

            return null;
        }
        public override AbstractInput CatchAxisInput(bool inverted)
        {
            // Mouse axes cannot be captured, so this returns the same null as "nothing pressed".
            return null;
        }
    }
}
