/*
 * Maps the buttons, D-pad, triggers and sticks of joystick 1 onto Unity key codes and
 * input-manager axis names, each input getting a dead zone of 0.1. Every input is created once and
 * cached in one of three lists, so repeated requests with the same key code, or the same axis
 * name, side and inversion, return the same object. Those caches are also what HasAnyInput and
 * LateUpdate walk, so an input never requested through a getter is never polled.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public class ConsoleInputProvider : AbstractControllerInputProvider
	{
		const float DEADZONE = 0.1f;

		List<ControllerButtonKeyCodeInput> ButtonInputs = new List<ControllerButtonKeyCodeInput>();
		List<ControllerButtonHalfAxisInput> HalfAxisInputs = new List<ControllerButtonHalfAxisInput>();
		List<UnityControllerAxisInput> AxisInputs = new List<UnityControllerAxisInput>();
		/// <summary>
		/// Every key code and axis name is built from this index, so joystick 1 is the only device
		/// read.
		/// </summary>
		int _joystickIndex = 1;

		/// <summary>
		/// Returns true as soon as any cached input reports Active; with empty caches the result is
		/// false.
		/// </summary>
		public override bool HasAnyInput()
		{
			foreach (var input in ButtonInputs)
			{
				if (input.Active)
				{
					return true;
				}
			}

			foreach (var input in HalfAxisInputs)
			{
				if (input.Active)
				{
					return true;
				}
			}

			foreach (var input in AxisInputs)
			{
				if (input.Active)
				{
					return true;
				}
			}

			return false;
		}

		private KeyCode GetButtonKeyCode(int buttonIndex)
		{
			return GetButtonKeyCode(buttonIndex, _joystickIndex);
		}

		private KeyCode GetButtonKeyCode(int buttonIndex, int joystickIndex)
		{
			// Produces names such as Joystick1Button0; Enum.Parse throws ArgumentException when no
			// KeyCode member has that name.
			return (KeyCode) Enum.Parse(typeof(KeyCode), "Joystick" + joystickIndex + "Button" + buttonIndex);
		}

		private string GetAxisName(int axisIndex)
		{
			// Yields names such as Joy1Axis7 for the half-axis and stick inputs.
			return "Joy" + _joystickIndex + "Axis" + axisIndex;
		}

		public override AbstractInput GetButtonInput(ControllerInputButton button, bool inverted)
		{
			switch (button)
			{
				case ControllerInputButton.ButtonA:
					return GetKeyCodeInput(button, GetButtonKeyCode(0), inverted);
				case ControllerInputButton.ButtonB:
					return GetKeyCodeInput(button, GetButtonKeyCode(1), inverted);
				case ControllerInputButton.ButtonBack:
					return GetKeyCodeInput(button, GetButtonKeyCode(6), inverted);
				case ControllerInputButton.ButtonStart:
					return GetKeyCodeInput(button, GetButtonKeyCode(7), inverted);
				case ControllerInputButton.ButtonX:
					return GetKeyCodeInput(button, GetButtonKeyCode(2), inverted);
				case ControllerInputButton.ButtonY:
					return GetKeyCodeInput(button, GetButtonKeyCode(3), inverted);
				case ControllerInputButton.DPadDown:
					// The D-pad reads axes 6 and 7: down and left use the negative side with the
					// inversion flag flipped, right and up the positive side with the flag as
					// given.
					return GetHalfAxisInput(button, GetAxisName(7), AxisSide.Negative, !inverted, DEADZONE);
				case ControllerInputButton.DPadLeft:
					return GetHalfAxisInput(button, GetAxisName(6), AxisSide.Negative, !inverted, DEADZONE);
				case ControllerInputButton.DPadRight:
					return GetHalfAxisInput(button, GetAxisName(6), AxisSide.Positive, inverted, DEADZONE);
				case ControllerInputButton.DPadUp:
					return GetHalfAxisInput(button, GetAxisName(7), AxisSide.Positive, inverted, DEADZONE);
				case ControllerInputButton.LeftBumper:
					return GetKeyCodeInput(button, GetButtonKeyCode(4), inverted);
				case ControllerInputButton.LeftStickButton:
					return GetKeyCodeInput(button, GetButtonKeyCode(8), inverted);
				case ControllerInputButton.LeftTrigger:
					// Both triggers read axis 3, the left one on its positive side with the flag
					// flipped and the right one on its negative side with the flag as given.
					return GetHalfAxisInput(button, GetAxisName(3), AxisSide.Positive, !inverted, DEADZONE);
				case ControllerInputButton.RightBumper:
					return GetKeyCodeInput(button, GetButtonKeyCode(5), inverted);
				case ControllerInputButton.RightStickButton:
					return GetKeyCodeInput(button, GetButtonKeyCode(9), inverted);
				case ControllerInputButton.RightTrigger:
					return GetHalfAxisInput(button, GetAxisName(3), AxisSide.Negative, inverted, DEADZONE);
				default:
					// Buttons without a case throw NotImplementedException, which would also abort
					// CatchButtonInput's scan over the whole enum.
					throw new NotImplementedException();
			}
		}

		public override AbstractInput GetButtonInput(ControllerInputAxis axis, AxisSide axisSide, bool inverted)
		{
			switch (axis)
			{
				case ControllerInputAxis.LeftStickX:
					// Sticks use axes 1 and 2 for left X and Y, and 4 and 5 for right X and Y;
					// only the requested side is read.
					return GetUnityAxisInput(axis, GetAxisName(1), axisSide, inverted, DEADZONE);
				case ControllerInputAxis.LeftStickY:
					return GetUnityAxisInput(axis, GetAxisName(2), axisSide, inverted, DEADZONE);
				case ControllerInputAxis.RightStickX:
					return GetUnityAxisInput(axis, GetAxisName(4), axisSide, inverted, DEADZONE);
				case ControllerInputAxis.RightStickY:
					return GetUnityAxisInput(axis, GetAxisName(5), axisSide, inverted, DEADZONE);
				default:
					throw new NotImplementedException();
			}
		}

		public override AbstractInput GetAxisInput(ControllerInputAxis axis, bool inverted)
		{
			switch (axis)
			{
				case ControllerInputAxis.LeftStickX:
					// Same axis numbers as the side-specific overload, requested with
					// AxisSide.Both.
					return GetUnityAxisInput(axis, GetAxisName(1), AxisSide.Both, inverted, DEADZONE);
				case ControllerInputAxis.LeftStickY:
					return GetUnityAxisInput(axis, GetAxisName(2), AxisSide.Both, inverted, DEADZONE);
				case ControllerInputAxis.RightStickX:
					return GetUnityAxisInput(axis, GetAxisName(4), AxisSide.Both, inverted, DEADZONE);
				case ControllerInputAxis.RightStickY:
					return GetUnityAxisInput(axis, GetAxisName(5), AxisSide.Both, inverted, DEADZONE);
				default:
					throw new NotImplementedException();
			}
		}

		private ControllerButtonKeyCodeInput GetKeyCodeInput(ControllerInputButton button, KeyCode keyCode, bool inverted)
		{
			// The cache key is key code plus inversion; the button argument is used only when
			// creating, so the first caller's button stays on the shared instance.
			ControllerButtonKeyCodeInput input = ButtonInputs.Find((keyCodeInput) => keyCodeInput.KeyCode == keyCode && keyCodeInput.Inverted == inverted);

			if (input == null)
			{
				input = new ControllerButtonKeyCodeInput(button, this, keyCode, inverted);
				ButtonInputs.Add(input);
			}

			return input;
		}

		private ControllerButtonHalfAxisInput GetHalfAxisInput(ControllerInputButton button, string axisName, AxisSide axisSide, bool inverted, float deadzone)
		{
			// Keyed by axis name, side and inversion; the two triggers share axis 3, so their
			// entries differ only by side.
			ControllerButtonHalfAxisInput input = HalfAxisInputs.Find((axisInput) => axisInput.AxisName == axisName && axisInput.AxisSide == axisSide && axisInput.Inverted == inverted);

			if (input == null)
			{
				input = new ControllerButtonHalfAxisInput(button, this, axisName, axisSide, inverted, DEADZONE);
				HalfAxisInputs.Add(input);
			}

			return input;
		}

		private UnityControllerAxisInput GetUnityAxisInput(ControllerInputAxis axis, string axisName, AxisSide axisSide, bool inverted, float deadzone)
		{
			UnityControllerAxisInput input = AxisInputs.Find((axisInput) => axisInput.AxisName == axisName && axisInput.AxisSide == axisSide && axisInput.Inverted == inverted);

			if (input == null)
			{
				input = new UnityControllerAxisInput(axis, this, axisName, axisSide, inverted, DEADZONE);
				AxisInputs.Add(input);
			}

			return input;
		}

		public override void LateUpdate()
		{
			// Key-code button inputs are not forwarded LateUpdate; only the half-axis and stick
			// inputs are.
			foreach (var input in HalfAxisInputs)
			{
				input.LateUpdate();
			}

			foreach (var input in AxisInputs)
			{
				input.LateUpdate();
			}
		}

		public override void Rumble(float duration, float intensity)
		{
		}

		public override void Rumble(float intensity)
		{
		}
	}
}
