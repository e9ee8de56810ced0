/*
 * A scene object behaviour switched on or off by a status.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface ISceneObjectBehaviour
    {
        void SetStatus(bool status);
    }
}
