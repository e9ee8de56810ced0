/*
 * Holds the input layers, pushed one at a time and popped per group, and reports whether a layer
 * is blocked. It also reads axes and actions, gives smoothed axes, rumbles, picks action sprites
 * for the current input type, catches raw button or axis input and restores the default bindings.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public interface IInputManager
	{
		InputType InputType { get; }
		InputMapper InputMapper { get; }

		void Push(IInputLayer inputLayer);
		IInputLayer Pop(InputLayerGroup group);
		bool IsBlocked(IInputLayer layer);

		float GetAxis(InputAxis axis);
		bool IsActionActive(InputAction action);
		InputManager.SmoothAxis GetSmoothAxis(InputLayer layer, InputAxis axis, float smoothTime);

		void Rumble(float duration, float intensity);
		void Rumble(float intensity);

		Sprite GetActionSpriteForCurrentInput(InputAction action, string variantName = null);

		AbstractInput CatchButtonInput(bool inverted);
		AbstractInput CatchAxisInput(bool inverted);
		void SetDefaultKeyBindings();
	}
}
