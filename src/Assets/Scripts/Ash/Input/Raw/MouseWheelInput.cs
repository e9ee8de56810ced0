/*
 * Reads the fixed Unity axis "MouseAxis3" through UnityAxisInput and multiplies the
 * dead-zone-adjusted value by Sensibility.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class MouseWheelInput : UnityAxisInput
    {
        public float Sensibility;

        public MouseWheelInput(AbstractInputProvider provider, AxisSide axisSide, bool inverted, float deadZone, float sensibility) : base(provider, "MouseAxis3", axisSide, inverted, deadZone)
        {
            Sensibility = sensibility;
        }

        public override float Value
        {
            get { return Sensibility * base.Value; }
        }
        public override string ShortName
        {
            // Uses a fixed label rather than the axis name; an inverted positive side reads
            // "MouseWheel+.Inv".
            get { return "MouseWheel" + AxisSide.Short() + (Inverted ? ".Inv" : string.Empty); }
        }
    }
}
