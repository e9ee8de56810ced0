/*
 * A layer on the input manager's stack. Push and Pop move it, the On methods are callbacks for
 * being pushed, popped, gaining the top and leaving it, and UpdateBlocked and UpdateInputActions
 * run its per-frame work. Actions bind to handlers, optionally through a UI button, and footer
 * elements are added or removed.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public interface IInputLayer
	{
		InputLayerGroup Group { get; }
		PassInputType PassInput { get; }

		void Push();
		void Pop();

		void OnPush();
		void OnPop();
		void OnGetTopLayer();
		void OnLeaveTopLayer();
		void UpdateBlocked();
		void UpdateInputActions(InputMapper input, float deltaTime);

		void RegisterAction(InputAction action, InputActionHandler handler, Button button = null, bool rememberTimePressed = false);
		void UnregisterAction(InputAction action, InputActionHandler handler, Button button = null, bool rememberTimePressed = false);

		bool IsActionActive(InputAction action);
		bool RemembersTimePressed(InputAction action);
		float GetTimePressed(InputAction action);

		void AddFooterElement(FooterElement element);
		void RemoveFooterElement(FooterElement element);
	}
}
