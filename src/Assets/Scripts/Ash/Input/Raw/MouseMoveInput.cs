/*
 * Reads a mouse axis with no button gate. UnityAxisInput's dead zone is applied first and
 * Sensitivity is multiplied in afterwards; there is no glyph.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class MouseMoveInput : UnityAxisInput
    {
        public int MouseButton { get; private set; }
        public MouseAxis Axis { get; private set; }
        public float Sensitivity { get; private set; }

        public MouseMoveInput(AbstractInputProvider provider, MouseAxis axis, AxisSide axisSide, bool inverted, float sensitivity, float deadZone) : 
            base(provider, string.Empty, axisSide, inverted, deadZone)
        {
            // The axis enum's integer value selects the Unity axis name, so a value of 2 reads
            // "MouseAxis2".
            AxisName = "MouseAxis" + (int) axis;
            Axis = axis;
            Sensitivity = sensitivity;
        }

        public override float Value
        {
            get { return Sensitivity * base.Value; }
        }

        public override Sprite Sprite
        {
            get { return null; }
        }
    }
}
