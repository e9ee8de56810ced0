/*
 * Drives the controls menu through a rebinding. The test builds the GUI root and mappings screen,
 * waits for the menu toggle and publishes GameRootInitializedMessage so that notifications can
 * show. It shows the screen through its ViewModelStateHandler. Each test clicks a keybinding
 * widget, presses a key, reads the conflict notification, confirms it with Return, and then checks
 * the labels and the mapper's bindings. The first test replaces a button binding; the second joins
 * a key to one half of an axis.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace BlackMirror.Tests.Input
{
    public class RebindingTests : IDisposable
    {
        private IInputManager _input;
        private Transform _gui;
        private MappingsScreenViewModel _screen;

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        private void StartGame()
        {
            GameStart.Start();
            _input = ServiceLocator.GetService<IInputManager>();
            _gui = InputScene.CreateRoot();
            _screen = InputScene.CreateMappingsScreen(_gui);
            // The menu toggle is set late in the start, so frames run until it exists.
            Frames.Until(() => ServiceLocator.GetService<IIngameInputManager>().MenuToggle != null);
            // the start goes on to the menu and the logic only with the whole GUI scene; announce its end as GameRoot does, which lets notifications show
            ServiceLocator.GetService<IMessageBus>().Publish(new GameRootInitializedMessage(this));
        }

        private void ShowScreen()
        {
            var shown = false;
            // Show runs on the coroutine root, calling enter-started, entering and enter-finished
            // in that order and setting the flag at the end. One further frame follows.
            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(Show(new ViewModelStateHandler(_screen), () => shown = true));
            Frames.Until(() => shown);
            Frames.Run(1);
        }

        private static IEnumerator Show(ViewModelStateHandler state, Action done)
        {
            state.OnEnterStarted();
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(state.Entering());
            state.OnEnterFinished();
            done();
        }

        private string PressAndReadNotification(KeyCode key)
        {
            Frames.Press(key);
            // true includes inactive objects, so the notification is found whether or not it is
            // showing.
            return _gui.GetComponentInChildren<NotificationViewModel>(true).Description;
        }

        [Fact]
        public void CaughtKeyReplacesTheBindingOnceItsConflictIsReportedAndConfirmed()
        {
            StartGame();
            ShowScreen();
            // The ToggleInventory widget whose button is bound to I.
            var inventory = _screen.GetComponentsInChildren<ActionMappingWidget>()
                .Single(w => w.ActionMapping.Action == InputAction.ToggleInventory)
                .GetComponentsInChildren<KeybindingButtonWidget>()
                .Single(w => w.AssignedButton != null && w.AssignedButton.ShortName == "I");

            InputScene.Pointer<IPointerClickHandler>(inventory.Button, (target, data) => target.OnPointerClick(data));
            // Two frames after the click, before the key press.
            Frames.Run(2);
            var report = PressAndReadNotification(KeyCode.J);
            // Return confirms the reported conflict.
            Frames.Press(KeyCode.Return);

            Assert.Equal("Button assignment conflicts: ToggleDiary", report);
            Assert.Equal("J", inventory.Label.text);
            Assert.Equal(new[] { "J", "ButtonBack(R)", "DPadLeft(R)" }, _input.InputMapper.GetActionMapping(InputAction.ToggleInventory).AssignedButtons.Select(i => i.ShortName));
            Assert.Equal(new[] { "DPadUp(R)" }, _input.InputMapper.GetActionMapping(InputAction.ToggleDiary).AssignedButtons.Select(i => i.ShortName));
        }

        [Fact]
        public void KeyOfOtherAxesIsReportedAsConflictAndCombinesWithTheHalfAxisItJoins()
        {
            StartGame();
            // an earlier rebinding made K the positive half of ZoomItem (the default axes have no free slot)
            UnityEngine.Input.SetKey(KeyCode.K, true);
            // K is held while CatchAxisInput reads it, and the result is added to ZoomItem; later
            // labels show it as the positive half.
            _input.InputMapper.AddAxisMapping(InputAxis.ZoomItem, _input.CatchAxisInput(false), true);
            UnityEngine.Input.SetKey(KeyCode.K, false);
            ShowScreen();
            var zoom = _screen.GetComponentsInChildren<AxisMappingWidget>()
                .Single(w => w.AxisMapping.Axis == InputAxis.ZoomItem)
                .GetComponentInChildren<KeybindingAxisWidget>();

            // Clicking the negative half means the next caught key becomes its negative side.
            InputScene.Pointer<IPointerClickHandler>(zoom.NegativeAxisButton, (target, data) => target.OnPointerClick(data));
            Frames.Run(2);
            var report = PressAndReadNotification(KeyCode.W);
            Frames.Press(KeyCode.Return);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Frames.Run(1);

            // W is already used by three axes, and all three are listed in the report.
            Assert.Equal("Axis assignment conflicts: UIVertical, MoveCharVertical, MoveCloseupCameraVertical", report);
            Assert.Equal("W", zoom.NegativeAxisLabel.text);
            Assert.Equal("K", zoom.PositiveAxisLabel.text);
            Assert.Equal(new[] { "LeftTrigger(R)-,RightTrigger(R)", "W-,K" }, _input.InputMapper.GetAxisMapping(InputAxis.ZoomItem).AssignedAxes.Select(i => i.ShortName));
            // After confirming, the classic mapping of MoveCharVertical no longer includes W.
            Assert.Equal(new[] { "DownArrow-,UpArrow" }, _input.InputMapper.GetAxisMapping(InputAxis.MoveCharVertical).AssignedAxes.Where(a => a.Provider.InputType == InputType.Classic).Select(i => i.ShortName));
            // W is now the negative half of ZoomItem, so holding it reads -1.
            Assert.Equal(-1f, _input.GetAxis(InputAxis.ZoomItem));
        }
    }
}
