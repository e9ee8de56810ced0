namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	// the names are the Rewired action names
	public enum ControllerInputButton
	{
		ButtonA,
		ButtonB,
		ButtonX,
		ButtonY,
		LeftBumper,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		ButtonBack,
		ButtonStart,
		LeftStickButton,
		RightStickButton,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight
	}
}
