/*
 * Names what picking can be set to: none, character or camera.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public enum PickingType
    {
        None,
        Character,
        Camera
    }
}
