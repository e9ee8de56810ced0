/*
 * Reads a named Unity axis for a controller axis enum and labels it by that enum rather than by
 * the Unity axis name. Its glyph type is fixed at None, so the axis sprite lookup returns null.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class UnityControllerAxisInput : UnityAxisInput
    {
        public ControllerInputAxis Axis { get; private set; }

        public UnityControllerAxisInput(ControllerInputAxis axis, AbstractInputProvider provider, string axisName, AxisSide axisSide, bool inverted, float deadZone) : 
            base(provider, axisName, axisSide, inverted, deadZone)
        {
            Axis = axis;
        }

        public override Sprite Sprite
        {
            get { return ConsoleControllerGlyphs.GetAxisSprite(GetGlyphType(), Axis); }
        }

        ControllerGlyphType GetGlyphType()
        {
            return ControllerGlyphType.None;
        }

        public override string ShortName
        {
            // An inverted axis on its negative side ends in "-.Inv".
            get { return Axis + AxisSide.Short() + (Inverted ? ".Inv" : string.Empty); }
        }
    }
}
