/*
 * Nine alignment positions forming a three-by-three grid, listed row by row from top left to
 * bottom right.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public enum DialogOptionAlignment
    {
        TopLeft,
        Top,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        Bottom,
        BottomRight
    }
}
