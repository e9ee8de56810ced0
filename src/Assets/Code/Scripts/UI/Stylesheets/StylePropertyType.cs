/*
 * The value types a stylesheet property can hold, from Bool to Vector2.
 */
namespace Assets.Code.Scripts.UI.Stylesheets
{
    public enum StylePropertyType
    {
        Bool,
        Int,
        Float,
        String,
        Color,
        Rect,
        Object,
        Vector2
    }
}
