/*
 * Callback for an input action state that receives and returns the handled flag.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public delegate bool InputActionHandler(InputAction action, InputState state, bool handled);
}
