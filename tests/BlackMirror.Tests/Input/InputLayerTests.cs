/*
 * Checks how stacked InputLayers share input: which handlers an action reaches, given each layer's
 * group and PassInputType, and how a named input blocker mutes a button bound to an action. It
 * also checks that registering a handler again after unregistering it, once or twice, leaves it
 * working. Each test starts the game through StartGame. The handlers from Record append "layer
 * action state" to _calls, and the whole list is compared, so both order and count matter.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Input
{
    public class InputLayerTests : IDisposable
    {
        /// <summary>
        /// Compared as a whole list, so a missing, extra or reordered call fails the test.
        /// </summary>
        private readonly List<string> _calls = new List<string>();
        private IInputManager _input;
        private IInputFooter _footer;

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// One frame after CreateFooter lets the footer register as IInputFooter before it is read.
        /// </summary>
        private void StartGame()
        {
            GameStart.Start();
            _input = ServiceLocator.GetService<IInputManager>();
            InputScene.CreateFooter();
            Frames.Run(1);
            _footer = ServiceLocator.GetService<IInputFooter>();
        }

        /// <summary>
        /// Returns handled unchanged, so recording does not alter what the following layers
        /// receive.
        /// </summary>
        private InputActionHandler Record(string layer)
        {
            return (action, state, handled) =>
            {
                _calls.Add(layer + " " + action + " " + state);
                return handled;
            };
        }

        [Fact]
        public void KeyGoingDownAndUpReachesOnlyTheUnblockedLayersAndTheirAxes()
        {
            StartGame();
            var menu = new InputLayer("Menu", InputLayerGroup.UI, true, _input, _footer);
            // KeepAllInput on the popup, pushed last, is what keeps UICancel and the axis from
            // reaching the menu below it.
            var popup = new InputLayer("Popup", InputLayerGroup.UI, true, _input, _footer, PassInputType.KeepAllInput);
            var toggle = new InputLayer("MenuToggle", InputLayerGroup.MenuToggle, true, _input, _footer, PassInputType.PassToNextLayer);
            menu.RegisterAction(InputAction.UICancel, Record("menu"));
            popup.RegisterAction(InputAction.UICancel, Record("popup"));
            toggle.RegisterAction(InputAction.UICancel, Record("toggle"));
            menu.Push();
            toggle.Push();
            popup.Push();
            Frames.Run(1);

            // Escape yields UICancel. The expected list has the toggle and then the popup for both
            // Activated and Deactivated, and never the menu.
            Frames.Press(KeyCode.Escape);
            // D held through one frame: the popup reads UIHorizontal as 1, while the menu, cut off
            // by the popup, reads 0.
            UnityEngine.Input.SetKey(KeyCode.D, true);
            Frames.Run(1);

            Assert.Equal(new[] { "toggle UICancel Activated", "popup UICancel Activated", "toggle UICancel Deactivated", "popup UICancel Deactivated" }, _calls);
            Assert.Equal(1f, popup.GetAxis(InputAxis.UIHorizontal));
            Assert.Equal(0f, menu.GetAxis(InputAxis.UIHorizontal));
        }

        [Fact]
        public void ButtonClickIsMutedByTheLayersInputBlocker()
        {
            StartGame();
            var layer = new InputLayer("Puzzle", InputLayerGroup.UI, true, _input, _footer);
            var button = new GameObject("Close", typeof(Button)).GetComponent<Button>();
            layer.RegisterAction(InputAction.UICancel, Record("puzzle"), button);
            layer.Push();
            Frames.Run(1);

            // While "closeup" blocks the layer, the first click adds nothing; after removal the
            // second click records one Activated and no Deactivated.
            layer.AddInputBlocker("closeup");
            InputScene.Pointer<IPointerClickHandler>(button, (target, data) => target.OnPointerClick(data));
            layer.RemoveInputBlocker("closeup");
            InputScene.Pointer<IPointerClickHandler>(button, (target, data) => target.OnPointerClick(data));

            Assert.Equal(new[] { "puzzle UICancel Activated" }, _calls);
        }

        [Fact]
        public void ButtonHoldTimeAndClickReachTheHandlerAfterItIsRegisteredAgain()
        {
            StartGame();
            var layer = new InputLayer("Interaction", InputLayerGroup.Ingame, false, _input, _footer);
            var button = new GameObject("Interaction", typeof(Button)).GetComponent<Button>();
            var handler = Record("interaction");
            layer.RegisterAction(InputAction.QTEA, handler, button, true);
            layer.Push();
            Frames.Run(1);
            // Unregistering and registering again, with a frame after each step, must leave the
            // button still bound to the handler.
            layer.UnregisterAction(InputAction.QTEA, handler, button, true);
            Frames.Run(1);
            layer.RegisterAction(InputAction.QTEA, handler, button, true);
            Frames.Run(1);

            InputScene.Pointer<IPointerDownHandler>(button, (target, data) => target.OnPointerDown(data));
            // 30 frames are expected to give a hold time between 0.45 and 0.55 s, that is about
            // 1/60 s per frame.
            Frames.Run(30);
            var held = layer.GetTimePressed(InputAction.QTEA);
            InputScene.Pointer<IPointerUpHandler>(button, (target, data) => target.OnPointerUp(data));
            InputScene.Pointer<IPointerClickHandler>(button, (target, data) => target.OnPointerClick(data));

            Assert.InRange(held, 0.45f, 0.55f);
            Assert.Equal(new[] { "interaction QTEA Activated" }, _calls);
            // Registering again must not log an ArgumentException during any of these steps.
            Assert.DoesNotContain(GameStart.Log, l => l.StartsWith("ArgumentException"));
        }

        [Fact]
        public void ActionUnregisteredTwiceBeforeTheNextUpdateCanBeRegisteredAgain()
        {
            StartGame();
            var layer = new InputLayer("Menu", InputLayerGroup.UI, true, _input, _footer);
            var handler = Record("menu");
            layer.RegisterAction(InputAction.UICancel, handler);
            layer.Push();
            Frames.Run(1);
            layer.UnregisterAction(InputAction.UICancel, handler);
            // Both calls come before the next update, and registering again afterwards must still
            // give exactly one Activated and one Deactivated.
            layer.UnregisterAction(InputAction.UICancel, handler);
            Frames.Run(1);
            layer.RegisterAction(InputAction.UICancel, handler);
            Frames.Run(1);

            Frames.Press(KeyCode.Escape);

            Assert.Equal(new[] { "menu UICancel Activated", "menu UICancel Deactivated" }, _calls);
        }
    }
}
