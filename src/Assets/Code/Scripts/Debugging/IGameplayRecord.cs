/*
 * One recorded gameplay entry, exposing only a message text.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging
{
    public interface IGameplayRecord
    {
        string Message { get; }
    }
}
