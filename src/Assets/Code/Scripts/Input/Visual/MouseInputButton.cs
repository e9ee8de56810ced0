/*
 * Left and right mouse click for input visuals.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    public enum MouseInputButton
    {
        LeftClick,
        RightClick
    }
}
