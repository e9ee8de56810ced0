/*
 * Exposes the scene object currently representing the player.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents
{
    public interface IPlayerControl
    {
        SceneObjectIdentifier CurrentPlayerRepresentation { get; }
    }
}
