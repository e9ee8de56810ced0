/*
 * Shared base for controller providers: it fixes the device type to Controller, builds axes from
 * pairs of buttons, and captures a pressed button or moved axis for rebinding by scanning every
 * controller button and stick through the subclass's factory methods. The factories and rumble are
 * left to subclasses.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public abstract class AbstractControllerInputProvider : AbstractInputProvider
	{
		public override InputType InputType
		{
			get { return InputType.Controller; }
		}

		public abstract AbstractInput GetButtonInput(ControllerInputButton button, bool inverted);
		public abstract AbstractInput GetButtonInput(ControllerInputAxis axis, AxisSide side, bool inverted);
		public abstract AbstractInput GetAxisInput(ControllerInputAxis axis, bool inverted);

		public virtual AbstractInput GetHalfAxisInput(ControllerInputButton button, bool inverted)
		{
			return GetButtonInput(button, inverted);
		}

		/// <summary>
		/// The negative button's half-axis is requested with inversion and the positive button's
		/// without.
		/// </summary>
		public virtual AbstractInput GetAxisInput(ControllerInputButton buttonNegative, ControllerInputButton buttonPositive)
		{
			return new CombinedAxisInput(GetHalfAxisInput(buttonNegative, true), GetHalfAxisInput(buttonPositive, false));
		}

		public override AbstractInput CatchButtonInput(bool inverted)
		{
			// Buttons are scanned in enum value order before stick halves, and each stick's
			// negative side before its positive side; the first activated input wins, and null
			// means nothing was pressed.
			foreach (ControllerInputButton button in Enum.GetValues(typeof(ControllerInputButton)))
			{
				var input = GetButtonInput(button, inverted);
				if (input.Activated)
				{
					return input;
				}
			}

			foreach (ControllerInputAxis axis in Enum.GetValues(typeof(ControllerInputAxis)))
			{
				AbstractInput input = GetButtonInput(axis, AxisSide.Negative, inverted);
				if (input.Activated)
				{
					return input;
				}

				input = GetButtonInput(axis, AxisSide.Positive, inverted);
				if (input.Activated)
				{
					return input;
				}
			}

			return null;
		}

		public override AbstractInput CatchAxisInput(bool inverted)
		{
			foreach (ControllerInputAxis axis in Enum.GetValues(typeof(ControllerInputAxis)))
			{
				AbstractInput axisInput = GetAxisInput(axis, false);
				if (axisInput.Activated)
				{
					// && binds tighter than ||, so the non-inverted instance is kept only when its
					// sign matches the request; with inverted false and the stick at -0.8, the
					// inverted instance of that axis is returned instead.
					if (inverted && axisInput.Value < 0 || !inverted && axisInput.Value > 0)
					{
						return axisInput;
					}
					else
					{
						return GetAxisInput(axis, true);
					}
				}
			}

			// Buttons are tried only when no stick is activated, with the same sign check on their
			// half-axis inputs.
			foreach (ControllerInputButton button in Enum.GetValues(typeof(ControllerInputButton)))
			{
				AbstractInput buttonInput = GetHalfAxisInput(button, false);
				if (buttonInput.Activated)
				{
					if (inverted && buttonInput.Value < 0 || !inverted && buttonInput.Value > 0)
					{
						return buttonInput;
					}
					else
					{
						return GetHalfAxisInput(button, true);
					}
				}
			}

			return null;
		}

		public abstract void Rumble(float duration, float intensity);
		public abstract void Rumble(float intensity);
	}

	/// <summary>
	/// Immutable bundle of an action, its handler, a UI button and the rememberTimePressed flag;
	/// nothing in this class reads it.
	/// </summary>
	public class InputEntity
	{
		public readonly InputAction action;
		public readonly InputActionHandler handler;
		public readonly Button button;
		public readonly bool rememberTimePressed;

		public InputEntity(InputAction action, InputActionHandler handler, Button button, bool rememberTimePressed)
		{
			this.action = action;
			this.handler = handler;
			this.button = button;
			this.rememberTimePressed = rememberTimePressed;
		}
	}
}
