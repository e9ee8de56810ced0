/*
 * Reads a named Rewired axis for the provider's player and turns it into a dead-zone-corrected
 * value, optionally limited to one half of the axis and optionally inverted. Active tests the raw
 * reading against the dead zone, while Value rescales the part beyond it so that full deflection
 * reaches 1. Activated and Deactivated compare Active with the _wasActive snapshot that LateUpdate
 * stores, so LateUpdate has to run once per frame after these are read. The sprite is chosen from
 * the hardware type of the player's last active joystick.
 */
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class RewiredAxisInput : AbstractInput
    {
        /// <summary>
        /// Axis name computed once in the constructor, since each GetAxis call looks the axis up by
        /// this string.
        /// </summary>
        private string _axisString;
        private bool _wasActive;
        
        protected float _deadZone;

        public ControllerInputAxis Axis { get; private set; }
        public bool Inverted { get; private set; }
        public AxisSide AxisSide { get; protected set; }

        /// <summary>
        /// The provider's player, fetched on every access; the members below treat a null player as
        /// no input.
        /// </summary>
        private Rewired.Player _player
        {
            get { return (Provider as RewiredInputProvider).Player; }
        }

        public RewiredAxisInput(RewiredInputProvider provider, ControllerInputAxis axis, AxisSide axisSide, bool inverted, float deadZone) : base(provider, AbstractInputType.Unknown)
        {
            Axis = axis;
            _axisString = Axis.ToString();
            _deadZone = deadZone;
            AxisSide = axisSide;
            Inverted = inverted;
            // Inverting a half axis swaps its reported direction, so Positive with inverted true
            // is typed HalfAxisNegative.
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
                if (_player == null)
                    return false;

                // Compares the raw reading with the dead zone and ignores Inverted, so a Negative
                // side is active on raw values below -deadZone whether or not it is inverted.
                switch (AxisSide)
                {
                    case AxisSide.Both:
                        return Mathf.Abs(_player.GetAxis(_axisString)) > _deadZone;
                    case AxisSide.Negative:
                        return _player.GetAxis(_axisString) < -_deadZone;
                    case AxisSide.Positive:
                        return _player.GetAxis(_axisString) > _deadZone;
                    default:
                        throw new System.NotImplementedException();
                }
            }
        }
        public override float Value
        {
            get
            {
                // A dead zone of 1 or more would make the divisor 1 - deadZone zero or negative,
                // so such inputs always read 0.
                if (_deadZone >= 1f || _player == null)
                    return 0f;
                
                var result = _player.GetAxis(_axisString);

                switch (AxisSide)
                {
                    case AxisSide.Both:
                        // With deadZone 0.2, a raw 0.6 gives (0.6 - 0.2) / 0.8 = 0.5, a raw -0.1
                        // falls inside the zone and gives 0, and a raw -1 gives -1.
                        if (result >= 0)
                            result = Mathf.Max(0, result - _deadZone) / (1f - _deadZone);
                        else
                            result = -Mathf.Max(0, Mathf.Abs(result) - _deadZone) / (1f - _deadZone);
                        break;
                    case AxisSide.Negative:
                        // Keeps only the part below -deadZone: a raw -0.6 with deadZone 0.2 gives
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

        public void LateUpdate()
        {
            _wasActive = Active;
        }

        public override string ShortName
        {
            get { return Axis + AxisSide.Short() + "(R)" + (Inverted ? ".Inv" : string.Empty); }
        }

        public override Sprite Sprite
        {
            get { return ConsoleControllerGlyphs.GetAxisSprite(GetGlyphType(), Axis); }
        }

        ControllerGlyphType GetGlyphType()
        {
            if (_player == null)
                return ControllerGlyphType.None;

            Rewired.Controller lastActiveController = _player.controllers.GetLastActiveController();

            // When there is no last active controller, falls back to the first joystick so that a
            // glyph can still be shown.
            if (lastActiveController == null && _player.controllers.joystickCount > 0)
            {
                lastActiveController = _player.controllers.Joysticks[0];
            }

            // Any controller that is not a joystick yields None.
            if (lastActiveController == null || lastActiveController.type != Rewired.ControllerType.Joystick)
                return ControllerGlyphType.None;

            return RewiredControllerGlyphs.GetGlyphType(
                (lastActiveController as Rewired.Joystick).hardwareTypeGuid);
        }
    }
}
