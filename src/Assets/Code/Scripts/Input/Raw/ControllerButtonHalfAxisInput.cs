/*
 * A Unity named-axis half input that also records which controller button it stands for. Names,
 * glyph sprites and conflict checks use the button instead of the axis name. ShortName is the
 * button name, with "-" appended when inverted. Sprites come from ConsoleControllerGlyphs with
 * glyph type None, using either the caller's variant name or null for the default sprite.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class ControllerButtonHalfAxisInput : UnityAxisInput
    {
        #region Constructor
        public ControllerButtonHalfAxisInput(ControllerInputButton button, AbstractInputProvider provider, string axisName, AxisSide axisSide, bool inverted, float deadZone)
            : base(provider, axisName, axisSide, inverted, deadZone)
        {
            Button = button;
        }

        #endregion

        #region Properties
        public ControllerInputButton Button { get; private set; }

        public override string ShortName { get { return Button.ToString() + (Inverted ? "-" : string.Empty); } }

        public override Sprite Sprite
        {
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
        /// The glyph type is fixed to None here, so the lookup does not vary by controller family.
        /// </summary>
        ControllerGlyphType GetGlyphType()
        {
            return ControllerGlyphType.None;
        }
        #endregion
    }
}
