/*
 * Input kinds; GamePad is another name for Controller.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public enum InputType
	{
		Classic,
		Controller,
		GamePad = Controller
	}
}
