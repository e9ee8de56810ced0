/*
 * Exposes a logical axis read through InputMapper.GetAxis as an input, limited to one side and
 * with the dead zone cut out. The constructor derives the input Type from side and inversion.
 * Active compares the raw value against the dead zone. Value strips the dead zone, rescales the
 * rest to the full range and then applies inversion. Activated and Deactivated rely on LateUpdate
 * storing the previous Active state each frame.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class InternalAxisActionMapping : AbstractInput
    {
        #region Member
        private bool _wasActive;
        protected float _deadZone;
        private InputMapper _mapper;
        #endregion

        #region Constructor
        public InternalAxisActionMapping(InputMapper mapper, InputAxis axis, AxisSide axisSide, bool inverted, float deadZone)
            : base(null, AbstractInputType.Unknown)
        {
            _mapper = mapper;
            Axis = axis;
            _deadZone = deadZone;
            AxisSide = axisSide;
            Inverted = inverted;

            // Inversion flips the reported half, so an inverted Positive side is typed
            // HalfAxisNegative. Any other enum value throws.
            switch (AxisSide)
            {
                case AxisSide.Both:
                    if (inverted)
                        Type = AbstractInputType.FullAxisInverted;
                    else
                        Type = AbstractInputType.FullAxis;
                    break;
                case AxisSide.Positive:
                    if (inverted)
                        Type = AbstractInputType.HalfAxisNegative;
                    else
                        Type = AbstractInputType.HalfAxisPositive;
                    break;
                case AxisSide.Negative:
                    if (inverted)
                        Type = AbstractInputType.HalfAxisPositive;
                    else
                        Type = AbstractInputType.HalfAxisNegative;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("axisSide");
            }
        }

        #endregion

        #region Properties
        public InputAxis Axis { get; protected set; }
        public bool Inverted { get; protected set; }
        public AxisSide AxisSide { get; protected set; }

        public InputType LastUsedInputType { get { return _mapper.LastUsedInputType; } }

        public override bool Activated { get { return !_wasActive && Active; } }
        /// <summary>
        /// The test is strictly greater than the dead zone, so a raw value exactly at the dead zone
        /// is inactive.
        /// </summary>
        public override bool Active
        {
            get
            {
                switch (AxisSide)
                {
                    case AxisSide.Both:
                        return (UnityEngine.Mathf.Abs(_mapper.GetAxis(Axis))) > _deadZone;
                    case AxisSide.Negative:
                        return _mapper.GetAxis(Axis) < -_deadZone;
                    case AxisSide.Positive:
                        return _mapper.GetAxis(Axis) > _deadZone;
                    default:
                        throw new System.ArgumentOutOfRangeException("AxisSide");
                }
            }
        }

        public override float Value
        {
            get
            {
                // A dead zone of 1 or more would make the divisor below zero or negative, so such
                // a mapping always reads 0.
                if (_deadZone >= 1f)
                    return 0f;

                float value = _mapper.GetAxis(Axis);

                switch (AxisSide)
                {
                    case AxisSide.Both:
                        // With dead zone 0.2, a raw 0.6 gives (0.6 - 0.2) / 0.8 = 0.5, a raw -0.6
                        // gives -0.5, and a raw 0.1 gives 0.
                        if (value >= 0)
                            value = Mathf.Max(0f, value - _deadZone) / (1f - _deadZone);
                        else
                            value = -Mathf.Max(0f, Mathf.Abs(value) - _deadZone) / (1f - _deadZone);
                        break;
                    case AxisSide.Negative:
                        // Only the negative part survives. With dead zone 0.2, a raw -0.6 gives
                        // min(0, -0.4) / 0.8 = -0.5, and any positive raw value gives 0.
                        value = Mathf.Min(0f, value + _deadZone) / (1f - _deadZone);
                        break;
                    case AxisSide.Positive:
                        value = Mathf.Max(0f, value - _deadZone) / (1f - _deadZone);
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException("AxisSide");
                }

                // Inversion comes after rescaling, so an inverted Negative side yields values from
                // 0 to 1.
                if (Inverted)
                    return -value;
                return value;                
            } 
        }

        public override bool Deactivated { get { return !Active && _wasActive; } }

        /// <summary>
        /// Must run once per frame after reads for Activated and Deactivated to report edges.
        /// </summary>
        public void LateUpdate()
        {
            _wasActive = Active;
        }

        /// <summary>
        /// The "(I)" prefix marks a mapped axis, followed by the axis, the side's short form and
        /// "-" when inverted.
        /// </summary>
        public override string ShortName { get { return "(I)" + Axis + AxisSide.Short() + (Inverted ? "-" : string.Empty); } }
        public override Sprite Sprite { get { return null; } }
        #endregion
    }    
}
