/*
 * Maps a controller button onto a Rewired player action named by the button enum's text, and polls
 * the player on each read. The player comes from the provider, which must be a
 * RewiredInputProvider. While that player is null, every state reads false and Value is 0. Sprites
 * depend on the player's last active controller: only joysticks get a glyph family, chosen from
 * their hardware type GUID, so keyboard or mouse use gives no sprite.
 */
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class RewiredButtonInput : AbstractInput
    {
        private string _buttonString;
        public ControllerInputButton Button { get; private set; }
        public bool Inverted { get; private set; }

        /// <summary>
        /// Read from the provider on every access instead of being stored, so it follows whatever
        /// player the provider currently holds.
        /// </summary>
        private Rewired.Player _player
        {
            get { return (Provider as RewiredInputProvider).Player; }
        }

        public RewiredButtonInput(RewiredInputProvider provider, ControllerInputButton button, bool inverted) : base(provider, inverted ? AbstractInputType.DigitalInverting : AbstractInputType.Digital)
        {
            Button = button;
            Inverted = inverted;
            // Cached once, so each poll reuses the same action name instead of formatting the enum
            // every frame.
            _buttonString = Button.ToString();
        }

        public override bool Activated
        {
            get { return _player != null && _player.GetButtonDown(_buttonString); }

        }
        public override bool Active
        {
            get { return _player != null && _player.GetButton(_buttonString); }
        }
        public override float Value
        {
            get { return Active ? (Inverted ? -1f : 1f) : 0f; }
        }
        public override bool Deactivated
        {
            get { return _player != null && _player.GetButtonUp(_buttonString); }
        }

        public override string ShortName
        {
            get { return _buttonString + "(R)" + (Inverted ? "-" : string.Empty); }
        }

        public override Sprite Sprite
        {
            get { return ConsoleControllerGlyphs.GetButtonSprite(GetGlyphType(), Button); }
        }

        public override Sprite GetSpriteVariant(string variantName)
        {
            return ConsoleControllerGlyphs.GetButtonSprite(GetGlyphType(), Button, variantName);
        }

        ControllerGlyphType GetGlyphType()
        {
            // Without a player or its controller list there is nothing to inspect, so no glyph
            // family is chosen.
            if (_player == null || _player.controllers == null)
            {
                return ControllerGlyphType.None;
            }

            Rewired.Controller lastActiveController = _player.controllers.GetLastActiveController();

            // When no last active controller is reported, the first assigned joystick is used so a
            // connected gamepad still gets glyphs.
            if (lastActiveController == null && _player.controllers.joystickCount > 0)
            {
                lastActiveController = _player.controllers.Joysticks[0];
            }

            // Keyboards, mice and other controller kinds have no joystick hardware GUID, so they
            // map to None and the sprite lookup returns null.
            if (lastActiveController == null || lastActiveController.type != Rewired.ControllerType.Joystick)
                return ControllerGlyphType.None;

            return RewiredControllerGlyphs.GetGlyphType(
                (lastActiveController as Rewired.Joystick).hardwareTypeGuid);
        }
    }
}
