/*
 * Reads a mouse axis only while a given mouse button is held. Dead-zone handling comes from
 * UnityAxisInput, and the result is then scaled by Sensitivity. Activated and Deactivated are
 * inherited and read the overridden Active, so they respect the button gate too.
 */
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class MouseDragInput : UnityAxisInput
    {
        public int MouseButton { get; private set; }
        public MouseAxis Axis { get; private set; }
        public float Sensitivity { get; private set; }

        public MouseDragInput(AbstractInputProvider provider, int mouseButton, MouseAxis axis, AxisSide axisSide, bool inverted, float sensitivity, float deadZone) : 
            base(provider, string.Empty, axisSide, inverted, deadZone)
        {
            // The base constructor receives an empty name, and the real axis name is built here
            // from the enum's integer value; a value of 1 gives "MouseAxis1".
            AxisName = "MouseAxis" + (int) axis;
            MouseButton = mouseButton;
            Axis = axis;
            Sensitivity = sensitivity;
        }

        public override bool Active
        {
            get
            {
                if (!UnityEngine.Input.GetMouseButton(MouseButton))
                    return false;
                
                return base.Active;
            }
        }
        public override float Value
        {
            get
            {
                if (!UnityEngine.Input.GetMouseButton(MouseButton))
                    return 0f;
                
                // With Sensitivity 2 and a dead-zone-adjusted base value of 0.5, this returns 1.
                return Sensitivity * base.Value;
            }
        }
        public override string ShortName
        {
            get { return "MouseDrag(" + MouseButton + ", " + base.ShortName + ")"; }
        }
        public override Sprite Sprite
        {
            get { return null; }
        }
    }
}
