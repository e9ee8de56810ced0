/*
 * Menu header screens, with the same members in the same order as HeaderType.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	public enum MenuHeaderScreen
	{
		None,
		IngameMenu,
		Inventory,
		Diary,
		Questlog
	}
}
