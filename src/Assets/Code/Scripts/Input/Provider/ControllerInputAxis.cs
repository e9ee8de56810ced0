namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	// the names are the Rewired action names
	public enum ControllerInputAxis
	{
		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY
	}
}
