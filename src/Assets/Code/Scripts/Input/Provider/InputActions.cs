namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	/// <summary>
	/// Names for menu buttons that map onto existing input actions.
	/// </summary>
	public static class InputActions
	{
		// first of the four face button actions A, B, X, Y
		public const InputAction GameMenuButtonA = InputAction.ChoiceA;
	}
}
