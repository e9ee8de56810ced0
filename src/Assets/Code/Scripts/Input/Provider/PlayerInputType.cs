/*
 * Keyboard is a constant alias of InputType.Classic.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public static class PlayerInputType
	{
		public const InputType Keyboard = InputType.Classic;
	}
}
