/*
 * Turns the mouse cursor's closeness to a screen edge into an axis value, so pushing the cursor
 * toward the left, right, bottom or top border acts like tilting a stick. Value reads the cursor
 * each time it is queried, and Active is derived from Value's sign. Activated and Deactivated
 * compare Active with the _wasActive snapshot that LateUpdate stores, so LateUpdate has to run
 * once per frame, after these are read, for each edge to last a single frame. While the input
 * manager reports controller input, Value is 0 and the input counts as inactive.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class MouseScreenEdgeInput : AbstractInput
    {
        /// <summary>
        /// Active as of the last LateUpdate call; without that call, Activated would stay true for
        /// as long as the cursor sits in the edge band.
        /// </summary>
        private bool _wasActive;
        public MouseAxis Axis { get; private set; }
        public AxisSide AxisSide { get; private set; }
        public bool Inverted { get; private set; }
        public int EdgeSize { get; private set; }

        public MouseScreenEdgeInput(AbstractInputProvider provider, MouseAxis axis, AxisSide axisSide, bool inverted, int edgeSize) : base(provider, AbstractInputType.Unknown)
        {
            Axis = axis;
            AxisSide = axisSide;
            Inverted = inverted;
            EdgeSize = edgeSize;
            // Inverting a half axis swaps Positive and Negative, so Positive with inverted true
            // reports HalfAxisNegative, while Both only toggles the inverted full-axis type.
            switch (AxisSide)
            {
                case AxisSide.Both:
                    if (inverted)
                        Type = AbstractInputType.FullAxisInverted;
                    else
                        Type = AbstractInputType.FullAxis;
                    break;
                case Raw.AxisSide.Positive:
                    if (inverted)
                        Type = AbstractInputType.HalfAxisNegative;
                    else
                        Type = AbstractInputType.HalfAxisPositive;
                    break;
                case Raw.AxisSide.Negative:
                    if (inverted)
                        Type = AbstractInputType.HalfAxisPositive;
                    else
                        Type = AbstractInputType.HalfAxisNegative;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public override bool Activated
        {
            get { return !_wasActive && Active; }
        }

        public override bool Active
        {
            get
            {
                switch (AxisSide)
                {
                    case AxisSide.Both:
                        // Value already carries the inversion, so Both is active whenever either
                        // edge band is entered.
                        return Value != 0f;
                    case AxisSide.Negative:
                        // The Negative side yields values at or below 0, which become values at or
                        // above 0 when inverted, so the sign test follows Inverted.
                        return Inverted ? Value > 0f : Value < 0f;
                    case AxisSide.Positive:
                        return Inverted ? Value < 0f : Value > 0f;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Value is negative on Left, Bottom. 
        /// </summary>
        public override float Value
        {
            get
            {
                IInputManager inputManager = ServiceLocator.GetService<IInputManager>();
                if (inputManager.InputType == InputType.Controller)
                    return 0;

                float distanceToNegativeEdge;
                float distanceToPositiveEdge;
                // Unity measures the cursor in pixels from the bottom-left corner, which is why
                // the left and bottom edges are the negative ones.
                Vector3 mousePosition = UnityEngine.Input.mousePosition;

                switch (Axis)
                {
                    case MouseAxis.X:
                        distanceToNegativeEdge = mousePosition.x;
                        distanceToPositiveEdge = Screen.width - mousePosition.x;
                        break;
                    case MouseAxis.Y:
                        distanceToNegativeEdge = mousePosition.y;
                        distanceToPositiveEdge = Screen.height - mousePosition.y;
                        break;
                    default:
                        throw new NotImplementedException();
                }

                var result = 0f;

                // If mouse is outside of the screen, we hold it as inactive.
                if (distanceToNegativeEdge < 0 || distanceToPositiveEdge < 0)
                    return 0f;

                switch (AxisSide)
                {
                    case AxisSide.Both:
                        // InverseLerp(EdgeSize, 0, d) is 0 at or beyond EdgeSize pixels from the
                        // edge and rises to 1 at the edge; with EdgeSize 20 on a 1920-wide screen
                        // and x = 5, the negative term is 0.75 and the positive term 0, giving
                        // -0.75.
                        result = -Mathf.InverseLerp(EdgeSize, 0, distanceToNegativeEdge) + Mathf.InverseLerp(EdgeSize, 0, distanceToPositiveEdge);
                        break;
                    case AxisSide.Negative:
                        // Only the left or bottom band counts here; a cursor near the opposite
                        // edge gives 0.
                        result = -Mathf.InverseLerp(EdgeSize, 0, distanceToNegativeEdge);
                        break;
                    case AxisSide.Positive:
                        result = Mathf.InverseLerp(EdgeSize, 0, distanceToPositiveEdge);
                        break;
                    default:
                        throw new NotImplementedException();
                }

                // Inversion is applied last, after the edge weighting, so the magnitude stays
                // between 0 and 1 and only the sign flips.
                if (Inverted)
                    return -result;
                
                return result;
            }
        }
        public override bool Deactivated
        {
            get { return !Active && _wasActive; }
        }
        public void LateUpdate()
        {
            _wasActive = Active;
        }
        public override Sprite Sprite
        {
            get { return null; }
        }
        public override string ShortName
        {
            get { return "ScreenEdge " + Axis + AxisSide.Short() + (Inverted ? ".Inv" : string.Empty); }
        }
    }
}
