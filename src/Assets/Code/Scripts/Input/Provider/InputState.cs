namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public enum InputState
	{
		Activated,
		Deactivated,

		// names the screens read for the activation that the input layer and button clicks send
		Down = Activated,
		Started = Activated,
		Pressed = Activated,
		Performed = Activated,
		BUTTON_DOWN = Activated,
		Released = Activated,
		Ended = Activated,
		Completed = Activated
	}
}
