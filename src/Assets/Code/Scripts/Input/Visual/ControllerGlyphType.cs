/*
 * Controller glyph sets: none, XBox or Playstation.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    public enum ControllerGlyphType
    {
        None,
        XBox,
        Playstation
    }
}
