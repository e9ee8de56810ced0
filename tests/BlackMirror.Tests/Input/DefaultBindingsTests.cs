/*
 * Starts the game on the shipped data and checks the default bindings through the input manager's
 * mapper, along with how the input type follows the device in use. The first test pushes a menu
 * layer, drives UILeft from the left arrow and from a pad stick, then clicks the mouse. It checks
 * the press count, the InputTypeChangedMessage sequence and the cursor state. The second test
 * holds a key, the mouse wheel and the screen edge, lets go, and checks Activated and Deactivated
 * on those axes. Dispose removes the test joystick and resets the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using Rewired;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Input
{
    public class DefaultBindingsTests : IDisposable
    {
        /// <summary>
        /// Set only by the first test; Dispose removes it so the pad does not stay connected for
        /// later tests.
        /// </summary>
        private Joystick _pad;

        public void Dispose()
        {
            ReInput.controllers.RemoveJoystick(_pad);
            PlayerLoop.Reset();
        }

        [Fact]
        public void DefaultBindingsDriveTheMenuAndThePadStickSwitchesToTheControllerAndAMouseClickBackToClassic()
        {
            GameStart.Start();
            var input = ServiceLocator.GetService<IInputManager>();
            InputScene.CreateFooter();
            // One frame lets the footer register itself as IInputFooter in its Start, before the
            // layer below takes it from the service locator.
            Frames.Run(1);
            var types = new List<InputType>();
            // Records every input type change in order, so the test can check that exactly two
            // switches happened.
            ServiceLocator.GetService<IMessageBus>().Subscribe<InputTypeChangedMessage>(m => types.Add(m.InputType));
            var left = 0;
            var menu = new InputLayer("Menu", InputLayerGroup.UI, true, input, ServiceLocator.GetService<IInputFooter>());
            // Counts only Activated states and returns handled unchanged.
            menu.RegisterAction(InputAction.UILeft, (action, state, handled) => { left += state == InputState.Activated ? 1 : 0; return handled; });
            menu.Push();
            _pad = ReInput.controllers.AddJoystick("Pad", Guid.NewGuid());
            Frames.Run(1);

            // The arrow key and the stick at -1 both map to UILeft. The assertion of 2 expects one
            // activation from each.
            Frames.Press(KeyCode.LeftArrow);
            _pad.SetAxis("LeftStickX", -1f);
            Frames.Run(2);
            // Read before the mouse click, which switches the type back to Classic.
            var typeAfterPad = input.InputType;
            // Visibility and lock state are joined into one string; in controller mode the test
            // expects "False Locked", a hidden and locked cursor.
            var cursorAfterPad = Cursor.visible + " " + Cursor.lockState;
            _pad.SetAxis("LeftStickX", 0f);
            Frames.Press(KeyCode.Mouse0);

            var submit = input.InputMapper.GetActionMapping(InputAction.UISubmit);
            var rotateCamera = input.InputMapper.GetAxisMapping(InputAxis.RotateCameraHorizontal);
            Assert.Equal(MappingsGroup.UI, submit.MappingsGroup);
            // The assertion compares the order of the assigned buttons as well as their names.
            Assert.Equal(new[] { "Return", "KeypadEnter", "Space", "ButtonA(R)" }, submit.AssignedButtons.Select(i => i.ShortName));
            Assert.Equal(MappingsGroup.Ingame, rotateCamera.MappingsGroup);
            Assert.Equal(new[] { "ScreenEdge X", "RightStickX(R)" }, rotateCamera.AssignedAxes.Select(i => i.ShortName));
            Assert.Empty(input.InputMapper.GetActionMapping(InputAction.DebugSkip).AssignedButtons);
            Assert.Equal(2, left);
            Assert.Equal(InputType.Controller, typeAfterPad);
            Assert.Equal("False Locked", cursorAfterPad);
            Assert.Equal(InputType.Classic, input.InputType);
            // Exactly two changes: to Controller when the stick moves, then to Classic when the
            // mouse is clicked.
            Assert.Equal(new[] { InputType.Controller, InputType.Classic }, types);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void KeyWheelAndScreenEdgeAxesReportDeactivatedWhenLetGo()
        {
            GameStart.Start();
            var mapper = ServiceLocator.GetService<IInputManager>().InputMapper;
            var keys = mapper.GetAxisMapping(InputAxis.MoveCharHorizontal).AssignedAxes[0];
            var wheel = mapper.GetAxisMapping(InputAxis.ScrollQuestlogVertical).AssignedAxes[0];
            // Each [0] takes the first assigned axis, which the ShortName assertion below
            // identifies.
            var screenEdge = mapper.GetAxisMapping(InputAxis.RotateCameraHorizontal).AssignedAxes[0];

            UnityEngine.Input.SetKey(KeyCode.RightArrow, true);
            UnityEngine.Input.SetAxis("MouseAxis3", 1f);
            UnityEngine.Input.mousePosition = new Vector3(10f, 540f, 0f);
            Frames.Run(1);
            // Read after one frame with all three inputs held; none is expected to still report
            // Activated at that point.
            var activatedWhileHeld = keys.Activated || wheel.Activated || screenEdge.Activated;
            // No frame runs between letting go and the checks below, yet all three are expected to
            // report Deactivated.
            UnityEngine.Input.SetKey(KeyCode.RightArrow, false);
            UnityEngine.Input.SetAxis("MouseAxis3", 0f);
            UnityEngine.Input.mousePosition = new Vector3(960f, 540f, 0f);

            Assert.Equal(new[] { "LeftArrow-,RightArrow", "MouseWheel", "ScreenEdge X" }, new[] { keys, wheel, screenEdge }.Select(i => i.ShortName));
            Assert.False(activatedWhileHeld);
            Assert.True(keys.Deactivated);
            Assert.True(wheel.Deactivated);
            Assert.True(screenEdge.Deactivated);
        }
    }
}
