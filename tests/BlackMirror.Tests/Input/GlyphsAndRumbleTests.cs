/*
 * Starts the game, builds the glyph objects of the GUI scene by hand, and checks that the sprite
 * shown for an action follows the current input. It moves from the keyboard to the mouse to a
 * DualShock pad, which the glyph entry links to PlayStation sprites through the pad's GUID. It
 * also checks that switching to the pad publishes one RewiredControllerChangedMessage. It then
 * checks rumble: an immediate call, a timed call that ends, and a call muted once the "rumble"
 * config value is false. Dispose removes the pad and resets the loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using Rewired;
using Rewired.Data.Mapping;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Input
{
    public class GlyphsAndRumbleTests : IDisposable
    {
        /// <summary>
        /// The same GUID is given to the hardware map and to the joystick, which is how the pad
        /// resolves to the Playstation entry.
        /// </summary>
        private const string DualShockGuid = "cd9718bf-a87a-44bc-8716-60a0def28a9f";
        private Joystick _pad;

        public void Dispose()
        {
            ReInput.controllers.RemoveJoystick(_pad);
            PlayerLoop.Reset();
        }

        // The glyph objects of the GUI scene, with the sprites and the pad entries the inspector gives them.
        private static void CreateGlyphs(Sprite enter, Sprite leftClick, Sprite xboxA, Sprite cross)
        {
            var glyphs = new GameObject("Glyphs").AddComponent<ConsoleControllerGlyphs>();
            glyphs.KeyboardGlyphs = ScriptableObject.CreateInstance<KeyboardGlyphs>();
            glyphs.KeyboardGlyphs.Glyphs.Add(new KeyboardGlyphVariant { Button = KeyCode.Return, Sprite = enter });
            glyphs.MouseGlyphs = ScriptableObject.CreateInstance<MouseGlyphs>();
            glyphs.MouseGlyphs.LeftClick = leftClick;
            glyphs.XBoxControllerGlyphs = ScriptableObject.CreateInstance<ControllerGlyphs>();
            glyphs.XBoxControllerGlyphs.ButtonA = xboxA;
            glyphs.PSControllerGlyphs = ScriptableObject.CreateInstance<ControllerGlyphs>();
            glyphs.PSControllerGlyphs.ButtonA = cross;

            var dualShock = ScriptableObject.CreateInstance<HardwareJoystickMap>();
            // JsonUtility.Overwrite sets the map's serialized _controllerGuid field, as loading
            // the asset would.
            JsonUtility.Overwrite("{\"_controllerGuid\":\"" + DualShockGuid + "\"}", dualShock);
            // ControllerEntry is a non-public nested type, so a one-element array is built by
            // reflection and put into the private controllers field.
            var entryType = typeof(RewiredControllerGlyphs).GetNestedType("ControllerEntry", BindingFlags.NonPublic);
            var entries = Array.CreateInstance(entryType, 1);
            var entry = Activator.CreateInstance(entryType);
            entryType.GetField("joystick").SetValue(entry, dualShock);
            entryType.GetField("glyphType").SetValue(entry, ControllerGlyphType.Playstation);
            entries.SetValue(entry, 0);
            var pads = glyphs.gameObject.AddComponent<RewiredControllerGlyphs>();
            typeof(RewiredControllerGlyphs).GetField("controllers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pads, entries);
        }

        [Fact]
        public void PlaystationPadInUseShowsItsGlyphsIsAnnouncedAndRumblesOnlyWhileTheSettingIsOn()
        {
            GameStart.Start();
            var input = ServiceLocator.GetService<IInputManager>();
            // Four distinct sprites, so Assert.Same shows which glyph set each lookup came from.
            Sprite enter = new Sprite(), leftClick = new Sprite(), xboxA = new Sprite(), cross = new Sprite();
            CreateGlyphs(enter, leftClick, xboxA, cross);
            InputScene.CreateFooter();
            // The layer below needs an initialized input manager and a registered footer, so
            // frames run until both are true.
            Frames.Until(() => ((IInitializable)input).IsInitialized && ServiceLocator.GetService<IInputFooter>() != null);
            var changes = new List<Controller>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<RewiredControllerChangedMessage>(m => changes.Add(m.NewController));
            // a menu that the stick moves in, so that using the pad makes it the input type
            var menu = new InputLayer("Menu", InputLayerGroup.UI, true, input, ServiceLocator.GetService<IInputFooter>());
            menu.RegisterAction(InputAction.UIRight, (action, state, handled) => handled);
            menu.Push();
            // Before any pad is in use, the asserts expect UISubmit to give the keyboard Return
            // sprite and QTEA the mouse left-click sprite.
            var keyboardSprite = input.GetActionSpriteForCurrentInput(InputAction.UISubmit);
            var mouseSprite = input.GetActionSpriteForCurrentInput(InputAction.QTEA);

            _pad = ReInput.controllers.AddJoystick("DualShock 4", new Guid(DualShockGuid));
            // The stick at +1 drives UIRight on the pushed menu, which makes the pad the current
            // input.
            _pad.SetAxis("LeftStickX", 1f);
            Frames.Run(2);
            var padSprite = input.GetActionSpriteForCurrentInput(InputAction.UISubmit);
            // Read back without running a frame; the left motor is expected at 0.5.
            input.Rumble(0.5f);
            var rumble = _pad.vibrationLeftMotor;
            // After one frame the motor reads 0.8. Thirty more frames, about 0.5 s as the hold
            // test in the input layer tests measures, bring it back to 0.
            input.Rumble(0.2f, 0.8f);
            Frames.Run(1);
            var timedRumble = _pad.vibrationLeftMotor;
            Frames.Run(30);
            var afterTimedRumble = _pad.vibrationLeftMotor;
            // With the setting off, Rumble(1f) is expected to leave the motor at 0.
            ServiceLocator.GetService<IConfig>().SetValue("rumble", "false");
            input.Rumble(1f);

            Assert.Same(enter, keyboardSprite);
            Assert.Same(leftClick, mouseSprite);
            Assert.Same(cross, padSprite);
            // Exactly one change message, carrying the pad.
            Assert.Equal(new Controller[] { _pad }, changes);
            Assert.Equal(0.5f, rumble);
            Assert.Equal(0.8f, timedRumble);
            Assert.Equal(0f, afterTimedRumble);
            Assert.Equal(0f, _pad.vibrationLeftMotor);
        }
    }
}
