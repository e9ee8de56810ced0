/*
 * The kinds of UI component a stylesheet class can target, with All last.
 */
namespace Assets.Code.Scripts.UI.Stylesheets
{
    public enum StyleClassType
    {
        Text,
        Outline,
        Shadow,
        Sound,
        LayoutElement,
        LayoutGroup,
        Selectable,
        RectTransform,
        GridLayoutGroup,
        All
    }
}
