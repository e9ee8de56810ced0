/*
 * Turns a named Unity Input Manager axis into an input that acts either as a full axis or as one
 * half of it, with a dead zone and optional inversion. The constructor derives the input type from
 * the side and the inversion. Active compares the raw axis with the dead zone, and Value rescales
 * whatever lies beyond it to the full range. Activated and Deactivated compare the current Active
 * with the state stored by the last LateUpdate, so LateUpdate must run once per frame after all
 * reads.
 */
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public enum AxisSide
    {
        Both,
        Positive,
        Negative,
    }

    public static class AxisSideExtensions
    {
        /// <summary>
        /// Gives the suffix used in short names: empty for both sides, "+" or "-" for a half. Any
        /// other enum value throws.
        /// </summary>
        public static string Short(this AxisSide side)
        {
            switch (side)
            {
                case AxisSide.Both:
                    return string.Empty;
                case AxisSide.Positive:
                    return "+";
                case AxisSide.Negative:
                    return "-";
                default:
                    throw new System.NotImplementedException();
            }
        }
    }

    public class UnityAxisInput : AbstractInput
    {
        /// <summary>
        /// Holds Active as of the previous LateUpdate. It starts false, so an axis already held
        /// reports Activated on its first read.
        /// </summary>
        private bool _wasActive;
        
        protected float _deadZone;

        public string AxisName { get; protected set; }
        public bool Inverted { get; protected set; }
        public AxisSide AxisSide { get; protected set; }

        public UnityAxisInput(AbstractInputProvider provider, string axisName, AxisSide axisSide, bool inverted, float deadZone) : base(provider, AbstractInputType.Unknown)
        {
            AxisName = axisName;
            _deadZone = deadZone;
            AxisSide = axisSide;
            Inverted = inverted;
            switch (AxisSide)
            {
                case AxisSide.Both:
                    if (inverted)
                        Type = AbstractInputType.FullAxisInverted;
                    else
                        Type = AbstractInputType.FullAxis;
                    break;
                // Inversion flips the sign in Value, so an inverted positive side produces
                // negative values and is typed as the negative half, and the reverse for the
                // negative side.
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
                    throw new System.NotImplementedException();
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
                        return Mathf.Abs(UnityEngine.Input.GetAxis(AxisName)) > _deadZone;
                    case AxisSide.Negative:
                        return UnityEngine.Input.GetAxis(AxisName) < -_deadZone;
                    case AxisSide.Positive:
                        return UnityEngine.Input.GetAxis(AxisName) > _deadZone;
                    default:
                        throw new System.NotImplementedException();
                }
            }
        }
        public override float Value
        {
            get
            {
                // A dead zone of 1 or more leaves no range to rescale and would divide by zero or
                // by a negative number, so the value is forced to 0.
                if (_deadZone >= 1f)
                    return 0f;
                
                var result = UnityEngine.Input.GetAxis(AxisName);
                
                switch (AxisSide)
                {
                    case AxisSide.Both:
                        // With a dead zone of 0.2, a raw 0.6 gives (0.6 - 0.2) / 0.8 = 0.5, a raw
                        // -0.1 falls inside the zone and gives 0, and a raw -1 gives -1.
                        if (result >= 0)
                            result = Mathf.Max(0, result - _deadZone) / (1f - _deadZone);
                        else
                            result = -Mathf.Max(0, Mathf.Abs(result) - _deadZone) / (1f - _deadZone);
                        break;
                    case AxisSide.Negative:
                        // Keeps only values below minus the dead zone: with 0.2, a raw -0.6 gives
                        // -0.4 / 0.8 = -0.5, and any positive raw value gives 0.
                        result = Mathf.Min(0, result + _deadZone) / (1f - _deadZone);
                        break;
                    case AxisSide.Positive:
                        result = Mathf.Max(0, result - _deadZone) / (1f - _deadZone);
                        break;
                    default:
                        throw new System.NotImplementedException();
                }
                if (Inverted)
                    return -result;
                
                return result;
            }
        }
        public override bool Deactivated
        {
            get { return !Active && _wasActive; }
        }

        /// <summary>
        /// Stores this frame's Active for the next frame's edge checks. Skipping it makes Activated
        /// repeat every frame while the axis is held.
        /// </summary>
        public void LateUpdate()
        {
            _wasActive = Active;
        }

        public override string ShortName
        {
            get { return AxisName + AxisSide.Short() + (Inverted ? ".Inv" : string.Empty); }
        }

        public override Sprite Sprite
        {
            get { return null; }
        }

    }

}
