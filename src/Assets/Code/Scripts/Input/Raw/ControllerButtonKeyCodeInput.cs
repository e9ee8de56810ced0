/*
 * A KeyCode input that also records which controller button it stands for. Names, glyph sprites
 * and conflict checks use the button rather than the key code. ShortName is the button name, with
 * "-" appended when inverted. Sprites come from ConsoleControllerGlyphs with glyph type None,
 * either with a named variant or null for the default sprite.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class ControllerButtonKeyCodeInput : KeyCodeInput
    {
        #region Constructor
        public ControllerButtonKeyCodeInput(ControllerInputButton button, AbstractInputProvider provider, KeyCode keyCode, bool inverted)
            : base(provider, keyCode, inverted)
        {
            Button = button;
        }
        #endregion

        #region Properties
        public ControllerInputButton Button { get; private set; }

        public override string ShortName { get { return Button.ToString() + (Inverted ? "-" : string.Empty); } }

        public override Sprite Sprite {
            get
            {
                return ConsoleControllerGlyphs.GetButtonSprite(GetGlyphType(), Button, null);
            }
        }
        #endregion

        #region Variant support
        public override Sprite GetSpriteVariant(string variantName)
        {
            return ConsoleControllerGlyphs.GetButtonSprite(GetGlyphType(), Button, variantName);
        }
        #endregion

        #region Methods
        /// <summary>
        /// The glyph type is fixed to None, so the same sprite set is used whatever controller is
        /// attached.
        /// </summary>
        ControllerGlyphType GetGlyphType()
        {
            return GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual.ControllerGlyphType.None;
        }  
        #endregion
    }
}
