/*
 * Header kinds passed to IMenuHeader.SetMenuHeaderType, including a None value.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {

    public enum HeaderType
    {
        None,
        IngameMenu,
        Inventory,
        Diary,
        Questlog
    }

}
